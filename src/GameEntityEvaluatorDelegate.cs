/// <summary>
/// Callback that takes one GameEntity and returns a bool about it.
/// </summary>
public delegate bool GameEntityEvaluatorDelegate(GameEntity Entity);
