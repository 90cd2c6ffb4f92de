
/// <summary>
/// Callback taking map, difficulty, commander, four exo types, and multiplayer and ironman flags;
/// returns a bool.
/// </summary>
public delegate bool StartNewWorldPopupInputDelegate( CityMapType MapType, GeneralDifficulty GeneralDifficulty, CommanderType CommanderType, GameEntityType FirstExoType, GameEntityType SecondExoType, GameEntityType ThirdExoType, GameEntityType FourthExoType, bool IsMultiplayer, bool IsIronman );
