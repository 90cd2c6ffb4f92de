/// <summary>
/// These are the standard giant bursts of particles that happen all at once when certain
/// big events occur in the game. This might be when an enemy blows up, when a player blows up,
/// when one of a player's ships gets volatized, and so on.
/// </summary>
public enum ParticlePattern {
    /// <summary>
    /// None is the "no pattern" value; Length counts the patterns and stays last.
    /// </summary>
    None,
    ObjectDustyExplosion,
    FireFlare,
    ExhaustSmoke,
    ExoDeath,
    ShotHit,
    BigGreenExplosiveHit,
    BigBlueExplosiveHit,
    MiddleBlueExplosiveHit,
    BigTraditionalExplosiveHit,
    VolatizerShotHit,
    DissolverShotHit,
    Shotgun,
    TileExplosion,
    ElectricalExplosion,

    Length
}
