using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// How one kind of non-sim effect is spawned for a particle pattern: how many, how often, how they
/// spread, move, turn, fade and scale. Read from a particle pattern file by ParticlePatternData.
/// </summary>
public class NonSimEffectSpawningProfile
{
    public NonSimEffectTypeData TypeData;
    /// <summary>
    /// Effects follow the entity they are spawned for instead of staying where they appeared.
    /// </summary>
    public bool ShouldStayRelativeToEntity = false;
    /// <summary>
    /// A spawn happens only once the caller's counter reaches this many seconds; 0 spawns on every
    /// call.
    /// </summary>
    public float SecondsBetweenSpawns = 0f;
    public int MinimumToSpawn = 1;
    public int MaximumToSpawn = 1;
    public int OffsetAboveForCenter = 0;
    /// <summary>
    /// Each effect appears up to this many units from the spawn point on either axis.
    /// </summary>
    public int Spread = 0;
    /// <summary>
    /// Units per second, in a random direction.
    /// </summary>
    public float MinimumSpeed = 0f;
    public float MaximumSpeed = 0f;
    public float MinimumRotationSpeed = 0f;
    public float MaximumRotationSpeed = 0f;
    public bool RandomStartingRotation = false;
    public float AnimatorSpeed = 40f;
    public bool LoopAnimation = false;
    public ShaderType Shader = ShaderType.NormalImmuneToDiffuseOffsets;
    public float AlphaFadeOutSpeed = 0f;
    public float StartingScale = 1f;
    public float TargetScale = 1f;
    public float ScaleChangeSpeed = 0f;
    /// <summary>
    /// Each further effect of one spawn waits this much longer before it shows.
    /// </summary>
    public float SecondsBetweenEachStart = 0f;
    public float GravityRate = 0f;
    public float HueShift = 0f;

    /// <summary>
    /// Reads one profile from its element; attributes that are missing keep their defaults.
    /// Returns null when the effect type is unknown.
    /// </summary>
    public static NonSimEffectSpawningProfile CreateFromXml( XmlElement Element )
    {
        NonSimEffectType type = NonSimEffectTypeData.ParseFromString( Element.ZenmevelGetAttributeAsString( "type", "None" ) );
        if ( type == NonSimEffectType.None || NonSimEffectTypeData.Lookup[(int)type] == null )
            return null;
        NonSimEffectSpawningProfile profile = new NonSimEffectSpawningProfile();
        profile.TypeData = NonSimEffectTypeData.Lookup[(int)type];
        profile.ShouldStayRelativeToEntity = Element.ZenmevelGetAttributeAsBool( "stay_relative_to_entity", false );
        profile.SecondsBetweenSpawns = ReadFloat( Element, "seconds_between_spawns", 0f );
        profile.MinimumToSpawn = Element.ZenmevelGetAttributeAsInt( "count_min", 1 );
        profile.MaximumToSpawn = Element.ZenmevelGetAttributeAsInt( "count_max", profile.MinimumToSpawn );
        profile.OffsetAboveForCenter = Element.ZenmevelGetAttributeAsInt( "offset_above", 0 );
        profile.Spread = Element.ZenmevelGetAttributeAsInt( "spread", 0 );
        profile.MinimumSpeed = ReadFloat( Element, "speed_min", 0f );
        profile.MaximumSpeed = ReadFloat( Element, "speed_max", profile.MinimumSpeed );
        profile.MinimumRotationSpeed = ReadFloat( Element, "rotation_speed_min", 0f );
        profile.MaximumRotationSpeed = ReadFloat( Element, "rotation_speed_max", profile.MinimumRotationSpeed );
        profile.RandomStartingRotation = Element.ZenmevelGetAttributeAsBool( "random_rotation", false );
        profile.AnimatorSpeed = ReadFloat( Element, "animator_speed", 40f );
        profile.LoopAnimation = Element.ZenmevelGetAttributeAsBool( "loop", false );
        string shader = Element.ZenmevelGetAttributeAsString( "shader", "" );
        if ( shader != "" )
            profile.Shader = (ShaderType)System.Enum.Parse( typeof( ShaderType ), shader, true );
        profile.AlphaFadeOutSpeed = ReadFloat( Element, "fade_out_speed", 0f );
        profile.StartingScale = ReadFloat( Element, "scale", 1f );
        profile.TargetScale = ReadFloat( Element, "target_scale", profile.StartingScale );
        profile.ScaleChangeSpeed = ReadFloat( Element, "scale_speed", 0f );
        profile.SecondsBetweenEachStart = ReadFloat( Element, "seconds_between_each_start", 0f );
        profile.GravityRate = ReadFloat( Element, "gravity", 0f );
        profile.HueShift = ReadFloat( Element, "hue_shift", 0f );
        return profile;
    }

