using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// The effects each particle pattern spawns: per-frame profiles (while a shot flies or a unit
/// moves) and on-death profiles (once, when something blows up or is hit). Read from
/// ParticlePatterns/NAME.xml in the data folder, one file per pattern, whose root holds
/// perframe and ondeath elements; a pattern without a file spawns nothing.
/// </summary>
public class ParticlePatternData
{
    public ParticlePattern Type;
    /// <summary>
    /// The lists keep their identity across reloads, since type data tables share them.
    /// </summary>
    public readonly List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public readonly List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();

    /// <summary>
    /// Indexed by the int value of ParticlePattern; None has no entry.
    /// </summary>
    public static ParticlePatternData[] Lookup = new ParticlePatternData[(int)ParticlePattern.Length];
    private static bool HasInitialized = false;

    public ParticlePatternData( ParticlePattern Type )
    {
        this.Type = Type;
    }

    /// <summary>
    /// Runs once; needs NonSimEffectTypeData.Initialize first.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( ParticlePattern pattern = ParticlePattern.None + 1; pattern < ParticlePattern.Length; pattern++ )
            Lookup[(int)pattern] = new ParticlePatternData( pattern );
        ReadAllExternalConfigurationDataFromDisk();
    }

    /// <summary>
    /// Reloads every pattern's profiles from its file.
    /// </summary>
    public static void ReadAllExternalConfigurationDataFromDisk()
    {
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            if ( Lookup[i] != null )
                Lookup[i].ReadFromDisk();
        }
    }

    private void ReadFromDisk()
    {
        this.PerFrameNonSimEffectSpawningProfiles.Clear();
        this.OnDeathNonSimEffectSpawningProfiles.Clear();
        string path = Configuration.CurrentDirectory + "ParticlePatterns/" + this.Type + ".xml";
        if ( !File.Exists( path ) )
            return;
        XmlElement root = ZenmevelXML.ZenmevelLoadRootElement( path );
        if ( root == null )
            return;
        foreach ( XmlNode node in root.ChildNodes )
        {
            XmlElement element = node as XmlElement;
            if ( element == null )
                continue;
            NonSimEffectSpawningProfile profile = NonSimEffectSpawningProfile.CreateFromXml( element );
            if ( profile == null )
                continue;
            if ( element.Name == "perframe" )
                this.PerFrameNonSimEffectSpawningProfiles.Add( profile );
            else if ( element.Name == "ondeath" )
                this.OnDeathNonSimEffectSpawningProfiles.Add( profile );
        }
    }
}
