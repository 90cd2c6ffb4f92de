/*
 * Holds one grid row's cells and works out the row's height, its cell rectangles, its mouse
 * handling and its drawing. Changing a height limit or adding a cell sets the grid's
 * NeedsSizeRecheck flag, and RecalculateSizes then measures every cell and sets EffectiveHeight.
 * GetCellBounds places each cell from the grid's column widths and LastRowAdjustedY. OnInput and
 * Render both use those same rectangles, so hit tests match what is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of a ZenmevelGrid: its cells, left to right, one per column. Its height is that of its
/// tallest cell, held between MinimumHeight and MaximumHeight (0 means no limit).
/// </summary>
public class ZenmevelGridRow
{
    public readonly ZenmevelGrid Table;
    public readonly List<ZenmevelGridCell> Cells = new List<ZenmevelGridCell>();

    private int minimumHeight = 0;
    private int maximumHeight = 0;
    /// <summary>
    /// Only RecalculateSizes writes this, so it stays 0 until that runs.
    /// </summary>
    private int effectiveHeight = 0;

    /// <summary>
    /// Screen y of the row's top as last drawn, for hit tests.
    /// </summary>
    public float LastRowAdjustedY = 0;

    public ZenmevelGridRow( ZenmevelGrid Table )
    {
        this.Table = Table;
    }

    public int MinimumHeight
    {
        get { return this.minimumHeight; }
        set
        {
            // Setting the same value again does not flag the grid for a size recheck.
            if ( this.minimumHeight != value )
            {
                Table.NeedsSizeRecheck = true;
                this.minimumHeight = value;
            }
        }
    }

    public int MaximumHeight
    {
        get { return this.maximumHeight; }
        set
        {
            if ( this.maximumHeight != value )
            {
                Table.NeedsSizeRecheck = true;
                this.maximumHeight = value;
            }
        }
    }

    public int EffectiveHeight { get { return this.effectiveHeight; } }

    public ZenmevelGridCell AddCell( string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelGridCell cell = new ZenmevelGridCell( this.Table );
        cell.SetFont( FontType, CharacterSize );
        cell.Text = Text;
        return AddCell( cell );
    }

    public ZenmevelGridCell AddCell( IGameImage Image )
    {
        ZenmevelGridCell cell = new ZenmevelGridCell( this.Table );
        cell.AddImage( Image );
        return AddCell( cell );
    }

    /// <summary>
    /// Both public AddCell overloads end here, so every new cell flags the grid for a size recheck.
    /// </summary>
    private ZenmevelGridCell AddCell( ZenmevelGridCell Cell )
    {
        this.Cells.Add( Cell );
        this.Table.NeedsSizeRecheck = true;
        return Cell;
    }

    public void RecalculateSizes( int RowIndex )
    {
        // Example: cells 12 and 20 tall give 20. With MinimumHeight 24 it becomes 24, and with
        // MaximumHeight 16 it becomes 16. The maximum is applied last, so it wins when the minimum
        // is higher.
        this.effectiveHeight = 0;
        for ( int c = 0; c < this.Cells.Count; c++ )
        {
            ZenmevelGridCell cell = this.Cells[c];
            cell.RecalculateSizes();
            if ( this.effectiveHeight < cell.EffectiveHeight )
                this.effectiveHeight = cell.EffectiveHeight;
        }
        if ( this.effectiveHeight < this.minimumHeight ) this.effectiveHeight = this.minimumHeight;
        if ( this.maximumHeight > 0 && this.effectiveHeight > this.maximumHeight ) this.effectiveHeight = this.maximumHeight;
    }

    /// <summary>
    /// Each cell spans its column's width, starting after the grid border and the dividers of the
    /// columns before it.
    /// </summary>
    private Rect GetCellBounds( int ColumnIndex, Rect GridBounds )
    {
        // Example: column widths 100 and 50 put the third cell at GridBounds.x + GRID_BORDER_WIDTH
        // + 100 + 50 plus two divider widths. A cell past the last column definition starts after
        // all the columns and gets width 0.
        float x = GridBounds.x + ZenmevelGrid.GRID_BORDER_WIDTH;
        for ( int c = 0; c < ColumnIndex && c < this.Table.ColumnDefinitions.Count; c++ )
            x += this.Table.ColumnDefinitions[c].EffectiveWidth + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;
        float width = ColumnIndex < this.Table.ColumnDefinitions.Count ? this.Table.ColumnDefinitions[ColumnIndex].EffectiveWidth : 0;
        return new Rect( x, this.LastRowAdjustedY + ZenmevelGrid.GRID_BORDER_HALF_WIDTH, width, this.effectiveHeight );
    }

    public void OnInput( int RowIndex, Vector3 MousePositionFromTopLeft, Rect GridBounds )
    {
        for ( int c = 0; c < this.Cells.Count; c++ )
        {
            Rect cellBounds = GetCellBounds( c, GridBounds );
            if ( !cellBounds.Contains( MousePositionFromTopLeft ) )
                continue;
            if ( this.Table.OverallMouseoverDelegate != null )
                this.Table.OverallMouseoverDelegate( RowIndex, c );
            // The mouseover delegate runs for any event over the cell, but a click is acted on
            // only for a mouse-down. The cell's own click delegate takes precedence over the
            // grid's, and the event is consumed before the delegate runs.
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown )
            {
                ZenmevelGridClickDelegate clickDelegate = this.Cells[c].ClickDelegate != null ? this.Cells[c].ClickDelegate : this.Table.OverallClickDelegate;
                if ( clickDelegate != null )
                {
                    ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                    clickDelegate( RowIndex, c );
                }
            }
        }
    }

    public void Render( UnityRenderer R, int RowIndex, Rect GridBounds, DrawLayer DrawLayer, Color DrawColor )
    {
        for ( int c = 0; c < this.Cells.Count; c++ )
        {
            // Cells past the column definitions are drawn left-aligned.
            TextAlign alignment = c < this.Table.ColumnDefinitions.Count ? this.Table.ColumnDefinitions[c].Alignment : TextAlign.Left;
            this.Cells[c].Render( R, GetCellBounds( c, GridBounds ), alignment, DrawLayer, DrawColor );
        }
    }
}
