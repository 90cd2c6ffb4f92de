using System;
using System.Collections.Generic;

/// <summary>
/// Grid search base. All per-node state (parent, cost, list flags) lives in the nodes through the
/// abstract members. The node lists and results here are reused, so only one search or flood can
/// run at a time per instance.
/// </summary>
public abstract class ZenmevelPathfinder<N> where N : class
{
    /// <summary>
    /// LastWrittenPathfindingResult contains what this looks for. If no path is found, it should be an empty list. It becomes valid at the end of a call to WritePathFor.
    /// The origin and destination nodes ARE included in this result. Origin is at index 0.
    /// You may -NOT- hold on to this list, as it will be reused constantly. Please copy the data you need from it.
    /// </summary>
    public readonly List<N> LastWrittenPathfindingResult = new List<N>();
    /// <summary>
    /// Indexed by ring distance: entry 0 holds only the origin. Lists are cleared and reused, never
    /// removed, so Count can be larger than the number of rings the last flood reached.
    /// </summary>
    public readonly List<List<N>> LastWrittenDistanceFloodResult = new List<List<N>>();
    /// <summary>
    /// Shared between the sorted A* open list and the breadth-first queue of the flood.
    /// </summary>
    private readonly List<N> openList = new List<N>();
    private readonly List<N> closedList = new List<N>();
    /// <summary>
    /// Read by the comparer. It is only non-null while WritePathFor runs.
    /// </summary>
    private N CurrentDestination = null;
    private readonly ZenmevelComparer<N> comparer = new ZenmevelComparer<N>( null );
    /// <summary>
    /// Incremented once per path search, before any node is cleared or queued.
    /// </summary>
    protected int CurrentPathfindingCallNumber = 0;

    protected ZenmevelPathfinder()
    {
        // Orders nodes by cumulative cost plus estimated distance to the destination, lowest
        // first. Equal totals fall back to the unique identifier, so two distinct nodes never
        // compare equal and the order does not depend on insertion.
        comparer.SetComparison( (N Left, N Right ) =>
           {

               int fTotalLeftCost =
                   GetCumulativeCostOfNode( Left ) +
                   GetDistanceBetweenNodes( Left, CurrentDestination );
               int fTotalRightCost =
                   GetCumulativeCostOfNode( Right ) +
                   GetDistanceBetweenNodes( Right, CurrentDestination );

               int retVal = fTotalLeftCost.CompareTo( fTotalRightCost );
               if ( retVal != 0 ) //OK, they're not the same
                   return retVal;

            //from here out is where we know which one is -definitely- the best, especially for deterministic sorting
                int leftUnique = GetUniqueIdentifierOfNode( Left );
               int rightUnique = GetUniqueIdentifierOfNode( Right );

               return leftUnique.CompareTo( rightUnique );
           } );
    }