    private static float ReadFloat( XmlElement Element, string AttributeName, float DefaultValue )
    {
        string value = Element.ZenmevelGetAttributeAsString( AttributeName, "" );
        if ( value == "" )
            return DefaultValue;
        return float.Parse( value, CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Effects that follow Entity, at no offset from it, facing along RelativeX, RelativeY.
    /// </summary>
    public void CreateEffect( GameEntity Entity, float RelativeX, float RelativeY, ref float SecondsSinceLastSpawn )
    {
        this.CreateEffect( Entity, ZenmevelPoint.ZeroZeroPoint, RelativeX, RelativeY, ref SecondsSinceLastSpawn );
    }

    /// <summary>
    /// Effects that follow Entity, at Offset from its centre, facing along RelativeX, RelativeY.
    /// </summary>
    public void CreateEffect( GameEntity Entity, ZenmevelPoint Offset, float RelativeX, float RelativeY, ref float SecondsSinceLastSpawn )
    {
        this.Spawn( Entity, Offset, RelativeX, RelativeY, ref SecondsSinceLastSpawn, true, false );
    }

    /// <summary>
    /// Effects that stay at Location, facing along RelativeX, RelativeY. With IsTiedToEntity the
    /// effects are marked as coming from Entity.
    /// </summary>
    public void CreateEffect( GameEntity Entity, ZenmevelPoint Location, float RelativeX, float RelativeY, ref float SecondsSinceLastSpawn, bool IsTiedToEntity )
    {
        this.Spawn( Entity, Location, RelativeX, RelativeY, ref SecondsSinceLastSpawn, false, IsTiedToEntity );
    }

    private void Spawn( GameEntity Entity, ZenmevelPoint Location, float RelativeX, float RelativeY, ref float SecondsSinceLastSpawn, bool FollowsEntity, bool IsTiedToEntity )
    {
        if ( this.TypeData == null || this.TypeData.ReferenceAnimator == null )
            return;
        if ( SecondsSinceLastSpawn < this.SecondsBetweenSpawns )
            return;
        SecondsSinceLastSpawn -= this.SecondsBetweenSpawns;

        MersenneTwister random = Configuration.PermanentRandom;
        float facing = 0f;
        if ( RelativeX != 0f || RelativeY != 0f )
            facing = (float)( System.Math.Atan2( RelativeX, -RelativeY ) * 180.0 / System.Math.PI );

        int count = random.NextWithInclusiveUpperBound( this.MinimumToSpawn, Mathf.Max( this.MinimumToSpawn, this.MaximumToSpawn ) );
        for ( int i = 0; i < count; i++ )
        {
            ZenmevelPoint point = Location;
            if ( this.Spread > 0 )
                point = ZenmevelPoint.Create( Location.X + random.NextWithInclusiveUpperBound( -this.Spread, this.Spread ),
                                              Location.Y + random.NextWithInclusiveUpperBound( -this.Spread, this.Spread ) );
            float speed = this.MaximumSpeed > this.MinimumSpeed ? random.NextFloat( this.MinimumSpeed, this.MaximumSpeed ) : this.MinimumSpeed;
            float direction = (float)( random.NextFloat( 360f ) * System.Math.PI / 180.0 );
            float rotationSpeed = this.MaximumRotationSpeed > this.MinimumRotationSpeed ? random.NextFloat( this.MinimumRotationSpeed, this.MaximumRotationSpeed ) : this.MinimumRotationSpeed;
            float rotation = this.RandomStartingRotation ? random.NextFloat( 360f ) : facing;

            NonSimEffect effect = NonSimEffect.Create( this.TypeData.Type, this.OffsetAboveForCenter, point,
                (float)System.Math.Cos( direction ) * speed, (float)System.Math.Sin( direction ) * speed, rotation, rotationSpeed,
                ColorMath.White, this.AnimatorSpeed, this.LoopAnimation, this.Shader, false, false,
                1f, 0f, this.AlphaFadeOutSpeed, 0f, 1f, this.SecondsBetweenEachStart * i,
                this.StartingScale, this.TargetScale, this.ScaleChangeSpeed, this.HueShift, this.GravityRate );
            if ( FollowsEntity && Entity != null )
            {
                effect.PositionedRelativeToEntity = Entity;
                effect.OffsetFromEntity = new Vector2( point.X, point.Y );
            }
            if ( ( IsTiedToEntity || FollowsEntity ) && Entity != null )
                effect.EmittingEntityID = Entity.PrimaryKeyID;

            switch ( this.TypeData.NonSimEffectLevel )
            {
                case NonSimEffectLevel.Background:
                    Game.Instance.NonSimEffectsBackground.Add( effect );
                    break;
                case NonSimEffectLevel.PreCentral:
                    Game.Instance.NonSimEffectsPreCentral.Add( effect );
                    break;
                default:
                    Game.Instance.NonSimEffectsPreForeground.Add( effect );
                    break;
            }
        }
    }
}
