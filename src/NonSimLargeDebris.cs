/*
 * Animates one short-lived piece of debris that moves, spins, fades and shrinks by itself, outside
 * the simulation step. The constructor sets the core state, and setters that return the same
 * instance can be chained to add scale, opacity, whiteness, an animator or a launch velocity. Each
 * call to UpdateNonSim advances every property by the game delta time and drops
 * RemainingTimeToLive to zero once the piece is invisible, shrunk away or its animation has ended.
 * Render then draws it from the current values, using either a forced-width tiled draw or a scaled
 * draw.
 */
using System.Xml.Serialization;
using UnityEngine;


public class NonSimLargeDebris
{
    //CONTENT
    public OtherAnimator Animator;
    public IGameImage Img;

    //POSITIONING
    public float CenterX;
    public float CenterY;
    public int ForcedXOffset;
    /// <summary>
    /// When nonzero, Render draws with ForcedXOffset and this width in extended tiled UV mode, and
    /// Scale is ignored.
    /// </summary>
    public int ForcedWidth;
    public bool FlipX;
    public bool FlipY;
    public float RotationDegrees;
    public float RotationSpeed;
    /// <summary>
    /// Counts down by the delta time on each update, and is set to zero early when scale or opacity
    /// reaches zero or the animator hits its end.
    /// </summary>
    public float RemainingTimeToLive; //seconds

    //APPEARANCE
    public float Opacity = 1f;
    public float OpacityDegradation = 0f;
    /// <summary>
    /// Used for all three colour channels of the draw tint, with Opacity as alpha, and clamped at
    /// zero while it degrades.
    /// </summary>
    public float Whiteness = 1f;
    public float WhitenessDegradation = 0f;
    public float Scale = 1f;
    public float ScaleDegradation = 0f;

    //PHYSICS
    public float GravityRate = 0f;
    public float VelocityX = 0f;
    public float VelocityY = 0f;


    //===============================================================   CREATION

    public NonSimLargeDebris(IGameImage Img, int CenterX, int CenterY, bool FlipX, bool FlipY,
        float StartingRotationDegrees, float RotationSpeed, float OpacityDegradation, float ScaleDegradation, float TimeToLive)
    {
        this.Img = Img;
        this.CenterX = CenterX;
        this.CenterY = CenterY;
        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.RotationDegrees = StartingRotationDegrees;
        this.RotationSpeed = RotationSpeed;
        this.OpacityDegradation = OpacityDegradation;
        this.ScaleDegradation = ScaleDegradation;
        this.RemainingTimeToLive = TimeToLive;
    }
    /// <summary>
    /// Each setter returns this so calls can be chained after the constructor.
    /// </summary>
    public NonSimLargeDebris SetScale(float Scale)
    {
        this.Scale = Scale;
        return this;
    }
    public NonSimLargeDebris ForceXOffsetAndWidth(int ForcedXOffset, int ForcedWidth)
    {
        this.ForcedXOffset = ForcedXOffset;
        this.ForcedWidth = ForcedWidth;
        return this;
    }
    public NonSimLargeDebris SetOpacity(float Opacity)
    {
        this.Opacity = Opacity;
        return this;
    }
    public NonSimLargeDebris SetWhiteness(float Whiteness, float WhitenessDegradation)
    {
        this.Whiteness = Whiteness;
        this.WhitenessDegradation = WhitenessDegradation;
        return this;
    }
    public NonSimLargeDebris SetOtherAnimator(OtherAnimator Anim)
    {
        this.Animator = Anim.CreateCopy();
        // Img is taken from the animator right away so Render has a frame even before the first
        // update.
        this.Img = this.Animator.Image;
        return this;
    }
    public NonSimLargeDebris SetToFlyOffInAnyDirection(float MovementRate, float GravityRate)
    {
        float FlyAngleRadians = (float)Mat.DegreesToRadiansD(Configuration.PermanentRandom.Next(0, 360));
        this.VelocityX = (float)(MovementRate * Mathf.Cos(FlyAngleRadians));
        this.VelocityY = (float)(MovementRate * Mathf.Sin(FlyAngleRadians));
        this.GravityRate = GravityRate;
        return this;
    }
    public NonSimLargeDebris SetToFlyOffInAnUpwardsDirection(float MovementRate, float GravityRate)
    {
        // Gives an angle centred on -90 degrees, about -150 to -30, so the sine is negative and
        // VelocityY starts negative; for example, -90 gives VelocityX 0 and VelocityY equal to
        // -MovementRate.
        float RandomRightAngle = Configuration.PermanentRandom.Next(-60, 60) - 90;
        float FlyAngleRadians = (float)Mat.DegreesToRadiansD(RandomRightAngle);
        this.VelocityX = (float)(MovementRate * Mathf.Cos(FlyAngleRadians));
        this.VelocityY = (float)(MovementRate * Mathf.Sin(FlyAngleRadians));
        this.GravityRate = GravityRate;
        return this;
    }
    public NonSimLargeDebris SetToFlyOffInAnUpwardsHalfDirection(float MovementRate, float GravityRate, bool IsLeft)
    {
        // IsLeft picks about -150 to -120 degrees, where the cosine is negative and the piece
        // drifts left; otherwise it picks about -60 to -30 degrees and the piece drifts right.
        float RandomRightAngle = Configuration.PermanentRandom.Next(IsLeft ? -60 : 30, IsLeft ? -30 : 60) - 90;
        float FlyAngleRadians = (float)Mat.DegreesToRadiansD(RandomRightAngle);
        this.VelocityX = (float)(MovementRate * Mathf.Cos(FlyAngleRadians));
        this.VelocityY = (float)(MovementRate * Mathf.Sin(FlyAngleRadians));
        this.GravityRate = GravityRate;
        return this;
    }
    public NonSimLargeDebris SetToRiseSlowly(float StartingMovementRate, float Acceleration)
    {
        this.VelocityX = 0;
        this.VelocityY = -StartingMovementRate;
        // A negative gravity rate keeps making VelocityY more negative, so the rise speeds up over
        // time.
        this.GravityRate = -Acceleration;
        return this;
    }

