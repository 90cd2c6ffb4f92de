/*
 * Holds one pending text interjection (its type, the entry file name, a target name, an optional
 * portrait and the current page) and writes it to or reads it from the save buffers. The portrait
 * is stored as a file name behind a presence flag and is reloaded as a game image on read.
 */
using System;
using UnityEngine;

//This holds data temporarily for a single text interjection, used as a stepping stone toward showing the thing on the interface itself.
public class QueuedTextInterjection
{
	public TextInterjectionType Type;
	public string FileName;
	public string TargetName;
	public GameImage TargetPortrait;
	public int CurrentPageNumber;

	#region Constructors
	private QueuedTextInterjection()
	{
	}
	public static QueuedTextInterjection Create( TextInterjectionType Type, string FileName, string TargetName, GameImage TargetPortrait )
	{
		QueuedTextInterjection NewQueue = new QueuedTextInterjection();
		NewQueue.Type = Type;
		NewQueue.FileName = FileName;
		NewQueue.TargetName = TargetName;
		NewQueue.TargetPortrait = TargetPortrait;
		// Pages are numbered from 1, which matches TextInterjectionEntry.GetPageByNumber, since
		// that method subtracts one to get a list index.
		NewQueue.CurrentPageNumber = 1;
		return NewQueue;
	}
	#endregion

	#region SerializationToFromDisk
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.AddItem( (int)this.Type );
		Buffer.AddItem(this.FileName);
		Buffer.AddItem(this.TargetName);
		// A lone false flag marks a missing portrait. DeserializeFrom reads a file name only after
		// a true flag, so the two methods must stay in step.
		if (this.TargetPortrait == null)
			Buffer.AddItem(false);
		else
		{
			Buffer.AddItem(true);
			Buffer.AddItem(this.TargetPortrait.Filename);
		}
		Buffer.AddItem(this.CurrentPageNumber);
	}
	public static QueuedTextInterjection DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromEntityDeserializationVersion)
	{
		QueuedTextInterjection NewTI = new QueuedTextInterjection();
		NewTI.Type = (TextInterjectionType)InputBuffer.ReadInt32();
		NewTI.FileName = InputBuffer.ReadString();
		NewTI.TargetName = InputBuffer.ReadString();
		if (InputBuffer.ReadBool() == true)
			NewTI.TargetPortrait = Game.Instance.GetGameImage(InputBuffer.ReadString(), TextureWrapMode.Clamp, true);
		NewTI.CurrentPageNumber = InputBuffer.ReadInt32();
		return NewTI;
	}
	#endregion
}
