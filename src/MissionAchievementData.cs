/*
 * Tallies per-mission facts about exo actions, deaths, switching, boss kills, stealth, weapon use
 * and kills by various means, and awards end-of-mission achievements from them. Clear resets the
 * tallies, SerializeTo writes all fourteen fields, and DeserializeFrom reads them back in the same
 * order, skipping fields that the saved world version predates.
 * CheckForAchievementsFromThisMission reads only the switch, boss, cryopod, stealth and
 * standard-weapon tallies, combined with the mission type.
 */
using System;

public class MissionAchievementData {
  public bool HasAnyExoActionHappenedThisMission;
  public bool HasAnyExoDiedThisMission;
  public bool HasExoBeenSwitchedThisMission;
  public int NumberOfBossesKilledWithPistol;
  public int NumberOfBossesKilledWithNonPistol;
  public int NumberOfBotsKilledByVirusedBots;
  public int NumberOfStealthedHacksSinceStartOfLastStealth;
  public bool HasStealthBeenUsedThisMission;
  public bool HasStandardExoWeaponBeenUsedThisMission;
  public int NumberOfEnemiesKilledByMines;
  public int NumberOfEnemiesKilledBySentries;
  public int NumberOfEnemiesKilledByOverload;
  public int NumberOfEnemiesVirused;
  public int NumberOfCryopodsDestroyed;

  public MissionAchievementData() {
    Clear();
  }
  public void Clear() {
    this.HasAnyExoActionHappenedThisMission = false;
    this.HasAnyExoDiedThisMission = false;
    this.HasExoBeenSwitchedThisMission = false;
    this.NumberOfBossesKilledWithPistol = 0;
    this.NumberOfBossesKilledWithNonPistol = 0;
    this.NumberOfBotsKilledByVirusedBots = 0;
    this.NumberOfStealthedHacksSinceStartOfLastStealth = 0;
    this.HasStealthBeenUsedThisMission = false;
    this.HasStandardExoWeaponBeenUsedThisMission = false;
    this.NumberOfEnemiesKilledByMines = 0;
    this.NumberOfEnemiesKilledBySentries = 0;
    this.NumberOfEnemiesKilledByOverload = 0;
    this.NumberOfEnemiesVirused = 0;
    this.NumberOfCryopodsDestroyed = 0;
  }

