/*
 * Builds a developer cheat panel as one shared window. SubclassInit adds the controls in layout
 * order: one-click buttons, then rows that each pair a dropdown with an action button that reads
 * the current selection when clicked. Almost every action first checks that ProcessMode is Normal
 * and the game is not multiplayer, and several also hide the panel by clearing
 * ShouldBeDrawnNextGUIFrame. Three toggle buttons flip World flags, and SubclassPreRender relabels
 * them every frame from those flags. Show opens the panel only in developer mode after the run has
 * started, and Close only stops drawing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeveloperHijinksWindow : AbstractZenmevelWindow {

    /// <summary>
    /// The constructor is private, so this field holds the only instance created in this file.
    /// </summary>
    public static DeveloperHijinksWindow Instance = new DeveloperHijinksWindow();

    /// <summary>
    /// These are created with empty text in SubclassInit and kept as fields so that
    /// SubclassPreRender can relabel them on every frame.
    /// </summary>
    ZenmevelButton ghostModeButton = null;
    ZenmevelButton exosTake1DamageButton = null;
    ZenmevelButton botsTake1DamageButton = null;



    /// <summary>
    /// Public field; SubclassInit creates it with the text "-1" and restricts its input to
    /// integers.
    /// </summary>
    public ZenmevelTextbox forceMapSeedTextbox = null;


    #region constructor and init 
    /// <summary>
    /// The constructor only sets the panel's appearance; all controls are added later in
    /// SubclassInit.
    /// </summary>
    private DeveloperHijinksWindow() {
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        IsPaletteStyleWindow = true;
    }
    #endregion

    #region lifecycle
    /// <summary>
    /// Nothing is reset for a new game, because the toggles store their state in World flags rather
    /// than in this window.
    /// </summary>
    protected override void SubclassReinitializeForNewGame() {
    }

    protected override void SubclassInit() {
        // Only the HUD toggle depends on developer mode and sits in its own layout column; every
        // other control is added either way.
        if ( Game.Instance.IsDeveloperMode ) {

            EndLayoutColumnAndStartAnother();

            AddButton( 250, DefaultButtonHeight, "Toggle Game HUD", delegate( bool Left ) {
                Game.Instance.ShowGameHUD = !Game.Instance.ShowGameHUD;
            } );
        }

        AddButton( 250, DefaultButtonHeight, "Win Mission (If In One)", delegate( bool Left ) {
            // This guard pair, ProcessMode Normal and not multiplayer, repeats in the later
            // actions; if either fails, the click does nothing.
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            // The panel hides before the mission check, so a click outside a mission still closes
            // it without queuing anything.
            ShouldBeDrawnNextGUIFrame = false;
            if ( !World.Instance.GetIsInMission() ) return;
            // Victory is not applied here; it is queued as an ability use and goes through the
            // game's normal ability processing.
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.DeclareMissionVictory ) );
        } );

        AddButton( 250, DefaultButtonHeight, "Lose Mission (If In One)", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            ShouldBeDrawnNextGUIFrame = false;
            if ( !World.Instance.GetIsInMission() ) return;
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create(AbilityType.DeclareMissionDefeat) );
        } );

        AddButton( 250, DefaultButtonHeight, "Temp Suppress City FOW", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            ShouldBeDrawnNextGUIFrame = false;
            // Each city map node suppresses its own fog; this button has no mission check, so it
            // works from the city map.
            for ( int i = 0; i < World.Instance.AllCityMapNodes.Count; i++ )
                World.Instance.AllCityMapNodes[i].Debug_SuppressFogOfWar();
        } );

        AddButton( 250, DefaultButtonHeight, "Advance 5 days", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            // Passes five days with a fresh seed drawn from PermanentRandom between 1 and
            // 1000000000. The panel stays open, so the button can be pressed again.
            World.Instance.ElapseDays( 5, false, Configuration.PermanentRandom.Next( 1, 1000000000 ), true );
        } );

        AddButton( 250, DefaultButtonHeight, "Kill All Enemies", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            ShouldBeDrawnNextGUIFrame = false;
            for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ ) {
                GameEntity entity = World.Instance.AllGameEntities[i];
                // Entities that count as friendly to the player team are skipped, so only
                // non-friendly ones are killed.
                if ( entity.GetEffectiveIsFriendlyToPlayerTeam( false ) )
                    continue;
                // No killer is given, and every kill gets a new MersenneTwister seeded with 1.
                ActionReplay.KillEntity( null, null, entity, false, FactionOwnership.None, GameEntityType.None, new MersenneTwister(1) );
                // Steps the index back so slot i is checked again on the next pass, which suits a
                // list that shrinks when an entity is removed.
                i--;
            }
        } );

        AddButton( 250, DefaultButtonHeight, "Alert All Enemies", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            ShouldBeDrawnNextGUIFrame = false;
            for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ ) {
                GameEntity entity = World.Instance.AllGameEntities[i];
                if ( entity.GetEffectiveIsFriendlyToPlayerTeam( false ) )
                    continue;
                // Only the alerted flag is set; nothing else about the enemy changes.
                entity.HasEverBeenAlerted = true;
            }
        } );

        AddButton( 250, DefaultButtonHeight, "Reveal Mission FOW", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            ShouldBeDrawnNextGUIFrame = false;
            for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ ) {
                // Both the shared fog state and every per-exo entry are set to CurrentVision,
                // because a tile keeps both.
                World.Instance.AllMapTilesInPlay[i].MutableOfficial.FogOfWarStateShared = FogOfWarState.CurrentVision;
                for ( int x = 0; x < World.Instance.AllMapTilesInPlay[i].MutableOfficial.FogOfWarStateByExo.Length; x++ )
                    World.Instance.AllMapTilesInPlay[i].MutableOfficial.FogOfWarStateByExo[x] = FogOfWarState.CurrentVision;
            }
        } );

        AddButton( 250, DefaultButtonHeight, "Show/Hide Type On Tiles", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            ShouldBeDrawnNextGUIFrame = false;
            for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ ) {
                // Flips each tile on its own. An empty tile gets its tile type name, and a tile
                // with any text, including text set elsewhere, is cleared.
                if (World.Instance.AllMapTilesInPlay[i].DebugText == "")
                    World.Instance.AllMapTilesInPlay[i].DebugText = World.Instance.AllMapTilesInPlay[i].MutableOfficial.TypeData.TileType + "";
                else
                    World.Instance.AllMapTilesInPlay[i].DebugText = "";
            }
        } );

        BeginRow();

        // Walks every GameEntityType from the enum minimum to the maximum inclusive, looks each
        // one up in GameEntityTypeData.Lookup, drops those in the Exo category and sorts the rest
        // by Name.
        List<GameEntityTypeData> entityList = new List<GameEntityTypeData>();
        for ( GameEntityType type = ZenmevelUtility.GetMinValue<GameEntityType>(); 
            type <= ZenmevelUtility.GetMaxValue<GameEntityType>(); 
            type++ ) {
            GameEntityTypeData entity = GameEntityTypeData.Lookup[(int)type];
            if (entity.Category == GameEntityCategory.Exo)
                continue;
            entityList.Add( entity );
        }
        entityList.Sort( 
        delegate( GameEntityTypeData Left, GameEntityTypeData Right ) {
            return Left.Name.CompareTo(Right.Name);
        } );

        // The selection callback does nothing; the spawn button reads the choice through
        // GetSelectedItem at click time.
        ZenmevelSingleSelectDropdown<GameEntityTypeData> entityPicker =
            AddSingleSelect<GameEntityTypeData>(250, DefaultButtonHeight, entityList, 
                delegate ( GameEntityTypeData NewSelection ) {

                },
                delegate ( GameEntityTypeData Item ) {
                    return Item.Name;
                }
            );
        // If nothing is selected yet, the first item in the list is selected.
        entityPicker.SetSelectionToFirstItemIfCurrentlyNull();

        AddButton( 120, DefaultButtonHeight, "Spawn Enemy", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            if ( !World.Instance.GetIsInMission() ) return;
            GameEntityTypeData entityType = entityPicker.GetSelectedItem();
            if ( entityType == null ) return;
            GameEntity exo = World.Instance.GetLocalExoEntity();
            if ( exo == null ) return;
            AIMutableGameEntityData exoMutable = exo.GetMutable( false );
            if ( exoMutable.CurrentMapTile == null ) return;
            WorldMapTile tileToSpawnAt = null;
            // Checks the exo's pseudo-adjacent neighbours in index order and takes the first
            // existing tile with no entity on it; if all are taken or missing, nothing spawns.
            for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength( true ); i++ ) {
                WorldMapTile tile = exoMutable.CurrentMapTile.GetNeighborByPsuedoAdjacencyIndex( i, true );
                if ( tile == null ) continue;
                AIMutableMapTileData tileMutable = tile.GetMutable( false );
                if ( tileMutable.EntityOnThisTile != null ) continue;
                tileToSpawnAt = tile;
                break;
            }
            if ( tileToSpawnAt == null )
                return;
            // The new entity belongs to RobotArmy and is created with PermanentRandom.
            GameEntity newEntity = 
                GameEntity.CreateNewOnServerOnly( entityType.Type, tileToSpawnAt, FactionOwnership.RobotArmy, -1, false, Configuration.PermanentRandom );
        } );

        EndRow();

        BeginRow();

        // The tile list leaves out types marked invalid for real map tiles, types wider or taller
        // than one tile, and Floor itself, because the spawn button only replaces Floor tiles.
        List<WorldMapTileTypeData> tileList = new List<WorldMapTileTypeData>();
        for ( WorldMapTileType type = ZenmevelUtility.GetMinValue<WorldMapTileType>(); 
            type <= ZenmevelUtility.GetMaxValue<WorldMapTileType>(); 
            type++ ) {
            WorldMapTileTypeData tile = WorldMapTileTypeData.Lookup[(int)type];
            if ( tile.IsNotValidForActualMapTile )
                continue;
            if ( tile.MultiTileWidth > 1 )
                continue;
            if ( tile.MultiTileHeight > 1 )
                continue;
            if ( tile.TileType == WorldMapTileType.Floor )
                continue;
            tileList.Add( tile );
        }
        tileList.Sort( 
        delegate( WorldMapTileTypeData Left, WorldMapTileTypeData Right ) {
            return Left.TileType.ToString().CompareTo(Right.TileType.ToString());
        } );

        ZenmevelSingleSelectDropdown<WorldMapTileTypeData> picker =
            AddSingleSelect<WorldMapTileTypeData>(250, DefaultButtonHeight, tileList, 
                delegate ( WorldMapTileTypeData NewSelection ) {

                },
                delegate ( WorldMapTileTypeData Item ) {
                    string ToReturn = Item.TileType.ToString();
                    // Adds the hacking potion consequence in brackets when the type has an index
                    // of 0 or more, but not while RunStatus is GameStart.
                    if ( Item.OnHackingCausesPotionConsequenceIndex >= 0 && Game.Instance.RunStatus != RunStatus.GameStart )
                        ToReturn += " (" + World.Instance.GetPotionConsequenceForIndex(Item.OnHackingCausesPotionConsequenceIndex) + ")";
                    return ToReturn;
                }
            );
        picker.SetSelectionToFirstItemIfCurrentlyNull();

        AddButton( 120, DefaultButtonHeight, "Spawn Tile", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            if ( !World.Instance.GetIsInMission() ) return;
            WorldMapTileTypeData tileType = picker.GetSelectedItem();
            if ( tileType == null ) return;
            GameEntity exo = World.Instance.GetLocalExoEntity();
            if ( exo == null ) return;
            AIMutableGameEntityData exoMutable = exo.GetMutable( false );
            if ( exoMutable.CurrentMapTile == null ) return;
            WorldMapTile tileToReplace = null;
            for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength( true ); i++ ) {
                WorldMapTile tile = exoMutable.CurrentMapTile.GetNeighborByPsuedoAdjacencyIndex( i, true );
                if ( tile == null ) continue;
                AIMutableMapTileData tileMutable = tile.GetMutable( false );
                if ( tileMutable.EntityOnThisTile != null ) continue;
                // A neighbour is replaced only if it has no entity on it and is currently Floor.
                if ( tileMutable.TypeData.TileType != WorldMapTileType.Floor ) continue;
                tileToReplace = tile;
                break;
            }
            if ( tileToReplace == null )
                return;
            AIMutableMapTileData mutable = tileToReplace.GetMutable( false );
            // The tile switch goes through ActionReplay with the exo as the cause, and the tile
            // keeps its current faction ownership.
            ActionReplay.SwitchTileType( tileToReplace, tileType.TileType, exo, mutable.FactionOwnership, false, 
                false, FactionOwnership.None, GameEntityType.None, false, false, Configuration.PermanentRandom );
        } );

        EndRow();

        // Each of the three toggle buttons flips one World flag; their labels come from
        // SubclassPreRender.
        ghostModeButton = AddButton( 250, DefaultButtonHeight, "", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            World.Instance.IsGhostModeActive = !World.Instance.IsGhostModeActive;
        } );

        exosTake1DamageButton = AddButton( 250, DefaultButtonHeight, "", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            World.Instance.IsExosAlwaysTake1DamageActive = !World.Instance.IsExosAlwaysTake1DamageActive;
        } );

        botsTake1DamageButton = AddButton( 250, DefaultButtonHeight, "", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            World.Instance.IsBotsAlwaysTake1DamageActive = !World.Instance.IsBotsAlwaysTake1DamageActive;
        } );

        BeginRow();

        // Leaves out deprecated modules and sorts the rest by type name; the null added at index 0
        // shows as "(Any)".
        List<SystemModuleTypeData> modList = new List<SystemModuleTypeData>();
        for ( SystemModuleType type = ZenmevelUtility.GetMinValue<SystemModuleType>(); 
            type <= ZenmevelUtility.GetMaxValue<SystemModuleType>(); 
            type++ ) {
            SystemModuleTypeData mod = SystemModuleTypeData.Lookup[(int)type];
            if ( mod.IsDeprecated )
                continue;
            modList.Add( mod );
        }
        modList.Sort( 
        delegate( SystemModuleTypeData Left, SystemModuleTypeData Right ) {
            return Left.Type.ToString().CompareTo(Right.Type.ToString());
        } );
        modList.Insert( 0, null );

        ZenmevelSingleSelectDropdown<SystemModuleTypeData> systemPicker =
            AddSingleSelect<SystemModuleTypeData>(250, DefaultButtonHeight, modList, 
                delegate ( SystemModuleTypeData NewSelection ) {

                },
                delegate ( SystemModuleTypeData Item ) {
                    if ( Item == null )
                        return "(Any)";
                    return Item.Type.ToString();
                }
            );
        systemPicker.SetSelectionToFirstItemIfCurrentlyNull();

        AddButton( 120, DefaultButtonHeight, "Grant Part", delegate( bool Left ) {
            if ( Game.Instance.ProcessMode != ProcessMode.Normal ) return;
            if ( World.Instance.IsMultiplayer ) return;
            QueuedAbilityUse ability = QueuedAbilityUse.Create(AbilityType.GrantRandomSystemPart);
            // The grant is encoded in the queued ability. For example, picking "(Any)" outside a
            // mission gives IntMagnitude -1 and OriginPoint.X 0, and TargetPoint.X stays as Create
            // left it.
            ability.IntMagnitude = -1;
            if (systemPicker.GetSelectedItem() == null)
                ability.OriginPoint.X = 0;
            else
                ability.OriginPoint.X = (int)systemPicker.GetSelectedItem().Type;
            // Inside a mission, TargetPoint.X is set to the type of the city node the mission came
            // from, if that node is found.
            if ( World.Instance.GetIsInMission() ) {
                CityMapNode node = World.Instance.FindCityMapNodeByID( World.Instance.MissionFromCityMapNodeID );
                if ( node != null )
                    ability.TargetPoint.X = (int)node.TypeData.Type;
            }
            Game.Instance.QueueAbilityUse( ability );
        } );

        EndRow();

        AddButton( 250, DefaultButtonHeight, "Throw Exception", delegate( bool Left ) {
            // Throws on click; the message asks whether a stack trace appears.
            throw new Exception( "Hi there!  Is there a stack trace?" );
        } );

        BeginRow();

        AddAutosizedOneLineLabel("Force Map Seed");
        forceMapSeedTextbox = AddTextbox( 200, DefaultButtonHeight, "-1" );
        // Only integer input is accepted; the text starts at "-1".
        forceMapSeedTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;

        EndRow();

        AddButton( 100, DefaultButtonHeight, "Close", delegate( bool Left ) {
            Close();
        } );
        
        // SetFromControls runs after every control has been added, and then the panel is placed at
        // (7, 7).
        SetFromControls();
        this.SetX(7);
        this.SetY(7);
    }

    protected override bool SubclassPreRender() {
        // The labels are rebuilt on every frame, so they still match the flags if something else
        // changes them.
        ghostModeButton.SetText( World.Instance.IsGhostModeActive ? "Deactivate Ghost Mode" : "Activate Ghost Mode" );
        exosTake1DamageButton.SetText( World.Instance.IsExosAlwaysTake1DamageActive ? "Deactivate Exos-Take-1-Damage Mode" : "Activate Exos-Take-1-Damage Mode" );
        botsTake1DamageButton.SetText( World.Instance.IsBotsAlwaysTake1DamageActive ? "Deactivate Bots-Take-1-Damage Mode" : "Activate Bots-Take-1-Damage Mode" );
        return base.SubclassPreRender();
    }
    #endregion

    #region custom logic
    public void Show() {
        // Does nothing while RunStatus is GameStart or outside developer mode, so the panel cannot
        // be opened then.
        if ( Game.Instance.RunStatus == RunStatus.GameStart ) return;
        if ( !Game.Instance.IsDeveloperMode )
            return;
        this.ShouldBeDrawnNextGUIFrame = true;
    }
    public void Close() {
        // Only hides the panel; its controls, selections and the World flags stay as they are.
        this.ShouldBeDrawnNextGUIFrame = false;
    }
    #endregion

}
