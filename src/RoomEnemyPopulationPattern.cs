/// <summary>
/// Room enemy population patterns; OnBotSpots is 1, and Length is 2.
/// </summary>
public enum RoomEnemyPopulationPattern {
    None,

    OnBotSpots,

    Length
}
