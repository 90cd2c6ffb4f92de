/*
 * Tracks per-campaign conditions: whether the HQ took damage, whether any exo died, and how many
 * doors were hacked. Once a campaign is won, it combines these with the world's difficulty,
 * commander, ironman setting and exo pods to report achievements through
 * Achievement.ImmediatelyMarkComplete. The two flags and the counter are saved and restored by
 * SerializeTo and DeserializeFrom in a fixed order.
 */
using System;

public class CampaignAchievementData
{
    public bool HasHQEverTakenDamage;
    public bool HasAnyExoDiedThisCampaign;
    public int NumberOfDoorsHacked;

    public CampaignAchievementData()
    {
        // A new instance starts with both flags false and zero doors hacked.
        Clear();
    }

    public void Clear()
    {
        HasHQEverTakenDamage = false;
        HasAnyExoDiedThisCampaign = false;
        NumberOfDoorsHacked = 0;
    }

    /// <summary>
    /// On a won campaign: every campaign achievement that the world's difficulty, commander,
    /// ironman setting, these flags and the exos earn.
    /// </summary>
    public void CheckForAchievementsFromThisCampaign()
    {
        World world = World.Instance;
        GeneralDifficulty difficulty = world.Difficulty.Difficulty;
        // WinCampaign and the commander variant are reported on every call; the other reports
        // depend on the ironman setting, the flags and the exos.
        Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaign, difficulty);
        Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaignWithCommander, world.CommanderData.Type, difficulty);
        if (world.IsIronman)
            Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaignOnIronman, difficulty);
        if (!HasHQEverTakenDamage)
            Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaignWithoutTakingHQDamage, difficulty);
        if (!HasAnyExoDiedThisCampaign)
            Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaignWithoutLosingAnyExos, difficulty);

        // Only the first chassis of a category upgrades, into its epic version, so the epic
        // version stands for the category.
        bool hasEpicExo = false, allOfOneCategory = true;
        GameEntityType firstCategory = GameEntityType.None;
        for (int i = 0; i < world.AllExoPods.Count; i++)
        {
            GameEntityTypeData chassis = world.AllExoPods[i].ChassisTypeData;
            // A chassis that upgrades into nothing counts as epic.
            if (chassis.UpgradesIntoType == GameEntityType.None)
                hasEpicExo = true;
            // Each exo maps to the epic type of its category: a base chassis maps to the type it
            // upgrades into, and an epic chassis maps to itself. A base chassis and an epic
            // chassis of the same category therefore compare equal.
            GameEntityType category = chassis.UpgradesIntoType == GameEntityType.None ? chassis.Type : chassis.UpgradesIntoType;
            if (i == 0)
                firstCategory = category;
            else if (category != firstCategory)
                allOfOneCategory = false;
        }
        if (!hasEpicExo)
            Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaignWithoutEpicExos, difficulty);
        // With no exo pods, firstCategory stays None, so the only-exo report is skipped; the
        // no-epic report is still made because hasEpicExo stays false.
        if (allOfOneCategory && firstCategory != GameEntityType.None)
            Achievement.ImmediatelyMarkComplete(AchievementBaseType.WinCampaignWithOnlyExoType, firstCategory, difficulty);
    }

    /// <summary>
    /// The field order must match DeserializeFrom exactly: bool, bool, Int32.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer.AddItem(this.HasHQEverTakenDamage)
              .AddItem(this.HasAnyExoDiedThisCampaign)
              .AddItem(this.NumberOfDoorsHacked);
    }
    public static CampaignAchievementData DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        // Fields are read in the same order that SerializeTo writes them.
        CampaignAchievementData Result = new CampaignAchievementData();
        Result.HasHQEverTakenDamage = InputBuffer.ReadBool();
        Result.HasAnyExoDiedThisCampaign = InputBuffer.ReadBool();
        Result.NumberOfDoorsHacked = InputBuffer.ReadInt32();
        return Result;
    }
}
