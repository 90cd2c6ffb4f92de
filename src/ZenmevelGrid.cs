using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertically-scrolling grid, possibly with a header row, with cells represented as a sprite image (+colored overlay) and text clicked on.
/// Each row has its own height determined based on the biggest thing in each of its columns and the max it can have based on where it starts
/// and where it stops.  Columns have only a maxwidth etc that determines padding, as that will uniformly pad each thing in it.
/// </summary>
public class ZenmevelGrid : AbstractZenmevelControl
{
  public const int GRID_ROW_DIVIDER_WIDTH = 1;
  public const int GRID_COLUMN_DIVIDER_WIDTH = 1;
  public const int GRID_BORDER_WIDTH = 2;
  /// <summary>
  /// Integer division, so with width 2 this is 1.
  /// </summary>
  public const int GRID_BORDER_HALF_WIDTH = GRID_BORDER_WIDTH / 2;

  #region private variables
  private BitmapFontType /*underlying value*/ fontNormal;
  /// <summary>
  /// Typical font size to be used in this grid-- this is useful for when we're auto-trimming names to a certain width, or for when we want a bunch of things to display
  /// in a uniform manner even if they're in seperate places.
  /// </summary>
  public BitmapFontType FontNormal { get { return this.fontNormal; } }
  private float fontNormalCharacterSize;
  /// <summary>
  /// Typical font character size to be used in this grid-- this is useful for when we're auto-trimming names to a certain width, or for when we want a bunch of things to display
  /// in a uniform manner even if they're in seperate places.
  /// </summary>
  public float FontNormalCharacterSize { get { return this.fontNormalCharacterSize; } }
  private BitmapFontType /*underlying value */fontBold;
  /// <summary>
  /// Typical font size to be used in this grid for bold text-- this is useful for when we're auto-trimming names to a certain width, or for when we want a bunch of things to display
  /// in a uniform manner even if they're in seperate places.
  /// </summary>
  public BitmapFontType FontBold { get { return this.fontBold; } }
  private float fontBoldCharacterSize;
  /// <summary>
  /// Typical font character size to be used in this grid for bold text-- this is useful for when we're auto-trimming names to a certain width, or for when we want a bunch of things to display
  /// in a uniform manner even if they're in seperate places.
  /// </summary>
  public float FontBoldCharacterSize { get { return this.fontBoldCharacterSize; } }
  /// <summary>
  /// Scrolling ability.
  /// </summary>
  public ZenmevelScrollbarVertical VerticalScrollbar;

  private ZenmevelSize lastOverallGridSize;
  private Rect lastAdjustedScreenBounds;
  #endregion

  #region public variables
  public ZenmevelGridClickDelegate OverallClickDelegate = null;
  public ZenmevelGridMouseoverDelegate OverallMouseoverDelegate = null;
  /// <summary>
  /// Filled only by RecalculateSizes; rendering measures the size separately in
  /// lastOverallGridSize.
  /// </summary>
  private ZenmevelSize totalSize = ZenmevelSize.Create(0, 0);
  /// <summary>
  /// If true, the first row stays where it is (ie scrolling doesn't push it offscreen)
  /// </summary>
  public bool FreezeFirstRow = true;
  /// <summary>
  /// If true, the dividers are not drawn (but the space between cells is still there)
  /// </summary>
  public bool DisableDrawingOfDividers = false;
  /// <summary>
  /// If true, the background area will always expand to reach the bottom (or possibly right) bounds as defined in the window
  /// </summary>
  public bool UseDefinedBoundsEvenIfActualContentIsSmaller = true;
  /// <summary>
  /// Never allow anything to hide or fade out... and display it a little bit differently as well.
  /// </summary>
  public bool NeverHideOrFadeOutRows = false;
  /// <summary>
  /// Background image of grid
  /// </summary>
  public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelDarkness;
  public readonly List<ZenmevelGridColumnDefinition> ColumnDefinitions = new List<ZenmevelGridColumnDefinition>();
  public int TopOffsetY = 12;
  public readonly List<ZenmevelGridRow> Rows = new List<ZenmevelGridRow>();

