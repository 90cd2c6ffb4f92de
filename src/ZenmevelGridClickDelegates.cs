/// <summary>
/// Click callback receiving a grid cell as row, then column index.
/// </summary>
public delegate void ZenmevelGridClickDelegate( int RowIndex, int ColumnIndex);
