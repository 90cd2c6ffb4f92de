/*
 * Models one node of the campaign's city map: its type, position, mission state, links to
 * neighbouring nodes, and how it is saved, drawn and updated after a mission. Nodes are made on
 * the server through CreateNewOnServerOnly or rebuilt by DeserializeFrom, and both paths go
 * through the private constructor and then SetBounds. Links are stored as IDs, which are what gets
 * saved, and are turned into node references through World.Instance on first use. A cached
 * fog-of-war distance drives visibility, the locked icon and deployability.
 * ProcessConclusionOfMission rewrites node states and then clears that cache on every node.
 */
using System;
using System.Collections.Generic;

public class CityMapNode
{
    #region Fields
    /// <summary>
    /// Fixed at construction and written to saves; neighbour lists in other nodes refer to this
    /// node by this value, and GetNeighborByIndex resolves it back through
    /// World.Instance.FindCityMapNodeByID.
    /// </summary>
    public readonly int PrimaryKeyID;
    /// <summary>NOTE!  This cannot change for a given node -- or at least, if it does, it can't be saved. It was provisioned as a read/write because of a hack to get around not being able to load this node type from disk without it.  If you change it, you have been warned.</summary>
    public CityMapNodeTypeData TypeData;
    /// <summary>
    /// Centre point of the node in game units. Bounds is derived from it, so SetBounds must run
    /// again whenever Location is changed.
    /// </summary>
    public ZenmevelPoint Location;
    /// <summary>
    /// Square box centred on Location, filled by SetBounds. It is not serialized; DeserializeFrom
    /// rebuilds it after reading Location.
    /// </summary>
    public ZenmevelRectangle Bounds;
    /// <summary>
    /// NotAttempted is the only state that counts as open. Any other state makes the node a
    /// stopping point for the fog-of-war search and swaps its icon in Render.
    /// </summary>
    public CityMapNodeState State = CityMapNodeState.NotAttempted;
    /// <summary>
    /// None means winning here upgrades no exo. Any other value changes the icon in Render and
    /// queues TransformExoIntoEpicVersion for each matching pod on victory.
    /// </summary>
    public GameEntityType UpgradesExoType = GameEntityType.None;

    #region Neighbor
    /// <summary>
    /// The saved form of the neighbour links. AddNeighbor keeps it in step with NeighborNodes, and
    /// GetNeighborCount reads its length.
    /// </summary>
    private readonly List<int> NeighborNodeIDs = new List<int>();
    #endregion Neighbor

    /// <summary>
    /// Set by ProcessConclusionOfMission for nodes that came within deployment range during the
    /// last mission. Render uses it to draw the "new" overlay, and it is saved with the node.
    /// </summary>
    public bool IsNewlyAccessible = false;

    #region Not saved
    /// <summary>
    /// Node references built from NeighborNodeIDs on first use by
    /// EnsureNeighborReferenceListIsInitialized. Null means they have not been built yet.
    /// </summary>
    private List<CityMapNode> NeighborNodes = null;
    #endregion Not saved
    #endregion Fields

    #region Stored fields because this is a per-frame check
    /// <summary>
    /// -1 means not yet computed. Any other value is returned as-is by GetFogOfWarDistance until
    /// something resets it to -1, which in this class happens in ProcessConclusionOfMission.
    /// </summary>
    private int stored_FogOfWarDistance = -1;
    #endregion

   


    #region temp_pathfinding
    /// <summary>
    /// Public scratch fields for searches and map generation done by other code. SerializeTo does
    /// not write them, so they hold no meaning across a save or load.
    /// </summary>
    public int TempPathfinding_CumulativeCost = 0;
    public CityMapNode TempPathfinding_ParentTile = null;
    public int TempPathfinding_PathfindingCall = 0;
    public bool TempPathfinding_InOpenList = false;
    public bool TempPathfinding_InClosedList = false;
    public int WorkingInt = 0;
    public int WorkingDistance = 0;
    public int WorkingDistance2 = 0;
    public int DuringMapgen_DistanceToHQ = 0;
    public bool WorkingHasBeenChecked = false;
    #endregion

    #region Constructor
    /// <summary>
    /// Private, so every node comes from CreateNewWithExistingID or DeserializeFrom. The type enum
    /// is cast to int to index the lookup table, and images for that type are preloaded at once.
    /// </summary>
    private CityMapNode ( int PrimaryKeyID, CityMapNodeType Type )
    {
        this.PrimaryKeyID = PrimaryKeyID;
        // Indexes CityMapNodeTypeData.Lookup by the numeric value of the enum, so the table must
        // have an entry at that position.
        this.TypeData = CityMapNodeTypeData.Lookup[( int ) Type];

        this.PreloadAllImages();
    }
    #endregion