  /// <summary>
  /// Set by any structural or column width change; the next RenderNonGUI recalculates sizes lazily,
  /// so several changes cost only one recalculation.
  /// </summary>
  public bool NeedsSizeRecheck = false;
  #endregion

  #region private variables
  private readonly List<float> rowDividerYCoordinates = new List<float>();
  private readonly List<float> columnDividerXCoordinates = new List<float>();
  #endregion

  public ZenmevelGrid()
  {
    this.fontNormal = BitmapFontType.SpaceExplorerBlackOutline;
    this.fontNormalCharacterSize = 14.0f;
    this.fontBold = BitmapFontType.SpaceExplorerBlackOutline;
    this.fontBoldCharacterSize = 14.0f;
    this.VerticalScrollbar = new ZenmevelScrollbarVertical();
  }

  public ZenmevelGridColumnDefinition AddColumn()
  {
    // The column index is the list position at creation, so columns must only ever be added at the
    // end.
    ZenmevelGridColumnDefinition toReturn = new ZenmevelGridColumnDefinition(this.ColumnDefinitions.Count, this);

    this.ColumnDefinitions.Add(toReturn);

    this.NeedsSizeRecheck = true;
    return toReturn;
  }
  public ZenmevelGridRow AddRow()
  {
    ZenmevelGridRow toReturn = new ZenmevelGridRow(this);

    this.Rows.Add(toReturn);

    this.NeedsSizeRecheck = true;
    return toReturn;
  }

  public void ClearRowCellContents(int FirstRowToClear, bool ActuallyRemoveClearedRows)
  {  
    // When removing, r is stepped back so the row that shifts into the same slot is not skipped;
    // every row from FirstRowToClear on is removed.
    for (int r = FirstRowToClear; r < this.Rows.Count; r++)
    {
      if (ActuallyRemoveClearedRows)
      {
        this.Rows.RemoveAt(r);
        r--;
      }
      else
      {
        ZenmevelGridRow row = this.Rows[r];
        for (int c = 0; c < this.ColumnDefinitions.Count; c++)
        {
          // Rows may have fewer cells than there are columns; missing cells are skipped.
          if (row.Cells.Count > c)
          {
            ZenmevelGridCell cell = this.Rows[r].Cells[c];
            cell.Text = "";
            cell.ClearImages();
            cell.ClickDelegate = null;
          }
        }
      }
    }
    this.NeedsSizeRecheck = true;
  }

  private void RecalculateSizes()
  {
    this.totalSize.Width = 0;
    this.totalSize.Height = 0;
    if (this.Rows.Count == 0) return;
    // The first row must have cells for sizes to be computed; otherwise the size stays 0 by 0.
    if (this.Rows[0].Cells.Count == 0) return;

    this.totalSize.Height += 2; //border size
    for (int r = 0; r < this.Rows.Count; r++)
    {
      ZenmevelGridRow row = this.Rows[r];
      // Each row gets its index when recalculating, because its height may depend on its position.
      row.RecalculateSizes(r);
      this.totalSize.Height += (row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH);
    }
    this.totalSize.Height += 2; //border size

    this.totalSize.Width += 2; //border size
    for (int c = 0; c < this.ColumnDefinitions.Count; c++)
    {
      ZenmevelGridColumnDefinition column = this.ColumnDefinitions[c];
      column.RecalculateSizes();
      this.totalSize.Width += (column.EffectiveWidth + GRID_COLUMN_DIVIDER_WIDTH);
    }
    this.totalSize.Width += 2; //border size
  }

  #region reinitialization and logic
  public override void OnPreShow()
  {
    this.VerticalScrollbar.OnPreShow();
  }

