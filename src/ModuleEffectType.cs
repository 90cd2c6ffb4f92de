/// <summary>
/// Kinds of effect a system module can apply, from stat increases to area-of-effect shapes and
/// disabled movement or attack. The #region lines only group code for folding and leave values
/// unchanged. Values are implicit and sequential from None = 0 to
/// RobotOnly_InvisibleMoreThanXDistanceFromExo = 35.
/// </summary>
public enum ModuleEffectType {
    None,

    #region IncreaseAmmoCapacity
    IncreaseAmmoCapacity,
    #endregion

    #region IncreaseAreaOfEffect
    IncreaseAreaOfEffect,
    #endregion

    #region IncreaseMaxStoredStealthTurns
    IncreaseMaxStoredStealthTurns,
    #endregion

    /// <summary>
    /// The Deprecated_DoNotReuse members hold values 4, 5, 10 and 31; removing one would shift
    /// every later member, for example IncreaseAttackRange from 6 down to 5.
    /// </summary>
    Deprecated_DoNotReuse_1,

    Deprecated_DoNotReuse_3,

    #region IncreaseAttackRange
    IncreaseAttackRange,
    #endregion

    #region IncreaseSensorRange
    IncreaseSensorRange,
    #endregion

    #region IncreaseMaxHealth
    IncreaseMaxHealth,
    #endregion

    #region IncreaseAutohealPerTurn
    IncreaseAutohealPerTurn,
    #endregion

    Deprecated_DoNotReuse_2,

    #region IncreaseDamageReduction
    IncreaseDamageReduction,
    #endregion

    #region IncreaseAttackPower
    IncreaseAttackPower,
    #endregion

    #region IncreaseMaxHackingPoints
    IncreaseMaxHackingPoints,
    #endregion

    #region Others min
    ReducesSystemPowerUsage,
    IncreaseAttackPower_ExoWide,
    IncreaseAllShieldStats_ExoWide,
    IncreaseAllPropulsionStats_ExoWide,
    IncreasePowerGeneration,
    IncreaseAllComputerStats_ExoWide,
    IncreaseTrapAvoidanceLevel,
    IncreaseVirusLevel,
    IncreaseSelfDestructionLevel,
    #endregion

    #region AOEType
    /// <summary>
    /// The three AOEType members are contiguous, 23 to 25.
    /// </summary>
    AOEType_Diagonal,
    AOEType_Line,
    AOEType_Radial,
    #endregion

    #region Ship Specific stuff
    IncreaseMaxSentryTurretPoints,
    IncreaseMaxMineLayerPoints,
    #endregion

    MissesEveryXShots,

    RobotOnly_ExtraActions,

    IncreaseAlertCausingRange,

    Deprecated_DoNotReuse_4,

    IncreaseAttackPowerCumulative,

    MovementDisabled,
    AttackDisabled,
    RobotOnly_InvisibleMoreThanXDistanceFromExo,

    /// <summary>
    /// Equals 36, the member count including None and the four Deprecated_DoNotReuse slots.
    /// </summary>
    Length
}
