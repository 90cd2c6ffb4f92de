using System.Xml;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

//a single text interjection, like a paragraph of text that uses a portrait. Randomly picked by TextInterjectionTypeData.
public class TextInterjectionEntry
{
	//The file name of this text interjection entry
	public string EntryName;

	//The chunks that make up this entry, generally corresponds to each 'page' of text seen by the player.
	public List<TextInterjectionPage> Pages = new List<TextInterjectionPage>();

	private TextInterjectionEntry()
	{
	}

	/// <summary>
	/// The cast assumes every node is an element, which holds for GetElementsByTagName results.
	/// </summary>
	public static TextInterjectionEntry CreateFromNodeList(string EntryName, List<XmlNode> NodeList )
	{
		TextInterjectionEntry NewTIE = new TextInterjectionEntry();
		NewTIE.EntryName = EntryName;
		for ( int i = 0; i < NodeList.Count; i++ )
		{
			XmlNode OneNode = NodeList[i];
			XmlElement OneElement = (XmlElement)OneNode;
			TextInterjectionPortraitType PortraitType = OneElement.ZenmevelGetAttributeAsEnum( "portrait", TextInterjectionPortraitType.NotSet );
			// One page without a valid portrait invalidates the whole entry, not just that page.
			if ( PortraitType == TextInterjectionPortraitType.NotSet )
			{
				ZenmevelDebugging.ZenmevelDebugLog( "ErrorReadingTextInterjectionFile: missing or bad portrait value on node " + (i+1) + " while reading " + EntryName, Verbosity.Displayed );
				return null; //not valid, no portrait type
			}
			// An entry built from an empty node list has zero pages and is still returned.
			NewTIE.Pages.Add( TextInterjectionPage.Create( PortraitType, OneElement.InnerText ) );
		}
		return NewTIE;
	}

	/// <summary>
	/// Pages are numbered from 1, so page 1 is Pages[0]; out-of-range numbers give null.
	/// </summary>
	public TextInterjectionPage GetPageByNumber(int PageNumber)
	{
		int Index = PageNumber - 1;
		if ( Index < 0 || Index >= this.Pages.Count )
			return null;
		return this.Pages[Index];
	}
}

//a single page of text to be seen by player.
public class TextInterjectionPage
{
	public TextInterjectionPortraitType PortraitType;
	public string String;

	public static TextInterjectionPage Create( TextInterjectionPortraitType PortraitType, string String)
	{
		TextInterjectionPage NewPage = new TextInterjectionPage();
		NewPage.PortraitType = PortraitType;
		NewPage.String = String;
		return NewPage;
	}
}
