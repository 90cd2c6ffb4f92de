using System;

/// <summary>
/// Per-campaign progress flags used to decide campaign-wide achievements. They persist with the
/// world save and over the network.
/// </summary>
public class CampaignAchievementData
{
    public bool HasHQEverTakenDamage;
    public bool HasAnyExoDiedThisCampaign;
    public int NumberOfDoorsHacked;

    public CampaignAchievementData()
    {
        Clear();
    }

    public void Clear()
    {
        HasHQEverTakenDamage = false;
        HasAnyExoDiedThisCampaign = false;
        NumberOfDoorsHacked = 0;
    }

    /// <summary>
    /// The field order must match DeserializeFrom exactly: bool, bool, Int32. The two flags are not
    /// used here.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer.AddItem(this.HasHQEverTakenDamage)
              .AddItem(this.HasAnyExoDiedThisCampaign)
              .AddItem(this.NumberOfDoorsHacked);
    }
    public static CampaignAchievementData DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        CampaignAchievementData Result = new CampaignAchievementData();
        Result.HasHQEverTakenDamage = InputBuffer.ReadBool();
        Result.HasAnyExoDiedThisCampaign = InputBuffer.ReadBool();
        Result.NumberOfDoorsHacked = InputBuffer.ReadInt32();
        return Result;
    }
}