    /// <summary>
    /// Finds a route by A* and writes it to LastWrittenPathfindingResult, or leaves the list empty
    /// when there is no route.
    /// </summary>
    protected void WritePathFor( N Origin, N Destination )
    {
        // Must be set before the first insertion, because the comparer needs it to sort the open
        // list.
        this.CurrentDestination = Destination;
        LastWrittenPathfindingResult.Clear();

        openList.Clear();
        closedList.Clear();

        this.CurrentPathfindingCallNumber++;
        ClearParentsAndCumulativeCosts( Origin );

        // The origin is only queued, not marked closed, so the loop expands it first.
        CheckForAddNodeToOpenList( Origin );
        while ( openList.Count > 0 )
        {
            // Because the list is sorted, index 0 always has the lowest total and then the lowest
            // identifier.
            N currentNode = openList[0];
            RemoveNodeFromOpenListAndAddNodeToClosedList( currentNode );

            int currentCost =
                GetCumulativeCostOfNode( currentNode );

            bool foundDestination = false;

            int neighborCount = GetNeighborCount( currentNode );
            for ( int neighborIndex = 0; neighborIndex < neighborCount; neighborIndex++ )
            {
                N neighbor = GetNeighborOfNodeByIndex( currentNode, neighborIndex );
                if ( neighbor == null )
                    continue;

                // Stale data is cleared before its flags or cost are read, so data from an earlier
                // call cannot make it look already visited.
                if ( this.GetDoesNodeHaveOldDataFromPreviousPathfindingCall( neighbor ) )
                    this.ClearParentsAndCumulativeCosts( neighbor );

                if ( !GetIsNodePassable( neighbor ) )
                    continue; //can't actually go that way

                int individualNeighborCost =
                    GetIndividualCostOfNode( neighbor );
                int cumulativeNeighborCost =
                    GetCumulativeCostOfNode( neighbor );

                int actualCumulativeCost =
                    currentCost + individualNeighborCost;

                // A node already queued or expanded in this call keeps the first parent and cost
                // it was given.
                if ( this.GetDoesNodeHaveClosedListFlag( neighbor ) ||
                     this.GetDoesNodeHaveOpenListFlag( neighbor ) )
                {
                    continue;
                }

                SetParentAndCumulativeCostOfNode( neighbor, currentNode, actualCumulativeCost );
                // Reference comparison. The search ends as soon as the destination receives a
                // parent, so the destination itself is never queued or expanded.
                if ( neighbor == Destination )
                {
                    //we found our destination!
                    foundDestination = true;
                    break;
                }

                CheckForAddNodeToOpenList( neighbor );
            } //end for all neighbors

            if ( foundDestination )
            {
                break;
            }
        } //while open list still has members


        //OK, save the path
        if ( Destination != null && this.GetDoesNodeHaveOldDataFromPreviousPathfindingCall( Destination ) )
            this.ClearParentsAndCumulativeCosts( Destination );
        N pathingNode = Destination;
        // Walks parent links back from the destination. When Origin equals Destination the result
        // is just that one node.
        while ( pathingNode != null )
        {
            LastWrittenPathfindingResult.Add( pathingNode );
            if ( pathingNode == Origin )
                break;

            pathingNode = GetParentOfNode( pathingNode );
        }


        //verify
        if ( pathingNode != Origin )
            LastWrittenPathfindingResult.Clear(); //no path
        else
        { //found path; reverse it
            // Reversed so the origin is at index 0 and the destination is last.
            LastWrittenPathfindingResult.Reverse();
        }

        //clear out
        openList.Clear();
        closedList.Clear();
        // Cleared so the comparer cannot sort against this destination after the call.
        CurrentDestination = null;
    }

