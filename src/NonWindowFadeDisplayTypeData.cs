using UnityEngine;

/// <summary>
/// Fades in text and panels that are drawn outside any window: each kind starts invisible when it
/// begins to be drawn and fades in while it keeps being drawn frame after frame.
/// </summary>
public class NonWindowFadeDisplayTypeData
{
    public NonWindowFadeDisplayType Type;
    public float CurrentAlpha = 0f;
    /// <summary>
    /// Alpha gained per second while the kind is drawn.
    /// </summary>
    public float FadeInPerSecond = 4f;
    private int lastDrawCycle = -1;

    public static NonWindowFadeDisplayTypeData[] Lookup = new NonWindowFadeDisplayTypeData[(int)NonWindowFadeDisplayType.Length];
    private static int drawCycle = 0;

    public NonWindowFadeDisplayTypeData( NonWindowFadeDisplayType Type )
    {
        this.Type = Type;
    }

    public static void Initialize()
    {
        for ( NonWindowFadeDisplayType type = (NonWindowFadeDisplayType)0; type < NonWindowFadeDisplayType.Length; type++ )
            Lookup[(int)type] = new NonWindowFadeDisplayTypeData( type );
    }

    public static void IncrementDrawCycle()
    {
        drawCycle++;
    }

    /// <summary>
    /// A kind drawn in the last draw cycle fades in; one that was not drawn drops back to
    /// invisible.
    /// </summary>
    public static void UpdateAllNonSim()
    {
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            NonWindowFadeDisplayTypeData data = Lookup[i];
            if ( data == null )
                continue;
            if ( data.lastDrawCycle >= drawCycle - 1 )
                data.CurrentAlpha = System.Math.Min( 1f, data.CurrentAlpha + data.FadeInPerSecond * Game.Instance.GameDeltaTime );
            else
                data.CurrentAlpha = 0f;
        }
    }

    /// <summary>
    /// Marks the kind as drawn this cycle and returns the colour with its current alpha applied.
    /// </summary>
    public static Color Fade( NonWindowFadeDisplayType Type, Color Color )
    {
        NonWindowFadeDisplayTypeData data = Lookup[(int)Type];
        if ( data == null )
            return Color;
        data.lastDrawCycle = drawCycle;
        return ColorMath.FromAlphaAndColor( Color, Color.a * data.CurrentAlpha );
    }
}
