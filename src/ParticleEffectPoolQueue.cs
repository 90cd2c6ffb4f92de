/*
 * Builds one shared animation description per non-sim effect type and runs individual visual
 * effects that move, rotate, fade, scale and animate each frame. Initialize fills the static
 * Lookup table by constructing NonSimEffectTypeData for every enum value below Length, and each
 * type loads a reference animator from a path built from its own name. NonSimEffect.Create then
 * looks its type up in that table, so Initialize must have run first, and builds a per-effect
 * animator from the reference one. Each frame UpdateNonSim advances the effect by
 * Game.Instance.GameDeltaTime and returns false once it should end, and Render draws it at its
 * rounded location.
 */
using System;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

public class NonSimEffectTypeData
{
    public NonSimEffectType Type;
    /// <summary>
    /// Indexed by the enum's integer value and sized to Length, so every type from None up has a
    /// slot; only Initialize fills it.
    /// </summary>
    public static NonSimEffectTypeData[] Lookup = new NonSimEffectTypeData[(int)NonSimEffectType.Length];

    private string AnimatorCreationString;
    private int AnimatorFrames;
    /// <summary>
    /// Stays null for None and Length, which set no creation string; effects can only be created
    /// for types that have one.
    /// </summary>
    public OtherAnimator ReferenceAnimator = null;
    public AnchorLocation AnchorType = AnchorLocation.Center;
    public int ViewportCullingDistance = 256;
    private SpriteDict AnimatorCreationSpriteDict = SpriteDict.None;
    public readonly int AnimatorSpriteSize = 0;
    private int NumberOfTimesToCopySingleFrame = 0;
    public NonSimEffectLevel NonSimEffectLevel = NonSimEffectLevel.PreForeground;
    public bool SkipsFirstFrame = false;
    public bool LoadImmediatelyAndNeverUnload = false;

    /// <summary>
    /// Each case sets the resource path (Particles/Name/Name), frame count, sprite size and sprite
    /// dictionary, and one reference animator is then created from them. Several types can share a
    /// case, as the three small explosions do, while still loading from paths built from their own
    /// names. Any enum value without a case throws, which makes Initialize fail, so a new type
    /// needs a case here.
    /// </summary>
    public NonSimEffectTypeData( NonSimEffectType Type )
    {
        this.Type = Type;
        bool hueShift = false;
        bool needsInverseSort = false;
        switch ( this.Type )
        {
            case NonSimEffectType.None:
            case NonSimEffectType.Length:
                //do nothing here
                break;
            case NonSimEffectType.ExplosionDustyNoExplosion:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 54;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.ExhaustSmoke:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 41;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SmallExplosion:
            case NonSimEffectType.SmallExplosionGreen:
            case NonSimEffectType.SmallExplosionBlue:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 39;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d2048;
                break;
            case NonSimEffectType.Electricity:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 42;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.PlasmaBurst:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 16;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d2048;
                break;
            case NonSimEffectType.DeathExplosion:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 68;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d2048_512;
                break;
            case NonSimEffectType.Fire:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 33;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                hueShift = true;
                break;
            case NonSimEffectType.ShotHit:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 18;
                AnimatorSpriteSize = 32;
                AnimatorCreationSpriteDict = SpriteDict.d256;
                break;
            case NonSimEffectType.VolatizerBurst:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 37;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Shotgun:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                AnimatorSpriteSize = 32;
                AnimatorCreationSpriteDict = SpriteDict.d32;
                break;
            default:
                throw new Exception( "NonSimEffectTypeData.ctor: no switch case defined for NonSimEffectType '" + Type.ToString() + "'!" );
        }
        // None and Length leave the string null, so they get no animator.
        if ( AnimatorCreationString != null )
            ReferenceAnimator = OtherAnimator.Create( AnimatorCreationString, AnimatorFrames, NumberOfTimesToCopySingleFrame, false, 40f, CompressionType.AlwaysCompressedUnlessLowCompression, TextureWrapMode.Repeat, AnimatorSpriteSize, AnimatorCreationSpriteDict, LoadImmediatelyAndNeverUnload );

        // Fire is the only case that sets hueShift; it marks every frame image of its reference
        // animator.
        if ( hueShift && ReferenceAnimator.Images != null )
            for ( int i = 0; i < ReferenceAnimator.Images.Length; i++ )
                ReferenceAnimator.Images[i].ShouldSkipSortingBasedOnShader = hueShift;

        if ( needsInverseSort && ReferenceAnimator.Images != null )
            for ( int i = 0; i < ReferenceAnimator.Images.Length; i++ )
                ReferenceAnimator.Images[i].ShouldInvertSortingBasedOnDrawOrder = needsInverseSort;
    }

