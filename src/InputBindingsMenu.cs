/*
 * A single shared window builds its controls once in SubclassInit and refills its list in
 * SubclassPreShow from Game.Instance.GameSettings.Bindings.Bindings, adding only keys whose
 * binding is not null. Each row's text comes from a content callback that reads the current
 * settings at draw time. Picking a row hides this window and hands that row's binding object to
 * EditInputBindingWindow. Reset swaps in a new default bindings object, saves the settings and
 * refills the list. Back hides this window and sets SettingsMenu to draw.
 */
using System.Collections.Generic;

/// <summary>
/// Every key binding with what it is bound to; picking one opens EditInputBindingWindow for it.
/// Reset puts all bindings back to their defaults and saves them.
/// </summary>
public class InputBindingsMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so this field holds the only instance.
    /// </summary>
    public static InputBindingsMenu Instance = new InputBindingsMenu();

    private ZenmevelButtonToggleSet<KeyBind> bindingsButtonSet = null;

    private InputBindingsMenu()
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "WindowHeader_InputBindings" );
        bindingsButtonSet = this.AddButtonToggleSet<KeyBind>( 700, 500, ZenmevelSize.Create( 690, 22 ), null,
            delegate( KeyBind Item, bool IsDoubleClick, bool IsRightClick )
            {
                InputBindings.InputKeyBinding binding = Game.Instance.GameSettings.Bindings.Bindings[Item];
                // A key with no binding object opens nothing and leaves this window showing.
                if ( binding == null )
                    return;
                // This window is hidden first, so the edit window is shown in its place rather
                // than on top of it.
                this.ShouldBeDrawnNextGUIFrame = false;
                EditInputBindingWindow.Instance.Show( binding );
            },
            delegate( KeyBind Item )
            {
                ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
                // A row reads as the bind's language-file name, a colon and two spaces, then the
                // settings' readable description of its keys.
                content.Text = KeyBindData.GetDataForBind( Item ).Name + ":  " + Game.Instance.GameSettings.GetHumanReadableBindingDescription( Item );
                return content;
            } );
        BeginRow();
        AddButton( 200, 26, Language.Current.GetValue( "ResetToDefaults" ), delegate( bool IsRightClick )
        {
            ConfirmPopup.Instance.Show( Language.Current.GetValue( "ResetInputBindings_Header" ), Language.Current.GetValue( "ResetInputBindings_Body" ),
                delegate( bool IsRightClick2 )
                {
                    Game.Instance.GameSettings.Bindings = InputBindings.CreateDefaultInputBindings();
                    Game.Instance.GameSettings.SaveToDisk();
                    // Calling SubclassPreShow directly refills the rows from the new defaults
                    // while the window stays open.
                    SubclassPreShow();
                }, null );
        } );
        // This empty label is a spacer: 200 + 390 + 100 = 690, the width of the list rows, so Back
        // lines up with the right edge.
        AddLabel( 390, 20, "" );
        AddButton( 100, 26, Language.Current.GetValue( "Back" ), delegate( bool IsRightClick )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        EndRow();
        SetFromControls();
    }

    /// <summary>
    /// The list is rebuilt on each show, so a binding changed in the edit window shows its new keys.
    /// </summary>
    protected override void SubclassPreShow()
    {
        bindingsButtonSet.ClearItems();
        foreach ( KeyValuePair<KeyBind, InputBindings.InputKeyBinding> kvp in Game.Instance.GameSettings.Bindings.Bindings )
        {
            if ( kvp.Value != null )
                bindingsButtonSet.AddItem( kvp.Key );
        }
    }

    protected override bool SubclassPreRender()
    {
        // The window is centred again on every render.
        this.CenterWindow();
        return true;
    }
}
