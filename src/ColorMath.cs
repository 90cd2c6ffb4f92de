using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's named colours, the matching colour codes for text ("[#rrggbb]" switches the colour
/// of the text after it), and the health bar images.
/// </summary>
public static class ColorMath
{
    #region Named colours
    public static readonly Color White = FromARGB( 255, 255, 255, 255 );
    public static readonly Color AlmostWhite = FromARGB( 255, 240, 240, 240 );
    public static readonly Color Black = FromARGB( 255, 0, 0, 0 );
    public static readonly Color Transparent = FromARGB( 0, 0, 0, 0 );
    public static readonly Color Red = FromARGB( 255, 255, 0, 0 );
    public static readonly Color LightRed = FromARGB( 255, 255, 128, 128 );
    public static readonly Color Yellow = FromARGB( 255, 255, 255, 0 );
    public static readonly Color LightYellow = FromARGB( 255, 255, 255, 153 );
    public static readonly Color Gold = FromARGB( 255, 255, 215, 0 );
    public static readonly Color LightGreen = FromARGB( 255, 128, 255, 128 );
    public static readonly Color LeafGreen = FromARGB( 255, 92, 169, 4 );
    public static readonly Color DarkGreen = FromARGB( 255, 0, 100, 0 );
    public static readonly Color Blue = FromARGB( 255, 0, 0, 255 );
    public static readonly Color Brown = FromARGB( 255, 150, 100, 50 );
    /// <summary>Brown at alpha 0x80, half see-through.</summary>
    public static readonly Color A80Brown = FromARGB( 0x80, 150, 100, 50 );
    public static readonly Color LightGray = FromARGB( 255, 192, 192, 192 );
    public static readonly Color DarkGray = FromARGB( 255, 102, 102, 102 );
    public static readonly Color LessDarkGray = FromARGB( 255, 77, 77, 77 );
    public static readonly Color DarkerGray = FromARGB( 255, 51, 51, 51 );
    public static readonly Color DarkestGray = FromARGB( 255, 26, 26, 26 );
    /// <summary>Multiplied into what lies under the fog of war, halving its brightness.</summary>
    public static readonly Color FogOfWarGray = FromARGB( 255, 128, 128, 128 );
    /// <summary>The default colour of window and label text.</summary>
    public static readonly Color MenuTextColor = White;
    #endregion

    #region Colour codes for text
    public const string WhiteString = "[#ffffff]";
    public const string GrayString = "[#999999]";
    public const string LightRedString = "[#ff8080]";
    public const string LightGreenString = "[#80ff80]";
    // The part names' colours by rarity, from common (white) up.
    public const string RarityGreenString = "[#1eff00]";
    public const string RarityBlueString = "[#0070dd]";
    public const string RarityPurpleString = "[#a335ee]";
    public const string RarityOrangeString = "[#ff8000]";
    #endregion

    #region Colour maths
    /// <summary>A colour from 0-255 parts in the order alpha, red, green, blue.</summary>
    public static Color FromARGB( int Alpha, int Red, int Green, int Blue )
    {
        return new Color( Red / 255f, Green / 255f, Blue / 255f, Alpha / 255f );
    }

    /// <summary>The colour's red, green and blue with the given alpha (0 to 1).</summary>
    public static Color FromAlphaAndColor( Color Color, float Alpha )
    {
        return new Color( Color.r, Color.g, Color.b, Alpha );
    }

    /// <summary>
    /// Takes Offsets times Multiplier off the red, green and blue of Color, each kept within 0 to
    /// 1; alpha is kept.
    /// </summary>
    public static Color SubtractColors( Color Color, Color Offsets, float Multiplier )
    {
        return new Color( System.Math.Min( 1f, System.Math.Max( 0f, Color.r - Offsets.r * Multiplier ) ),
                          System.Math.Min( 1f, System.Math.Max( 0f, Color.g - Offsets.g * Multiplier ) ),
                          System.Math.Min( 1f, System.Math.Max( 0f, Color.b - Offsets.b * Multiplier ) ),
                          Color.a );
    }
    #endregion

    #region Health bars
    private const int HEALTH_BAR_WIDTH = GameEntity.HEALTH_BAR_SLICE_COUNT;
    private const int HEALTH_BAR_HEIGHT = 8;
    private static readonly Dictionary<int, GameImage> unitHealthBars = new Dictionary<int, GameImage>();
    private static readonly Dictionary<int, GameImage> buildingHealthBars = new Dictionary<int, GameImage>();

    /// <summary>
    /// A bar 64 slices wide: HealthSlices in green, then PredictedChangeSlices (the damage or
    /// healing an order would cause) in light yellow, the rest dark. Each pair is made once.
    /// </summary>
    public static GameImage GetUnitHealthBarTexture( int HealthSlices, int PredictedChangeSlices )
    {
        HealthSlices = System.Math.Max( 0, System.Math.Min( HealthSlices, HEALTH_BAR_WIDTH ) );
        PredictedChangeSlices = System.Math.Max( 0, System.Math.Min( PredictedChangeSlices, HEALTH_BAR_WIDTH - HealthSlices ) );
        return GetHealthBar( unitHealthBars, "Unit_" + HealthSlices + "_" + PredictedChangeSlices,
                             HealthSlices * ( HEALTH_BAR_WIDTH + 1 ) + PredictedChangeSlices, HealthSlices, PredictedChangeSlices );
    }

    /// <summary>A bar filled to Tenths tenths (0 to 10) in green, the rest dark.</summary>
    public static GameImage GetBuildingHealthBarTexture( int Tenths )
    {
        Tenths = System.Math.Max( 0, System.Math.Min( Tenths, 10 ) );
        return GetHealthBar( buildingHealthBars, "Building_" + Tenths, Tenths, Mathf.RoundToInt( Tenths * HEALTH_BAR_WIDTH / 10f ), 0 );
    }

    private static GameImage GetHealthBar( Dictionary<int, GameImage> Cache, string Name, int Key, int GreenColumns, int YellowColumns )
    {
        GameImage image;
        if ( !Cache.TryGetValue( Key, out image ) )
        {
            // Made in memory: no file is read for this name.
            image = new GameImage( "HealthBars/" + Name, true, CompressionType.None, TextureWrapMode.Clamp, true, false );
            Cache[Key] = image;
        }
        // Made again if the image's texture was unloaded.
        if ( image.Data.RootTexture == null )
        {
            Texture2D texture = new Texture2D( HEALTH_BAR_WIDTH, HEALTH_BAR_HEIGHT );
            texture.wrapMode = TextureWrapMode.Clamp;
            for ( int x = 0; x < HEALTH_BAR_WIDTH; x++ )
            {
                Color color = x < GreenColumns ? LightGreen : x < GreenColumns + YellowColumns ? LightYellow : DarkestGray;
                for ( int y = 0; y < HEALTH_BAR_HEIGHT; y++ )
                    texture.SetPixel( x, y, color );
            }
            texture.Apply();
            image.Data.RootTexture = texture;
        }
        return image;
    }
    #endregion
}
