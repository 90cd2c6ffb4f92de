/// <summary>
/// Non-sim visual effect kinds; Length is 13, counting None through Electricity.
/// </summary>
public enum NonSimEffectType {
    None,

    Fire,

    ExplosionDustyNoExplosion,
    SmallExplosion,
    
    SmallExplosionGreen,
    SmallExplosionBlue,

    ExhaustSmoke,

    DeathExplosion,

    ShotHit,

    VolatizerBurst,


    Shotgun,

    PlasmaBurst,

    Electricity,

    Length
}
