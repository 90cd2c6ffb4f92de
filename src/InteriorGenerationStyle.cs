
/// <summary>
/// Picks the generation style for an interior map. Values are implicit and run from None = 0 to
/// Mission_Bahamut = 43 in declaration order. Mission_ styles are mixed with the others (Town is
/// 25, between Mission_RobotCommand at 24 and Mission_Blockade at 29), so no single range check
/// picks out only them. BlockadeMission (3) and Mission_Blockade (29) are separate members.
/// </summary>
public enum InteriorGenerationStyle {
    None,
    EvilRoom,
    BasicMission,
    BlockadeMission,
    Basement,
    SwitchRoom,
    InteriorNPCRescue,
    InteriorLavaEscape,
    InteriorJourneyToPerfection,
    InteriorForAnachronism,
    LieutenantClimbingRoom,
    WindyMap,
    WindyMapWithSpokes,
    WindyMapFatAndOpen,
    Cavernous,
    WormTunnels,
    Mission_OfficeBuilding,
    Mission_Hacker,
    Mission_Firefight,
    Mission_Armory,
    Mission_Salvage,
    Mission_Overdrive,
    Xes,
    Mission_Outrun,
    Mission_RobotCommand,
    Town,
    InverseTown,
    CrazyOverlap,
    Ringland,
    Mission_Blockade,
    Mission_Defense,
    Mission_PartsFabricator,
    WildernessClusters,
    Mission_ScienceLab,
    Mission_TrainingGround,
    Mission_Destruction,
    Mission_Hostage,
    Mission_ReactorFab,
    Mission_Shieldworks,
    Mission_PropulsionLab,
    Mission_Assassination,
    Mission_Factory,
    Mission_FuelDepot,
    Mission_Bahamut,

    /// <summary>
    /// Equals 44, the number of styles including None; new styles go above it so it stays the
    /// count.
    /// </summary>
    Length
}
