/// <summary>
/// Non-window fading display kinds; MessageNPC is 0, and Length is 9.
/// </summary>
public enum NonWindowFadeDisplayType {
    MessageNPC,
    MessageDeadCharacter,
    MessageFoundBag,
    MessageEntrance,
    DebugText,
    EscapeMenuPlayerStats,
    MainMenuDefaultControls,
    DialogueNPC,
    TextInterjection,

    Length
}
