/// <summary>
/// Mouseover callback taking the row index first, then the column index.
/// </summary>
public delegate void ZenmevelGridMouseoverDelegate( int RowIndex, int ColumnIndex);
