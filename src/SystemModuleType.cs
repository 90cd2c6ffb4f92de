/// <summary>
/// Lists system module kinds, most of them in numbered tiers such as LaserScope through
/// LaserScope4. Values are implicit from None = 0 to Capacitor4 = 124. Each member's integer
/// depends on everything declared before it, while the #region only groups lines.
/// </summary>
public enum SystemModuleType {
    None,

    #region Bots
    /// <summary>
    /// The base tiers of eleven families, plus one placeholder, take values 1 to 12. Their higher
    /// tiers come later, so LaserScope is 10 but LaserScope2 is 24.
    /// </summary>
    AuxiliaryMultiStorage, SplitterMirrorArray, StealthGenerator, AuxiliaryReactor, Deprecated_DoNotReuse_1, AblativeFieldEmitter,
    AuxiliaryShieldGenerator, HardenedFieldEmitter, NanoMistEmitter, LaserScope, Scanner, SlaveReactor,

    AuxiliaryMultiStorage2, AuxiliaryMultiStorage3,
    AblativeFieldEmitter2, AblativeFieldEmitter3, AblativeFieldEmitter4,
    AuxiliaryShieldGenerator2,AuxiliaryShieldGenerator3,AuxiliaryShieldGenerator4,
    HardenedFieldEmitter2, HardenedFieldEmitter3, HardenedFieldEmitter4,
    LaserScope2, LaserScope3, LaserScope4,
    NanoMistEmitter2,NanoMistEmitter3,NanoMistEmitter4,
    Scanner2, Scanner3, Scanner4,
    SplitterMirrorArray2, SplitterMirrorArray3, SplitterMirrorArray4,
    StealthGenerator2, StealthGenerator3, StealthGenerator4,
    /// <summary>
    /// Four placeholders hold 39 to 42, so AuxiliaryReactor2 stays at 43; removing them would lower
    /// every later value by four.
    /// </summary>
    Deprecated_DoNotReuse_2, Deprecated_DoNotReuse_3, Deprecated_DoNotReuse_4, Deprecated_DoNotReuse_5,
    AuxiliaryReactor2,AuxiliaryReactor3,AuxiliaryReactor4,AuxiliaryReactor5,
    SlaveReactor2,SlaveReactor3,SlaveReactor4,SlaveReactor5,

    Hacker, Hacker2, Hacker3, Hacker4,
    PowerAdapter, PowerAdapter2, PowerAdapter3, PowerAdapter4,

    AuxiliaryMagazine, AuxiliaryMagazine2, AuxiliaryMagazine3, AuxiliaryMagazine4,
    AuxiliaryEnergyCell, AuxiliaryEnergyCell2, AuxiliaryEnergyCell3, AuxiliaryEnergyCell4,

    NanoRifledBarrel, NanoRifledBarrel2,NanoRifledBarrel3,NanoRifledBarrel4,
    PulseOvercharger, PulseOvercharger2,PulseOvercharger3,PulseOvercharger4,PulseOvercharger5,
    ShieldOvercharger, ShieldOvercharger2,ShieldOvercharger3,ShieldOvercharger4,
    ThrusterOvercharger, ThrusterOvercharger2,ThrusterOvercharger3,ThrusterOvercharger4,

    /// <summary>
    /// PowerAmplifier tiers (85 to 87) sit between EmitterMatrix (84) and EmitterMatrix2 (88), so a
    /// tier cannot be found by adding to the base value.
    /// </summary>
    EmitterMatrix, PowerAmplifier, PowerAmplifier2, PowerAmplifier3,
    EmitterMatrix2, EmitterMatrix3,EmitterMatrix4,
    MagneticContainmentChamber, MagneticContainmentChamber2,MagneticContainmentChamber3,MagneticContainmentChamber4,MagneticContainmentChamber5,
    AuxiliaryCoolantTank, AuxiliaryCoolantTank2,AuxiliaryCoolantTank3,AuxiliaryCoolantTank4,
    CpuOvercharger, CpuOvercharger2,CpuOvercharger3,
    GeneralOvercharger, GeneralOvercharger2, GeneralOvercharger3,
    HoverThruster, HoverThruster2, HoverThruster3,

    Virus, Virus2, Virus3,
    OverloadCircuit, OverloadCircuit2, OverloadCircuit3,

    /// <summary>
    /// PlayerTurret has two tiers (115 and 116); Minelayer tiers follow directly at 117 to 120.
    /// </summary>
    PlayerTurret, PlayerTurret2, Minelayer, Minelayer2, Minelayer3, Minelayer4,
    Capacitor, Capacitor2, Capacitor3, Capacitor4,
    #endregion

    /// <summary>
    /// Equals 125, the member count including None and the five placeholders.
    /// </summary>
    Length
}