    /// <summary>
    /// Can be used to flood out a distance from a defined origin. This makes it possible to do AI movement and pathfinding behavior.
    /// Set the Distance to -1 to have it just keep flooding the entire set of accessible cells until the number of cells found doesn't increase.
    /// 
    /// You may NOT hold on to the value of LastWrittenDistanceFloodResult, since it gets reused.  Just copy the data from it, you aren't responsible
    /// for cleaning it up, since it gets initialized at the beginning of the next call... in fact, it will never even go away, it just uses Clear() to
    /// reset itself. Lazy! Still, other code needs to respect those rules.
    /// 
    /// </summary>
    protected void WriteDistanceFloodFor( N Origin, int Distance )
    {
        //Kill all of the older stuff
        for ( int i = 0; i < LastWrittenDistanceFloodResult.Count; i++ )
            LastWrittenDistanceFloodResult[i].Clear();

        // With a null origin every ring list is left empty, but the lists stay in place.
        if ( Origin == null )
            return; //Just fuck it

        // Nodes are never removed from this queue during the flood, so it holds every node seen
        // from all rings.
        openList.Clear();
        openList.Add( Origin );

        int currentDistance = 0; //This only has meaning to us on this level
        int currentOpenListCount = 0;
        // A negative Distance has no limit, so the loop ends only when a ring adds no new nodes.
        while ( Distance < 0 || currentDistance <= Distance )
        {
            int totalOnFrontier = openList.Count; //everything queued so far; the nodes from currentOpenListCount up to here form the current ring

            // Ring lists are only created the first time a flood reaches that distance. Later
            // calls reuse them.
            if ( LastWrittenDistanceFloodResult.Count == currentDistance )
                LastWrittenDistanceFloodResult.Add( new List<N>() );  //A list structure didn't exist for this range
            List<N> ringResult = LastWrittenDistanceFloodResult[currentDistance];
            while ( currentOpenListCount < totalOnFrontier )
            {
                N currentNode = openList[currentOpenListCount];
                ringResult.Add( currentNode );

                // The last ring is recorded but not expanded, so Distance 2 gives rings 0, 1 and
                // 2.
                if ( currentDistance == Distance )
                {//at the end of our range - which can be -1 to keep going at infinite range, so the checks come
                 //outside the loop to avoid a test for every single cell in the final result
                }
                else
                if ( !GetIsNodePassable( currentNode ) )
                {//This is not really accounted for very often- for many node types it doesn't even arise, since they're safe by nature.
                 //But for ones like below for cells with 8 neighbors, whatever.

                }
                else
                {//In range and passable, so spread to neighbors
                    // Impassable nodes are still recorded in their ring but never spread further.
                    int neighborCount = GetNeighborCount( currentNode );
                    for ( int neighborIndex = 0; neighborIndex < neighborCount; neighborIndex++ )
                    {
                        N neighbor = GetNeighborOfNodeByIndex( currentNode, neighborIndex );
                        if ( neighbor == null )
                            continue;
                        //Don't check to see if it's passable, we want all nodes on the outside, so that we can become a ring outside of impassable stuff still
                        //That's deemed important for this call

                        if ( openList.Contains( neighbor ) )
                            continue; //don't dupe into the queue

                        // Because the queue keeps earlier rings, the check above also stops a node
                        // from reappearing at a greater distance.
                        openList.Add( neighbor ); //Add to the far side of the queue
                    }
                }
                currentOpenListCount++;
            }

            // Ends early when this pass queued nothing new. For example, Distance 10 over an area
            // only 3 steps across returns rings 0 to 3 with entries after them empty.
            currentDistance++;
            //Done checking all in queue, now check if we found anything new
            if ( openList.Count <= totalOnFrontier )
                break; //nothing new, so fuck it

        }

        //OK, all done. Just clear the queue for the next call.
        openList.Clear();
    }

    /// <summary>
    /// Skips nodes already flagged as open. Inserting a node equal to one already listed throws,
    /// which the unique identifier tiebreak rules out for distinct nodes.
    /// </summary>
    private void CheckForAddNodeToOpenList( N node )
    {
        if ( GetDoesNodeHaveOpenListFlag( node ) )
            return;

        //add it to the open list in the proper numerical order
        //because it goes cost then numeric, there SHOULDN'T be any duplicates
        int index = ~openList.BinarySearch( node, comparer ); //Should be very fast!
        // BinarySearch returns the complement of the insertion point when no equal entry exists,
        // so ~ gives that index. Finding an equal entry gives a value of zero or more, which turns
        // negative here.
        if ( index < 0 )
            throw new Exception( "Agh!! how did BinarySearch return " + ( -index ) + "?!! " + openList.IndexOf( node ) + ":" + openList.Contains( node ) );
        if ( index >= openList.Count )
            openList.Add( node );
        else
            openList.Insert( index, node );
        // The flag lets later membership checks skip searching the list.
        SetNodeOpenListFlag( node, true );
    }

    /// <summary>
    /// Called with the head of the open list, so Remove finds it at index 0.
    /// </summary>
    private void RemoveNodeFromOpenListAndAddNodeToClosedList( N node )
    {
        openList.Remove( node );
        SetNodeOpenListFlag( node, false ); //that's the whole point of these flags, so it is WAY faster to check on IsInList than Find or Contains
        closedList.Add( node );
        SetNodeClosedListFlag( node, true ); //that's the whole point of these flags, so it is WAY faster to check on IsInList than Find or Contains
    }

    /// <summary>
    /// Override in implementing class, used as a helper method for getting the distance between two nodes
    /// </summary>
    protected abstract int GetDistanceBetweenNodes( N node, N otherNode );

