/*
 * A single shared window reports the progress of downloading update packages and lets the player
 * cancel. Each frame it reads the game's downloaded, pending and in-flight update state, rebuilds
 * the label text, and re-centers itself.
 */
using UnityEngine;

public class UpdateProgress : AbstractZenmevelWindow
{
    public static UpdateProgress Instance = new UpdateProgress();

    private ZenmevelLabel label;

    private ZenmevelButton btnCancel;

    private string lastLabelText = "";

    private UpdateProgress()
    {
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        label = AddLabel(450, 75, "");
        CanBeAutoClosed = false;
        // Cancelling empties both update queues, marks the update as cancelled, disposes any
        // request in progress, and hides the window.
        btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), delegate
        {
            Game.Instance.UpdatesToDownload.Clear();
            Game.Instance.DownloadedUpdates.Clear();
            Game.Instance.HasCanceledUpdate = true;
            if (Game.Instance.UpdateWWW != null)
            {
                Game.Instance.UpdateWWW.Dispose();
                Game.Instance.UpdateWWW = null;
            }

            ShouldBeDrawnNextGUIFrame = false;
        });
        SetFromControls();
        CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        label.SetText("", BitmapFontType.SommetLight, 14f);
        btnCancel.childBounds.y = label.childBounds.yMax + 10f;
        btnCancel.childBounds.x = label.childBounds.x;
        SetFromControls();
        // Horizontal centering of the button is done after SetFromControls, so it uses the window
        // width computed from the laid-out controls.
        btnCancel.childBounds.x = (Bounds.width - btnCancel.childBounds.width) / 2f;
    }

    protected override bool SubclassPreRender()
    {
        // The total counts downloaded, pending and the one in flight, so 2 done, 1 active and 3
        // queued show "2 / 6".
        int num = Game.Instance.DownloadedUpdates.Count + ((Game.Instance.UpdateWWW == null) ? 0 : 1) + Game.Instance.UpdatesToDownload.Count;
        string text = Language.Current.GetValue("UpdatePackages") + Game.Instance.DownloadedUpdates.Count + " / " + num + "\n" + Language.Current.GetValue("UpdatePackageDownload") + ((Game.Instance.UpdateWWW != null) ? ((Game.Instance.UpdateWWW.progress * 100f).ToString("##0") + "%") : "");
        // The label is only re-set when the text changes, since progress is rebuilt every frame.
        if (lastLabelText != text)
        {
            lastLabelText = text;
            label.SetText(text, BitmapFontType.SommetLight, 14f);
        }

        CenterWindow();
        return true;
    }
}
