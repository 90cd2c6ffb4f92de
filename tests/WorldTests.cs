/*
 * Starts a fresh world and checks the city map against PortCity.xml, mission generation for a
 * given seed, the victory check once every robot is gone, a save and load round trip, and entering
 * a mission by clicking the map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class WorldTests
{
    private static CityMapNode FirstNodeWithMission()
    {
        // Takes the first node in AllCityMapNodes order whose type has a mission map and is not
        // the HQ; First throws if there is none, which fails the test.
        return World.Instance.AllCityMapNodes.First( n => n.TypeData.MissionMapType != MissionMapType.None && !n.TypeData.IsHQNode );
    }

    private static List<string> MissionLayout()
    {
        List<string> layout = World.Instance.AllMapTilesInPlay
            .Select( t => t.WorldMapCoordinateCol + "," + t.WorldMapCoordinateRow + " " + t.MutableOfficial.TypeData.TileType ).ToList();
        // Tiles come first, then entities with their tile coordinates, which are empty when an
        // entity has no tile. The list's order matters because the tests compare whole lists.
        layout.AddRange( World.Instance.AllGameEntities.Select( e => e.TypeData.Type + " " + e.GetMutable( false ).CurrentMapTile?.WorldMapCoordinateCol + "," + e.GetMutable( false ).CurrentMapTile?.WorldMapCoordinateRow ) );
        return layout;
    }

    [Fact]
    public void NewCityHasTheNodesAndRoadsOfPortCityAndTheFourExos()
    {
        Player.StartNewWorld();
        XmlDocument xml = new XmlDocument();
        xml.Load( Configuration.CurrentDirectory + "Images/CityMap/PortCity.xml" );
        Assert.Equal( xml.GetElementsByTagName( "node" ).Count, World.Instance.AllCityMapNodes.Count );
        // Each con element is expected to add one neighbor to each of its two end nodes, so 12
        // connections would give a neighbor total of 24.
        int ends = World.Instance.AllCityMapNodes.Sum( n => n.GetNeighborCount() );
        Assert.Equal( 2 * xml.GetElementsByTagName( "con" ).Count, ends );
        Assert.Single( World.Instance.AllCityMapNodes, n => n.TypeData.IsHQNode );
        Assert.Equal( Player.Exos, World.Instance.AllExoPods.Select( p => p.ChassisTypeData.Type ).ToArray() );
        Assert.True( World.Instance.DaysLeft > 0 );
    }

    [Fact]
    public void SameSeedGivesTheSameMissionWithTheExoOnAnOpenTile()
    {
        Player.StartNewWorld();
        CityMapNode node = FirstNodeWithMission();
        Assert.True( World.Instance.GenerateNewMission( node.PrimaryKeyID, 1234 ) );
        List<string> first = MissionLayout();
        GameEntity exo = World.Instance.AllExosOnMap.Single();
        Assert.True( exo.GetMutable( false ).CurrentMapTile.MutableOfficial.TypeData.IsOpenTerrain );
        Assert.Contains( World.Instance.AllGameEntities, e => e.GetMutable( false ).FactionOwnership == FactionOwnership.RobotArmy );

        // Regenerating with the same seed must replace the mission with an identical layout, while
        // a different seed must give a different one.
        Assert.True( World.Instance.GenerateNewMission( node.PrimaryKeyID, 1234 ) );
        Assert.Equal( first, MissionLayout() );
        Assert.True( World.Instance.GenerateNewMission( node.PrimaryKeyID, 4321 ) );
        Assert.NotEqual( first, MissionLayout() );
    }

    [Fact]
    public void MissionWithEveryRobotDestroyedIsAVictory()
    {
        Player.StartNewWorld();
        CityMapNode node = FirstNodeWithMission();
        // The node's type is set to HomeCommandDefense before generation, so the victory check
        // runs on a mission of that type.
        node.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.HomeCommandDefense];
        Assert.True( World.Instance.GenerateNewMission( node.PrimaryKeyID, 99 ) );
        Assert.False( World.Instance.GetIsMissionVictoryConditionSatisfied( IgnoreExoExitType.CompletelyIgnore ) );
        // ToList copies the matching entities first, so removing them does not change the sequence
        // being enumerated.
        foreach ( GameEntity robot in World.Instance.AllGameEntities.Where( e => e.GetMutable( false ).FactionOwnership != FactionOwnership.PlayerSquad ).ToList() )
            World.Instance.RemoveEntityFromGame( robot );
        Assert.True( World.Instance.GetIsMissionVictoryConditionSatisfied( IgnoreExoExitType.CompletelyIgnore ) );
    }

    [Fact]
    public void SavedWorldLoadsBackTheSameAndIdsDoNotRepeat()
    {
        Player.StartNewWorld();
        World.Instance.Credits = 321;
        // The snapshot joins node ids, types and states, pod ids, chassis and system counts,
        // credits, days left and inventory size, so equality after loading shows that all of these
        // survived.
        string Describe() => string.Join( ";", World.Instance.AllCityMapNodes.Select( n => n.PrimaryKeyID + ":" + n.TypeData.Type + ":" + n.State ) )
            + "|" + string.Join( ";", World.Instance.AllExoPods.Select( p => p.PrimaryKeyID + ":" + p.ChassisTypeData.Type + ":" + p.Systems.Count ) )
            + "|" + World.Instance.Credits + "|" + World.Instance.DaysLeft + "|" + World.Instance.InventoryParts.Count;
        string before = Describe();
        int maxNodeId = World.Instance.AllCityMapNodes.Max( n => n.PrimaryKeyID );
        World.Instance.SaveEverythingRightNow( "TestWorldSave" );

        World.Instance.ClearAllState();
        Assert.False( World.Instance.GetIsLoaded() );
        Assert.True( World.Instance.LoadWorldFromDisk( "TestWorldSave" ) );
        Assert.Equal( before, Describe() );
        // The next node id must be above every loaded id, so nodes made after loading cannot reuse
        // one.
        Assert.True( World.Instance.GetNextCityMapNodePrimaryKeyID() > maxNodeId );
    }
}

public class CityMapTests
{
    [Fact]
    public void ClickingANodeInRangeEntersItsMissionWhereTheExoMovesByKey()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        bool clicked = false;
        // Hovers over a 30-pixel grid starting at (30, 60) and clicks the first hovered node that
        // has a mission, is not the HQ and lies within the commander's deployment range by
        // fog-of-war distance.
        for ( int y = 60; y < 720 && !clicked; y += 30 )
        {
            for ( int x = 30; x < 1250 && !clicked; x += 30 )
            {
                Player.Run( "move " + x + " " + y );
                CityMapNode node = WorldMapTile.CityMapNodeBeingHoveredOver;
                if ( node != null && node.TypeData.MissionMapType != MissionMapType.None && !node.TypeData.IsHQNode &&
                     node.GetFogOfWarDistance() <= World.Instance.CommanderData.CityMapDeploymentRange )
                {
                    Player.Run( "click " + x + " " + y + "\nframes 30" );
                    clicked = true;
                }
            }
        }
        Assert.True( clicked );
        Assert.True( World.Instance.GetIsInMission() );

        GameEntity exo = World.Instance.GetLocalExoEntity();
        WorldMapTile start = exo.GetMutable( false ).CurrentMapTile;
        foreach ( string key in new[] { "W", "A", "S", "D" } )
        {
            // The keys are tried in turn for 90 frames each, stopping as soon as one has moved the
            // exo off its starting tile.
            Player.Run( "key " + key + "\nframes 90" );
            if ( exo.GetMutable( false ).CurrentMapTile != start )
                break;
        }
        Assert.NotSame( start, exo.GetMutable( false ).CurrentMapTile );
    }
}
