/*
 * Keeps one player's lasting statistics: total play time, top score, death and kill counts for the
 * red, blue and yellow factions, and three lists of map identifiers for maps played, won and lost.
 * A profile comes either from CreateBrandNew, which fills all three faction records, or from
 * LoadFromDisk, which reads a .profile file and rebuilds it through
 * DeserializePlayerProfileMetadataFrom. SaveToDisk moves any file saved under the old name into a
 * dated backup and then writes the serialized data. The serializer and the deserializer must keep
 * exactly the same field order. PopulateLabels and PopulateValues build matching label and value
 * lists for tooltips.
 */
using System;
using System.Collections.Generic;
using System.IO;


//One player's profile across all of their use of the game, persistent. Holds statistics and such.
public class PlayerProfile
{
	/// <summary>
	/// This is the name the profile was last loaded or saved under. SaveToDisk uses it to find the
	/// existing file to back up, so after a rename it differs from ProfileName until the next
	/// successful save.
	/// </summary>
	private string OriginalProfileName = "";
	public string ProfileName = "";

	public long TotalGameSecondsPlayed = 0;
	public int TopScore = 0;
	public FactionStats RedStats = null;
	public FactionStats BlueStats = null;
	public FactionStats YellowStats = null;

	/** Each of these lists stores a unique guid to one particular map. It only gets added if the map was never seen before. **/ 
	public List<string> UniqueGameIdentifiersPlayed = new List<string>();
	public List<string> UniqueGameIdentifiersWon = new List<string>();
	public List<string> UniqueGameIdentifiersLost = new List<string>();
	

	#region ConstructorsAndInitialization
	/// <summary>
	/// The constructor is private so instances come only from CreateBrandNew or the deserializer,
	/// which both set the faction records that serialization dereferences.
	/// </summary>
	private PlayerProfile()
	{
	}
	public static PlayerProfile CreateBrandNew( string ProfileName )
	{
		PlayerProfile NewProfile = new PlayerProfile();
		NewProfile.OriginalProfileName = ProfileName;
		NewProfile.ProfileName = ProfileName;

		NewProfile.RedStats = new FactionStats();
		NewProfile.BlueStats = new FactionStats();
		NewProfile.YellowStats = new FactionStats();
		return NewProfile;
	}
	#endregion

	#region Stat accuming methods

	public void LogGameEntityTypeUse( GameEntityTypeData TypeData )
	{
	}
	
	/// <summary>
	/// Increments the count paired with Type, or appends a new pair starting at 1 when no pair
	/// matches. For example, with (A,2),(B,1), adding B gives (A,2),(B,2), and adding C appends
	/// (C,1). The search is linear and stops at the first match.
	/// </summary>
	private void AddOneToList(List<RefPair<GameEntityType, int>> List, GameEntityType Type)
	{
		for ( int i = 0; i < List.Count; i++ )
		{
			RefPair<GameEntityType, int> Pair = List[i];
			if ( Pair.LeftItem != Type )
				continue;

			//record exists, add to it
			Pair.RightItem++;
			return;
		}

		//record doesn't exist, create and add
		{
			RefPair<GameEntityType, int> Pair = RefPair<GameEntityType, int>.Create( Type, 1 );
			List.Add( Pair );
		}
	}
	#endregion

