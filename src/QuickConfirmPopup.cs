/*
 * A single modal confirm popup that blocks other input while it shows a word-wrapped message. Show
 * stores the text and the confirm and cancel delegates, marks the window visible, and measures the
 * label again. HandleConfirmClick and HandleCancelClick each run their matching delegate and then
 * hide the window.
 */
using UnityEngine;
using System;

public class QuickConfirmPopup : AbstractZenmevelWindow
{
    public static QuickConfirmPopup Instance = new QuickConfirmPopup();

    private ZenmevelLabel label;
    public string Content = "";
    
    private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

    private QuickConfirmPopup ()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_ConfirmPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextDarker;
    }

    protected override void SubclassReinitializeForNewGame ()
    {
        this.Content = "";
    }

    protected override void SubclassInit ()
    {
        this.label = this.AddLabel ( 20, 20, this.Content);
        
        this.SetFromControls ();
        this.CenterWindow ();
    }

    protected override void SubclassPreShow ()
    {
        String Text = this.Content;
        // Wraps the message in place at 450 units wide, so Text receives the line-broken version
        // and result its size. The label is sized to exactly that result.
        ZenmevelSize result = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref Text, 450f, BitmapFontType.SpaceExplorerBlackOutline, 13f);
        this.label.childBounds.x = 20;
        this.label.childBounds.y = 20;
        this.label.childBounds.width = (float)result.Width;
        this.label.childBounds.height = (float)result.Height;
        this.label.SetText(Text, BitmapFontType.SpaceExplorerBlackOutline, 13f);
        this.SetFromControls (20, 20, true);
    }

    protected override bool SubclassPreRender ()
    {
        this.CenterWindow ();
        return base.SubclassPreRender ();
    }



    /// <summary>
    /// A call made while the popup is already showing is ignored, so the first caller's message and
    /// delegates stay in place.
    /// </summary>
    public void Show (String Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate)
    {
        if(this.ShouldBeDrawnNextGUIFrame)
            return;
        // PreShow runs before Content is assigned, so the label created in SubclassInit starts
        // with the old text. The SubclassPreShow call below then lays out the new text.
        if (!this.HasInitialized)
            this.PreShow();
        this.Content = Content;
        this.ConfirmClickedDelegate = ConfirmClickedDelegate;
        this.CancelClickedDelegate = CancelClickedDelegate;
        this.ShouldBeDrawnNextGUIFrame = true;
        if (this.HasInitialized)
            this.SubclassPreShow ();
    }


    public void HandleConfirmClick ()
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;
        
        // The delegate runs while the popup is still marked as showing, so a Show call made from
        // inside it returns early. The cancel path behaves the same way.
        if (this.ConfirmClickedDelegate != null)
            this.ConfirmClickedDelegate (false);

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    public void HandleCancelClick ()
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;
        
        if (this.CancelClickedDelegate != null)
            this.CancelClickedDelegate (false);

        this.ShouldBeDrawnNextGUIFrame = false;
    }

}