    //===============================================================   UPDATES

    public void UpdateNonSim()
    {
        //rotation
        if (RotationSpeed != 0)
            this.RotationDegrees += RotationSpeed * Game.Instance.GameDeltaTime;

        //opacity
        if (OpacityDegradation != 0)
            Opacity -= OpacityDegradation * Game.Instance.GameDeltaTime;
        // This is added on top of OpacityDegradation; for example, with 0.1 s left the extra fade
        // is (0.15 / 0.25) * 3 = 1.8 opacity per second.
        if (RemainingTimeToLive < 0.25f)//fade out faster near end-of-life
            Opacity -= ((0.25f - RemainingTimeToLive) / 0.25f) * 3 * Game.Instance.GameDeltaTime;
        if (WhitenessDegradation != 0)
        {
            Whiteness -= WhitenessDegradation * Game.Instance.GameDeltaTime;
            if (Whiteness < 0)
                Whiteness = 0;
        }
        if (ScaleDegradation != 0)
            Scale -= ScaleDegradation * Game.Instance.GameDeltaTime;

        //position
        if (VelocityX != 0)
            this.CenterX += VelocityX * Game.Instance.GameDeltaTime;
        // Gravity changes VelocityY before the Y move, so this frame's vertical step already uses
        // the updated velocity.
        if (GravityRate != 0)
            this.VelocityY += GravityRate * Game.Instance.GameDeltaTime;
        if (VelocityY != 0)
            this.CenterY += VelocityY * Game.Instance.GameDeltaTime;

        //life
        RemainingTimeToLive -= Game.Instance.GameDeltaTime;
        // A piece that has shrunk to nothing or fully faded ends its life at once instead of
        // waiting for the timer.
        if (Scale <= 0f)
            RemainingTimeToLive = 0f;
        if (Opacity <= 0f)
            RemainingTimeToLive = 0f;

        //content
        if(Animator != null)
        {
            // The animator is advanced and its image copied each update so Render shows the
            // current frame.
            Animator.UpdateNonSim();
            Img = Animator.Image;
            if (Animator.Counter.HasHitEnd)
                RemainingTimeToLive = 0f;
        }
    }
    public void Render(UnityRenderer R)
    {
        // Positions are rounded to whole units before drawing, and the tint colour packs Whiteness
        // and Opacity together.
        if (ForcedWidth != 0)
            R.DrawImage(this.Img, Mathf.RoundToInt(CenterX), Mathf.RoundToInt(CenterY), new Color(Whiteness, Whiteness, Whiteness, Opacity), ShaderType.Normal,
                RotationDegrees, 0f, FlipX, FlipY,
                ForcedXOffset, 0, ForcedWidth, Img.SpriteWidth,
                false, UVUseType.ExtendedTiled,
                DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_LargeDebris);
        else
            R.DrawImageScaled(this.Img, Mathf.RoundToInt(CenterX), Mathf.RoundToInt(CenterY), new Color(Whiteness, Whiteness, Whiteness, Opacity), ShaderType.Normal,
                RotationDegrees, 0f, Scale, FlipX, FlipY, false,
                DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_LargeDebris);
    }
}