	#region SaveProfileMetadataToFile
	public void SaveToDisk()
	{
		// An empty name gets a fresh GUID string so the file name is never empty. The name is then
		// passed through MakeValidFilename, and the cleaned result is kept on the profile.
		if ( this.ProfileName == "" )
			this.ProfileName = Guid.NewGuid().ToString();

		this.ProfileName = Configuration.MakeValidFilename( this.ProfileName );

        string OutputDirectory = Configuration.GetLocalApplicationDataFolder() + "Save/";
		string OutputBackupDirectory = Configuration.GetLocalApplicationDataFolder() + "Save/Backup/";
		if ( !Directory.Exists( OutputDirectory ) )
			Directory.CreateDirectory( OutputDirectory );
		if ( !Directory.Exists( OutputBackupDirectory ) )
			Directory.CreateDirectory( OutputBackupDirectory );

		string OriginalFile = OutputDirectory + this.OriginalProfileName + ".profile";
		string NewFile = OutputDirectory + this.ProfileName + ".profile";
		// The backup name is the old profile name plus the year, month and day, with no zero
		// padding. A second save on the same day replaces that day's backup instead of adding
		// another one.
		string BackedUpProfileFile = OutputBackupDirectory + this.OriginalProfileName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + ".profile";
		// Backup errors are swallowed, so the write below still runs even if the old file cannot
		// be moved.
		try
		{
			if (File.Exists( OriginalFile ))
			{
				if ( File.Exists( BackedUpProfileFile ) )
					File.Delete( BackedUpProfileFile );
				File.Move( OriginalFile, BackedUpProfileFile );
			}
		}
		catch ( Exception )
		{
			//nothing to do
		}


		ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
		this.SerializePlayerProfileMetadataTo( Buffer );

		try
		{
			// OriginalProfileName moves forward only after the write succeeds, so the next save
			// backs up the file just written. If the write fails, the error is logged and the
			// player sees a localized message instead of an exception.
			Configuration.AppendTextToFile( NewFile, Buffer.ToString() );
			this.OriginalProfileName = this.ProfileName;
		}
		catch ( Exception e )
		{
			ZenmevelDebugging.ZenmevelDebugLog( e );
			ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue("CouldNotSaveProfile"), ColorMath.LightRed );
		}
	}
	#endregion

	#region LoadEverythingFromFile
	/// <summary>
	/// Returns null if the file is missing (after logging a localized message), if deserialization
	/// throws, or if the version is rejected. Callers must handle null.
	/// </summary>
	public static PlayerProfile LoadFromDisk(string ProfileName)
	{
		PlayerProfile ReturnMe = null;

		string ProfileFile = Configuration.GetLocalApplicationDataFolder() + "/Save/" + ProfileName + ".profile";
		if ( File.Exists( ProfileFile ) )
		{
			ZenmevelDeserializationBuffer Buffer = ZenmevelDeserializationBuffer.Create(File.ReadAllText(ProfileFile));
			try
			{
				ReturnMe = DeserializePlayerProfileMetadataFrom( Buffer, ProfileName );
			}
			catch ( Exception e )
			{
				ZenmevelDebugging.ZenmevelDebugLog( e );
			}
		}
		else
			ZenmevelDebugging.ZenmevelDebugLogSingleLine( string.Format( Language.Current.GetValue("MissingProfile"), ProfileName), Verbosity.Displayed );

		return ReturnMe;
	}
	#endregion

	#region SerializePlayerProfileMetadataToFromFile
	/// <summary>
	/// The layout is: game version as a string, profile format version, seconds played, top score,
	/// the red, blue and yellow faction records, then each identifier list as a count followed by
	/// that many strings. DeserializePlayerProfileMetadataFrom reads these in the same order, so
	/// any change must be made in both.
	/// </summary>
	public void SerializePlayerProfileMetadataTo(ZenmevelSerializationBuffer OutputBuffer)
	{
		OutputBuffer.AddItem( Game._GameVersion.ToString() );
		OutputBuffer.AddItem((int)Configuration.GetCurrentProfileVersion());
		OutputBuffer.AddItem(this.TotalGameSecondsPlayed);
		OutputBuffer.AddItem(this.TopScore);

		this.RedStats.SerializeMetadataTo(OutputBuffer);
		this.BlueStats.SerializeMetadataTo(OutputBuffer);
		this.YellowStats.SerializeMetadataTo(OutputBuffer);

		OutputBuffer.AddItem(this.UniqueGameIdentifiersPlayed.Count);
		for ( int i = 0; i < this.UniqueGameIdentifiersPlayed.Count; i++ )
		{
			OutputBuffer.AddItem( this.UniqueGameIdentifiersPlayed[i] );
		}

		OutputBuffer.AddItem(this.UniqueGameIdentifiersWon.Count);
		for ( int i = 0; i < this.UniqueGameIdentifiersWon.Count; i++ )
		{
			OutputBuffer.AddItem( this.UniqueGameIdentifiersWon[i] );
		}

		OutputBuffer.AddItem(this.UniqueGameIdentifiersLost.Count);
		for ( int i = 0; i < this.UniqueGameIdentifiersLost.Count; i++ )
		{
			OutputBuffer.AddItem( this.UniqueGameIdentifiersLost[i] );
		}
	}
	public static PlayerProfile DeserializePlayerProfileMetadataFrom(ZenmevelDeserializationBuffer InputBuffer, string OriginalProfileName)
	{
		PlayerProfile ReturnMe = new PlayerProfile();
		ReturnMe.OriginalProfileName = OriginalProfileName;
		ReturnMe.ProfileName = OriginalProfileName;

		// If the stored version text does not parse to a GameVersion, or names a version newer
		// than the running game, a popup shows the stored text and the current version. Null is
		// then returned before any other field is read.
		string zenmevelVersionString = InputBuffer.ReadString();
		GameVersion loadVersion;
		bool CanLoadVersion = false; //Perform security check - refuse to load games saved with a version that is greater than the current game's version
		try {
			loadVersion = (GameVersion)Enum.Parse(typeof(GameVersion), zenmevelVersionString); //attempt to convert version string to a GameVersion instance
			CanLoadVersion = loadVersion <= Game._GameVersion;
			zenmevelVersionString = Configuration.GetStringForGameVersion(loadVersion);
		} catch { } //do nothing. CanLoadVersion will remain false. Also leave the received string intact.
		if ( !CanLoadVersion ) {
			Popup.Instance.Show("", string.Format( Language.Current.GetValue("CannotLoadLaterVersionProfile"), zenmevelVersionString, Game.GameVersionString), false, OptOutType.None );
			return null;
		}

		int DeserializationVersion = InputBuffer.ReadInt32();

		ReturnMe.TotalGameSecondsPlayed = InputBuffer.ReadInt64();
		ReturnMe.TopScore = InputBuffer.ReadInt32();

		ReturnMe.RedStats = FactionStats.DeserializeMetadataFrom(InputBuffer, DeserializationVersion);
		ReturnMe.BlueStats = FactionStats.DeserializeMetadataFrom(InputBuffer, DeserializationVersion);
		ReturnMe.YellowStats = FactionStats.DeserializeMetadataFrom(InputBuffer, DeserializationVersion);

		// Each list is count-prefixed. A count of zero or less reads no strings, and every later
		// read depends on these counts being exact.
		int haveCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < haveCount; i++ )
		{
				ReturnMe.UniqueGameIdentifiersPlayed.Add( InputBuffer.ReadString() );
		}

		haveCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < haveCount; i++ )
		{
				ReturnMe.UniqueGameIdentifiersWon.Add( InputBuffer.ReadString() );
		}

		haveCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < haveCount; i++ )
		{
				ReturnMe.UniqueGameIdentifiersLost.Add( InputBuffer.ReadString() );
		}

		return ReturnMe;
	}
	#endregion

	#region PopulateUIToolTips
	/// <summary>
	/// Adds labels in the same order and groups that PopulateValues adds values: four general rows,
	/// then deaths and kills. With matching flags, the two lists line up index by index.
	/// </summary>
	public void PopulateLabels(List<string> ListToPopulate, bool IncludeNonFactionStats, bool IncludeFactionStats)
	{
		if ( IncludeNonFactionStats )
		{
			ListToPopulate.Add( Language.Current.GetValue( "Statistic_TimePlayed" ) );
			ListToPopulate.Add( Language.Current.GetValue( "Statistic_GamesPlayed" ) );
			ListToPopulate.Add( Language.Current.GetValue( "Statistic_GamesWon" ) );
			ListToPopulate.Add( Language.Current.GetValue( "Statistic_GamesLost" ) );
		}
		if ( IncludeFactionStats )
		{
			ListToPopulate.Add( Language.Current.GetValue( "Statistic_TotalDeaths" ) );
			ListToPopulate.Add( Language.Current.GetValue( "Statistic_TotalKills" ) );
		}
	}

	public void PopulateValues(List<string> ListToPopulate, bool IncludeNonFactionStats,
		bool IncludeBlueStats, bool IncludeRedStats, bool IncludeYellowStats)
	{
		if ( IncludeNonFactionStats )
		{
			ListToPopulate.Add( Configuration.ToTimespanString(TotalGameSecondsPlayed) );
			ListToPopulate.Add( this.UniqueGameIdentifiersPlayed.Count.ToString() );
			ListToPopulate.Add( this.UniqueGameIdentifiersWon.Count.ToString() );
			ListToPopulate.Add( this.UniqueGameIdentifiersLost.Count.ToString() );
		}

		// Only one faction is reported, chosen by the first true flag in the order blue, red,
		// yellow. If all three flags are false, no faction rows are added.
		FactionStats StatsFound = null;
		if ( IncludeBlueStats )
			StatsFound = BlueStats;
		else if ( IncludeRedStats )
			StatsFound = RedStats;
		else if ( IncludeYellowStats )
			StatsFound = YellowStats;
		
		if ( StatsFound != null )
		{
			ListToPopulate.Add( StatsFound.TotalDeaths.ToString() );
			ListToPopulate.Add( StatsFound.TotalKills.ToString() );
		}
	}
	#endregion

	#region FactionStatsSubclass
	public class FactionStats
	{
		public int TotalDeaths = 0;
		public int TotalKills = 0;

		public FactionStats()
		{
		}

		public void SerializeMetadataTo( ZenmevelSerializationBuffer OutputBuffer )
		{
			OutputBuffer.AddItem(this.TotalDeaths);
			OutputBuffer.AddItem(this.TotalKills);
			// The two zeros keep each record at four integers. DeserializeMetadataFrom reads them
			// back and discards them.
			OutputBuffer.AddItem(0); //placeholder since there used to be ArchonBonusCounts here - kept just in case anyone needs it
			OutputBuffer.AddItem(0); //placeholder since there used to be ArchonTotalCounts here as well
		}
		public static FactionStats DeserializeMetadataFrom(ZenmevelDeserializationBuffer InputBuffer, int DeserializingPlayerProfileVersion)
		{
			FactionStats ReturnMe = new FactionStats();
			ReturnMe.TotalDeaths = InputBuffer.ReadInt32();
			ReturnMe.TotalKills = InputBuffer.ReadInt32();
			InputBuffer.ReadInt32(); //replaced Number of Archon Kills (unused)
			InputBuffer.ReadInt32(); //replaced Total Number of Archons Summoned (unused)
			return ReturnMe;
		}
	}
	#endregion
}