    private static bool HasInitialized = false;
    /// <summary>
    /// Guarded by HasInitialized so repeat calls do nothing; the flag is set before the loop runs.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;

        HasInitialized = true;
        // Starting at None means None's slot is filled too, with data whose animator is null.
        for ( NonSimEffectType Type = NonSimEffectType.None; Type < NonSimEffectType.Length; Type++ ) //the < thing here lets us still have "Length"
            Lookup[(int)Type] = new NonSimEffectTypeData( Type );
    }
    /// <summary>
    /// Logs an assertion failure naming the type, then rethrows so the original exception still
    /// reaches the caller.
    /// </summary>
    public void PreloadAllImages()
    {
        if ( ReferenceAnimator != null )
        {
            try
            {
                ReferenceAnimator.PreloadAllImages();
            }
            catch
            {
                ZenmevelDebugging.ProcessAssertionFailure( "NonSimEffectTypeData.PreloadAllImages:exception thrown for NonSimEffectType." + Type );
                throw; //note that we rethrow here for intentional crashes!
            }
        }
    }
    /// <summary>
    /// Types flagged LoadImmediatelyAndNeverUnload, only Electricity in the constructor, keep their
    /// images loaded across calls.
    /// </summary>
    public void UnloadAllImages()
    {
        if ( LoadImmediatelyAndNeverUnload )
            return;
        if ( ReferenceAnimator != null )
            ReferenceAnimator.UnloadAllImages();
    }
    /// <summary>
    /// Matching is case-insensitive, so "fire" parses as Fire. Any input Enum.Parse rejects,
    /// including null or an unknown name, shows a local message, logs it and yields None instead of
    /// throwing.
    /// </summary>
    public static NonSimEffectType ParseFromString( string Value )
    {
        try
        {
            return (NonSimEffectType)Enum.Parse( typeof( NonSimEffectType ), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown NonSimEffectType '" + Value + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown NonSimEffectType '" + Value + "'", Verbosity.Displayed );
            return NonSimEffectType.None;
        }
    }
}

/// <summary>
/// One live effect instance. Its position is either absolute or, when PositionedRelativeToEntity is
/// set, recomputed every update from the entity's map tile center plus OffsetFromEntity.
/// </summary>
public class NonSimEffect
{
    public NonSimEffectTypeData TypeData;
    /// <summary>
    /// Subtracted from Y at draw time only; it never changes the stored location.
    /// </summary>
    public int OffsetAboveForCenter;
    public OtherAnimator Animator;
    public bool LoopAnimation;
    public bool MirrorOnXAxis = false;
    public bool MirrorOnYAxis = false;
    public float RotationDegrees = 0;
    public float RotationSpeed = 0;
    /// <summary>
    /// Degree value in 0-360 at which the effect ends while UseDisappearAtRotation is set; that
    /// flag also stops the animation's end from ending the effect.
    /// </summary>
    public float DisappearAtRotation = 0;
    public bool UseDisappearAtRotation = false;
    public float DXPerSecond = 0;
    public float DYPerSecond = 0;
    public float AnimatorSpeed = 40;
    public ShaderType Shader = ShaderType.NormalImmuneToDiffuseOffsets;
    public Color DiffuseColor = Color.white;
    public bool NeedsToDieImmediately = false;
    /// <summary>
    /// Multiplied into DiffuseColor at render time only when below 1.
    /// </summary>
    public float CurrentAlpha = 1f;
    public float AlphaFadeInSpeed = 0f;
    public float AlphaFadeOutSpeed = 0f;
    public float MinimumFadeOutAlpha = 0f;
    public float MaximumFadeInAlpha = 1f;
    public bool IsFadingIn = true;
    /// <summary>
    /// While positive, UpdateNonSim only counts it down and Render draws nothing, so motion, fading
    /// and animation all wait.
    /// </summary>
    public float RemainingTimeToDelayBeforeShow = 0;
    public float CurrentScale = 1.0f;
    public float TargetScale = 1.0f;
    public float ScaleChangeSpeed = 0.0f;

