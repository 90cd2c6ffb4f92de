/*
 * Describes each text interjection type and holds the entries loaded for it. Initialize creates
 * one instance per enum value and stores it in Lookup, indexed by the value as an integer. Entries
 * are read lazily from XML files in a per-type language folder the first time GetRandomEntry runs.
 * Each file becomes one multi-page entry, or, for one-liner types, each ln element becomes its own
 * single-page entry. GetEntryByFilename finds a loaded entry by name.
 */
using System;
using System.Xml;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

//This represents a single type of text interjection, like a new message to tell the player about the game.
public class TextInterjectionTypeData
{
	public TextInterjectionType Type;

	public readonly List<TextInterjectionEntry> Entries = new List<TextInterjectionEntry>();

	private bool IsAlwaysOneLiner = false;

	public bool IsOneTimePerPlayer = false;

	public bool UseTargetNameAsFirstStringFormatParameter = false;

	public bool ShouldLogVisitedChunk = true;

	public bool CanTextScrollingBeSpedUp = true;

	public AchievementType TriggersAchievement = AchievementType.None;


	#region Entities
	/// <summary>
	/// The array is sized by the Length enum value so every real type has a slot. Slots stay null
	/// until Initialize runs.
	/// </summary>
	public static TextInterjectionTypeData[] Lookup = new TextInterjectionTypeData[(int)TextInterjectionType.Length];
	private bool HasReadEntries = false;
	#endregion