  public override void OnInput(Vector3 MousePositionFromTopLeft)
  {
    if (this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
    {
      //ok, we actually need to search for the right row
      for (int r = 0; r < this.Rows.Count; r++)
      {
        ZenmevelGridRow row = this.Rows[r];

        if (row.LastRowAdjustedY + row.EffectiveHeight < this.lastAdjustedScreenBounds.y || row.LastRowAdjustedY > this.lastAdjustedScreenBounds.yMax)
        {
          continue;
        }
        
        row.OnInput(r, MousePositionFromTopLeft, this.lastAdjustedScreenBounds);
      }
    }
    this.VerticalScrollbar.OnInput(MousePositionFromTopLeft);
  }
  
  public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {
    if (this.NeedsSizeRecheck) this.RecalculateSizes();

    DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);

    Rect adjustedBounds = this.GetBounds(ParentBounds);
    this.lastAdjustedScreenBounds = adjustedBounds;
    // 26 pixels on the right are held back for the scrollbar, so rows and clicks stay out of that
    // area.
    this.lastAdjustedScreenBounds.width -= 26;


    this.rowDividerYCoordinates.Clear();
    this.columnDividerXCoordinates.Clear();

    
    this.lastOverallGridSize = ZenmevelSize.Create(0,0);
    if (this.ColumnDefinitions.Count > 0)
    {
      this.lastOverallGridSize.Width += ZenmevelGrid.GRID_BORDER_WIDTH;
      for (int c = 0; c < this.ColumnDefinitions.Count; c++)
      {
        ZenmevelGridColumnDefinition column = this.ColumnDefinitions[c];
        this.lastOverallGridSize.Width += column.EffectiveWidth;

        // The divider x is recorded after the column width and before the divider's own width, so
        // it sits just past the column's right edge. Row divider y values below follow the same
        // rule.
        this.columnDividerXCoordinates.Add(this.lastOverallGridSize.Width);

        this.lastOverallGridSize.Width += ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;
      }
      this.lastOverallGridSize.Width += ZenmevelGrid.GRID_BORDER_WIDTH;

      this.lastOverallGridSize.Height += ZenmevelGrid.GRID_BORDER_WIDTH;
      for (int r = 0; r < this.Rows.Count; r++)
      {
        ZenmevelGridRow row = this.Rows[r];
        this.lastOverallGridSize.Height += row.EffectiveHeight;

        this.rowDividerYCoordinates.Add(this.lastOverallGridSize.Height);

        this.lastOverallGridSize.Height += ZenmevelGrid.GRID_ROW_DIVIDER_WIDTH;
      }
      this.lastOverallGridSize.Height += ZenmevelGrid.GRID_BORDER_WIDTH;
    }
    
    if (this.UseDefinedBoundsEvenIfActualContentIsSmaller)
    {
      // The size is only stretched to fill the bounds, never shrunk. The extra 26 is taken off on
      // top of the earlier 26.
      if (this.lastOverallGridSize.Width < this.lastAdjustedScreenBounds.width - 26)
        this.lastOverallGridSize.Width = Mathf.CeilToInt(this.lastAdjustedScreenBounds.width) - 26;
      if (this.lastOverallGridSize.Height < this.lastAdjustedScreenBounds.height - 26)
        this.lastOverallGridSize.Height = Mathf.CeilToInt(this.lastAdjustedScreenBounds.height) - 26;
    }

    //let's pretend there are no scrollbars for a minute
    R.Draw9PartSprite(this.BackgroundStyle, Mathf.RoundToInt(this.lastAdjustedScreenBounds.x), Mathf.RoundToInt(this.lastAdjustedScreenBounds.y), Mathf.RoundToInt(this.lastAdjustedScreenBounds.width), Mathf.RoundToInt(this.lastAdjustedScreenBounds.height), true,
                      DrawIn.ScreenUnits, DrawColor, DrawLayer);
    // The scroll range is the content height beyond the visible child height. If the content fits,
    // the value is zero or negative and the scrollbar hides itself.
    this.VerticalScrollbar.MaxScrollingOffset = this.lastOverallGridSize.Height - this.childBounds.height;
    // The scrollbar gets the full unadjusted bounds, so it is placed inside the 26 pixels reserved
    // above.
    this.VerticalScrollbar.RenderNonGUI(R, DrawLayer, DrawColor, adjustedBounds, EffectiveScrollPosition, MousePositionFromTopLeft);

    float lineDrawLocation;
    if (!this.DisableDrawingOfDividers)
    {
      for (int r = 0; r < this.rowDividerYCoordinates.Count; r++)
      {
        float lineLocation = this.rowDividerYCoordinates[r];
        // The frozen header's divider never scrolls, and its visibility check is skipped below.
        if (this.FreezeFirstRow && r == 0)
        {
          lineDrawLocation = this.lastAdjustedScreenBounds.y + lineLocation + GRID_ROW_DIVIDER_WIDTH;
        }
        else
        {
          lineDrawLocation = (this.lastAdjustedScreenBounds.y + lineLocation + GRID_ROW_DIVIDER_WIDTH - this.VerticalScrollbar.CurrentScrollingOffset);
        }
        if (this.FreezeFirstRow && r == 0) { }
        else
        {
          if (lineDrawLocation + GRID_ROW_DIVIDER_WIDTH < this.lastAdjustedScreenBounds.y)
            continue;
          if (lineDrawLocation - GRID_ROW_DIVIDER_WIDTH > this.lastAdjustedScreenBounds.yMax)
          {
            // Divider y values only increase, so once one is past the bottom edge all the rest are
            // too.
            break;
          }
        }
        R.DrawLineHorizontal(Mathf.RoundToInt(this.lastAdjustedScreenBounds.x),
                             Mathf.RoundToInt(this.lastAdjustedScreenBounds.xMax),
                             Mathf.RoundToInt(lineDrawLocation),
                             ZenmevelLineType.Basic,
                             GRID_ROW_DIVIDER_WIDTH, ColorMath.A80Brown,
                             DrawIn.ScreenUnits, DrawLayer);
      }
      for (int c = 0; c < this.columnDividerXCoordinates.Count; c++)
      {
        float lineLocation = this.columnDividerXCoordinates[c];
        lineDrawLocation = this.lastAdjustedScreenBounds.x + lineLocation + GRID_COLUMN_DIVIDER_WIDTH;
        if (lineDrawLocation + GRID_COLUMN_DIVIDER_WIDTH < this.lastAdjustedScreenBounds.x)
          continue;
        if (lineDrawLocation - GRID_COLUMN_DIVIDER_WIDTH > this.lastAdjustedScreenBounds.xMax)
        {
          break;
        }
        R.DrawLineVertical(Mathf.RoundToInt(lineDrawLocation),
                             Mathf.RoundToInt(this.lastAdjustedScreenBounds.y),
                             Mathf.RoundToInt(this.lastAdjustedScreenBounds.yMax),
                             ZenmevelLineType.Basic,
                             GRID_COLUMN_DIVIDER_WIDTH, ColorMath.A80Brown,
                             DrawIn.ScreenUnits, DrawLayer);
      }
    }

    // The first row's y starts at the top minus the scroll offset. When the header is frozen, the
    // scroll loop below starts from row 1 but still advances past the header height.
    float rowYOffsetTracker = this.lastAdjustedScreenBounds.y - this.VerticalScrollbar.CurrentScrollingOffset;

    if (this.FreezeFirstRow && this.Rows.Count > 0)
    {
      ZenmevelGridRow firstRow = this.Rows[0];
      rowYOffsetTracker += firstRow.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
    }

    for (int r = this.FreezeFirstRow ? 1 : 0; r < this.Rows.Count; r++)
    {
      ZenmevelGridRow row = this.Rows[r];
      // Saved so OnInput can hit-test rows using the positions from the last drawn frame.
      row.LastRowAdjustedY = rowYOffsetTracker;

      if (this.NeverHideOrFadeOutRows ||
          !(row.LastRowAdjustedY + row.EffectiveHeight < this.lastAdjustedScreenBounds.y || row.LastRowAdjustedY > this.lastAdjustedScreenBounds.yMax))
      {
        row.Render(R, r, this.lastAdjustedScreenBounds, DrawLayer, DrawColor);
      }

      rowYOffsetTracker += row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
    }

    // The frozen header is drawn last, over a fresh background strip, so rows scrolled beneath it
    // are covered. Its y is reset to the top for input.
    if (this.FreezeFirstRow && this.Rows.Count > 0)
    {
      ZenmevelGridRow firstRow = this.Rows[0];
      firstRow.LastRowAdjustedY = this.lastAdjustedScreenBounds.y;
      R.Draw9PartSprite(this.BackgroundStyle, Mathf.RoundToInt(this.lastAdjustedScreenBounds.x), Mathf.RoundToInt(this.lastAdjustedScreenBounds.y), Mathf.RoundToInt(this.lastAdjustedScreenBounds.width), Mathf.RoundToInt(firstRow.EffectiveHeight), true,
                        DrawIn.ScreenUnits, DrawColor, DrawLayer);
      firstRow.Render(R, 0, this.lastAdjustedScreenBounds, DrawLayer, DrawColor);
    }
  }

