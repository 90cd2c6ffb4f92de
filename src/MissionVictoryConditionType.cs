
/// <summary>
/// Ways a mission can be won: by destroying a target, by saving hostages, or by standing next to a
/// named object. Values run from 1 to 16 after None, and Length is 17.
/// </summary>
public enum MissionVictoryConditionType {
    None,

    ReactorDestroyed,
    AllEnemiesDestroyed,
    InvincibleRobotControlComputerDestroyed,

    AllBossesDestroyed,
    StandingNextToArmory,
    StandingNextToConstructionVehicle,
    RobotCommandComputerDestroyed,
    StandingNextToPartsFabricator,
    StandingNextToScienceStation,
    HostagesSaved,
    RobotFabricationMachineDestroyed,
    StandingNextToShieldworks,
    StandingNextToReactorFabricator,
    StandingNextToPropulsionLab,
    LargeFuelDepotTankDestroyed,
    StandingNextToBahamutDevice,

    Length
}
