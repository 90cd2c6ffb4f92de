using UnityEngine;

/// <summary>
/// A scrollbar for use on the right-hand side of a vertically-scrolling grid
/// </summary>
public class ZenmevelScrollbarVertical : AbstractZenmevelControl
{
  #region private variables
  /// <summary>
  /// This is used to track the original position of the mouse when the thumb is initially grabbed
  /// </summary>
  private Vector3 dragStartMousePositionFromTopLeft;
  /// <summary>
  /// This is used to track the original position of the scroll when the thumb is initially grabbed
  /// </summary>
  private float dragStartCurrentScrollingOffset;

  /// <summary>
  /// Input hit area, a copy of the drawn bar widened by 6 pixels on each side so the thin bar is
  /// easier to grab.
  /// </summary>
  private Rect lastAdjustedScreenBoundsForInput;
  #endregion

  #region public variables
  /// <summary>
  /// This is the key variable used to track the control's input state-- if it is true, then we're currently in the process of moving the bar
  /// </summary>
  public bool IsMouseDown = false;
  /// <summary>
  /// Current amount that we are scrolling.
  /// Can be modified any time; is barred from being below 0 or above MaxScrollingOffset automatically.
  /// </summary>
  public float CurrentScrollingOffset = 0;
  /// <summary>
  /// Maximum scolling offset-- amount scrolled to the bottom, essentially.
  /// </summary>
  public float MaxScrollingOffset = 0;
  /// <summary>
  /// Tracks whether or not the last Render call ever actually rendered
  /// </summary>
  public bool DidRenderOnLastAttempt;
  #endregion

  public ZenmevelScrollbarVertical()
  {
    // The bar is 2 pixels wide and starts 6 pixels down; height and x are set on each render from
    // the parent bounds.
    childBounds.width = 2;
    childBounds.y = 6;
  }

  public override void OnPreShow()
  {
    // Resets drag state so a drag interrupted while hidden does not resume when shown.
    this.IsMouseDown = false;
  }

  /// <summary>
  /// Travel range of the thumb in pixels, saved during render and used by OnInput to turn mouse
  /// movement into a scroll offset.
  /// </summary>
  private float lastMaxThumbOffset = 0;

