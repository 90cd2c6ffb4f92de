/*
 * A single shared dialog where the player types a license key. SubclassInit builds the layout
 * once: a labelled textbox, then a row with Cancel and Save buttons. Each time the window opens,
 * SubclassPreShow reloads the textbox from the key stored in the game settings and runs
 * Game.Instance.CheckAudio on that key. Save cleans the typed text, stores it in the settings,
 * checks it and writes the settings to disk. It then closes the window unless a status message was
 * produced.
 */
using System;

/// <summary>
/// Window for entry of license keys, like for free trials
/// </summary>
public class LicenseKeysWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The only instance, since the constructor is private; other code opens and closes the window
    /// through this field.
    /// </summary>
    public static LicenseKeysWindow Instance = new LicenseKeysWindow();

    private ZenmevelTextbox licenseKeyTextbox = null;
    private ZenmevelButton cancelButton = null;
    public bool IsUpdateDisabled = false;

    private LicenseKeysWindow()
    {
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "LicenseKeysHeader" );

        this.BeginRow();
        this.AddLabel( 260, 26, Language.Current.GetValue( "LicenseKeyMain" ) );
        licenseKeyTextbox = this.AddTextbox( 300, 26, "" );
        this.EndRow();
        this.AddLabel( 20, 26, "" );
        this.BeginRow();
        this.AddLabel( 150, 26, "" );
        cancelButton = this.AddButton( 150, 26, Language.Current.GetValue( "Cancel" ),
            delegate ( bool clickedLeftButton )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
            } );
        ZenmevelButton saveButton = this.AddButton( 150, 26, Language.Current.GetValue( "Save" ),
            delegate ( bool clickedLeftButton )
            {
                string emailStatus = "";
                string audioStatus = "";
                // Removes spaces, tabs and line breaks so that a key pasted with padding or
                // wrapping is stored as one run. For example, "AB CD\nEF" becomes "ABCDEF".
                string cleanedAudioKey = licenseKeyTextbox.GetText().Replace( " ", "" ).Replace( "\t", "" ).Replace( "\n", "" ).Replace( "\r", "" );
                // The cleaned key goes into the settings before it is checked, and SaveToDisk
                // further down writes it out.
                Game.Instance.GameSettings.AudioCheck = cleanedAudioKey;
                Game.Instance.CheckAudio( cleanedAudioKey );
                // Builds a single popup body from the two status strings. The success block comes
                // first, and a four-newline gap is added before the invalid-key block only when
                // both blocks are present.
                if ( audioStatus != "" || emailStatus != "" )
                {
                    string resultStatus = "";
                    if ( emailStatus != "" )
                    {
                        resultStatus = string.Concat(new string[]
        {
            resultStatus,
            Language.Current.GetValue("LicenseKey_Succesful_Header"),
            "\n\n",
            emailStatus,
            "\n\n",
            Language.Current.GetValue("LicenseKey_Succesful_Suffix")
        });
                    }
                    if ( audioStatus != "" )
                    {
                        if ( resultStatus != "" )
                            resultStatus += "\n\n\n\n";
                        resultStatus = string.Concat(new string[]
        {
            resultStatus,
            Language.Current.GetValue("InvalidKeyT"),
            " ",
            Language.Current.GetValue("InvalidKeyMidfix"),
            "\n\n",
            audioStatus,
            "\n\n",
            Language.Current.GetValue("InvalidKey1"),
            "\n",
            Language.Current.GetValue("InvalidKey2")
        });
                    }
                    if ( resultStatus != "" )
                        Popup.Instance.Show( "", resultStatus, false, OptOutType.None );
                }

                // The settings are saved whether or not a status popup was shown.
                Game.Instance.GameSettings.SaveToDisk();

                if ( audioStatus == "" ) //keep the window open if something is wrong
                {
                    this.ShouldBeDrawnNextGUIFrame = false;
                }
            } );
        this.EndRow();
        // SetFromControls sizes the window from the rows added above, and the positions below
        // depend on that width. Save is right-aligned, and Cancel sits 10 units to its left. For
        // example, with a window width of 600 and 150-wide buttons, Save is at x 450 and Cancel at
        // 290.
        this.SetFromControls();
        saveButton.childBounds.x = this.Bounds.width - saveButton.childBounds.width;
        cancelButton.childBounds.x = saveButton.childBounds.x - 10 - cancelButton.childBounds.width;
    }

    protected override void SubclassPreShow()
    {
        Game.Instance.CheckAudio( Game.Instance.GameSettings.AudioCheck );
        licenseKeyTextbox.SetText( Game.Instance.GameSettings.AudioCheck );
        licenseKeyTextbox.IsEnabled = true;
        // Replaces the Cancel label set in SubclassInit every time the window is shown.
        cancelButton.SetText( Language.Current.GetValue( "ContinueTrial" ) );
    }

    protected override bool SubclassPreRender()
    {
        // Centers the window again on every render pass, so it follows any change in screen size.
        this.CenterWindow();
        return base.SubclassPreRender();
    }
}
