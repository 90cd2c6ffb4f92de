/*
 * Each test drives the game through Player's text script commands (frames, move, click, rclick,
 * key, screen) and then checks World.Instance, Game.Instance and the player profile. A mission is
 * entered by sweeping the mouse over the city map and clicking the first wanted node in deployment
 * range. Entities are then arranged on both copies of the mission: GetMutable(false) is the
 * official copy and GetMutable(true) the AI's copy, as the code pairs the latter with
 * MutableOfficial. After input, WaitForPlayback lets the official copy catch up with the AI's
 * copy, and the assertions check that the two agree.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// A new world, then a click on the first node in deployment range: its mission starts.
    /// </summary>
    private static CityMapNode EnterMissionByClick()
    {
        // StartNewWorld gives each caller a fresh world; the predicate keeps nodes that have a
        // mission map and are not the HQ.
        Player.StartNewWorld();
        return EnterMissionByClick( n => n.TypeData.MissionMapType != MissionMapType.None && !n.TypeData.IsHQNode );
    }

    /// <summary>
    /// Moves the mouse over a 30-pixel grid, x from 30 to 1230 and y from 60 to 690, row by row. It
    /// reads the hovered node after each move and clicks the first wanted node whose fog-of-war
    /// distance is within the commander's deployment range. It does not start a world itself, so a
    /// caller can change a node beforehand.
    /// </summary>
    private static CityMapNode EnterMissionByClick( System.Func<CityMapNode, bool> Wanted )
    {
        // Thirty frames run before the sweep. The thirty after the click run before GetIsInMission
        // is asserted.
        Player.Run( "frames 30" );
        for ( int y = 60; y < 720; y += 30 )
        {
            for ( int x = 30; x < 1250; x += 30 )
            {
                Player.Run( "move " + x + " " + y );
                // The hovered node is read only after the move command has run, so it reflects
                // this position.
                CityMapNode node = WorldMapTile.CityMapNodeBeingHoveredOver;
                if ( node != null && Wanted( node ) && node.GetFogOfWarDistance() <= World.Instance.CommanderData.CityMapDeploymentRange )
                {
                    Player.Run( "click " + x + " " + y + "\nframes 30" );
                    Assert.True( World.Instance.GetIsInMission() );
                    return node;
                }
            }
        }
        Assert.Fail( "no node in range" );
        return null;
    }

    /// <summary>
    /// Puts the entity on the tile in both the official and the AI copy of the mission.
    /// </summary>
    private static void Place( GameEntity Entity, WorldMapTile Tile )
    {
        // Both copies get a generator seeded with 1, so any random choice AddEntityToTile makes is
        // the same on the two copies.
        Tile.GetMutable( false ).AddEntityToTile( Entity, new MersenneTwister( 1 ) );
        Tile.GetMutable( true ).AddEntityToTile( Entity, new MersenneTwister( 1 ) );
    }

    /// <summary>
    /// What a won mission leaves: no robot left and the exo on the exit, if the map has one.
    /// </summary>
    private static void RemoveTheRobotsAndTakeTheExit()
    {
        // Every entity not owned by the player squad is removed, not just the robot army. ToList
        // takes a snapshot first, so removing entities does not change the sequence being walked.
        foreach ( GameEntity robot in World.Instance.AllGameEntities.Where( e => e.GetMutable( false ).FactionOwnership != FactionOwnership.PlayerSquad ).ToList() )
            World.Instance.RemoveEntityFromGame( robot );
        GameEntity exo = World.Instance.GetLocalExoEntity();
        // Only an empty exit tile qualifies. When none is found, the exo stays where it is.
        WorldMapTile exit = World.Instance.GetFirstMapTileThatMeets( t => t.MutableOfficial.TypeData.TileType == WorldMapTileType.MissionExit &&
                                                                         t.MutableOfficial.EntityOnThisTile == null );
        if ( exit != null )
            Place( exo, exit );
    }

    /// <summary>
    /// Tries directions 0 to 3 in order and returns the first neighbor that is open terrain and
    /// empty on both copies. Returns null when all four fail.
    /// </summary>
    private static WorldMapTile OpenNeighbor( WorldMapTile Tile )
    {
        for ( int d = 0; d < 4; d++ )
        {
            WorldMapTile step = Tile.GetNeighborByDirection( (FourDirection)d );
            if ( step != null && step.MutableOfficial.EntityOnThisTile == null && step.GetMutable( true ).EntityOnThisTile == null &&
                 step.MutableOfficial.TypeData.IsOpenTerrain )
                return step;
        }
        return null;
    }

    /// <summary>
    /// Runs up to 30 batches of 60 frames, at most 1800 frames or 30 s of fixed-step time. It stops
    /// as soon as the official replay queue is empty.
    /// </summary>
    private static void WaitForPlayback()
    {
        for ( int i = 0; i < 30 && World.Instance.OfficialActionReplaysToPlay.Count > 0; i++ )
            Player.Run( "frames 60" );
    }

    [Fact]
    public void RightClickingARobotBesideTheExoShootsItAndThePlaybackCarriesItOut()
    {
        EnterMissionByClick();
        GameEntity exo = World.Instance.GetLocalExoEntity();
        Assert.Equal( exo.PrimaryKeyID, World.Instance.LocalSelectedEntityID );
        // Picks the robot-army entity with the lowest current health on the official copy. First
        // throws if the map has none.
        GameEntity robot = World.Instance.AllGameEntities.Where( e => e.GetMutable( false ).FactionOwnership == FactionOwnership.RobotArmy )
            .OrderBy( e => e.GetMutable( false ).CalculateCurrentHealth() ).First();
        int health = robot.GetMutable( false ).CalculateCurrentHealth();
        // The robot goes beside the exo's tile on the official copy, on both copies through Place.
        Place( robot, OpenNeighbor( exo.GetMutable( false ).CurrentMapTile ) );
        // The view is centered on the exo and given 5 frames, so the robot's neighboring tile is
        // on screen before the 8-pixel sweep looks for it.
        World.Instance.CenterViewportOnCurrentExo();
        Player.Run( "frames 5" );
        string at = null;
        // The at == null test in both loop conditions ends the sweep at the first position where
        // the robot is hovered.
        for ( int y = 20; y < 780 && at == null; y += 8 )
            for ( int x = 8; x < 1280 && at == null; x += 8 )
            {
                Player.Run( "move " + x + " " + y );
                if ( WorldMapTile.EntityBeingHoveredOver == robot )
                    at = x + " " + y;
            }
        Assert.NotNull( at );
        // The gun is the system behind the exo's last ring-menu item. Its ammo is read before the
        // shot, so exactly one round spent can be checked.
        EntitySystem gun = exo.LastRingMenuItemType.GetSystemFrom( exo, false );
        int ammo = gun.GetMutable( false ).CalculateCurrentAmmo();

        // The shotgun's cone covers the exo's own tile, so the game asks first.
        string screen = Player.Run( "rclick " + at + "\nframes 2\nscreen" );
        Assert.Contains( "WouldHitSelf_ConfirmHeader", screen );
        // Confirming the prompt, then 300 frames, lets the shot be simulated before the playback
        // wait.
        Player.ClickText( screen, "OK", 4, 6, "frames 300" );
        WaitForPlayback();
        // The order was carried out on the AI's copy; the official copy follows by playing back the recording.
        Assert.Empty( World.Instance.OfficialActionReplaysToPlay );
        Assert.Null( World.Instance.PlaybackActionReplay );
        // One round spent, the robot hurt, and both copies agreeing on its health show the replay
        // reached the official copy.
        Assert.Equal( ammo - 1, gun.GetMutable( false ).CalculateCurrentAmmo() );
        Assert.True( robot.GetMutable( false ).CalculateCurrentHealth() < health );
        Assert.Equal( robot.GetMutable( true ).CalculateCurrentHealth(), robot.GetMutable( false ).CalculateCurrentHealth() );
    }

    [Fact]
    public void AMissionWonShowsTheResultWindowAndItsCloseButtonReturnsToTheCityMapWithTheNodeWonAndADayGone()
    {
        CityMapNode node = EnterMissionByClick();
        // Days and parts are read before the win, so the change can be compared.
        int days = World.Instance.DaysLeft;
        int parts = World.Instance.InventoryParts.Count;
        // The node is made a Firefight after entering, so the days and parts rewarded come from
        // Firefight's type data.
        node.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.Firefight];
        RemoveTheRobotsAndTakeTheExit();

        // Ten frames are enough for the game to detect the win and open the result window.
        string screen = Player.Run( "frames 10\nscreen" );
        Assert.True( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.Contains( "MissionResult_Success", screen );
        Assert.Contains( "MissionWon", screen );
        Assert.Equal( CityMapNodeState.Won, node.State );
        Assert.Equal( days - node.TypeData.DaysToElapseOnEnd, World.Instance.DaysLeft );
        // The loot: parts for each surviving exo, the one on the map and the three waiting in their pods.
        Assert.Contains( "LootObtainedHeader_FromSurvivingExos", screen );
        // For example, with 4 pods and a reward magnitude of 2, the inventory must hold 8 more
        // parts.
        Assert.Equal( parts + World.Instance.AllExoPods.Count * node.TypeData.PartsRewardMagnitude, World.Instance.InventoryParts.Count );

        Player.ClickText( screen, "Close", 4, 6, "frames 10" );
        Assert.False( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.False( World.Instance.GetIsInMission() );
        // After the window is closed, no mission end is pending.
        Assert.Equal( GameEndType.None, World.Instance.DetectedMissionEnd );
    }

    [Fact]
    public void AMissionAbandonedFromTheEscapeMenuIsLostTheNodeMarkedLostAndTheHQHurt()
    {
        CityMapNode node = EnterMissionByClick();
        int health = World.Instance.HQHealth;
        int days = World.Instance.DaysLeft;
        // Escape opens the menu; its abandon button asks for confirmation before the mission
        // counts as lost.
        string screen = Player.Run( "key Escape\nframes 5\nscreen" );
        screen = Player.ClickText( screen, "btnAbandonMission", 4, 6, "frames 3\nscreen" );
        Assert.Contains( "AbandonMission_ConfirmHeader", screen );
        screen = Player.ClickText( screen, "OK", 4, 6, "frames 10\nscreen" );
        Assert.True( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.Contains( "MissionResult_Defeat", screen );
        Assert.Contains( "HQHealthReduced", screen );
        Assert.Equal( health - 1, World.Instance.HQHealth );
        // A node type with NeverMarkLost stays NotAttempted; any other becomes Lost.
        Assert.Equal( node.TypeData.NeverMarkLost ? CityMapNodeState.NotAttempted : CityMapNodeState.Lost, node.State );
        Assert.Equal( days - node.TypeData.DaysToElapseOnEnd, World.Instance.DaysLeft );
        Assert.Equal( GameEndType.None, World.Instance.DetectedCampaignEnd );

        Player.ClickText( screen, "Close", 4, 6, "frames 10" );
        Assert.False( World.Instance.GetIsInMission() );
        Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
    }

    [Fact]
    public void LosingAMissionWithTheHQAtItsLastHealthLosesTheCampaign()
    {
        EnterMissionByClick();
        PlayerProfile profile = Game.Instance.CurrentLocalPlayerProfile;
        // The profile's won and lost counts are taken before the loss, so exactly one new lost
        // game can be checked.
        int won = profile.UniqueGameIdentifiersWon.Count, lost = profile.UniqueGameIdentifiersLost.Count;
        // The score is set 100000 above the profile's top score, so the saved top score must
        // become this game's.
        World.Instance.TotalScore = profile.TopScore + 100000;
        // With the HQ at 1 health, losing this mission brings it to 0.
        World.Instance.HQHealth = 1;
        // Removing every exo on the map loses the mission. ToList snapshots the list first, since
        // removal changes it.
        foreach ( GameEntity exo in World.Instance.AllExosOnMap.ToList() )
            World.Instance.RemoveEntityFromGame( exo );
        Player.Run( "frames 10" );
        Assert.Equal( 0, World.Instance.HQHealth );
        Assert.Equal( GameEndType.Loss, World.Instance.DetectedCampaignEnd );
        Assert.False( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame );
        // The game counts as lost, and its score is the profile's top score, on disk too.
        Assert.Equal( won, profile.UniqueGameIdentifiersWon.Count );
        // Skip(lost).Single() requires exactly one identifier added since the count was taken, and
        // that it is this game's.
        Assert.Equal( World.Instance.UniqueGameIdentifier, profile.UniqueGameIdentifiersLost.Skip( lost ).Single() );
        // The profile is reloaded from disk, so the top score must have been saved, not only held
        // in memory.
        Assert.Equal( World.Instance.TotalScore, PlayerProfile.LoadFromDisk( "tester" ).TopScore );

        // With the campaign over, the escape menu's abandon button only leaves the mission.
        string screen = Player.Run( "key Escape\nframes 5\nscreen" );
        Player.ClickText( screen, "btnAbandonMission", 4, 6, "frames 5" );
        Assert.False( World.Instance.GetIsInMission() );
        Assert.Equal( 0, World.Instance.HQHealth );
        // Closes the escape menu if it stayed open, so it is not left drawn.
        if ( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame )
            Player.Run( "key Escape\nframes 5" );
    }

    [Fact]
    public void WhenTheExoWaitsARobotInSightTakesItsTurn()
    {
        EnterMissionByClick();
        GameEntity exo = World.Instance.GetLocalExoEntity();
        WorldMapTile exoTile = exo.GetMutable( false ).CurrentMapTile;
        // Prefers the first L1 mortar robot. Otherwise it takes the first AI-driven robot-army
        // entity that has a gun it can fire.
        GameEntity robot = World.Instance.AllGameEntities.FirstOrDefault( e => e.TypeData.Type == GameEntityType.BotMortarL1 ) ??
            World.Instance.AllGameEntities.First( e => e.GetMutable( false ).FactionOwnership == FactionOwnership.RobotArmy && !e.TypeData.DoesNotHaveAI &&
                                                       e.GetMutable( false ).GetBiggestGunICanFire() != null );
        WorldMapTile near = OpenNeighbor( exoTile );
        WorldMapTile twoAway = OpenNeighbor( near );
        // Falls back to the tile beside the exo when no second step is found.
        if ( twoAway == exoTile || twoAway == null )
            twoAway = near;
        Place( robot, twoAway );
        WorldMapTile robotStart = robot.GetMutable( false ).CurrentMapTile;
        EntitySystem gun = robot.GetMutable( false ).GetBiggestGunICanFire();
        int ammo = gun.GetMutable( false ).CalculateCurrentAmmo();
        // The robot starts unalerted, so the alert must come from the exo's wait.
        Assert.False( robot.HasEverBeenAlerted );
        // Space makes the exo wait, handing the turn to the robots.
        Player.Run( "key Space\nframes 300" );
        WaitForPlayback();
        Assert.True( robot.HasEverBeenAlerted );
        // It fired at the exo or closed in, first in the simulation and then, played back, on the official copy.
        Assert.True( gun.GetMutable( false ).CalculateCurrentAmmo() < ammo || robot.GetMutable( false ).CurrentMapTile != robotStart );
        Assert.Equal( gun.GetMutable( true ).CalculateCurrentAmmo(), gun.GetMutable( false ).CalculateCurrentAmmo() );
        Assert.Same( robot.GetMutable( true ).CurrentMapTile, robot.GetMutable( false ).CurrentMapTile );
        Assert.Equal( exo.GetMutable( true ).CalculateCurrentHealth(), exo.GetMutable( false ).CalculateCurrentHealth() );
        Assert.Empty( World.Instance.OfficialActionReplaysToPlay );
    }

    [Fact]
    public void ARecordedMoveSentByTheHostIsPlayedBackOnAClientWithTheMissionLoadedFromASave()
    {
        EnterMissionByClick();
        // The save is taken before the move is built, so the loaded world has the exo still on its
        // starting tile.
        World.Instance.SaveEverythingRightNow( "MissionReplayTest" );
        GameEntity exo = World.Instance.GetLocalExoEntity();
        WorldMapTile from = exo.GetMutable( false ).CurrentMapTile;
        WorldMapTile to = OpenNeighbor( from );

        // What the host sends after the exo stepped and laid a mine where it stood: the recording,
        // in a SendActionReplays ability use.
        ActionReplay move = ActionReplay.Create_MoveSingle( exo, to, 77 );
        Assert.True( move.IsValidToExecute( true ) );
        QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.SendActionReplays );
        use.ActionReplays = new List<ActionReplay> { move, ActionReplay.Create_ExecuteAbility( exo, from, AbilityType.DeployMine, 78 ) };
        use.Result = AbilityUseResult.CreateNew();
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        // The flag holds the use while it executes and serializes. The finally clears it even when
        // the assertion throws.
        Game.Instance.IsInAbilityDeserializationOrProcessing = use;
        try
        {
            Assert.Equal( AbilityUseResultType.Success, Ability.TryExecute( use, use.Result ) );
            use.SerializeTo( buffer );
        }
        finally
        {
            Game.Instance.IsInAbilityDeserializationOrProcessing = null;
        }
        // The serialized use is gzip-compressed into the message text that ClientReceivingData is
        // given below.
        string message = Compressor.CompressStringGZip( buffer.ToString(), true );

        // Loading creates new entity objects, so the exo is looked up again by ID and must be a
        // different object on the saved tile.
        Assert.True( World.Instance.LoadWorldFromDisk( "MissionReplayTest" ) );
        Player.Run( "frames 5" );
        Assert.True( World.Instance.GetIsInMission() );
        GameEntity loadedExo = World.Instance.FindGameEntityByID( exo.PrimaryKeyID );
        Assert.NotSame( exo, loadedExo );
        Assert.Equal( from.MapTilePrimaryKeyID, loadedExo.GetMutable( false ).CurrentMapTile.MapTilePrimaryKeyID );
        try
        {
            // The message is handled as a multiplayer client would handle it. The finally restores
            // host mode even if handling throws, so later tests run as single player or host.
            Game.Instance.ProcessMode = ProcessMode.MultiplayerClient;
            Game.Instance.ClientReceivingData( NetworkMessageType.C_NotifyOfAbilityUse, message );
            Player.Run( "frames 120" );
        }
        finally
        {
            Game.Instance.ProcessMode = ProcessMode.SinglePlayerOrMultiplayerHost;
        }
        // The exo reached the target tile, and the tile it left now holds player mines from the
        // replayed DeployMine.
        Assert.Equal( to.MapTilePrimaryKeyID, loadedExo.GetMutable( false ).CurrentMapTile.MapTilePrimaryKeyID );
        Assert.Equal( WorldMapTileType.PlayerMines, World.Instance.FindMapTileByPrimaryKeyID( from.MapTilePrimaryKeyID ).MutableOfficial.TypeData.TileType );
        Assert.Empty( World.Instance.OfficialActionReplaysToPlay );
        // Removes the save written at the start of the test.
        System.IO.File.Delete( Configuration.CurrentDirectory + "Save/MissionReplayTest.save" );
    }

    [Fact]
    public void RightAfterEnteringAMissionTheViewIsWhereCenteringOnTheExoPutsIt()
    {
        EnterMissionByClick();
        // The view is read right after entering, then compared with where pressing C, which
        // centers on the exo, puts it.
        int x = Game.Instance.ViewportCenterX, y = Game.Instance.ViewportCenterY;
        Player.Run( "key C\nframes 3" );
        Assert.Equal( x, Game.Instance.ViewportCenterX );
        Assert.Equal( y, Game.Instance.ViewportCenterY );
    }

    [Fact]
    public void AnExoSwitchedInByKeyMovesByKeyAndItsMoveGivesTheRobotsTheirTurn()
    {
        EnterMissionByClick();
        GameEntity first = World.Instance.GetLocalExoEntity();
        WorldMapTile start = first.GetMutable( false ).CurrentMapTile;
        // F6 switches to another exo. The new one must appear on the same tile the first one stood
        // on.
        Player.Run( "key F6\nframes 120" );
        GameEntity exo = World.Instance.GetLocalExoEntity();
        Assert.NotSame( first, exo );
        Assert.Same( start, exo.GetMutable( false ).CurrentMapTile );

        StepByKeyAndSeeTheRobotsTakeTheirTurn( exo );
    }

    [Fact]
    public void TheExoThatReplacesADeadOneMovesByKey()
    {
        EnterMissionByClick();
        GameEntity dying = World.Instance.GetLocalExoEntity();
        // A robot with a gun it can fire, other than the L1 mortar, is set beside the exo.
        GameEntity robot = World.Instance.AllGameEntities.First( e => e.GetMutable( false ).FactionOwnership == FactionOwnership.RobotArmy && !e.TypeData.DoesNotHaveAI &&
                                                                  e.TypeData.Type != GameEntityType.BotMortarL1 && e.GetMutable( false ).GetBiggestGunICanFire() != null );
        Place( robot, OpenNeighbor( dying.GetMutable( false ).CurrentMapTile ) );
        // Both copies are left with 1 health. For example, a max health of 10 gives HealthLost 9.
        dying.GetMutable( false ).HealthLost = dying.GetMutable( true ).HealthLost = dying.GetMutable( false ).CalculateMaxHealth() - 1;
        // Waits up to 20 turns, each followed by playback, until the local exo is no longer the
        // dying one.
        for ( int i = 0; i < 20 && World.Instance.GetLocalExoEntity() == dying; i++ )
        {
            Player.Run( "key Space\nframes 120" );
            WaitForPlayback();
        }
        GameEntity exo = World.Instance.GetLocalExoEntity();
        Assert.NotSame( dying, exo );
        StepByKeyAndSeeTheRobotsTakeTheirTurn( exo );
    }

    /// <summary>
    /// The exo steps by key onto an open neighbor: the step is carried out on both copies, and the robots' turn follows (frozen
    /// robots spend it thawing, so none of them fires).
    /// </summary>
    private static void StepByKeyAndSeeTheRobotsTakeTheirTurn( GameEntity Exo )
    {
        WorldMapTile start = Exo.GetMutable( false ).CurrentMapTile;
        WorldMapTile to = OpenNeighbor( start );
        // Finds the direction index whose neighbor is the chosen tile. First throws when
        // OpenNeighbor found none.
        int direction = Enumerable.Range( 0, 4 ).First( d => start.GetNeighborByDirection( (FourDirection)d ) == to );
        // One frozen turn on both copies makes the robots' turn a thaw, so none of them fires and
        // the step stays the only change.
        World.Instance.GetMutable( true ).AllRobotsFrozenTurnsLeft = World.Instance.MutableOfficial.AllRobotsFrozenTurnsLeft = 1;
        // The keys are indexed by the FourDirection value: 0 is pressed as W, 1 as D, 2 as S and 3
        // as A.
        Player.Run( "key " + new[] { "W", "D", "S", "A" }[direction] + "\nframes 120" );
        WaitForPlayback();
        Assert.Same( to, Exo.GetMutable( false ).CurrentMapTile );
        Assert.Same( to, Exo.GetMutable( true ).CurrentMapTile );
        // Reaching 0 shows the robots' turn ran after the step.
        Assert.Equal( 0, World.Instance.MutableOfficial.AllRobotsFrozenTurnsLeft );
    }

    [Fact]
    public void TheScienceExoTakesOverByKeyAndHacksALockedDoorOrComputer()
    {
        // A potion terminal's hack has a consequence of its own, drawn for each world (some give back or drain the hacking
        // points), so only doors and other computers count. A map may have none with an open side: then a new world's mission.
        GameEntity exo = null;
        WorldMapTile door = null, stand = null;
        int capacity = 0, direction = -1;
        // Each attempt enters a mission in a new world and stops at the first world that has a
        // suitable target, for at most 10 attempts.
        for ( int mission = 0; mission < 10 && door == null; mission++ )
        {
            EnterMissionByClick();
            // The science exo is the one waiting in its pod, not on the map. Single requires
            // exactly one such exo.
            exo = World.Instance.AllExoPods.Select( p => p.CurrentMissionIncarnationNotOnTheMap )
                .Single( e => e != null && e.TypeData.Type == GameEntityType.PlayerChassis_Science1 );
            capacity = exo.GetMutable( false ).GetEffectiveHackingRemainingCapacity();
            foreach ( WorldMapTile tile in World.Instance.AllMapTilesInPlay )
            {
                // Skips tiles that are neither doors nor hackable computers, doors this exo can
                // open anyway, targets costing more than its capacity, and potion terminals.
                if ( !( tile.GetIsDoor() || tile.MutableOfficial.TypeData.IsHackableComputer ) || tile.GetIsDoorThatCanBeOpenedBy( exo ) ||
                     tile.GetHackingCost() > capacity || tile.MutableOfficial.TypeData.OnHackingCausesPotionConsequenceIndex >= 0 )
                    continue;
                for ( int d = 0; d < 4 && stand == null; d++ )
                {
                    WorldMapTile next = tile.GetNeighborByDirection( (FourDirection)d );
                    // The standing tile must be empty, enterable by the science exo, and not a
                    // door.
                    if ( next != null && next.MutableOfficial.EntityOnThisTile == null && next.GetCanBeEnteredBy( exo ) && !next.GetIsDoor() )
                    {
                        stand = next;
                        // d points from the target to the standing tile, so the exo must step the
                        // opposite way. For example, d = 1 gives (1 + 2) % 4 = 3, pressed as A.
                        direction = ( d + 2 ) % 4;
                        door = tile;
                    }
                }
                if ( stand != null )
                    break;
            }
        }
        Assert.NotNull( door );
        // The exo in the mission goes beside it; the science exo warps in there while the robots are frozen.
        Place( World.Instance.GetLocalExoEntity(), stand );
        World.Instance.GetMutable( true ).AllRobotsFrozenTurnsLeft = World.Instance.MutableOfficial.AllRobotsFrozenTurnsLeft = 1;
        Player.Run( "key F6\nframes 120" );
        Assert.Same( exo, World.Instance.GetLocalExoEntity() );
        // Only one exo is on the map, so the switch replaced the exo on the map rather than adding
        // one.
        Assert.Single( World.Instance.AllExosOnMap );

        // Stepping into it asks to hack it.
        string screen = Player.Run( "key " + new[] { "W", "D", "S", "A" }[direction] + "\nframes 3\nscreen" );
        Assert.Contains( "Hack_ConfirmHeader", screen );
        // Cost and door status are read before the hack to compare afterwards.
        int cost = door.GetHackingCost();
        bool wasDoor = door.GetIsDoor();
        Player.ClickText( screen, "OK", 4, 6, "frames 120" );
        // Any robots woken by it take their turns; the playback catches up with the simulation.
        WaitForPlayback();
        Assert.Empty( World.Instance.OfficialActionReplaysToPlay );
        // A door that was hacked must no longer be a door.
        Assert.False( wasDoor && door.GetIsDoor() );
        Assert.Equal( door.GetMutable( true ).TypeData.TileType, door.MutableOfficial.TypeData.TileType );
        // Remaining capacity drops by exactly the hack's cost.
        Assert.Equal( capacity - cost, exo.GetMutable( false ).GetEffectiveHackingRemainingCapacity() );
    }

    [Fact]
    public void WinningTheLastStandAtTheHQWinsTheCampaign()
    {
        // Trial mode ends a game before its last days, so the HQ is made the last stand here rather than reached.
        Player.StartNewWorld();
        CityMapNode hq = World.Instance.AllCityMapNodes.Single( n => n.TypeData.IsHQNode );
        hq.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.LastStandHQ];
        // The overload without StartNewWorld is used, so the node changed above is kept; it must
        // be the node clicked.
        Assert.Same( hq, EnterMissionByClick( n => n == hq ) );
        PlayerProfile profile = Game.Instance.CurrentLocalPlayerProfile;
        int won = profile.UniqueGameIdentifiersWon.Count, lost = profile.UniqueGameIdentifiersLost.Count, topScore = profile.TopScore;
        RemoveTheRobotsAndTakeTheExit();
        // The first 10 frames end the mission; the next 10 let the campaign end be detected.
        Player.Run( "frames 10" );
        Assert.False( World.Instance.GetIsInMission() );
        Player.Run( "frames 10" );
        Assert.Equal( CityMapNodeState.Won, hq.State );
        Assert.Equal( GameEndType.Win, World.Instance.DetectedCampaignEnd );
        // The game counts as won; a score below the top score leaves it.
        Assert.Equal( World.Instance.UniqueGameIdentifier, profile.UniqueGameIdentifiersWon.Skip( won ).Single() );
        Assert.Equal( lost, profile.UniqueGameIdentifiersLost.Count );
        // The top score is the larger of the old top score and this game's score.
        Assert.Equal( System.Math.Max( topScore, World.Instance.TotalScore ), profile.TopScore );
        Assert.False( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }
}