  public override void OnInput(Vector3 MousePositionFromTopLeft)
  {
    if (!this.IsEnabled || !this.IsVisible) return;
    // No scrollable content means no drag handling; this also keeps the MaxScrollingOffset-based
    // maths below away from zero.
    if (this.MaxScrollingOffset <= 0) return;

    if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
        ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown &&
        !this.IsMouseDown &&
        lastAdjustedScreenBoundsForInput.Contains(MousePositionFromTopLeft))
    {
      this.IsMouseDown = true;
      this.dragStartMousePositionFromTopLeft = MousePositionFromTopLeft;
      this.dragStartCurrentScrollingOffset = this.CurrentScrollingOffset;
    }
    if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
        ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp &&
        this.IsMouseDown)
    {
      this.IsMouseDown = false;
    }

    if (this.IsMouseDown)
    {
      float delta = MousePositionFromTopLeft.y - this.dragStartMousePositionFromTopLeft.y;
      // Mouse movement is scaled from thumb travel to content offset, e.g. 30 pixels of drag with
      // 150 pixels of travel and a 600 max offset gives +120. Measured from the drag start rather
      // than summed per frame, so rounding does not pile up.
      this.CurrentScrollingOffset = this.dragStartCurrentScrollingOffset + ((delta / lastMaxThumbOffset) * this.MaxScrollingOffset);

      if (this.CurrentScrollingOffset < 0) this.CurrentScrollingOffset = 0;
      if (this.CurrentScrollingOffset > this.MaxScrollingOffset)
        this.CurrentScrollingOffset = this.MaxScrollingOffset;

      //moving the scrollbar, even a bit, counts as having clicked it
      ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
    }
  }

  public void HandleMouseWheel(float MouseWheelDelta)
  {
    // Each wheel unit scrolls 5 pixels; a positive delta scrolls up, and the result is clamped to
    // 0..MaxScrollingOffset.
    this.CurrentScrollingOffset -= (MouseWheelDelta * 5);
    if (this.CurrentScrollingOffset < 0) this.CurrentScrollingOffset = 0;
    if (this.CurrentScrollingOffset > this.MaxScrollingOffset)
      this.CurrentScrollingOffset = this.MaxScrollingOffset;
  }

  public override void RenderNonGUI(UnityRenderer R,
                                    DrawLayer DrawLayer,
                                    Color DrawColor,
                                    Rect ParentBounds,
                                    Vector2 EffectiveScrollPosition,
                                    Vector3 MousePositionFromTopLeft)
  {
    this.DidRenderOnLastAttempt = false;
    if (!this.IsEnabled || !this.IsVisible) return;

    // Clamped here too because callers can set CurrentScrollingOffset or shrink MaxScrollingOffset
    // directly.
    if (this.CurrentScrollingOffset > this.MaxScrollingOffset) this.CurrentScrollingOffset = this.MaxScrollingOffset;
    if (this.CurrentScrollingOffset < 0) this.CurrentScrollingOffset = 0;

    // Exits before the thumb maths, which divides by MaxScrollingOffset and depends on a positive
    // height.
    if (this.MaxScrollingOffset <= 0 || ParentBounds.height <= 0)
    {
      return;
    }

    this.childBounds.x = ParentBounds.width - this.childBounds.width - 6;
    // 6-pixel margin at top and bottom, matching childBounds.y.
    this.childBounds.height = ParentBounds.height - 6 - 6;

    Rect adjustedBounds = this.GetBounds(ParentBounds);
    lastAdjustedScreenBoundsForInput = adjustedBounds;
    lastAdjustedScreenBoundsForInput.x -= 6;
    lastAdjustedScreenBoundsForInput.width += 12;

    //actually draw background & frame
    R.Draw9PartSprite(Game.defVerticalScrollbar, Mathf.RoundToInt(adjustedBounds.x), Mathf.RoundToInt(adjustedBounds.y), Mathf.RoundToInt(adjustedBounds.width), Mathf.RoundToInt(adjustedBounds.height), true,
                      DrawIn.ScreenUnits, DrawColor, DrawLayer);

    adjustedBounds.y += 1;
    adjustedBounds.height -= 2;
    adjustedBounds.width -= 1;
    
    //draw thumb
    float ScrollbarThumbSizeFactor = ParentBounds.height / (this.MaxScrollingOffset + ParentBounds.height);
    float fullHeightOfThumb = adjustedBounds.height * ScrollbarThumbSizeFactor;
    lastMaxThumbOffset = adjustedBounds.height - fullHeightOfThumb;
    float fullHeightOfThumbOffset = lastMaxThumbOffset * (this.CurrentScrollingOffset / MaxScrollingOffset);

    if (fullHeightOfThumbOffset > lastMaxThumbOffset)
      fullHeightOfThumbOffset = lastMaxThumbOffset;
    R.Draw9PartSprite(Game.defVerticalScrollbarThumb, Mathf.RoundToInt(adjustedBounds.x), Mathf.RoundToInt(adjustedBounds.y + fullHeightOfThumbOffset), Mathf.RoundToInt(adjustedBounds.width), Mathf.RoundToInt(fullHeightOfThumb), true,
                      DrawIn.ScreenUnits, DrawColor, DrawLayer);

    this.DidRenderOnLastAttempt = true;
  }

  /// <summary>
  /// True when any part of an element centred around buttonRectY, with half-height HalfHeight,
  /// overlaps the scroll area.
  /// </summary>
  public bool CalculateShouldDrawElementAtAll(float buttonRectY, float HalfHeight, float MinScrollingAreaY, float MaxScrollingAreaY)
  {
    return (buttonRectY + HalfHeight > MinScrollingAreaY) &&
           (buttonRectY - HalfHeight < MaxScrollingAreaY);
  }

  /// <summary>
  /// Alpha falls from 1 to 0 as an element passes the top or bottom edge, e.g. with HalfHeight 10
  /// and 4 pixels above the top it gives 0.6. The result can go negative, so callers should check
  /// CalculateShouldDrawElementAtAll first.
  /// </summary>
  public float CalculateFadeColorAlpha(float buttonRectY, float HalfHeight, float MinScrollingAreaY, float MaxScrollingAreaY)
  {
    if (buttonRectY < MinScrollingAreaY)
      return ((HalfHeight) - (MinScrollingAreaY - buttonRectY)) / (HalfHeight);
    else if (buttonRectY + HalfHeight + HalfHeight > MaxScrollingAreaY)
      return ((HalfHeight) - ((buttonRectY + HalfHeight + HalfHeight) - MaxScrollingAreaY)) / (HalfHeight);
    else
      return 1.0f;
  }

  public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {      
  }
}