    #region Create New
    /// <summary>
    /// Takes a fresh ID from the world's counter. It refuses to run on a multiplayer client, so new
    /// IDs are only ever allocated outside clients.
    /// </summary>
    public static CityMapNode CreateNewOnServerOnly ( CityMapNodeType Type, ZenmevelPoint Location )
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            throw new Exception("CreateNewOnServerOnly called on client!");

        // Both creation paths end in CreateNewWithExistingID, which also registers the node with
        // the world.
        var Node = CreateNewWithExistingID(World.Instance.GetNextCityMapNodePrimaryKeyID(), Type, Location);
        return Node;
    }

    /// <summary>
    /// Builds a node with a caller-chosen ID, sets Location before SetBounds so the box is centred
    /// correctly, and adds the node to World.Instance.AllCityMapNodes.
    /// </summary>
    public static CityMapNode CreateNewWithExistingID ( int ExoID, CityMapNodeType Type, ZenmevelPoint Location )
    {
        var Node = new CityMapNode( ExoID, Type );

        Node.Location = Location;
        Node.SetBounds();


        // The whole AllCityMapNodes list is shuffled right after this. Its order is not creation
        // order, and any index held into it from before this call may now point at a different
        // node.
        World.Instance.AllCityMapNodes.Add( Node );

        
        //mix it up for replay-ability
        Configuration.Randomize(World.Instance.AllCityMapNodes, Configuration.PermanentRandom);

        return Node;
    }
    #endregion Create New

    #region Serialize
    /// <summary>
    /// Field order here is the on-disk and wire format, and DeserializeFrom must read back in
    /// exactly this order: type, ID, X, Y, state, upgrade type, IsNewlyAccessible, neighbour count,
    /// then each neighbour ID.
    /// </summary>
    public void SerializeTo ( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        // Type goes first so the reader can build the node, and its TypeData, before reading
        // anything else.
        Buffer.AddItem( ( int ) this.TypeData.Type );
        Buffer.AddItem( this.PrimaryKeyID );

        Buffer.AddItem ( this.Location.X );
        Buffer.AddItem( this.Location.Y );
        Buffer.AddItem( ( int ) this.State );
        Buffer.AddItem ((int) this.UpgradesExoType );
        Buffer.AddItem ( IsNewlyAccessible );

        // The count is written before the IDs so the reader knows how many IDs follow. For
        // example, two neighbours with IDs 4 and 9 are written as 2, 4, 9.
        Buffer.AddItem ( this.NeighborNodeIDs.Count );
        for ( int i = 0; i < this.NeighborNodeIDs.Count; i++ )
        {
            Buffer.AddItem( this.NeighborNodeIDs[i] );
        }
    }

    /// <summary>
    /// Reads fields in the order SerializeTo writes them. It does not add the node to
    /// World.Instance.AllCityMapNodes; only CreateNewWithExistingID does that.
    /// </summary>
    public static CityMapNode DeserializeFrom ( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        CityMapNodeType Type = ( CityMapNodeType ) InputBuffer.ReadInt32();
        int ID = InputBuffer.ReadInt32();
        var Node = new CityMapNode( ID, Type );

        Node.Location.X = InputBuffer.ReadInt32();
        Node.Location.Y = InputBuffer.ReadInt32();
        Node.State = ( CityMapNodeState ) InputBuffer.ReadInt32();
        Node.UpgradesExoType = ( GameEntityType ) InputBuffer.ReadInt32();
        // Saves older than the city map revision version have no IsNewlyAccessible field, so it is
        // skipped and stays false. Reading it from such a save would shift every later field by
        // one.
        if ( DeserializingWorldVersion >= WorldSerializationVersion.Absolute_26_City_Map_Revisions )
            Node.IsNewlyAccessible = InputBuffer.ReadBool();

        // Bounds are not stored, so they are rebuilt here once Location has been read.
        Node.SetBounds();

        int NeighborCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < NeighborCount; i++ )
        {
            // Only IDs are restored here. References are resolved later by
            // EnsureNeighborReferenceListIsInitialized, by which time the neighbours need to be
            // findable in the world.
            Node.NeighborNodeIDs.Add( InputBuffer.ReadInt32() );
        }


        // Raises the world's highest-seen node ID to at least this node's ID, so the counter is
        // never below any ID loaded from the buffer.
        if ( Node.PrimaryKeyID > World.Instance.GlobalLastCityMapNodePrimaryKeyID ) World.Instance.GlobalLastCityMapNodePrimaryKeyID = Node.PrimaryKeyID;
        return Node;
    }
    #endregion Serialize

    #region Load Literally Everything At Once
    /// <summary>
    /// Passes straight to the type data. It runs from the constructor, so changing TypeData
    /// afterwards does not preload the new type's images.
    /// </summary>
    public void PreloadAllImages()
    {
        TypeData.PreloadAllImages();
    }
    #endregion

    #region Bounds
    /// <summary>
    /// Square box centred on Location: 96 units wide for large node types, 64 otherwise. For
    /// example, a large node at (200, 100) gets X 152, Y 52 and size 96 by 96.
    /// </summary>
    public void SetBounds()
    {
        if ( this.TypeData.IsLargeNode )
        {
            this.Bounds.X = this.Location.X - 48;
            this.Bounds.Y = this.Location.Y - 48;
            this.Bounds.Width = 96;
            this.Bounds.Height = 96;
        }
        else
        {
            this.Bounds.X = this.Location.X - 32;
            this.Bounds.Y = this.Location.Y - 32;
            this.Bounds.Width = 64;
            this.Bounds.Height = 64;
        }
    }
    #endregion Bounds

    #region Neighbors
    /// <summary>
    /// Links two distinct nodes in both directions, in both the ID lists and the reference lists.
    /// The Contains checks make repeat calls harmless, and linking a node to itself is ignored.
    /// </summary>
    public void AddNeighbor ( CityMapNode OtherNode )
    {
        if ( this == OtherNode ) return;

        if ( !NeighborNodeIDs.Contains( OtherNode.PrimaryKeyID ) )
            NeighborNodeIDs.Add( OtherNode.PrimaryKeyID );
        if ( !OtherNode.NeighborNodeIDs.Contains( this.PrimaryKeyID ) )
            OtherNode.NeighborNodeIDs.Add( this.PrimaryKeyID );

        // Both reference lists are built before adding to them. Otherwise a node whose list is
        // still null would skip this link now, and later rebuild it from IDs that already include
        // it.
        EnsureNeighborReferenceListIsInitialized();
        OtherNode.EnsureNeighborReferenceListIsInitialized();

        if ( !NeighborNodes.Contains( OtherNode ) )
            NeighborNodes.Add( OtherNode );
        if ( !OtherNode.NeighborNodes.Contains( this ) )
            OtherNode.NeighborNodes.Add( this );
    }

    /// <summary>
    /// Counts saved IDs rather than resolved references. Callers pair this count with
    /// GetNeighborByIndex.
    /// </summary>
    public int GetNeighborCount()
    {
        return this.NeighborNodeIDs.Count;
    }

    /// <summary>
    /// Returns null when Index is outside the reference list instead of throwing. Callers in this
    /// class do not check for null, because they only loop up to GetNeighborCount.
    /// </summary>
    public CityMapNode GetNeighborByIndex ( int Index )
    {
        EnsureNeighborReferenceListIsInitialized();

        if ( Index < 0 || Index >= NeighborNodes.Count ) return null;
        return NeighborNodes[Index];
    }
    #endregion Neighbors

    #region EnsureNeighborReferenceListIsInitialized
    /// <summary>
    /// Builds the reference list only once, the first time it is needed. Later changes to
    /// NeighborNodeIDs reach it only through AddNeighbor, which updates both lists.
    /// </summary>
    private void EnsureNeighborReferenceListIsInitialized()
    {
        if ( NeighborNodes != null ) return;

        NeighborNodes = new List<CityMapNode>();
        for ( int i = 0; i < NeighborNodeIDs.Count; i++ )
        {
            // Looks up each saved ID in the world, so every neighbour must already be registered
            // there when this first runs.
            NeighborNodes.Add( World.Instance.FindCityMapNodeByID( NeighborNodeIDs[i] ) );
        }
    }
    #endregion EnsureNeighborReferenceListIsInitialized

    #region Update
    /// <summary>
    /// Per-update upkeep. Once the day count runs out, HomeCommand and H7 nodes take on the
    /// LastStandHQ type data, and the home command types are always held in NotAttempted.
    /// </summary>
    public void ProcessSim()
    {
        // DaysLeft at zero or below marks the final phase of the campaign. The same conversion
        // runs in ProcessConclusionOfMission.
        if ( World.Instance.DaysLeft <= 0 )
        {
            switch ( TypeData.Type )
            {
                #region HomeCommands
                case CityMapNodeType.HomeCommand:
                case CityMapNodeType.H7:
                {
                    // This swaps the whole type record, which the TypeData field comment warns
                    // about when saving, and SerializeTo writes the type taken from this record.
                    TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.LastStandHQ];
                    break;
                }
                #endregion HomeCommands
            }
        }
        switch ( TypeData.Type )
        {
            #region HomeCommand/HomeCommandDefense
            case CityMapNodeType.HomeCommand:
            case CityMapNodeType.HomeCommandDefense:
            case CityMapNodeType.H7:
            {
                // Home command nodes never keep a Won or Lost state. Keeping them NotAttempted
                // leaves them deployable again, even though they also count as an HQ stop in the
                // fog search.
                if ( State != CityMapNodeState.NotAttempted )
                    State = CityMapNodeState.NotAttempted;
                break;
            }
            #endregion HomeCommand/HomeCommandDefense
        }
    }
    #endregion

    #region Render
    /// <summary>
    /// Draws the node's icon, an optional "new" overlay, a "Locked" label and connector lines to
    /// its neighbours. The hover fade is skipped while a window is open or under the mouse.
    /// </summary>
    public void Render(UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow)
    {
        var color = ColorMath.White;
        bool weAreNearEndOfCampaign = World.Instance.DaysLeft <= 0;
        if ( WorldMapTile.CityMapNodeBeingHoveredOver == this
			&& !HasOpenWindowOrMouseIsOverWindow )
                color.a = 0.8f;
        // Fades nodes that are already resolved in the final phase. The two fades multiply, so a
        // hovered, attempted node in the final phase is drawn at 0.8 × 0.6 = 0.48 alpha.
        if ( weAreNearEndOfCampaign && this.State != CityMapNodeState.NotAttempted ) color.a *= 0.6f;
        bool lockedDueToRange = false;
        bool isNew = IsNewlyAccessible;
        //NOTE: adding new conditions in here? Then fix the same thing in GameObjectData.cs
        GameImage Icon = TypeData.Icon;
        // Any finished state replaces the icon with a result image and hides the "new" marker.
        if ( State == CityMapNodeState.Destroyed )
        {
            Icon = Game.imgMissionComplete_Cratered;
            isNew = false;
        }
        else if ( State == CityMapNodeState.Lost )
        {
            Icon = Game.imgMissionComplete_Failed;
            isNew = false;
        }
        else if ( State == CityMapNodeState.Won )
        {
            Icon = Game.imgMissionComplete_Success;
            isNew = false;
        }
        else //not attempted, and not near the end of the campaign
        {
            // A node farther than the deployment range in fog steps shows its potential icon and
            // the locked label. For example, with a range of 1, a node two steps from any
            // attempted or HQ node is locked.
            if ( GetFogOfWarDistance() > World.Instance.CommanderData.CityMapDeploymentRange )
            {
                Icon = TypeData.IconPotential;
                lockedDueToRange = true;
            }

            if ( UpgradesExoType != GameEntityType.None )
            {//this upgrades something, so we show the upgrade
                GameEntityTypeData G = GameEntityTypeData.Lookup[(int)UpgradesExoType];
                // The image name is built from the exo type's name, with "_Potential" added when
                // the node is locked, so an image must exist under that name for each upgradable
                // type.
                Icon = Game.Instance.LoadImage( "CityMap/Bahamut_" + G.Type + ( lockedDueToRange ? "_Potential" : "" ), 128, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
			}	
        }
        // Returning here also skips the "new" overlay, the label and every connector line.
        if ( Icon == null ) return;
        R.DrawImage( Icon, Bounds.CenterX, Bounds.CenterY, color,
                     ShaderType.Normal, 0f, 0f, DrawFrom.CenterGameUnits, DrawLayer.CityMapNodesUnsorted );

        if ( isNew )
        {
            R.DrawImage( Game.imgNewText, Bounds.CenterX, Bounds.CenterY, ColorMath.White, ShaderType.Normal, 0f, 0f, DrawFrom.CenterGameUnits, DrawLayer.CityMapNodesUnsorted );
        }
        
        if ( lockedDueToRange )
        {
            string Text = Language.Current.GetValue( "Locked" );
            ZenmevelSize Size = R.MeasureSpriteText( Text, BitmapFontType.SpaceExplorerBlackOutline, 15f );
            R.DrawSpriteText( Text, Bounds.CenterX - Size.Width / 2, Bounds.Bottom, 15f, ColorMath.White, BitmapFontType.SpaceExplorerColoredBlackOutline,
                              DrawIn.GameUnits, DrawLayer.CityMapNodesUnsorted );
        }

        #region Render connectors
        ZenmevelPoint ThisCenter = Bounds.CalculateCenterPoint();
        // Each link is drawn once between two visible nodes: the node with the lower ID draws it.
        // Lines to hidden neighbours are always drawn by this node, stopping halfway.
        for ( int i = 0; i < this.GetNeighborCount(); i++ )
        {
            CityMapNode Neighbor = this.GetNeighborByIndex( i );
            bool IsNeighborVisibleThroughFog = Neighbor.CalculateShouldDraw();
            // If the neighbour is hidden it never renders, so this node has to draw the link even
            // when its own ID is higher.
            if ( Neighbor.PrimaryKeyID <= this.PrimaryKeyID && IsNeighborVisibleThroughFog )
                continue; //already drew this, so skip it

						//don't show the last lines if the campaign is ended
						if (weAreNearEndOfCampaign &&
							World.Instance.DetectedCampaignEnd == GameEndType.None &&
							!IsNeighborVisibleThroughFog )
								continue;

						ZenmevelPoint Center = Neighbor.Bounds.CalculateCenterPoint();
            // A hidden neighbour gets a line only to the midpoint. For example, centres (100, 100)
            // and (300, 50) give an end point of (200, 75).
            if (!IsNeighborVisibleThroughFog)
            {
                Center.X = (Center.X + ThisCenter.X) / 2;
                Center.Y = (Center.Y + ThisCenter.Y) / 2;
            }
            R.DrawLineAngled(ThisCenter.X, ThisCenter.Y,
                                     Center.X, Center.Y,
                                     2f, ColorMath.FromARGB( 140, 255, 255, 255 ),
                                     AnchorLocation.Length, DrawIn.GameUnits,
                                     DrawLayer.CityMapLinksUnsorted );
        }
        #endregion Render connectors
    }

    /// <summary>
    /// True when this node should be visible. In the final phase, before a campaign end is
    /// detected, only home command and LastStandHQ types qualify, and even they still need the fog
    /// test.
    /// </summary>
    public bool CalculateShouldDraw()
    {
        if ( World.Instance.DaysLeft <= 0 && World.Instance.DetectedCampaignEnd == GameEndType.None )
        {
            switch ( TypeData.Type )
            {
                #region HomeCommands
                case CityMapNodeType.HomeCommand:
                case CityMapNodeType.HomeCommandDefense:
                case CityMapNodeType.H7:
                case CityMapNodeType.LastStandHQ:
                {
                    break;
                }
                #endregion HomeCommands
                default:
                    return false;
            }
        }
        // GetFogOfWarDistance returns at most the scouting range + 2, and returns that value only
        // when its search found nothing. So this test passes exactly when a stopping node was
        // found.
        return this.GetFogOfWarDistance ()
            <= (World.Instance.CommanderData.CityMapScoutingRangeBeyondDirect + 1);
    }
    #endregion Render

    #region ProcessConclusionOfMission
    /// <summary>
    /// Applies a mission result to this node and the world. Steps run in a set order: snapshot
    /// which nodes are accessible, score and rewards, state changes, final-phase clean-up, clearing
    /// the fog cache, queuing elapsed days, and marking newly accessible nodes.
    /// </summary>
    public void ProcessConclusionOfMission ( bool WasVictory )
    {
        //store this for later
        List<CityMapNode> NodesThatWereAccessibleBeforeMission = new List<CityMapNode>();
        // The snapshot uses fog distances from before any state change below. Every
        // IsNewlyAccessible flag is cleared here, so only this mission's new nodes end up marked.
        for ( int i = 0; i < World.Instance.AllCityMapNodes.Count; i++ )
        {
            CityMapNode Node = World.Instance.AllCityMapNodes[i];
            Node.IsNewlyAccessible = false;

            if ( Node.GetFogOfWarDistance() > World.Instance.CommanderData.CityMapDeploymentRange )
                continue;
            
            NodesThatWereAccessibleBeforeMission.Add( Node );
        }

        if ( WasVictory )
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue( "MissionWon" ), this.TypeData.Name), ColorMath.White );
            MissionResultWindow.Instance.AddResultListLine( string.Format(Language.Current.GetValue( "MissionWon" ), this.TypeData.Name) );
            World.Instance.TotalScore += this.TypeData.MissionScoreFromWinning;
        }
        else
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue( "MissionLost" ), this.TypeData.Name), ColorMath.White );
            MissionResultWindow.Instance.AddResultListLine( string.Format(Language.Current.GetValue( "MissionLost" ), this.TypeData.Name) );
            World.Instance.TotalScore += this.TypeData.MissionScoreFromLosing;
        }

        if ( WasVictory )
        {
            World.Instance.MissionAchievementData.CheckForAchievementsFromThisMission( this.TypeData.Type );

            #region SystemParts
            // Rewards are queued only when not a multiplayer client. Each unit of reward becomes a
            // separate GrantRandomSystemPart use.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
            {
                if (TypeData.PartsRewardBasedOnRemainingNumberOfTile != WorldMapTileType.None)
                {
                    // Counts map tiles still of the reward's tile type. For example, 3 such tiles
                    // with a reward magnitude of 2 queue 6 part grants.
                    int Count = World.Instance.GetCountOfMapTilesThatMeet( ( WorldMapTile Tile ) => { return Tile.GetMutable( false ).TypeData.TileType == TypeData.PartsRewardBasedOnRemainingNumberOfTile; } );
                    if ( Count > 0 )
                    {
                        MissionResultWindow.Instance.AddResultListLine( string.Format(Language.Current.GetValue( "LootObtainedHeader_FromSavedTiles" ), WorldMapTileTypeData.Lookup[(int)TypeData.PartsRewardBasedOnRemainingNumberOfTile].Name, Count) );
                        for ( int j = 0; j < Count; j++ )
                        {
                            for ( int i = 0; i < TypeData.PartsRewardMagnitude; i++ )
                            {
                                QueuedAbilityUse QAU = QueuedAbilityUse.Create( AbilityType.GrantRandomSystemPart );
                                QAU.IntMagnitude = -1;
                                QAU.OriginPoint.Y = (int)TypeData.MinimumRarityToGrant;
                                QAU.TargetPoint.X = (int)TypeData.Type; //originally this was not intentional, but #thingsillnameistrange -- and this doesn't seem to break it, so going to keep it.
                                QAU.RelatedBool = true; //Just a flag to control pip animations in Ability(), since this is actually granting a System Part
                                Game.Instance.QueueAbilityUse( QAU );
                            }
                        }
                    }
                }
                else
                {//grant based on exos
                    int SurvivingExos = 0;
                    for ( int j = 0; j < World.Instance.AllExoPods.Count; j++ )
                    {
                        ExoPod Pod = World.Instance.AllExoPods[j];
                        GameEntity Exo = Pod.GetEntityInMission();
                        // An exo counts as surviving only if it is present in the mission and has
                        // health above zero.
                        if ( Exo == null || Exo.GetMutable( false ).CalculateCurrentHealth() <= 0 ) continue;

                        SurvivingExos++;
                    }
                    if ( SurvivingExos > 0 )
                    {
                        MissionResultWindow.Instance.AddResultListLine( string.Format(Language.Current.GetValue( "LootObtainedHeader_FromSurvivingExos" ), SurvivingExos) );
                        for ( int j = 0; j < SurvivingExos; j++ )
                        {
                            for ( int i = 0; i < TypeData.PartsRewardMagnitude; i++ )
                            {
                                QueuedAbilityUse QAU = QueuedAbilityUse.Create( AbilityType.GrantRandomSystemPart );
                                QAU.IntMagnitude = -1;
                                QAU.OriginPoint.Y = (int)TypeData.MinimumRarityToGrant;
                                QAU.TargetPoint.X = (int)TypeData.Type; //originally this was not intentional, but #thingsillnameistrange -- and this doesn't seem to break it, so going to keep it.
                                QAU.RelatedBool = true; //Just a flag to control pip animations in Ability(), since this is actually granting a System Part
                                Game.Instance.QueueAbilityUse( QAU );
                            }
                        }
                    }
                }
            }
            #endregion SystemParts

            #region UpgradeExo
            // Queues one epic upgrade for every pod whose chassis matches, however many there are,
            // keyed by the pod's ID.
            if ( UpgradesExoType != GameEntityType.None )
            {
                for ( int i = 0; i < World.Instance.AllExoPods.Count; i++ )
                {
                    ExoPod Pod = World.Instance.AllExoPods[i];
                    if ( Pod.ChassisTypeData.Type != UpgradesExoType ) continue;
                    QueuedAbilityUse QAU = QueuedAbilityUse.Create( AbilityType.TransformExoIntoEpicVersion );
                    QAU.Magnitude = Pod.PrimaryKeyID;
                    Game.Instance.QueueAbilityUse( QAU );
                }
            }
            #endregion #UpgradeExo

            if ( TypeData.Type == CityMapNodeType.Salvage )
            {
                // Salvage restores one HQ health point, capped at the difficulty maximum. At the
                // cap, the "stayed same" message is shown instead.
                if ( World.Instance.HQHealth < World.Instance.Difficulty.MaxHQHealth )
                {
                    World.Instance.HQHealth++;
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue( "HQHealthIncreased" ), World.Instance.HQHealth), ColorMath.White );
                    MissionResultWindow.Instance.AddResultListLine( string.Format(Language.Current.GetValue( "HQHealthIncreased" ), World.Instance.HQHealth) );
                }
                else
                {
                    ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "HQHealthStayedSame" ), ColorMath.White );
                    MissionResultWindow.Instance.AddResultListLine( Language.Current.GetValue( "HQHealthStayedSame" ) );
                }
            }

            // Set before the fuel depot step, so this node is already marked Won while its
            // neighbours are processed.
            State = CityMapNodeState.Won;

            #region Blow up around fuel depot
            if ( TypeData.Type == CityMapNodeType.FuelDepot )
            {
                for ( int j = 0; j < this.GetNeighborCount(); j++ )
                {
                    CityMapNode NearbyNode = this.GetNeighborByIndex( j );
                    // Only untouched neighbours are destroyed. Won or Lost neighbours keep their
                    // state.
                    if ( NearbyNode.State != CityMapNodeState.NotAttempted ) continue;
                    NearbyNode.State = CityMapNodeState.Destroyed;
                }
            }
            #endregion Blow up around fuel depot
        }
        else
        {
            // A loss always costs one HQ health point, whatever the node type.
            World.Instance.HQHealth--;
            World.Instance.CampaignAchievementData.HasHQEverTakenDamage = true;

            ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue( "HQHealthReduced" ), World.Instance.HQHealth), ColorMath.White );
            MissionResultWindow.Instance.AddResultListLine( string.Format(Language.Current.GetValue( "HQHealthReduced" ), World.Instance.HQHealth) );

            // Defeat is declared only once, when not a client, and only if no campaign end has
            // been detected yet.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient
                && World.Instance.DetectedCampaignEnd == GameEndType.None
                && World.Instance.GetIsCampaignDefeatConditionSatisfied() )
                    Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.DeclareCampaignDefeat ) );

            // Node types flagged NeverMarkLost stay in their current state after a loss and can be
            // tried again.
            if ( !TypeData.NeverMarkLost )
                State = CityMapNodeState.Lost;
        }

        //don't let any home commands be the task force here anymore
        if ( World.Instance.DaysLeft <= 0 )
        {
            // In the final phase every HQ node is skipped after any home command conversion. Each
            // other node still NotAttempted is destroyed, which leaves nothing but HQ nodes to
            // deploy to.
            for ( int i = 0; i < World.Instance.AllCityMapNodes.Count; i++ )
            {
                CityMapNode Node = World.Instance.AllCityMapNodes[i];
                if ( Node.TypeData.IsHQNode )
                {
                    switch ( Node.TypeData.Type )
                    {
                        #region HomeCommands
                        case CityMapNodeType.HomeCommand:
                        case CityMapNodeType.H7:
                        {
                            Node.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.LastStandHQ];
                            break;
                        }
                        #endregion HomeCommands
                    }
                    continue;
                }
                if ( Node.State != CityMapNodeState.NotAttempted ) continue;
                Node.State = CityMapNodeState.Destroyed;
            }
        }

        //clear this out, now that the FoW may be different
        for ( int i = 0; i < World.Instance.AllCityMapNodes.Count; i++ )
        {
            // Cached distances depend on node states, which may have changed above. They are
            // cleared here, before the newly-accessible scan below recomputes them.
            World.Instance.AllCityMapNodes[i].stored_FogOfWarDistance = -1;
        }

        //pass days elapsed
        QueuedAbilityUse QueuedDays = QueuedAbilityUse.Create( AbilityType.ElapseDays );
        QueuedDays.Magnitude = this.TypeData.DaysToElapseOnEnd;
        // A seed made from this node's coordinates, ID and type, so the same mission always gives
        // the same value.
        QueuedDays.IntMagnitude = this.Location.X + this.Location.Y + this.PrimaryKeyID + ( int ) this.TypeData.Type; //we want to add something deterministic but as... chaotic as possible
        // Reads as (levels granted flag OR loss) ? 0 : 1, since == and || bind tighter than ?:.
        // Only a victory on a node without that flag sets 1.
        QueuedDays.OriginPoint.X = TypeData.AreLevelsGrantedAfterThisMission || WasVictory == false ? 0 : 1;
        Game.Instance.QueueAbilityUse( QueuedDays );


        //Determine if any new nodes are accessible
        for ( int i = 0; i < World.Instance.AllCityMapNodes.Count; i++ )
        {
            CityMapNode Node = World.Instance.AllCityMapNodes[i];
            // Uses fresh distances. A node within deployment range that was not in the earlier
            // snapshot is marked as newly accessible.
            if ( Node.GetFogOfWarDistance() > World.Instance.CommanderData.CityMapDeploymentRange )
                continue;

            if ( NodesThatWereAccessibleBeforeMission.Contains( Node ) ) continue;

            Node.IsNewlyAccessible = true;
        }

        // In ironman games, non-clients autosave straight after the result is applied.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient
                && World.Instance.IsIronman )
            SaveGameWindow.Instance.DoSave( World.Instance.AutosaveName, true, false );
    }
    #endregion

    #region Get fog of war distance
    /// <summary>
    /// One scratch list shared by every node. It is cleared at both the start and the end of each
    /// computation, so it holds nothing between calls.
    /// </summary>
    private static readonly List<CityMapNode> temp_GetFogOfWarDistance = new List<CityMapNode>();
    /// <summary>
    /// Breadth-first search outward from this node. The result is the number of rings needed to
    /// reach a node that is attempted or an HQ. For example, a node next to an HQ gets 1, and an
    /// attempted node gets 0.
    /// </summary>
    public int GetFogOfWarDistance()
    {
        if ( stored_FogOfWarDistance == -1 )
        {
            CityMapNode.temp_GetFogOfWarDistance.Clear();

            CityMapNode.temp_GetFogOfWarDistance.Add( this );
            int i = 0;
            // Runs at most scouting range + 2 rounds. With no stopping node found, i ends at range
            // + 2; for example, a range of 2 gives 4.
            for ( ; i < World.Instance.CommanderData.CityMapScoutingRangeBeyondDirect + 2; i++ )
            {
                int StartingCount = CityMapNode.temp_GetFogOfWarDistance.Count;
                bool FoundAtThisDistance = false;

                //this should find all nodes that are distance 
                for ( int j = 0; j < StartingCount; j++ )
                {
                    CityMapNode Node = CityMapNode.temp_GetFogOfWarDistance[j];
                    if ( Node.State != CityMapNodeState.NotAttempted || Node.TypeData.IsHQNode )
                    {
                        FoundAtThisDistance = true;
                        // Leaves only the inner scan. The outer loop then stops on
                        // FoundAtThisDistance, so i keeps the current round number.
                        break; //nothing neighboring would be important
                    }

                    for ( int k = 0; k < Node.GetNeighborCount(); k++ )
                    {
                        CityMapNode Neighbor = Node.GetNeighborByIndex( k );
                        if ( CityMapNode.temp_GetFogOfWarDistance.Contains( Neighbor ) ) continue;
                        CityMapNode.temp_GetFogOfWarDistance.Add( Neighbor );
                    }
                }

                if ( FoundAtThisDistance )
                    break;
            }
            stored_FogOfWarDistance = i;

            CityMapNode.temp_GetFogOfWarDistance.Clear();
        }
        return stored_FogOfWarDistance;
    }

    /// <summary>
    /// A cached distance of 0 makes the node count as visible and deployable until the cache is
    /// next reset to -1.
    /// </summary>
    public void Debug_SuppressFogOfWar()
    {
        this.stored_FogOfWarDistance = 0;
    }
    #endregion Get fog of war distance



    #region helpers
    /// <summary>
    /// Signature for a yes/no test applied to a single node.
    /// </summary>
    public delegate bool EvaluatorDelegate ( CityMapNode ItemToEvaluate );
    #endregion
}
