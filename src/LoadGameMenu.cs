/*
 * Lists the .save files in the Save folder under Configuration.CurrentDirectory and lets the
 * player load or delete one. SubclassInit builds the file list and a row of buttons.
 * SubclassPreShow rescans the folder and fills the list again, and the Delete and SortByDate
 * handlers call it again to refresh. Loading goes through HandleRequestToActuallyLoadGame, which
 * needs exactly one selected file, records it as the last save game and passes its name to
 * MainMenu. One static scratch list is reused by scanning, deleting and loading, and each of them
 * clears it first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoadGameMenu : AbstractZenmevelWindow
{
    public static LoadGameMenu Instance = new LoadGameMenu();

    private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();

    private ZenmevelButtonFileDataSet saveGameToggleSet = null;

    private LoadGameMenu ()
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame ()
    {
    }

    protected override void SubclassInit ()
    {
        this.ToolbarText = Language.Current.GetValue("WindowHeader_LoadGame");

        this.saveGameToggleSet = this.AddButtonFileDataSet(550, 500, ZenmevelSize.Create (540, 20), null,
            new ZenmevelButtonSetItemClicked<ZenmevelButtonFileDataSet.FileData>((ZenmevelButtonFileDataSet.FileData Item, Boolean IsDoubleClick, Boolean IsRightClick) =>
            {
                // A left double-click loads the clicked file as long as at most one item is
                // selected. The item is added to the selection before
                // HandleRequestToActuallyLoadGame reads the selection back.
                if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left && IsDoubleClick && this.saveGameToggleSet.SelectedItemCount <= 1)
                {
                    this.saveGameToggleSet.AddSelectedItem(Item);
                    this.HandleRequestToActuallyLoadGame();
                }
                else if (this.saveGameToggleSet.SelectedItemCount > 1)
                {
                    this.saveGameToggleSet.ClearSelection();
                    this.saveGameToggleSet.AddSelectedItem(Item);
                }
            })
        );

        this.BeginRow ();
        // The spacer's width is the list width minus 580. With the 560 units of spacers and
        // buttons that follow it, the whole row comes to the list width minus 20.
        this.AddLabel((int)this.saveGameToggleSet.childBounds.width - 20 - 100 - 20 - 100 - 20 - 140 - 20 - 20 - 140, 20, "");
        this.AddLabel ( 20, 20, "");
        this.AddButton ( 100, 26, Language.Current.GetValue("Cancel"), (Boolean a) =>
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.AddLabel ( 20, 20, "");
        this.AddButton ( 100, 26, Language.Current.GetValue("Delete"), (Boolean a) =>
        {
            tempFileDataList.Clear();
            tempFileDataList.AddRange(this.saveGameToggleSet.GetSelectedItems());
            if(tempFileDataList.Count == 1)
            {
                String fileToDelete = tempFileDataList[0].Filename;
                // Deletion waits for confirmation. The file name is captured in a local because
                // the shared scratch list is cleared by any later scan, delete or load.
                ConfirmPopup.Instance.Show("", "DeleteSave '" + fileToDelete + "'?", (Boolean Ignored) =>
                {
                    System.IO.File.Delete (Configuration.CurrentDirectory + "Save/" + fileToDelete + ".save");
                    // Rescans the folder so the deleted file drops out of the list.
                    this.SubclassPreShow ();
                }, null);
            }
            else
            {
                Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoSave"), Language.Current.GetValue("DeleteNoSaveSelected"));
            }
        });
        this.AddLabel ( 20, 20, "");
        this.AddButton ( 140, 26, Language.Current.GetValue("SortByDate"), (Boolean a) =>
        {
            // Toggles the stored setting and rescans, so the list switches between newest-first
            // order and the order returned by Directory.GetFiles.
            Game.Instance.GameSettings.LastShowSaveLoadByDate = !Game.Instance.GameSettings.LastShowSaveLoadByDate;
            this.SubclassPreShow ();
        });
        this.AddLabel ( 20, 20, "");
        this.AddButton ( 140, 26, Language.Current.GetValue("Load"), (Boolean a) =>
        {
            this.HandleRequestToActuallyLoadGame ();
        });
        this.EndRow ();
        this.SetFromControls ();
    }

    protected override void SubclassPreShow ()
    {
        // Any exception from file access is caught and ignored. If it happens before SetItems, the
        // list keeps its previous items.
        try
        {
            String folder = Configuration.CurrentDirectory + "Save/";
            if (!System.IO.Directory.Exists (folder))
                System.IO.Directory.CreateDirectory (folder);

            // Only top-level *.save files are listed. Names are stored without the extension, and
            // the Delete handler adds ".save" back.
            String[] allFiles = System.IO.Directory.GetFiles (folder, "*.save", System.IO.SearchOption.TopDirectoryOnly);

            String s;

            tempFileDataList.Clear ();
            foreach (String filename in allFiles)
            {
                s = filename;
                tempFileDataList.Add (new ZenmevelButtonFileDataSet.FileData (System.IO.Path.GetFileNameWithoutExtension (s), System.IO.File.GetLastWriteTime (s)));
            }
            if (Game.Instance.GameSettings.LastShowSaveLoadByDate)
            {
                tempFileDataList.Sort ((s1, s2) =>
                {
                    // Newest write time comes first; files with equal times fall back to ascending
                    // name order.
                    int retVal = s2.LastUpdated.CompareTo (s1.LastUpdated);
                    if (retVal != 0) return retVal;
                    return s1.Filename.CompareTo (s2.Filename);
                });
            }

            this.saveGameToggleSet.SetItems(tempFileDataList);
        }
        catch (Exception)
        {
        }
    }
    
    protected override bool SubclassPreRender ()
    {
        // The window is re-centred every frame and is always allowed to render.
        this.CenterWindow ();
        return true;
    }
    

    /// <summary>
    /// Needs exactly one selected file; zero or several selected files show a popup instead.
    /// </summary>
    private void HandleRequestToActuallyLoadGame ()
    {
        tempFileDataList.Clear();
        tempFileDataList.AddRange(this.saveGameToggleSet.GetSelectedItems());
        if (tempFileDataList.Count == 1)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            Game.Instance.GameSettings.LastSavegame = tempFileDataList[0].Filename;
            // Settings are written to disk before the load starts, so the chosen save is already
            // stored as LastSavegame.
            Game.Instance.GameSettings.SaveToDisk();
            MainMenu.Instance.LoadGame(tempFileDataList[0].Filename);
        }
        else
            Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoSave"), Language.Current.GetValue("SelectSave"));
    }
}