    /// <summary>
    /// Override in implementing class, used as a helper method for getting the pathfinding cost of this single node
    /// </summary>
    protected abstract int GetIndividualCostOfNode( N node );

    /// <summary>
    /// Override in implementing class, used as a helper method for getting the cumulative cost of this node (IE, not just this node, all nodes that lead up to this one)
    /// </summary>
    protected abstract int GetCumulativeCostOfNode( N node );

    /// <summary>
    /// Override in implementing class, used as a helper method for getting the number of neighbors this node has, so that we can iterate over them
    /// Return a count regardless of whether the neighbors are accessible etc
    /// </summary>
    protected abstract int GetNeighborCount( N node );

    /// <summary>
    /// Override in implementing class, used as a helper method for getting the specific neighbors this node has
    /// Return null if there is no neighbor in the given direction
    /// </summary>
    protected abstract N GetNeighborOfNodeByIndex( N node, int neighborIndex );

    /// <summary>
    /// Override in implementing class, used as a helper method for getting whether the given node is passable for a path
    /// </summary>
    protected abstract bool GetIsNodePassable( N node );

    /// <summary>
    /// Override in implementing class, used as a helper method for setting the given parent node and cost of a given node
    /// </summary>
    protected abstract void SetParentAndCumulativeCostOfNode( N node, N parent, int cost );

    /// <summary>
    /// Override in implementing class, clears the parent and cumulative cost of the given node
    /// Note that we -assume- that they're the case when we add something to the open list, since otherwise we would have a far too complicated genertic/inheritance
    /// tangle. Another day, perhaps, but this works and performs well.
    /// </summary>
    protected abstract void ClearParentsAndCumulativeCosts( N node );

    /// <summary>
    /// Override in implementing class, returns the parent of the given node (or null, if none)
    /// Note that parent needs to be an ACTUAL node of the type, which is a common issue here for grid node style systems
    /// </summary>
    protected abstract N GetParentOfNode( N node );

    /// <summary>
    /// Override in implementing class, return true if the node has outdated data still
    /// </summary>
    protected abstract bool GetDoesNodeHaveOldDataFromPreviousPathfindingCall( N node );

    /// <summary>
    /// Override in implementing class, return true if the node exists on the open list (for optimal performance keep this stored)
    /// </summary>
    protected abstract bool GetDoesNodeHaveOpenListFlag( N node );

    /// <summary>
    /// Override in implementing class, used when adding/removing a node from the open list
    /// </summary>
    protected abstract void SetNodeOpenListFlag( N node, bool NewValue );

    /// <summary>
    /// Override in implementing class, return true if the node exists on the closed list (for optimal performance keep this stored)
    /// </summary>
    protected abstract bool GetDoesNodeHaveClosedListFlag( N node );

    /// <summary>
    /// Override in implementing class, used when adding/removing a node from the closed list
    /// </summary>
    protected abstract void SetNodeClosedListFlag( N node, bool NewValue );

    /// <summary>
    /// Override in implementing class. Used as a tiebreaker when sorting the open list. If you have nodes that have a location and a size, use the size as one of the left least-significant digits
    /// byte numbers. Or if they're just simple nodes, use the simple GetNodeNumber. It needs to be a unique number for every single possible node.
    /// </summary>
    protected abstract int GetUniqueIdentifierOfNode( N node );

    /// <summary>
    /// Creates a deep copy of the data stored by WriteDistanceFloodFor. It is somewhat slow, and creates a lot of garbage, but, sometimes you need a permanent copy.
    /// </summary>
    public List<List<N>> GetCopyOfLastWrittenDistanceFloodList()
    {
        // The ring lists are new, but they hold the same node references, and any empty trailing
        // rings are copied as well.
        List<List<N>> result = new List<List<N>>();
        for ( int i = 0; i < this.LastWrittenDistanceFloodResult.Count; i++ )
        {
            result.Add( new List<N>() );
            for ( int j = 0; j < this.LastWrittenDistanceFloodResult[i].Count; j++ )
                result[i].Add( this.LastWrittenDistanceFloodResult[i][j] );
        }

        return result;
    }
}
