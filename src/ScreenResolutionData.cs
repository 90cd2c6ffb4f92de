using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One full-screen size that the display offers, for the settings window's resolution dropdown.
/// </summary>
public class ScreenResolutionData
{
    public static readonly List<ScreenResolutionData> List = new List<ScreenResolutionData>();

    public int Width;
    public int Height;
    public string Name;

    private ScreenResolutionData( int Width, int Height )
    {
        this.Width = Width;
        this.Height = Height;
        this.Name = Width + "x" + Height;
    }

    /// <summary>
    /// Fills List from the display's resolutions, one entry per size (the engine lists each size
    /// once per refresh rate).
    /// </summary>
    public static void Initialize()
    {
        List.Clear();
        Resolution[] resolutions = Screen.resolutions;
        for ( int i = 0; i < resolutions.Length; i++ )
        {
            bool alreadyListed = false;
            for ( int j = 0; j < List.Count; j++ )
            {
                if ( List[j].Width == resolutions[i].width && List[j].Height == resolutions[i].height )
                {
                    alreadyListed = true;
                    break;
                }
            }
            if ( !alreadyListed )
                List.Add( new ScreenResolutionData( resolutions[i].width, resolutions[i].height ) );
        }
    }
}
