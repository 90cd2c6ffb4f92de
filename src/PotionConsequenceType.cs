
/// <summary>
/// Outcomes a potion can cause, from helping the exo to harming it, affecting bots in sensor range,
/// or strengthening bots level-wide. Values are implicit from None = 0 to Explode = 27, so Length
/// is 28, and adding any member before Length raises it.
/// </summary>
public enum PotionConsequenceType {
    None,

    OpenAllDoorsInLevel,
    AddLotsOfStealthToExo,
    AddLotsOfAttackPowerToExo,
    AddLotsOfHealthToExo,
    AddLotsOfDamageResistanceToExo,
    AddLotsOfAttackRangeToExo,
    AddLotsOfSensorRangeToExo,
    HealExo,
    ResupplyExo,
    RestoreHackingPointsToExo,
    RepairSystemDamageOnExo,

    DisableMovementOfBotsInSensorRange,
    DisableAttackOfBotsInSensorRange,
    DestroyAllTrapsInSensorRange,
    BerserkAllBotsInSensorRange,

    RemoveAllAmmoFromRandomExoWeapon,
    DisableRandomExoSystem,

    DrainAllHackingPointsFromExo,
    DrainAllStealthPointsFromExo,

    AllBotsInSensorRangeGainExtraActionPerTurn,
    AllFlavorObjejctsInSensorRangeExplode,
    MakeAllBotsInSensorRangeInvisible,

    KillExo,
    AlertAllBotsInLevel,
    AddLotsOfAttackPowerToAllBotsInLevel,
    AddLotsOfAttackRangeToAllBotsInLevel,
    Explode,

    Length
}
