/// <summary>
/// Tips or briefings that can be opted out of; Length is 7.
/// </summary>
public enum OptOutType {
    None,
    CityMapHotTips,
    IndividualMissionHotTips,
    CustomizationAndLootHotTips,
    BriefingGameStart,
    StartNewWorldHotTips,
    FinalMissionHotTips,
    Length
}
