/// <summary>
/// Holds one queued text-draw request whose parameters SetTextToDisplay stores and Render draws
/// later through a SpriteText the instance keeps for reuse. Instances come from per-layer lists in
/// DelayedRenderer via GetNextFree. Render skips text that is empty, has no font, or lies wholly
/// off screen, pushes the settings into the sprite, and lays it out again only when something
/// changed. It then draws either immediately with DrawMeshNow or through the queued DrawMesh path,
/// updating DelayedRenderer's counters.
/// </summary>
public class DelayedSpriteText
{
    public string Text;
    private float X;
    private float Y;
    private int Width;
    private int Height;
    private float CharacterSize;
    private UnityEngine.Color TextColor;
    private SpriteText.Alignment_Type Alignment;

    public int DelayedIndex = 0;

    /// <summary>
    /// Created once per instance and kept across frames, so the setters in Render can report
    /// whether a value actually changed since the last draw.
    /// </summary>
    private SpriteText sprite = null;

    private BitmapFontType FontType = BitmapFontType.None;

    public static DelayedSpriteText GetNextFree(DrawLayer Layer)
    {
        return DelayedRenderer.listsByDrawLayer[(int)Layer].GetNextFreeDelayedSpriteText();
    }

    public DelayedSpriteText(int DelayedIndex)
    {
        this.DelayedIndex = DelayedIndex;
        sprite = new SpriteText();
    }

    public void SetTextToDisplay(string Text, float X, float Y, int Width, int Height, float CharacterSize,
        UnityEngine.Color TextColor, BitmapFontType FontType, SpriteText.Alignment_Type Alignment)
    {
        this.Text = Text;
        this.X = X;
        this.Y = Y;
        this.Width = Width;
        this.Height = Height;
        this.CharacterSize = CharacterSize;
        this.TextColor = TextColor;
        this.FontType = FontType;
        this.Alignment = Alignment;
    }

    public void Render(int CurrentZIndex, int CurrentRenderQueue, bool UseDrawMeshNow)
    {
        if (Text == null || Text.Length <= 0 || this.FontType == BitmapFontType.None)
            return;

        //Check bounds
        if (X > Game.Instance.ActualWidth)
            return;
        if (Y > Game.Instance.ActualHeight)
            return;
        // A box is skipped only when it lies wholly outside the screen: with X = -50 and Width 40,
        // X + Width = -10 < 0, so it is skipped; with Width 60 it is drawn partly visible.
        if (X + this.Width < 0)
            return;
        if (Y + this.Height < 0)
            return;

        // Each setter below returns true when it reports a change, and hadToReset gathers these so
        // that at most one extra layout follows.
        bool hadToReset = false;

        if (sprite.SetFont(FontType, false))
            hadToReset = true;
        sprite.EnsureHasBeenStarted();

        //don't try to render until the texture that contains text is loaded
        if (sprite.fontImage == null || sprite.fontImage.Texture == null)
            return;

        if (sprite.SetCharacterSize(CharacterSize, false))
            hadToReset = true;

        if (sprite.SetColor(TextColor, false))
            hadToReset = true;

        if (sprite.SetAlignment(this.Alignment, false))
            hadToReset = true;

        // LayoutText is called here only when SetText reports no change and a setting above did
        // change, so an unchanged string with a new size or color still gets its mesh rebuilt.
        if (sprite.SetText(Text) == false)
        {
            //didn't change text
            if (hadToReset)
                sprite.LayoutText(sprite.removeUnsupportedCharacters);
        }

        if (sprite.fontImage != null)
        {
            if (sprite.fontImage.Texture == null)
                sprite.fontImage.QueueForLoading();
            else
            {
                if (sprite.hasEverSetPixelToUV == false)
                    sprite.SetPixelToUV();

                if (UseDrawMeshNow)
                {
                    // The material pass is set only when the font image differs from the one last
                    // used in DrawMeshNow mode, so consecutive texts that share a font image reuse
                    // the active pass.
                    if (sprite.fontImage.ID != DelayedRenderer.LastGameImageIDForDrawMeshNow)
                    {
                        sprite.fontImage.GetMaterial(FinalShaderType.Normal, true).SetPass(0);
                        DelayedRenderer.LastDirect_MaterialSetCount++;
                    }
                    DelayedRenderer.LastDirect_TextCount++;
                    // Y is flipped because Y is measured down from the top while the mesh is
                    // placed from the bottom: with ActualHeight 1080 and Y 100 the mesh goes at
                    // 980, and the Z index sets depth order.
                    UnityEngine.Graphics.DrawMeshNow(sprite.mesh,
                        new UnityEngine.Vector3(X, Game.Instance.ActualHeight - Y, CurrentZIndex),
                        UnityEngine.Quaternion.identity);

                    DelayedRenderer.LastGameImageIDForDrawMeshNow = sprite.fontImage.ID;
                }
                else
                {
                    DelayedRenderer.LastIndirect_TextCount++;
                    // The shared property block is cleared before each queued draw so that nothing
                    // set by an earlier draw carries over.
                    DelayedRenderer.ReusablePropertyBlock.Clear();
                    UnityEngine.Material m = sprite.fontImage.GetMaterial(FinalShaderType.Normal, false);
                    UnityEngine.Graphics.DrawMesh(sprite.mesh,
                        UnityEngine.Matrix4x4.TRS(new UnityEngine.Vector3(X, Game.Instance.ActualHeight - Y, CurrentZIndex),
                            UnityEngine.Quaternion.identity, UnityEngine.Vector3.one), m,
                        0, null, 0, DelayedRenderer.ReusablePropertyBlock);
                }
            }
        }
    }
}
