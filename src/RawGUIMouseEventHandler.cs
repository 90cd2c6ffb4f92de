
/// <summary>
/// This delegate is meant to respond to the Mouse events of the GUI, in their raw form, for odd scenarios (like highlighting a grid tile when dragging.)
/// </summary>
public delegate bool RawGUIMouseEventHandler( ZenmevelMouseInput MouseInput );