    /// <summary>
    /// The integer location used for drawing is derived from currentLocationF by rounding, so
    /// sub-unit motion accumulates: moving 0.3 per frame from 0 gives floats 0.3, 0.6, 0.9 and
    /// drawn X values 0, 1, 1.
    /// </summary>
    private ZenmevelPoint currentLocation;
    private Vector2 currentLocationF;
    public ZenmevelPoint CurrentLocation
    {
        get
        {
            return currentLocation;
        }
    }

    public GameEntity PositionedRelativeToEntity = null;
    /// <summary>
    /// Position relative to the entity's tile center; while an entity is set, movement and gravity
    /// change this instead of the absolute location, and the offset disappear checks compare
    /// against it.
    /// </summary>
    public Vector2 OffsetFromEntity;
    public bool UseDisappearAtOffsetX = false;
    public float DisappearAtOffsetX = 0;
    public bool UseDisappearAtOffsetY = false;
    public float DisappearAtOffsetY = 0;
    public bool NeedsToSkipNextFrame = false;
    public float HueShift = 0f;
    public float GravityRate = 0f;
    public long EmittingEntityID = -1;
    public DrawFrom DrawFrom = DrawFrom.CenterGameUnits;

    /// <summary>
    /// Keeps both representations in step; the float copy takes the exact integer values.
    /// </summary>
    private void SetCurrentLocation( ZenmevelPoint Location )
    {
        currentLocation = Location;
        currentLocationF.x = Location.X;
        currentLocationF.y = Location.Y;
    }
    private void SetCurrentLocation( float X, float Y )
    {
        currentLocationF.x = X;
        currentLocationF.y = Y;
        currentLocation = ZenmevelPoint.Create( Mathf.RoundToInt( currentLocationF.x ), Mathf.RoundToInt( currentLocationF.y ) );
    }

    /// <summary>
    /// Routes a move either to the entity offset or to the absolute float position; in the absolute
    /// case only the touched axis is re-rounded.
    /// </summary>
    private void AddToLocationXRelativeOrNormal( float XDiff )
    {
        if(PositionedRelativeToEntity!=null)
            OffsetFromEntity.x += XDiff;
        else
        {
            currentLocationF.x += XDiff;
            currentLocation.X = Mathf.RoundToInt( currentLocationF.x );
        }
    }
    private void AddToLocationYRelativeOrNormal( float YDiff )
    {
        if ( PositionedRelativeToEntity != null )
            OffsetFromEntity.y += YDiff;
        else
        {
            currentLocationF.y += YDiff;
            currentLocation.Y = Mathf.RoundToInt( currentLocationF.y );
        }
    }

    /// <summary>
    /// Reads Lookup, so NonSimEffectTypeData.Initialize must have run, and the type must have a
    /// reference animator. A new animator is created from the reference animator's name and images
    /// with this effect's loop flag and speed.
    /// </summary>
    private NonSimEffect( NonSimEffectType Type, int OffsetAboveForCenter, float AnimatorSpeed, bool LoopAnimation )
    {
        this.AnimatorSpeed = AnimatorSpeed;
        TypeData = NonSimEffectTypeData.Lookup[(int)Type];
        this.LoopAnimation = LoopAnimation;
        this.OffsetAboveForCenter = OffsetAboveForCenter;
        this.Animator = OtherAnimator.Create( TypeData.ReferenceAnimator.BaseImageName, TypeData.ReferenceAnimator.Images, this.LoopAnimation, this.AnimatorSpeed );
        NeedsToSkipNextFrame = TypeData.SkipsFirstFrame;
    }

    /// <summary>
    /// Lets a looping effect end the next time its animation reaches the end, unless
    /// UseDisappearAtRotation is set.
    /// </summary>
    public void StopLooping()
    {
        LoopAnimation = false;
    }

