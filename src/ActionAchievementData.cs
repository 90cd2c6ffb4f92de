/*
 * Records what one action did, for achievement checks: whether it was fired by the exo, whether
 * the exo died from it, and how many enemies it killed in total and through two kinds of
 * explosion. Clear zeroes the record, SerializeTo and DeserializeFrom carry it through a buffer,
 * and CheckForAchievementsFromThisAction turns the total kill count into achievements.
 */
using System;

public class ActionAchievementData {
  public bool FiredByExo;
  public bool ExoDiedAsAResult;
  public int NumberOfEnemiesKilled;
  public int NumberOfEnemiesKilledByFuelTankExplosion;
  public int NumberOfEnemiesKilledByExplosiveRunesExplosions;

  public ActionAchievementData() {
    Clear();
  }
  public void Clear() {
    this.FiredByExo = false;
    this.ExoDiedAsAResult = false;
    this.NumberOfEnemiesKilled = 0;
    this.NumberOfEnemiesKilledByFuelTankExplosion = 0;
    this.NumberOfEnemiesKilledByExplosiveRunesExplosions = 0;
  }

  /// <summary>
  /// Writes the five fields in declaration order. DeserializeFrom reads them back in that same
  /// order, so adding or moving a field means changing both together.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
    Buffer.AddItem( this.FiredByExo );
    Buffer.AddItem( this.ExoDiedAsAResult );
    Buffer.AddItem( this.NumberOfEnemiesKilled );
    Buffer.AddItem( this.NumberOfEnemiesKilledByFuelTankExplosion );
    Buffer.AddItem( this.NumberOfEnemiesKilledByExplosiveRunesExplosions );
  }

  public static ActionAchievementData DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
    // Object initializer members are evaluated top to bottom, so the reads take values off the
    // buffer in the order SerializeTo wrote them.
    return new ActionAchievementData() {
      FiredByExo = InputBuffer.ReadBool(),
      ExoDiedAsAResult = InputBuffer.ReadBool(),
      NumberOfEnemiesKilled = InputBuffer.ReadInt32(),
      NumberOfEnemiesKilledByFuelTankExplosion = InputBuffer.ReadInt32(),
      NumberOfEnemiesKilledByExplosiveRunesExplosions = InputBuffer.ReadInt32()
    };
  }

  /// <summary>
  /// The thresholds are strict: 20 kills earns nothing, 21 earns the first, 51 earns the first two,
  /// and 101 earns all three, each at the current difficulty.
  /// </summary>
  public void CheckForAchievementsFromThisAction() {
    if ( this.NumberOfEnemiesKilled > 20 )
      Achievement.ImmediatelyMarkComplete( AchievementBaseType.Destroy20BotsInOneAction, World.Instance.Difficulty.Difficulty );
    if ( this.NumberOfEnemiesKilled > 50 )
      Achievement.ImmediatelyMarkComplete( AchievementBaseType.Destroy50BotsInOneAction, World.Instance.Difficulty.Difficulty );
    if ( this.NumberOfEnemiesKilled > 100 )
      Achievement.ImmediatelyMarkComplete( AchievementBaseType.Destroy100BotsInOneAction, World.Instance.Difficulty.Difficulty );
  }
}