  public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {      
  }
  #endregion
}

/// <summary>
/// Really not a reused class, but this is cleaner than three parallel data structures for rows, columns, and values.
/// </summary>
public class ZenmevelGridColumnDefinition
{
  #region private variables
  /// <summary>
  /// Widths are only changed through the setters below, so any real change marks the owning grid
  /// for a size recheck.
  /// </summary>
  private int minimumWidth = 0;
  private int maximumWidth = 0;
  private int paddingWidth = 0;
  private int effectiveWidth = 0;
  #endregion

  #region public variables
  /// <summary>
  /// The table that owns this column
  /// </summary>
  public readonly ZenmevelGrid Table;

  /// <summary>
  /// The number of this column (ie which one in order it is)
  /// </summary>
  public readonly int ColumnIndex;

  /// <summary>
  /// Minimum width of each cell in this cell.  Will be less if everything is skinny.
  /// Why this is relevant: If the cell has an image, assume that image is always present.
  /// Thus, there'll be at least enough space for the image, even if there's no text.
  /// </summary>
  public int MinimumWidth
  {
    get { return this.minimumWidth; }
    set
    {
      if (this.minimumWidth != value)
      {
        Table.NeedsSizeRecheck = true;
        this.minimumWidth = value;
      }
    }
  }
  /// <summary>
  /// Maximum width of each cell in this cell.  Won't be more if something is larger.
  /// </summary>
  public int MaximumWidth
  {
    get { return this.maximumWidth; }
    set
    {
      if (this.maximumWidth != value)
      {
        Table.NeedsSizeRecheck = true;
        this.maximumWidth = value;
      }
    }
  }
  /// <summary>
  /// Padding of each cell in this cell.  Will be added in on top of the minimumwidth and whatever based on contents.
  /// </summary>
  public int PaddingWidth
  {
    get
    {
      return this.paddingWidth;
    }
    set
    {
      if (this.paddingWidth != value)
      {
        Table.NeedsSizeRecheck = true;
        this.paddingWidth = value;
      }
    }
  }
  /// <summary>
  /// If this returns too high a value because everything turned out undersized for the final calculation, you should recheck the size of the table with RecalculateSize on the grid
  /// </summary>
  public int EffectiveWidth { get { return this.effectiveWidth; } }
  public TextAlign Alignment = TextAlign.Center;
  #endregion

  public ZenmevelGridColumnDefinition(int ColumnIndex, ZenmevelGrid Table)
  {
    this.Table = Table;
    this.ColumnIndex = ColumnIndex;
  }

  public void RecalculateSizes()
  {
    this.effectiveWidth = 0;
    for (int r = 0; r < this.Table.Rows.Count; r++)
    {
      ZenmevelGridRow row = this.Table.Rows[r];
      if (row.Cells.Count > ColumnIndex)
      {
        ZenmevelGridCell cell = row.Cells[ColumnIndex];
        if (this.effectiveWidth < cell.EffectiveWidth)
          this.effectiveWidth = cell.EffectiveWidth;
      }
    }
    // Order matters: the minimum is applied first, then padding is added, then the maximum caps
    // the total. For example, content 40, minimum 50, padding 10 and maximum 55 gives 55.
    if (this.effectiveWidth < this.minimumWidth) this.effectiveWidth = this.minimumWidth;
    this.effectiveWidth += this.paddingWidth;
    if (this.maximumWidth > 0 && this.effectiveWidth > this.maximumWidth) this.effectiveWidth = this.maximumWidth;
  }
}
