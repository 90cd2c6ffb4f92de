/*
 * Lists the .save files in the Save folder under Configuration.CurrentDirectory and lets the
 * player save the current game under a typed name, delete one selected save, or toggle date
 * ordering. SubclassPreShow rebuilds the list from disk through the shared static
 * tempFileDataList, and the Delete and Sort buttons call it again to refresh. DoSave validates the
 * name and asks before overwriting on manual saves. FinishSaving writes the world, records the
 * name as the last savegame, and in ironman mode queues a quit after a manual save.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class SaveGameWindow : AbstractZenmevelWindow
{
	public static SaveGameWindow Instance = new SaveGameWindow();
	private SaveGameWindow()
	{
		this.AllowsDragging = false;
	}
	protected override void SubclassReinitializeForNewGame()
	{
	}

	ZenmevelButtonFileDataSet saveGameToggleSet = null;
	ZenmevelTextbox saveNameTextbox = null;
	protected override void SubclassInit()
	{
		ToolbarText = Language.Current.GetValue( "EscapeMen_SaveGame" );
		// A click always copies the entry's name into the textbox. A double left-click saves at
		// once, but only while at most one item is selected. If several items are selected, the
		// selection is reset to just the clicked one, which lets Delete act on it.
		saveGameToggleSet = AddButtonFileDataSet( 550, 500, ZenmevelSize.Create( 540, 20 ), null, delegate( ZenmevelButtonFileDataSet.FileData Item,
			Boolean IsDoubleClick, Boolean IsRightClick )
		{
			saveNameTextbox.SetText( Item.Filename );
			if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left && IsDoubleClick == true &&
				saveGameToggleSet.SelectedItemCount <= 1 )
			{
				saveGameToggleSet.AddSelectedItem( Item );
				DoSave();
			}
			else if ( saveGameToggleSet.SelectedItemCount > 1 )
			{
				saveGameToggleSet.ClearSelection();
				saveGameToggleSet.AddSelectedItem( Item );
			}
		}
		);
		saveNameTextbox = AddTextbox( 550, 26, "" );
		BeginRow();
		// Leading spacer whose width is the list width minus 580, the sum of the subtracted
		// widths. It pushes the button row toward the list's right edge.
		AddLabel((int)saveGameToggleSet.childBounds.width - 20 - 100 - 20 - 100 - 20 - 140 - 20 - 20 - 140, 20, "");
		AddLabel( 20, 20, "" );
		AddButton( 100, 26, Language.Current.GetValue( "Cancel" ), delegate ( Boolean Check )
		{
			ShouldBeDrawnNextGUIFrame = false;
			MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
		} );
		AddLabel( 20, 20, "" );
		AddButton( 100, 26, Language.Current.GetValue( "Delete" ), delegate ( Boolean Check )
		{
			tempFileDataList.Clear();
			tempFileDataList.AddRange( saveGameToggleSet.GetSelectedItems() );
			// Delete needs exactly one selected save; with zero or several selected, a notice is
			// shown instead.
			if ( tempFileDataList.Count != 1 )
			{
				Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoSave" ), Language.Current.GetValue( "DeleteNoSaveSelected" ) );
			}
			else
			{
				string fileToDelete = tempFileDataList[0].Filename;
				ConfirmPopup.Instance.Show( "", "DeleteSave '" + fileToDelete + "'?", delegate ( bool yes )
				{
					// Removes the selected save's file, then reruns SubclassPreShow so the list
					// matches the disk.
					File.Delete( Configuration.CurrentDirectory + "Save/" + fileToDelete + ".save" );
					SubclassPreShow();
				}
				, null
				);
			}
		}
		);
		AddLabel( 20, 20, "" );
		AddButton( 140, 26, Language.Current.GetValue( "SortByDate" ), delegate ( Boolean Check )
		{
			// Only flips the stored setting; the new order appears when SubclassPreShow rebuilds
			// the list.
			Game.Instance.GameSettings.LastShowSaveLoadByDate = !Game.Instance.GameSettings.LastShowSaveLoadByDate;
			SubclassPreShow();
		}
		);
		AddLabel( 20, 20, "" );
		AddButton( 140, 26, Language.Current.GetValue( "Save" ), delegate ( Boolean Check )
		{
			DoSave();
		}
		);
		EndRow();
		SetFromControls();
	}
	protected override void SubclassPreShow()
	{
		// Any exception from file access is swallowed, and SetItems is then skipped, so the list
		// keeps its previous contents.
		try
		{
			string path = Configuration.CurrentDirectory + "Save/";
			if ( !Directory.Exists( path ) )
				Directory.CreateDirectory( path );
			string[] files = Directory.GetFiles( path, "*.save" );
			tempFileDataList.Clear();
			foreach ( string file in files )
				tempFileDataList.Add( new ZenmevelButtonFileDataSet.FileData( Path.GetFileNameWithoutExtension( file ), File.GetLastWriteTime( file ) ) );
			// When the flag is set, files are ordered newest first by last-write time, with ties
			// broken alphabetically by name. Without the flag, files keep the order that
			// Directory.GetFiles returned.
			if ( Game.Instance.GameSettings.LastShowSaveLoadByDate )
				tempFileDataList.Sort( delegate ( ZenmevelButtonFileDataSet.FileData s1, ZenmevelButtonFileDataSet.FileData s2 )
				{
					int result = s2.LastUpdated.CompareTo( s1.LastUpdated );
					if ( result != 0 )
						return result;
					return s1.Filename.CompareTo( s2.Filename );
				}
				);
			saveGameToggleSet.SetItems( tempFileDataList );
		}
		catch ( System.Exception ) { }
	}
    /// <summary>
    /// Static scratch list shared by SubclassPreShow and the Delete button; each use clears it
    /// first.
    /// </summary>
    private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();
	protected override bool SubclassPreRender()
	{
		CenterWindow();
		return true;
	}
	private void DoSave()
	{
		string fileName = saveNameTextbox.GetText();
		DoSave( fileName, false, false );
	}
	public void DoSave( string fileName, bool IsAutomaticSave, bool IsSaveAndQuitSave )
	{
		// The 20-character limit applies only to manual saves; automatic and save-and-quit saves
		// skip it.
		if ( fileName.Length > 20 && IsAutomaticSave == false && IsSaveAndQuitSave == false )
		{
			Popup.Instance.Show( "", string.Format( Language.Current.GetValue( "SavegameNameTooLong" ), 20, fileName.Length ), false, OptOutType.None );
			return;
		}
		if ( fileName == null || fileName == "" ) return;
		if ( !Configuration.ValidateFilename( fileName ) ) return;
		// Nothing is saved while the run status is GameStart.
		if ( Game.Instance.RunStatus != RunStatus.GameStart )
		{
			string saveTo = Configuration.CurrentDirectory + "Save/" + fileName + ".save";
			// Only manual saves ask before overwriting an existing file; in that case FinishSaving
			// runs from the confirm callback.
			if ( File.Exists( saveTo ) && IsAutomaticSave == false
				&& IsSaveAndQuitSave == false )
			{ // confirm
				ConfirmPopup.Instance.Show( Language.Current.GetValue( "SaveOverwrite_Header" ),
					string.Format( Language.Current.GetValue( "SaveOverwrite_Text" ), fileName ), delegate ( bool result )
					{
						FinishSaving( fileName, IsAutomaticSave );
					}
					, null );
			}
			else
				FinishSaving( fileName, IsAutomaticSave );
		}
	}
	private void FinishSaving( string fileName, bool IsAutomaticSave )
	{
		ShouldBeDrawnNextGUIFrame = false;
		World.Instance.SaveEverythingRightNow( fileName );
		// Settings are written to disk only when the last-savegame name actually changes.
		if ( Game.Instance.GameSettings.LastSavegame != fileName )
		{
			Game.Instance.GameSettings.LastSavegame = fileName;
			Game.Instance.GameSettings.SaveToDisk();
		}
		// After a manual ironman save, every queued action is cancelled and a quit is queued in
		// its place.
		if ( World.Instance.IsIronman && IsAutomaticSave == false )
		{
			QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.QuitGame );
			Game.Instance.CancelAllQueuedAbilityUses();
			Game.Instance.QueueAbilityUse( use );
		}
	}
}