	#region InitializationOfDatabase
	/// <summary>
	/// Any value other than None and Length falls to the default case, which reports that no case
	/// is defined for it.
	/// </summary>
	public TextInterjectionTypeData( TextInterjectionType Type )
	{
		this.Type = Type;
		switch ( this.Type )
		{
			#region Default
			default:
				ZenmevelDebugging.TellTheDeveloper("TextInterjectionTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
			break;
		#endregion

		#region None
			case TextInterjectionType.None:
			case TextInterjectionType.Length:
				break;
		#endregion
		}
	}

	public TextInterjectionEntry GetRandomEntry( MersenneTwister Random )
	{
		// The first call loads from the English folder named after the type,
		// Language/en/TextInterjection/<Type>/. The method returns null while no valid entries
		// exist.
		if ( !this.HasReadEntries )
			this.ReadEntriesFromSubdirectory( this.Type.ToString(), "en", false );

		if ( this.Entries.Count <= 0 )
			return null;

		return this.Entries[Random.Next(0, this.Entries.Count)];
	}
	#endregion

	#region ReadDataFromXML
	static bool HasInitialized = false;
	/// <summary>
	/// The HasInitialized guard stops repeated calls from replacing Lookup slots and losing their
	/// loaded entries.
	/// </summary>
	public static void Initialize()
	{
		if ( HasInitialized )
			return;

		HasInitialized = true;

		TextInterjectionTypeData ParentObject;
		{
			int TypeCount = (int)TextInterjectionType.Length;
			for ( TextInterjectionType Type = (TextInterjectionType)0; (int)Type < TypeCount; Type = (TextInterjectionType)( (int)Type + 1 ) )
			{
				ParentObject = new TextInterjectionTypeData( Type );
				Lookup[(int)Type] = ParentObject;
			}
		}
	}
	#endregion

	private void ReadEntriesFromSubdirectory(string Subdirectory, string LanguageName, bool Trans)
	{
		if ( HasReadEntries )
			return;

		// The flag is set before any reading, so a missing folder or bad files are not retried on
		// later calls.
		HasReadEntries = true;

		#region FinalizeFullSubdirPath
		string SubdirPath;
		if ( Trans )
			SubdirPath = Configuration.CurrentDirectory + "Language/trans/TextInterjection/" + Subdirectory + "/";
		else
			SubdirPath = Configuration.CurrentDirectory + "Language/" + LanguageName + "/TextInterjection/" + Subdirectory + "/";
#endregion
		#region MissingSubdirectoryReport
		if ( !Directory.Exists( SubdirPath ) )
		{
			ZenmevelDebugging.ZenmevelDebugLog( "TextInterjectionSubDirectoryNotFound:" + SubdirPath, Verbosity.Displayed );
			return;
		}
#endregion

		#region EnumerateWithinSubdir
		if ( Directory.Exists( SubdirPath ) )
		{
			string[] Files = Directory.GetFiles( SubdirPath, "*.xml" );
			for ( int i = 0; i < Files.Length; i++ )
			{
				#region CreateRoot
				string OneFile = Files[i];
				if ( !File.Exists( OneFile ) )
				{
					ZenmevelDebugging.ZenmevelDebugLog( "TextInterjectionFileNotFound:" + OneFile, Verbosity.Displayed );
					continue;
				}

				XmlDocument xmlDoc = null;
				XmlElement xmlRootNode = null;
				try
				{
					xmlDoc = new XmlDocument();
					// With no resolver set, the XML loader does not fetch external DTDs or
					// entities referenced by the file.
					xmlDoc.XmlResolver = null;
					xmlDoc.Load( OneFile );
					xmlRootNode = xmlDoc.DocumentElement;
				}
				catch ( Exception e )
				{
					ZenmevelDebugging.ZenmevelDebugLog(
						"ErrorReadingTextInterjectionFile:" + OneFile + "\n" + e,
						Verbosity.Displayed );
					continue;
				}
				if ( xmlRootNode == null )
				{
					ZenmevelDebugging.ZenmevelDebugLog( "TextInterjectionFileMissingRootElement:" + OneFile, Verbosity.Displayed );
					continue;
				}
				#endregion

				// GetElementsByTagName finds ln elements at any depth under the root, in document
				// order.
				XmlNodeList LNList = xmlRootNode.GetElementsByTagName( "ln" );
				List<XmlNode> ToParseList = new List<XmlNode>();
				TextInterjectionEntry NewEntry;
				if ( !this.IsAlwaysOneLiner )
				{
					for ( int j = 0; j < LNList.Count; j++ )
					{
						ToParseList.Add( LNList[j] );
					}
					// The entry is named after the file without its extension. If any ln lacks a
					// valid portrait, CreateFromNodeList returns null and the whole file is
					// dropped.
					NewEntry = TextInterjectionEntry.CreateFromNodeList( Path.GetFileNameWithoutExtension( OneFile ), ToParseList );
					if ( NewEntry == null )
						continue; //invalid
					this.Entries.Add( NewEntry );
				}
				else //this is all the one liners
				{
					for ( int j = 0; j < LNList.Count; j++ )
					{
						ToParseList.Clear();
						ToParseList.Add( LNList[j] );
						// Each line becomes its own entry; for intro.xml the names are
						// intro_internalGen_0, intro_internalGen_1 and so on. An invalid line is
						// skipped on its own. The list is cleared on each pass and refilled with
						// only the current node.
						NewEntry = TextInterjectionEntry.CreateFromNodeList( Path.GetFileNameWithoutExtension( OneFile ) + "_internalGen_" + j, ToParseList );
						if ( NewEntry == null )
							continue; //invalid
						this.Entries.Add( NewEntry );
					}
				}
			}
		}
		else
			ZenmevelDebugging.TellTheDeveloper( "Missing directory: " + SubdirPath );
#endregion
	}

	/// <summary>
	/// A linear search that returns the first entry whose name matches, or null. It sees only
	/// entries already loaded through GetRandomEntry.
	/// </summary>
	public TextInterjectionEntry GetEntryByFilename( string Filename )
	{
		for ( int i = 0; i < this.Entries.Count; i++ )
		{
			TextInterjectionEntry TIE = this.Entries[i];
			if ( TIE.EntryName != Filename )
				continue;

			return TIE;
		}
		return null;
	}
}
