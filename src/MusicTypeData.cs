/*
 * Builds, for each music type, the list of track file paths to play, and keeps one instance per
 * type in Lookup. Initialize fills Lookup once, and later calls do nothing. In trial mode every
 * list stays empty; ComicTheme has no tracks, the title theme is one fixed file, and the two
 * in-game types take every .ogg file found in their folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class MusicTypeData
{
    public MusicType Type;
    public List<string> MusicListFull = new List<string>();
    /// <summary>
    /// Not filled here; it starts empty.
    /// </summary>
    public List<string> MusicListWorking = new List<string>();

    public MusicTypeData(MusicType Type)
    {
        this.Type = Type;

        if (Game.Instance.IsTrialModeEffective)
            return;

        switch (this.Type)
        {
            case MusicType.None: break;
            case MusicType.TitleTheme:
            {
                this.MusicListFull.Add(Configuration.CurrentDirectory + "Music/TitleTheme.ogg");
            };break;
            case MusicType.ComicTheme:
            {

            };break;
            case MusicType.CityMapMusic:
            {
                string[] Files = Directory.GetFiles(Configuration.CurrentDirectory + "Music/Ingame/CityMap/", "*.ogg");
                for (int i = 0; i < Files.Length; i++)
                    MusicListFull.Add(Files[i]);
            };break;
            case MusicType.MissionMusic:
            {
                // Directory.GetFiles without a search option looks only in the top folder, so
                // files in the CityMap subfolder are not included; a missing folder throws.
                string[] Files = Directory.GetFiles(Configuration.CurrentDirectory + "Music/Ingame/", "*.ogg");
                for (int i = 0; i < Files.Length; i++)
                    MusicListFull.Add(Files[i]);
            };break;
        }
    }

    public static MusicTypeData[] Lookup = new MusicTypeData[5];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if (HasInitialized) return;
        HasInitialized = true;
        // Fills Lookup for the enum values 0 to 4, matching the array size of 5.
        for (MusicType i = MusicType.None; (int)i < 5; i++)
            Lookup[(int)i] = new MusicTypeData(i);
    }
}
