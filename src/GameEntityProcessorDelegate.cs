/// <summary>
/// Callback that takes one GameEntity and returns nothing; any effect happens inside it.
/// </summary>
public delegate void GameEntityProcessorDelegate(GameEntity Entity);