  /// <summary>
  /// Field order here is the save and network format, and DeserializeFrom must read in the same
  /// order. A world saved before a new field existed can only be read with a version check like the
  /// two in DeserializeFrom.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
    Buffer.AddItem( this.HasAnyExoActionHappenedThisMission );
    Buffer.AddItem( this.HasAnyExoDiedThisMission );
    Buffer.AddItem( this.HasExoBeenSwitchedThisMission );
    Buffer.AddItem( this.NumberOfBossesKilledWithPistol );
    Buffer.AddItem( this.NumberOfBossesKilledWithNonPistol );
    Buffer.AddItem( this.NumberOfBotsKilledByVirusedBots );
    Buffer.AddItem( this.NumberOfStealthedHacksSinceStartOfLastStealth );
    Buffer.AddItem( this.HasStealthBeenUsedThisMission );
    Buffer.AddItem( this.HasStandardExoWeaponBeenUsedThisMission );
    Buffer.AddItem( this.NumberOfEnemiesKilledByMines );
    Buffer.AddItem( this.NumberOfEnemiesKilledBySentries );
    Buffer.AddItem( this.NumberOfEnemiesKilledByOverload );
    Buffer.AddItem( this.NumberOfEnemiesVirused );
    Buffer.AddItem( this.NumberOfCryopodsDestroyed );
  }

  public static MissionAchievementData DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
    // Starting from a cleared instance means any field skipped for an older version keeps false or
    // zero.
    MissionAchievementData toReturn = new MissionAchievementData();
    // Worlds saved before Version10_ExoActions lack this bool, so for them the first read is
    // HasAnyExoDiedThisMission.
    if ( DeserializingWorldVersion >= WorldSerializationVersion.Version10_ExoActions )
      toReturn.HasAnyExoActionHappenedThisMission = InputBuffer.ReadBool();
    toReturn.HasAnyExoDiedThisMission = InputBuffer.ReadBool();
    toReturn.HasExoBeenSwitchedThisMission = InputBuffer.ReadBool();
    toReturn.NumberOfBossesKilledWithPistol = InputBuffer.ReadInt32();
    toReturn.NumberOfBossesKilledWithNonPistol = InputBuffer.ReadInt32();
    toReturn.NumberOfBotsKilledByVirusedBots = InputBuffer.ReadInt32();
    toReturn.NumberOfStealthedHacksSinceStartOfLastStealth = InputBuffer.ReadInt32();
    toReturn.HasStealthBeenUsedThisMission = InputBuffer.ReadBool();
    toReturn.HasStandardExoWeaponBeenUsedThisMission = InputBuffer.ReadBool();
    toReturn.NumberOfEnemiesKilledByMines = InputBuffer.ReadInt32();
    toReturn.NumberOfEnemiesKilledBySentries = InputBuffer.ReadInt32();
    toReturn.NumberOfEnemiesKilledByOverload = InputBuffer.ReadInt32();
    toReturn.NumberOfEnemiesVirused = InputBuffer.ReadInt32();
    // For worlds older than Version11_NonExoTwoWeapons the cryopod count stays 0, so a hostage
    // mission loaded from such a save counts as having lost no cryopod.
    if ( DeserializingWorldVersion >= WorldSerializationVersion.Version11_NonExoTwoWeapons )
      toReturn.NumberOfCryopodsDestroyed = InputBuffer.ReadInt32();
    return toReturn;
  }

  /// <summary>
  /// Each achievement below is judged on its own, so one call can mark several complete, each at
  /// the current difficulty.
  /// </summary>
  public void CheckForAchievementsFromThisMission( CityMapNodeType MissionType ) {
    //achievement for "win mission with only exo"
    if ( !this.HasExoBeenSwitchedThisMission ) {
      // This achievement needs a local exo entity and is skipped without one; when granted, it is
      // recorded against that exo's type.
      GameEntity exo = World.Instance.GetLocalExoEntity();
      if ( exo != null )
        Achievement.ImmediatelyMarkComplete( AchievementBaseType.WinMissionWithOnlyExo, exo.TypeData.Type, World.Instance.Difficulty.Difficulty );
    }

    //"mission with only pistol"
    if ( MissionType == CityMapNodeType.Assassination ) { //just assassination missions are allowed to count
      // Needs at least one pistol boss kill and no other boss kill: 2 and 0 qualifies, while 2 and
      // 1 and 0 and 0 do not.
      if ( this.NumberOfBossesKilledWithPistol > 0 && this.NumberOfBossesKilledWithNonPistol <= 0 )
        Achievement.ImmediatelyMarkComplete( AchievementBaseType.DoAllAssassinationsInMissionWithPistol, World.Instance.Difficulty.Difficulty );
    }

    //"win hostage mission without losing any hostages"
    if ( MissionType == CityMapNodeType.HostageRescue ) { //just hostage rescue missions are allowed to count
      // Zero destroyed cryopods qualifies, and any destruction during a hostage rescue forfeits
      // it.
      if ( this.NumberOfCryopodsDestroyed <= 0 )
        Achievement.ImmediatelyMarkComplete( AchievementBaseType.WinHostageMissionWithoutLosingACryopod, World.Instance.Difficulty.Difficulty );
    }

    //"win mission without using stealth"
    if ( !this.HasStealthBeenUsedThisMission ) { //doesn't matter what Mission type, legit for all
      // Both flags start false after Clear, so these pass unless something set them during the
      // mission.
      Achievement.ImmediatelyMarkComplete( AchievementBaseType.WinMissionWithoutUsingStealth, World.Instance.Difficulty.Difficulty );
    }

    //"win mission without using standard weapon"
    if ( !this.HasStandardExoWeaponBeenUsedThisMission ) { //doesn't matter what Mission type, legit for all
      Achievement.ImmediatelyMarkComplete( AchievementBaseType.WinMissionWithoutUsingStandardWeapon, World.Instance.Difficulty.Difficulty );
    }
  }
}
