/*
 * Lists the *.profile files directly inside the Save folder under the local application data
 * folder, sorted by name, in a single-selection list. Loading the selected profile and creating a
 * new one both end in SetCurrentProfile. It makes the profile current, stores its name in the
 * settings, saves the settings and hides the window. The static tempFileDataList is scratch space
 * shared by SubclassPreShow and LoadSelectedProfile, and each of them clears it before use.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Picks the local player profile: the profiles saved on this machine, and a name box to create a
/// new one. The chosen profile becomes the current one and is remembered in the settings. Without a
/// current profile the window cannot be closed.
/// </summary>
public class LoadProfileWindow : AbstractZenmevelWindow
{
    public static LoadProfileWindow Instance = new LoadProfileWindow();

    /// <summary>
    /// Reused to avoid new lists; its contents only hold during the call that filled it.
    /// </summary>
    private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();

    private ZenmevelButtonFileDataSet profilesToggleSet = null;
    private ZenmevelTextbox newProfileNameTextbox = null;
    private ZenmevelButton cancelButton = null;

    private LoadProfileWindow()
    {
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue( "WindowHeader_LoadProfile" );
        profilesToggleSet = AddButtonFileDataSet( 400, 300, ZenmevelSize.Create( 390, 20 ), null,
            delegate( ZenmevelButtonFileDataSet.FileData Item, Boolean IsDoubleClick, Boolean IsRightClick )
            {
                // This keeps one selection: when a click leaves more than one item selected, only
                // the clicked item stays selected. A double-click then loads it.
                if ( profilesToggleSet.SelectedItemCount > 1 )
                {
                    profilesToggleSet.ClearSelection();
                    profilesToggleSet.AddSelectedItem( Item );
                }
                if ( IsDoubleClick )
                    LoadSelectedProfile();
            } );
        BeginRow();
        cancelButton = AddButton( 195, 26, Language.Current.GetValue( "Cancel" ), delegate( bool IsRightClick )
        {
            ShouldBeDrawnNextGUIFrame = false;
        } );
        AddButton( 195, 26, Language.Current.GetValue( "LoadProfile" ), delegate( bool IsRightClick )
        {
            LoadSelectedProfile();
        } );
        EndRow();
        AddLabel( 20, 20, "" );
        AddLabel( 400, 20, Language.Current.GetValue( "EnterNewProfileName" ) );
        BeginRow();
        newProfileNameTextbox = AddTextbox( 270, 26, "" );
        AddButton( 120, 26, Language.Current.GetValue( "CreateProfile" ), delegate( bool IsRightClick )
        {
            CreateProfile();
        } );
        EndRow();
        SetFromControls();
    }

    private static string GetProfileFolder()
    {
        return Configuration.GetLocalApplicationDataFolder() + "Save/";
    }

    protected override void SubclassPreShow()
    {
        // A failure while reading the folder is caught, and the list keeps the items it had
        // before. The name box is still cleared.
        try
        {
            string folder = GetProfileFolder();
            // The folder is created, so a first run shows an empty list.
            if ( !Directory.Exists( folder ) )
                Directory.CreateDirectory( folder );
            tempFileDataList.Clear();
            // Items hold the name without ".profile" and the file's last write time.
            foreach ( string file in Directory.GetFiles( folder, "*.profile", SearchOption.TopDirectoryOnly ) )
                tempFileDataList.Add( new ZenmevelButtonFileDataSet.FileData( Path.GetFileNameWithoutExtension( file ), File.GetLastWriteTime( file ) ) );
            // Sorted by name with string.CompareTo, not by date.
            tempFileDataList.Sort( delegate( ZenmevelButtonFileDataSet.FileData s1, ZenmevelButtonFileDataSet.FileData s2 )
            {
                return s1.Filename.CompareTo( s2.Filename );
            } );
            profilesToggleSet.SetItems( tempFileDataList );
        }
        catch ( Exception )
        {
        }
        newProfileNameTextbox.SetText( "" );
    }

    protected override bool SubclassPreRender()
    {
        // Cancel is both hidden and disabled while there is no current profile, for example on
        // first launch.
        cancelButton.IsEnabled = cancelButton.IsVisible = Game.Instance.CurrentLocalPlayerProfile != null;
        CenterWindow();
        return true;
    }

    private void LoadSelectedProfile()
    {
        tempFileDataList.Clear();
        tempFileDataList.AddRange( profilesToggleSet.GetSelectedItems() );
        // Zero or several selected items both give the "select a profile" popup.
        if ( tempFileDataList.Count != 1 )
        {
            Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoProfile" ), Language.Current.GetValue( "SelectProfile" ) );
            return;
        }
        PlayerProfile profile = PlayerProfile.LoadFromDisk( tempFileDataList[0].Filename );
        // A null from LoadFromDisk means the file did not give a profile; the message names it as
        // argument 0 of the MissingProfile format text.
        if ( profile == null )
        {
            Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoProfile" ), string.Format( Language.Current.GetValue( "MissingProfile" ), tempFileDataList[0].Filename ) );
            return;
        }
        SetCurrentProfile( profile );
    }

    private void CreateProfile()
    {
        // Trimmed, so "  Ann " becomes "Ann" and a name of only spaces becomes "" and is rejected.
        string name = newProfileNameTextbox.GetText().Trim();
        if ( name == "" || !Configuration.ValidateFilename( name ) )
        {
            Game.Instance.ShowModelessPopup( Language.Current.GetValue( "InvalidProfileNameHeader" ), Language.Current.GetValue( "InvalidProfileName" ) );
            return;
        }
        // An existing file with that name is refused rather than overwritten.
        if ( File.Exists( GetProfileFolder() + name + ".profile" ) )
        {
            Game.Instance.ShowModelessPopup( Language.Current.GetValue( "InvalidProfileNameHeader" ), Language.Current.GetValue( "ProfileAlreadyExists" ) );
            return;
        }
        PlayerProfile profile = PlayerProfile.CreateBrandNew( name );
        // Saved before it becomes current, so the file exists and is listed the next time the
        // window is shown.
        profile.SaveToDisk();
        SetCurrentProfile( profile );
    }

    private void SetCurrentProfile( PlayerProfile Profile )
    {
        Game.Instance.CurrentLocalPlayerProfile = Profile;
        Game.Instance.GameSettings.LastProfileNameSelected = Profile.ProfileName;
        // The settings are written at once, so the chosen name is on disk even if the game is not
        // closed normally.
        Game.Instance.GameSettings.SaveToDisk();
        ShouldBeDrawnNextGUIFrame = false;
    }
}
