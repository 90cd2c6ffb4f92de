using System.Reflection.Emit;

//auto-generated on 2016-10-02 22:51:19


/// <summary>
/// These should be cumulative up in the scene. ie, the lower number will end up behind the higher number, all things otehrwise equal.
/// </summary>
public enum DrawLayer : int {
	/// <summary>
	/// The numeric value is the stacking order: a higher value draws in front of a lower one when
	/// nothing else differs. Inserting a layer moves every layer above it.
	/// </summary>
	BottommostHiddenJunkUnsorted, // = 0
	SkyboxUnsorted, // = 1
	WorldMap_BelowFloorUnsorted, // = 2
	WorldMap_FloorUnsorted, // = 3
	WorldMap_FloorFogOfWar, // = 4
	WorldMap_HighlightsForObjects, // = 5
	WorldMap_LandBackgroundUnsorted, // = 6
	WorldMap_LandBackgroundHighlightsUnsorted, // = 7
	NonSimEffects_Background, // = 8
	WorldMap_MapTileFlags, // = 9
	WorldMap_GameEntities_TokensUnderlays, // = 10
	WorldMap_GameEntities_Tokens, // = 11
	WorldMap_GameEntities_TokensOverlays, // = 12
	WorldMap_GameEntities_UnitsUnderlays, // = 13
	NonSimEffects_PreCenterEntities, // = 14
	WorldMap_GameEntities_Units, // = 15
	WorldMap_GameEntities_UnitsOverlays, // = 16
	WorldMap_Doors, // = 17
	WorldMap_GameEntities_FakeUnderlays, // = 18
	WorldMap_GameEntities_Fake, // = 19
	NonSimEffects_PreCentralTileLayers, // = 20
	WorldMap_LargeDebris, // = 21
	WorldMap_CeilingLow, // = 22
	WorldMap_CeilingMiddle, // = 23
	WorldMap_CeilingHigh, // = 24
	WorldMap_CeilingHigher, // = 25
	WorldMap_CeilingHighest, // = 26
	WorldMap_FogOfWarHigh, // = 27
	WorldMap_MapTileWarningsHigh, // = 28
	WorldMap_NonSimText, // = 29
	CityMapLinksUnsorted, // = 30
	CityMapNodesUnsorted, // = 31
	Lighting, // = 32
	PreGUI_FreestandingStuffUnsorted, // = 33
	PreGUI_FreestandingStuffUnsorted2, // = 34
	GUI_LowestFreestandingStuff, // = 35
	CutsceneGraphicsUnsorted, // = 36
	LetterboxingLow, // = 37
	/// <summary>
	/// This entry marks a boundary, not a drawn layer. Sprite9 parts and vector batches are allowed
	/// only at this value and above.
	/// </summary>
	DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed, // = 38
	CutsceneGUIAndText, // = 39
	GUI_CentralScreenMessage, // = 40
	PreGUI_LowestWorldMapPopups, // = 41
	PreGUI_SystemModuleSelectorPopup, // = 42
	PreGUI_Popups, // = 43
	GUI_ServerDisplay, // = 44
	GUI_MessagesWindow, // = 45
	GUI_SubMainWindows, // = 46
	GUI_MainWindow_PopupUnderlays, // = 47
	GUI_MainWindowsUnsorted, // = 48
	DebugText, // = 49
	GUI_FloatingText, // = 50
	GUI_ExpandedDropdown, // = 51
	GUI_TooltipSpecial, // = 52
	GUI_TooltipWindows, // = 53
	GUI_ChatPopup, // = 54
	GUI_LesserPopups, // = 55
	GUI_LesserPopups2, // = 56
	GUI_LesserPopups3, // = 57
	GUI_MainPopupOnly, // = 58
	GUI_ConfirmPopups, // = 59
	MouseCursorOnly, // = 60
	/// <summary>
	/// Length is 61 and sizes any array kept per layer.
	/// </summary>
	Length, // = 61
	/// <summary>
	/// Other names for existing layers: the first layer drawn in screen space, and the layer for
	/// targeting overlays drawn on the background.
	/// </summary>
	FirstGUILayer = PreGUI_FreestandingStuffUnsorted,
	WorldMap_CallbackOverlays = WorldMap_MapTileFlags,
}
