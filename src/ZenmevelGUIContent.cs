using System;

/// <summary>
/// What a button set draws for one item: its text, an optional text at its right end and an optional image. Instances come from a
/// small ring of reused objects, so a caller fills one and hands it over at once rather than
/// keeping it.
/// </summary>
public class ZenmevelGUIContent
{
    private const int POOL_SIZE = 256;
    private static readonly ZenmevelGUIContent[] pool = new ZenmevelGUIContent[POOL_SIZE];
    private static int nextPoolIndex = 0;

    public string Text = "";
    /// <summary>
    /// Drawn at the right end of the item.
    /// </summary>
    public string SecondaryText = "";
    public IGameImage Image = null;

    private ZenmevelGUIContent()
    {
    }

    /// <summary>
    /// Returns a cleared instance from the ring.
    /// </summary>
    public static ZenmevelGUIContent GetNextFree()
    {
        ZenmevelGUIContent content = pool[nextPoolIndex];
        if ( content == null )
            content = pool[nextPoolIndex] = new ZenmevelGUIContent();
        nextPoolIndex = ( nextPoolIndex + 1 ) % POOL_SIZE;
        content.Text = "";
        content.SecondaryText = "";
        content.Image = null;
        return content;
    }
}
