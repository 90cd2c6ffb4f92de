/*
 * Adapts the generic ZenmevelPathfinder to CityMapNode: distance between nodes comes from
 * Mat.ManhattanDistance on their Location values, and every node costs 1. All per-search
 * bookkeeping (parent, cumulative cost, open and closed flags, call stamp) is kept in temporary
 * fields on the nodes themselves, so searches share node state through the single static Instance.
 * The public overloads set the blockade flag only for the length of one search and put it back to
 * false afterward.
 */
using System;

//a pathfinder specifically designed to handle CityMapNode
public class BionicCityMapPathfinder : ZenmevelPathfinder<CityMapNode> {

    /// <summary>
    /// Read only by GetIsNodePassable; while false, every node counts as passable, blockades
    /// included.
    /// </summary>
    bool ConsiderBlockadesImpassable = false;

    /// <summary>
    /// Private so the static Instance is the only pathfinder object.
    /// </summary>
    private BionicCityMapPathfinder() {
    }

    protected override int GetDistanceBetweenNodes(CityMapNode node, CityMapNode otherNode) {
        return Mat.ManhattanDistance( node.Location, otherNode.Location );
    }

    protected override int GetIndividualCostOfNode(CityMapNode node) {
        // A uniform cost of 1 makes cumulative cost a count of nodes on the path; blockades are
        // kept out through passability, not through cost.
        return 1;
    }


    protected override int GetCumulativeCostOfNode(CityMapNode node) {
        return node.TempPathfinding_CumulativeCost;
    }

    protected override int GetNeighborCount(CityMapNode node) {
        return node.GetNeighborCount();
    }

    protected override CityMapNode GetNeighborOfNodeByIndex(CityMapNode node, int neighborIndex) {
        return node.GetNeighborByIndex( neighborIndex );
    }

    protected override bool GetIsNodePassable(CityMapNode node) {
        // When the flag is false this returns true for every node; when it is true, only nodes of
        // type Blockade are refused.
        return ConsiderBlockadesImpassable ? !( node.TypeData.Type == CityMapNodeType.Blockade ) : true;
    }

    protected override void SetParentAndCumulativeCostOfNode(CityMapNode node, CityMapNode parent, int cost) {
        node.TempPathfinding_ParentTile = parent;
        node.TempPathfinding_CumulativeCost = cost;
    }

    protected override void ClearParentsAndCumulativeCosts(CityMapNode node) {
        node.TempPathfinding_ParentTile = null;
        node.TempPathfinding_CumulativeCost = 0;
        node.TempPathfinding_InOpenList = false;
        node.TempPathfinding_InClosedList = false;
        // Stamping the node with the current call number makes
        // GetDoesNodeHaveOldDataFromPreviousPathfindingCall return false for it until that number
        // grows.
        node.TempPathfinding_PathfindingCall = CurrentPathfindingCallNumber;
    }

    protected override bool GetDoesNodeHaveOldDataFromPreviousPathfindingCall(CityMapNode node) {
        // A stamp below the current call number means the node's parent, cost and list flags
        // belong to an earlier search.
        return node.TempPathfinding_PathfindingCall < CurrentPathfindingCallNumber;
    }

    protected override CityMapNode GetParentOfNode(CityMapNode node) {
        return node.TempPathfinding_ParentTile;
    }

    protected override void SetNodeOpenListFlag(CityMapNode node, bool NewValue) {
        node.TempPathfinding_InOpenList = NewValue;
    }

    protected override bool GetDoesNodeHaveOpenListFlag(CityMapNode node) {
        return node.TempPathfinding_InOpenList;
    }

    protected override void SetNodeClosedListFlag(CityMapNode node, bool NewValue) {
        node.TempPathfinding_InClosedList = NewValue;
    }

    protected override bool GetDoesNodeHaveClosedListFlag(CityMapNode node) {
        return node.TempPathfinding_InClosedList;
    }

    protected override int GetUniqueIdentifierOfNode(CityMapNode node) {
        return node.PrimaryKeyID;
    }

    public void WritePathFor( CityMapNode Origin, CityMapNode Destination, bool ConsiderBlockadesImpassable ) {
        this.ConsiderBlockadesImpassable = ConsiderBlockadesImpassable;
        // The flag is reset to false right after the search, so calls made directly through the
        // base overloads treat blockades as passable.
        WritePathFor( Origin, Destination );
        this.ConsiderBlockadesImpassable = false;
    }

    public void WriteDistanceFloodFor( CityMapNode Origin, int Distance, bool ConsiderBlockadesImpassable ) {
        this.ConsiderBlockadesImpassable = ConsiderBlockadesImpassable;
        WriteDistanceFloodFor( Origin, Distance );
        this.ConsiderBlockadesImpassable = false;
    }

    /// <summary>
    /// Shared by every caller; because search state lives on the nodes, two searches over the same
    /// nodes cannot run interleaved without overwriting each other.
    /// </summary>
    public static BionicCityMapPathfinder Instance = new BionicCityMapPathfinder();
}