    /// <summary>
    /// Advances one frame by GameDeltaTime and returns false when the effect is finished: when
    /// NeedsToDieImmediately is set, when a non-looping animation hits its end, or when rotation or
    /// an entity offset passes its disappear point. Steps run in a fixed order: delay, alpha,
    /// scale, rotation, movement, disappear checks, relative placement, then animation.
    /// </summary>
    public bool UpdateNonSim()
    {
        if ( NeedsToDieImmediately )
            return false;

        if ( RemainingTimeToDelayBeforeShow > 0 )
        {
            RemainingTimeToDelayBeforeShow -= Game.Instance.GameDeltaTime;
            return true;
        }

        // Fading in takes priority; once alpha reaches MaximumFadeInAlpha, IsFadingIn turns off
        // and later frames fade out if AlphaFadeOutSpeed is positive. For example alpha 0.5,
        // fade-in speed 2 and delta 0.1 gives 0.7. Fading out clamps at MinimumFadeOutAlpha but
        // does not end the effect.
        if ( AlphaFadeInSpeed > 0f && IsFadingIn )
        {
            CurrentAlpha += AlphaFadeInSpeed * Game.Instance.GameDeltaTime;
            if ( CurrentAlpha >= MaximumFadeInAlpha )
            {
                CurrentAlpha = MaximumFadeInAlpha;
                IsFadingIn = false;
            }
        }
        else if ( AlphaFadeOutSpeed > 0f )
        {
            CurrentAlpha -= AlphaFadeOutSpeed * Game.Instance.GameDeltaTime;
            if ( CurrentAlpha <= MinimumFadeOutAlpha )
            {
                CurrentAlpha = MinimumFadeOutAlpha;
            }
        }

        // Scale moves toward TargetScale and snaps onto it once reached or passed, then
        // ScaleChangeSpeed is zeroed so this block stops running. For example scale 1, target 2,
        // speed 4 and delta 0.3 gives 2.2, which is clamped to 2.
        if ( ScaleChangeSpeed > 0 )
        {
            if ( TargetScale < CurrentScale )
            {
                CurrentScale -= (ScaleChangeSpeed * Game.Instance.GameDeltaTime);
                if ( TargetScale >= CurrentScale ) //not only if we were scaling down, but we made it to the end scale
                {
                    CurrentScale = TargetScale;
                    ScaleChangeSpeed = 0;
                }
            }
            else if ( TargetScale > CurrentScale )
            {
                CurrentScale += ( ScaleChangeSpeed * Game.Instance.GameDeltaTime );
                if ( TargetScale <= CurrentScale ) //not only if we were scaling up, but we made it to the end scale
                {
                    CurrentScale = TargetScale;
                    ScaleChangeSpeed = 0;
                }
            }
            else //no change in scale
            {
                ScaleChangeSpeed = 0;
            }
        }
        bool RotationExceededDisappearPoint = false;
        if ( RotationSpeed != 0 )
        {
            float RotationAmount = RotationSpeed * Game.Instance.GameDeltaTime;
            // The distance left is measured in the direction of travel around the circle. Turning
            // positively from 350 toward 10 gives (360 - 350) + 10 = 20; turning negatively from
            // 10 toward 350 gives 10 + (360 - 350) = 20. If this frame's step is at least that
            // far, the effect ends after this update.
            if ( UseDisappearAtRotation ) //this lets particles dissapear when they hit a certain rotation rather than just rotating forever
            {
                float RotationUntilDisappears = 0;
                if ( RotationSpeed > 0 )
                {
                    if ( DisappearAtRotation < RotationDegrees )
                        RotationUntilDisappears = ( 360 - RotationDegrees ) + DisappearAtRotation;
                    else
                        RotationUntilDisappears = DisappearAtRotation - RotationDegrees;
                }
                else
                {
                    if ( DisappearAtRotation < RotationDegrees )
                        RotationUntilDisappears = RotationDegrees - DisappearAtRotation;
                    else
                        RotationUntilDisappears = RotationDegrees + ( 360 - DisappearAtRotation );
                }

                if ( Mathf.Abs( RotationAmount ) >= Mathf.Abs( RotationUntilDisappears ) ) //this means we hit the limit
                    RotationExceededDisappearPoint = true;
            }
            RotationDegrees += RotationAmount;

            // Wraps by a single 360 each way, so 365 becomes 5 and -5 becomes 355.
            if ( RotationDegrees < 0 )
                RotationDegrees = 360 + RotationDegrees;
            if ( RotationDegrees > 360 )
                RotationDegrees -= 360;
        }

        // Saved before movement so the disappear checks can detect a crossing during this frame.
        float OldOffsetX = OffsetFromEntity.x;
        float OldOffsetY = OffsetFromEntity.y;

        if ( DXPerSecond != 0 || DYPerSecond != 0 )
        {
            if ( DXPerSecond != 0 )
            {
                float DXToAdd = DXPerSecond * Game.Instance.GameDeltaTime;
                AddToLocationXRelativeOrNormal(DXToAdd);
            }
            if ( DYPerSecond != 0 )
            {
                float DYToAdd = DYPerSecond * Game.Instance.GameDeltaTime;
                AddToLocationYRelativeOrNormal(DYToAdd);
            }
        }

        if ( GravityRate != 0 )
            AddToLocationYRelativeOrNormal( GravityRate * Game.Instance.GameDeltaTime );

        // A crossing in either direction counts: old 9 and new 11 with a disappear value of 10
        // triggers, and an old value exactly equal to the disappear value triggers whatever the
        // new value is. Only OffsetFromEntity is compared, and it only moves while
        // PositionedRelativeToEntity is set.
        bool OffsetExceededDisappearPoint = false;
        if ( UseDisappearAtOffsetX )
        {
            if ( OldOffsetX <= DisappearAtOffsetX && OffsetFromEntity.x >= DisappearAtOffsetX )
                OffsetExceededDisappearPoint = true;
            if ( OldOffsetX >= DisappearAtOffsetX && OffsetFromEntity.x <= DisappearAtOffsetX )
                OffsetExceededDisappearPoint = true;
        }
        if ( UseDisappearAtOffsetY )
        {
            if ( OldOffsetY <= DisappearAtOffsetY && OffsetFromEntity.y >= DisappearAtOffsetY )
                OffsetExceededDisappearPoint = true;
            if ( OldOffsetY >= DisappearAtOffsetY && OffsetFromEntity.y <= DisappearAtOffsetY )
                OffsetExceededDisappearPoint = true;
        }

        //at this stage, these values are used for relative positioning to whichever entity they're positioned relative to.

        if(PositionedRelativeToEntity!=null)
        {
            // Falls back to the origin when the entity has no current map tile, so the effect is
            // then placed at its raw offset.
            AIMutableGameEntityData Entity = PositionedRelativeToEntity.GetMutable( false );
            ZenmevelPoint Center = ZenmevelPoint.ZeroZeroPoint;
            if ( Entity.CurrentMapTile != null )
                Center = Entity.CurrentMapTile.MapTileRectangleInWorldCoordinates.CalculateCenterPoint();

            int OffsetAbove = 0;

            SetCurrentLocation( (float)Center.X + OffsetFromEntity.x, (float)Center.Y + OffsetFromEntity.y + OffsetAbove ); //this is for rendering
        }

        //animated
        Animator.UpdateNonSim();
        // With UseDisappearAtRotation set, reaching the animation's end never ends the effect. A
        // looping effect clears HasHitEnd so it keeps going.
        if ( !UseDisappearAtRotation )
            if ( Animator.Counter.HasHitEnd )
            {
                if ( LoopAnimation )
                    Animator.Counter.HasHitEnd = false;
                else
                    return false;
            }

        if ( RotationExceededDisappearPoint || OffsetExceededDisappearPoint )
            return false;

        return true;
    }
    /// <summary>
    /// Draws nothing while the current image is still loading, while delayed, or on a frame flagged
    /// to be skipped; that flag is cleared after skipping once.
    /// </summary>
    public void Render( UnityRenderer R, DrawLayer Layer )
    {
        IGameImage Image = Animator.Image;
        if ( Image.CheckIfNeedsToLoad() )
            return; //don't block
        if ( RemainingTimeToDelayBeforeShow > 0 )
            return;

        if(NeedsToSkipNextFrame)
        {
            NeedsToSkipNextFrame = false;
            return;
        }

        ShaderType ShaderToUse = Shader;
        // Leaves DiffuseColor unchanged when CurrentAlpha is 1 or more.
        Color ColorToUse = CurrentAlpha < 1.0f ? ColorMath.FromAlphaAndColor( DiffuseColor, CurrentAlpha ) : DiffuseColor;

        // Only the two HSV shaders receive this effect's hue shift through the renderer.
        switch( ShaderToUse )
        {
            case ShaderType.HSV:
            case ShaderType.HSVAdditive:
                R.NextHueShift = HueShift;
                break;
        }

        // The scaled draw is used only when scale differs from 1; both draws subtract
        // OffsetAboveForCenter from Y and pass the type's anchor.
        if ( CurrentScale != 1.0f )
        {
            R.DrawImageScaled( Image, CurrentLocation.X, CurrentLocation.Y - OffsetAboveForCenter, ColorToUse, ShaderToUse, RotationDegrees, 0, CurrentScale, MirrorOnXAxis, MirrorOnYAxis, false, DrawFrom, TypeData.AnchorType, Layer );
        }
        else
        {
            R.DrawImage( Image, CurrentLocation.X, CurrentLocation.Y - OffsetAboveForCenter, ColorToUse, ShaderToUse, RotationDegrees, 0, MirrorOnXAxis, MirrorOnYAxis, false, DrawFrom, TypeData.AnchorType, Layer );
        }
    }
    /// <summary>
    /// Sets every tunable value in one call after the private constructor has built the animator.
    /// The location goes through the integer overload, so the float position starts exactly on it.
    /// </summary>
    public static NonSimEffect Create( NonSimEffectType Type,
                                       int OffsetAboveForCenter,
                                       ZenmevelPoint Location,
                                       float DXPerSecond,
                                       float DYPerSecond,
                                       float RotationDegrees,
                                       float RotationSpeed,
                                       Color DiffuseColor,
                                       float AnimatorSpeed,
                                       bool LoopAnimation,
                                       ShaderType Shader,
                                       bool MirrorOnXAxis,
                                       bool MirrorOnYAxis,
                                       float CurrentAlpha,
                                       float AlphaFadeInSpeed,
                                       float AlphaFadeOutSpeed,
                                       float MinimumFadeOutAlpha,
                                       float MaximumFadeInAlpha,
                                       float RemainingTimeToDelayBeforeShow,
                                       float CurrentScale,
                                       float TargetScale,
                                       float ScaleChangeSpeed,
                                       float HueShift,
                                       float GravityRate )
    {
        NonSimEffect Effect = new NonSimEffect( Type, OffsetAboveForCenter, AnimatorSpeed, LoopAnimation );
        Effect.SetCurrentLocation( Location );
        Effect.DXPerSecond = DXPerSecond;
        Effect.DYPerSecond = DYPerSecond;
        Effect.RotationDegrees = RotationDegrees;
        Effect.RotationSpeed = RotationSpeed;
        Effect.DiffuseColor = DiffuseColor;
        Effect.Shader = Shader;
        Effect.MirrorOnXAxis = MirrorOnXAxis;
        Effect.MirrorOnYAxis = MirrorOnYAxis;
        Effect.CurrentAlpha = CurrentAlpha;
        Effect.AlphaFadeInSpeed = AlphaFadeInSpeed;
        Effect.AlphaFadeOutSpeed = AlphaFadeOutSpeed;
        Effect.MinimumFadeOutAlpha = MinimumFadeOutAlpha;
        Effect.MaximumFadeInAlpha = MaximumFadeInAlpha;
        Effect.RemainingTimeToDelayBeforeShow = RemainingTimeToDelayBeforeShow;
        Effect.CurrentScale = CurrentScale;
        Effect.TargetScale = TargetScale;
        Effect.ScaleChangeSpeed = ScaleChangeSpeed;
        Effect.HueShift = HueShift;
        Effect.GravityRate = GravityRate;
        return Effect;
    }
}
