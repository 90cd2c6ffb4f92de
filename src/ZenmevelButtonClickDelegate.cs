/// <summary>
/// Click callback whose flag is true when the right button clicked.
/// </summary>
public delegate void ZenmevelButtonClickDelegate( bool WasRightClick );
