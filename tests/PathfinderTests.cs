/*
 * Checks ZenmevelPathfinder on small character grids. Grid turns strings into linked Cells, and
 * GridPathfinder maps each pathfinder hook onto a Cell field. Each test builds a grid, calls Path,
 * then reads LastWrittenPathfindingResult, which lists the path from start to goal with both ends
 * included. The second test reuses one pathfinder and one grid for two calls in a row.
 */
using System.Collections.Generic;
using Xunit;

public class PathfinderTests
{
    /// <summary>
    /// A grid of cells for ZenmevelPathfinder: '#' is a wall, four neighbours per cell.
    /// </summary>
    private class Cell
    {
        /// <summary>
        /// Cost holds the cumulative cost that the pathfinder writes, and Call holds the call
        /// number stamped when the cell was last reset.
        /// </summary>
        public int X, Y, Id, Cost, Call;
        public bool Wall, Open, Closed;
        public Cell Parent;
        public List<Cell> Neighbors = new List<Cell>();
    }

    /// <summary>
    /// The distance estimate is Manhattan distance, so (1,2) to (3,2) gives 2, and each cell's own
    /// cost is 1.
    /// </summary>
    private class GridPathfinder : ZenmevelPathfinder<Cell>
    {
        public void Path( Cell a, Cell b ) { WritePathFor( a, b ); }
        protected override int GetDistanceBetweenNodes( Cell a, Cell b ) { return System.Math.Abs( a.X - b.X ) + System.Math.Abs( a.Y - b.Y ); }
        protected override int GetIndividualCostOfNode( Cell n ) { return 1; }
        protected override int GetCumulativeCostOfNode( Cell n ) { return n.Cost; }
        protected override int GetNeighborCount( Cell n ) { return n.Neighbors.Count; }
        protected override Cell GetNeighborOfNodeByIndex( Cell n, int i ) { return n.Neighbors[i]; }
        protected override bool GetIsNodePassable( Cell n ) { return !n.Wall; }
        protected override void SetParentAndCumulativeCostOfNode( Cell n, Cell p, int c ) { n.Parent = p; n.Cost = c; }
        /// <summary>
        /// Stamping Call with the current call number makes
        /// GetDoesNodeHaveOldDataFromPreviousPathfindingCall report false for this cell until the
        /// call number moves on.
        /// </summary>
        protected override void ClearParentsAndCumulativeCosts( Cell n ) { n.Parent = null; n.Cost = 0; n.Open = n.Closed = false; n.Call = CurrentPathfindingCallNumber; }
        protected override Cell GetParentOfNode( Cell n ) { return n.Parent; }
        protected override bool GetDoesNodeHaveOldDataFromPreviousPathfindingCall( Cell n ) { return n.Call < CurrentPathfindingCallNumber; }
        protected override bool GetDoesNodeHaveOpenListFlag( Cell n ) { return n.Open; }
        protected override void SetNodeOpenListFlag( Cell n, bool v ) { n.Open = v; }
        protected override bool GetDoesNodeHaveClosedListFlag( Cell n ) { return n.Closed; }
        protected override void SetNodeClosedListFlag( Cell n, bool v ) { n.Closed = v; }
        protected override int GetUniqueIdentifierOfNode( Cell n ) { return n.Id; }
    }

    private static Cell[,] Grid( params string[] rows )
    {
        // The array is indexed [x, y] and takes its width from the first row, so all rows must be
        // the same length.
        Cell[,] g = new Cell[rows[0].Length, rows.Length];
        for ( int y = 0; y < rows.Length; y++ )
            for ( int x = 0; x < rows[y].Length; x++ )
                g[x, y] = new Cell { X = x, Y = y, Id = y * 100 + x, Wall = rows[y][x] == '#' };
        // These are the right, left, down and up steps as (dx, dy) pairs.
        int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };
        // Walls get neighbours too, and edge cells get fewer: the bounds check leaves corner (0,0)
        // with only (1,0) and (0,1). Passability is judged later through GetIsNodePassable.
        foreach ( Cell c in g )
            for ( int d = 0; d < 4; d++ )
                if ( c.X + dx[d] >= 0 && c.X + dx[d] < g.GetLength( 0 ) && c.Y + dy[d] >= 0 && c.Y + dy[d] < g.GetLength( 1 ) )
                    c.Neighbors.Add( g[c.X + dx[d], c.Y + dy[d]] );
        return g;
    }

    [Fact]
    public void FindsShortestPathRoundAWall()
    {
        Cell[,] g = Grid( ".....",
                          ".###.",
                          "..#..",
                          "....." );
        GridPathfinder p = new GridPathfinder();
        p.Path( g[1, 2], g[3, 2] );
        // round the wall's foot: (1,2) (1,3) (2,3) (3,3) (3,2)
        Assert.Equal( 5, p.LastWrittenPathfindingResult.Count );
        Assert.Same( g[1, 2], p.LastWrittenPathfindingResult[0] );
        Assert.Same( g[3, 2], p.LastWrittenPathfindingResult[4] );
        Assert.DoesNotContain( p.LastWrittenPathfindingResult, c => c.Wall );
    }

    [Fact]
    public void ReportsNoPathWhenWalledOff()
    {
        Cell[,] g = Grid( "..#..",
                          "..#..",
                          "..#.." );
        GridPathfinder p = new GridPathfinder();
        // Column 2 is a wall in every row, so (4,2) cannot be reached and the result is an empty
        // list.
        p.Path( g[0, 0], g[4, 2] );
        Assert.Empty( p.LastWrittenPathfindingResult );
        // This second call runs on the same cells after a failed search; (0,0) to (1,2) is three
        // steps, so the path has four cells.
        p.Path( g[0, 0], g[1, 2] );
        Assert.Equal( 4, p.LastWrittenPathfindingResult.Count );
    }
}
