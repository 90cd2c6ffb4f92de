/*
 * Draws one frame of either the city map or the mission tile map for the local player, and works
 * out what the mouse is hovering over. DrawWorldMap runs in a fixed order: camera follow, hover
 * reset, picking the tiles near the viewport, hover and overlay marking, then layered drawing of
 * tile backgrounds, floors, drifting fog, unexplored-boundary markers, ceilings, floor edges and
 * the head action replay. Hover results live in static fields on WorldMapTile, and overlay types
 * are written onto tiles before RenderBackground is called on them. The tilesToDraw, workingTilesA
 * and workingTilesB lists are reused and cleared between passes, and the two CrossTileRenderHelper
 * overloads fill in default size and offset arguments for a fuller overload.
 */
using System; //so we have access to the basics like the "Type" class
using System.Collections.Generic; //so we have access to generic lists
using System.Collections; //so we have access to IEnumerator for coroutines
using System.Xml; //so we can load data from that file
using System.Diagnostics; //so we can turn on profiling
using System.IO; //so that the ui script can load the history data file
using System.Text; //so that the ui script can write the history data file
using System.Threading; //so we can run coroutines in a background thread
using System.Text.RegularExpressions; //so we can run a regex on the different node data
using UnityEngine; //so we have access to the Unity scripting

public partial class Game
{
    #region graphics
    /// <summary>
    /// Per-frame map render: on the city map it draws the background and every drawable node,
    /// otherwise it culls tiles to an area around the viewport, marks hover and range overlays, and
    /// draws the map in layers; the overlay work comes before the tile rendering so the marks are
    /// already set when RenderBackground runs.
    /// </summary>
    private void DrawWorldMap()
    {
        // Nothing is drawn until a run is active and a local account exists; the message is logged
        // and the frame is skipped.
        if (this.RunStatus == RunStatus.None || this.LocalPlayerAccount == null)
        {
            ZenmevelDebugging.ZenmevelDebugLog("no player account!", Verbosity.Displayed);
            return;
        }

        #region follow
        {//this is to make it so that the selected entity or the current playback entity is always centered
            // AutoFollow keeps the camera on the unit whose playback is running; any other setting
            // centers on the selected unit instead.
            FollowType follow = Game.Instance.GameSettings.UnitPlaybacks_FollowType;
            if (follow == FollowType.AutoFollow)
            {
                World.Instance.CenterOnCurrentPlaybackUnit(true);
            }
            else
            {
                World.Instance.CenterOnCurrentSelectedUnit(true, false);
            }
        }
        #endregion

        // The mouse world point must be refreshed before any hover test below, since both the city
        // node test and the tile lookup read WorldPoint.
        ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();

        // These static hover fields are cleared every frame, so if nothing under the mouse matches
        // this frame they stay null instead of keeping last frame's target.
        WorldMapTile.CityMapNodeBeingHoveredOver = null;
        WorldMapTile.TileBeingHoveredOver = null;
        WorldMapTile.EntityBeingHoveredOver = null;

        // Map clicks are blocked when a GUI window is open, the mouse is inside a GUI window, or
        // the HUD is hidden; the flag goes to node.Render and RenderBackground.
        bool blockAllMapClicksDueToGUI = (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) || ZenmevelMouseInput.Instance.InsideGUIWindow) || !Game.Instance.ShowGameHUD;

        // tilesToDraw is refilled from scratch each frame by the loop below and cleared again
        // before the action replay step.
        tilesToDraw.Clear();

        if (Game.ShouldDrawCityMap)
        {
            // The city map has no tile culling; the background image for the current city map type
            // is drawn at the upper left.
            this.renderer.DrawImage(CityMapTypeData.Lookup[(int)World.Instance.CityMapType].Background, 0, 0, DrawFrom.UpperLeftGameUnits, DrawLayer.WorldMap_FloorUnsorted);
        }
        else
        {
            {//this is to calculate tiles to draw
                // The bounds start at 0 and only grow outward, so they always include 0: tiles
                // spanning x 100 to 900 give MinViewportCenterX 0 and MaxViewportCenterX 900.
                this.MaxViewportCenterX = 0;
                this.MinViewportCenterX = 0;
                this.MaxViewportCenterY = 0;
                this.MinViewportCenterY = 0;

                // The viewport is padded by 150 units on each side, so a 0,0,1920,1080 viewport
                // becomes -150,-150,2220,1380; tiles just off screen are still drawn.
                ZenmevelRectangle ExpandedRectangle = Game.Instance.ViewportRectangle;
                ExpandedRectangle.X -= 150;
                ExpandedRectangle.Width += 300;
                ExpandedRectangle.Y -= 150;
                ExpandedRectangle.Height += 300;

                // Every tile is visited, not only visible ones, so overlays are reset and the map
                // bounds are measured across the whole map.
                for (int i = 0; i < World.Instance.AllMapTilesAbsolutelyEverything.Count; i++)
                {
                    WorldMapTile tile = World.Instance.AllMapTilesAbsolutelyEverything[i];

                    // Overlay type and scale are reset before the marking code below writes this
                    // frame's overlays; without this, range displays would linger after the mouse
                    // moves away.
                    tile.DisplayOverlayType = DisplayOverlayType.None;
                    tile.DisplayOverlayScale = 1.0f;
                    tile.CalculateShouldDraw();

                    // Tiles with a large image are kept regardless of where their rectangle lies.
                    if (tile.MapTileRectangleInWorldCoordinates.IntersectsWith(ExpandedRectangle) || tile.HasLargeImage)
                        tilesToDraw.Add(tile);

                    if (tile.MapTileRectangleInWorldCoordinates.Right > MaxViewportCenterX)
                        MaxViewportCenterX = tile.MapTileRectangleInWorldCoordinates.Right;

                    if (tile.MapTileRectangleInWorldCoordinates.X < MinViewportCenterX)
                        MinViewportCenterX = tile.MapTileRectangleInWorldCoordinates.X;

                    if (tile.MapTileRectangleInWorldCoordinates.Bottom > MaxViewportCenterY)
                        MaxViewportCenterY = tile.MapTileRectangleInWorldCoordinates.Bottom;

                    if (tile.MapTileRectangleInWorldCoordinates.Y < MinViewportCenterY)
                        MinViewportCenterY = tile.MapTileRectangleInWorldCoordinates.Y;
                }
            }
        }

        // For the first second of accumulated game time, once city map nodes exist, the camera is
        // re-centered on the selected unit every frame; when the counter passes 1.0 this stops.
        if (HasCenteredViewportAccumulatedTime < 1.0f
            && World.Instance.AllCityMapNodes.Count > 0)
        {
            World.Instance.CenterOnCurrentSelectedUnit(false, true);
            HasCenteredViewportAccumulatedTime += Game.Instance.GameDeltaTime;
        }

        // Zoom is never left below MaxZoom; a smaller value is raised to it.
        if (this.Zoom < Game.MaxZoom)
            this.zoom = MaxZoom;

        #region selection
        if (Game.ShouldDrawCityMap)
        {
            // The first drawable node in list order whose bounds contain the mouse wins the hover,
            // and the loop stops there.
            for (int i = 0; i < World.Instance.AllCityMapNodes.Count; i++)
            {
                CityMapNode node = World.Instance.AllCityMapNodes[i];

                if (!node.CalculateShouldDraw())
                    continue;

                if (node.Bounds.ContainsPoint(ZenmevelMouseInput.Instance.WorldPoint))
                {
                    WorldMapTile.CityMapNodeBeingHoveredOver = node;
                    break;
                }
            }

            // A second pass renders every drawable node; CalculateShouldDraw is evaluated again
            // for each node here.
            for (int i = 0; i < World.Instance.AllCityMapNodes.Count; i++)
            {
                CityMapNode node = World.Instance.AllCityMapNodes[i];

                if (!node.CalculateShouldDraw())
                    continue;

                node.Render(this.renderer, blockAllMapClicksDueToGUI);
            }
        }
        else
        {
            {//this is for hover-over text
                // The mouse world point is converted to isometric tile coordinates before the tile
                // lookup, since the lookup expects those coordinates.
                ZenmevelPoint hoverWorldPoint = TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(ZenmevelMouseInput.Instance.WorldPoint);
                WorldMapTile hoverMapTile = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(hoverWorldPoint);
                GameEntity local_playercentric_currentlySelectedEntity = World.Instance.GetLocalExoEntity();

                if (hoverMapTile != null)
                {
                    var hoverMapTileMutable = hoverMapTile.GetMutable(false);
                    // Tiles the player has never seen cannot be hovered, so they give neither tile
                    // nor entity hover text.
                    if (hoverMapTileMutable.FogOfWarStateShared == FogOfWarState.NeverSeen)
                    {//unexplored terrain - don't even fool with it since they've never explored there!
                        hoverMapTile = null;
                    }
                }

                // An entity is hovered only if it stands on the hovered tile, that tile has been
                // seen, and the entity is not effectively invisible.
                for (int i = 0; i < World.Instance.AllGameEntities.Count; i++)
                {
                    GameEntity entity = World.Instance.AllGameEntities[i];

                    if (WorldMapTile.EntityBeingHoveredOver == null)
                    {//behind this to save a tiny bit of speed
                        if (hoverMapTile != null && hoverMapTile.MutableOfficial.EntityOnThisTile == entity && hoverMapTile.GetMutable(false).FogOfWarStateShared != FogOfWarState.NeverSeen && !entity.GetMutable(false).RobotOnly_GetEffectiveIsInvisible())
                            WorldMapTile.EntityBeingHoveredOver = entity;
                    }


                    // The search stops at the first hovered entity only when nothing is selected
                    // (LocalSelectedEntityID of -1).
                    if (WorldMapTile.EntityBeingHoveredOver != null && World.Instance.LocalSelectedEntityID == -1)
                    {//we don't really need to continue checking if we found the one we're hovering over, since hover over matters only for selection purposes, not for rotation or other things
                        //and, if you are selecting stuff yourself, then you want to hover over the thing that is in your face, not thins that you can't see cuz they're blocked by the thing in your face.
                        break;
                    }
                }

                // An entity hover takes priority: the tile counts as hovered only when no entity
                // on it was.
                if (WorldMapTile.EntityBeingHoveredOver == null)
                    WorldMapTile.TileBeingHoveredOver = hoverMapTile;

                //now fun time!
                WorldMapTile.debug_GetCanBeEnteredBy_AllowedExecutionCount = 20;
                // All range overlays below need a local entity; the sidebar ability mouseover is
                // checked first, then the weapon mouseover, then the ordinary cursor and key-held
                // displays.
                if (local_playercentric_currentlySelectedEntity != null)
                {
                    var mutable = local_playercentric_currentlySelectedEntity.GetMutable(false);
                    if (MissionSidebarWindow.Instance.HadAbilityMouseoverSinceLastCheck != AbilityType.None)
                    {
                        // Range previews from sidebar mouseovers appear only while key bind 12 is
                        // not held.
                        if (Game.Instance.ActiveKeyBinds[12/*ForceFire*/] == InputSource.None)
                        {
                            //show range
                            int range = 0;
                            // Whistle previews a flood of the unit's sensor-range stat,
                            // SelfDestruct a fixed 4-tile flood; any other ability leaves range at
                            // 0 and draws nothing.
                            if (MissionSidebarWindow.Instance.HadAbilityMouseoverSinceLastCheck == AbilityType.Whistle)
                                range = mutable.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange);
                            else if (MissionSidebarWindow.Instance.HadAbilityMouseoverSinceLastCheck == AbilityType.SelfDestruct)
                                range = 4;

                            if (range > 0)
                            {
                                // The flood list belongs to World under the WorldMapDisplay usage
                                // key and is handed back at once with ReleaseWorkingTilesResult
                                // after marking, so the same key can be used again.
                                List<WorldMapTile> totalFloodArea = World.Instance.FillWorkingTilesInRange(local_playercentric_currentlySelectedEntity, mutable.CurrentMapTile, false, range, false, false, true, null, WorkingTilesInRangeUsage.WorldMapDisplay);
                                for (int i = 0; i < totalFloodArea.Count; i++)
                                    totalFloodArea[i].DisplayOverlayType = DisplayOverlayType.EnemyAttack;
                                World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.WorldMapDisplay);
                            }
                        }
                        // The mouseover flag is consumed here, so the preview only shows on frames
                        // after the sidebar reports a new mouseover.
                        MissionSidebarWindow.Instance.HadAbilityMouseoverSinceLastCheck = AbilityType.None;
                    }
                    else if (MissionSidebarWindow.Instance.HadWeaponIndexMouseoverSinceLastCheck != RingMenuItemType.Length)
                    {
                        if (Game.Instance.ActiveKeyBinds[12/*ForceFire*/] == InputSource.None)
                        {
                            //show range
                            EntitySystem system = MissionSidebarWindow.Instance.HadWeaponIndexMouseoverSinceLastCheck.GetSystemFrom(local_playercentric_currentlySelectedEntity, false);
                            // RingMenuItemType.Length serves as the no-weapon-mouseover value; the
                            // weapon under the mouse is resolved on the local entity and may be
                            // missing.
                            if (system != null)
                            {
                                int range = system.GetMutable(false).GetEffectiveAttackRange();
                                if (range > 0)
                                {
                                    ZenmevelPoint point = mutable.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint();
                                    // Scans a square of offsets around the unit and marks only
                                    // tiles it can shoot now: range 3 tests 7 by 7, that is 49
                                    // tile lookups.
                                    for (int x = -range; x <= range; x++)
                                    {
                                        for (int y = -range; y <= range; y++)
                                        {
                                            WorldMapTile tileInRange = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(point.X + x, point.Y + y);
                                            if (tileInRange == null)
                                                continue;

                                            if (!World.Instance.GetCanEntityShootAtTileNow(local_playercentric_currentlySelectedEntity, system, tileInRange, false, true, false, false))
                                                continue;

                                            tileInRange.DisplayOverlayType = DisplayOverlayType.PlayerAttack_RangeDisplay;
                                        }
                                    }
                                }
                            }
                        }

                        // Setting the weapon mouseover back to Length consumes it the same way as
                        // the ability flag above.
                        MissionSidebarWindow.Instance.HadWeaponIndexMouseoverSinceLastCheck = RingMenuItemType.Length;
                    }
                    else
                    {
                        // With key bind 12 held and no sidebar mouseover, enemy threat areas are
                        // shown before the cursor's own attack overlay.
                        if (Game.Instance.ActiveKeyBinds[12/*ForceFire*/] != InputSource.None)
                        {
                            WorldMapTile centerPoint = null;
                            int radius = 0;

                            //if you're hovering over another enemy, show all the enemies that can shoot you at once as a special overlay
                            if (WorldMapTile.EntityBeingHoveredOver != null && WorldMapTile.EntityBeingHoveredOver != local_playercentric_currentlySelectedEntity)
                            {
                                // Hovering another entity shows its threat: a splash-radius or
                                // EMP-on-death flood if its type asks for that, otherwise the
                                // tiles its biggest usable gun can shoot.
                                var hoveringMutable = WorldMapTile.EntityBeingHoveredOver.GetMutable(false);
                                if (hoveringMutable.CurrentMapTile != null)
                                {
                                    EntitySystem gun = hoveringMutable.GetBiggestGunICouldFireIfNotDisabled();
                                    if (WorldMapTile.EntityBeingHoveredOver.TypeData.DisplayAOESplashRangeInsteadOfAttackRangeWhenControlHeld
                                        || WorldMapTile.EntityBeingHoveredOver.TypeData.DisplayEMPRangeInsteadOfAttackRangeWhenControlHeld)
                                    {
                                        if (hoveringMutable.CurrentMapTile != null)
                                        {
                                            if (WorldMapTile.EntityBeingHoveredOver.TypeData.DisplayAOESplashRangeInsteadOfAttackRangeWhenControlHeld && gun != null)
                                            {
                                                // The splash flood needs a gun; the EMP flood reads
                                                // the radius from type data, so it works without
                                                // one.
                                                radius = gun.GetMutable(false).GetEffectiveSplashDamageRadius();
                                                centerPoint = hoveringMutable.CurrentMapTile;
                                            }
                                            else if (WorldMapTile.EntityBeingHoveredOver.TypeData.DisplayEMPRangeInsteadOfAttackRangeWhenControlHeld)
                                            {
                                                radius = WorldMapTile.EntityBeingHoveredOver.TypeData.EMPOnDeath_Range;
                                                centerPoint = hoveringMutable.CurrentMapTile;
                                            }
                                        }
                                    }
                                    else if (gun != null)
                                    {
                                        ZenmevelPoint point = hoveringMutable.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint();
                                        int range = gun.GetMutable(false).GetEffectiveAttackRange();
                                        // Same square scan as the weapon preview, but shooting is
                                        // tested from the hovered entity with its gun and the
                                        // tiles are marked as enemy attack.
                                        for (int x = -range; x <= range; x++)
                                        {
                                            for (int y = -range; y <= range; y++)
                                            {
                                                WorldMapTile tileInRange = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(point.X + x, point.Y + y);
                                                if (tileInRange == null)
                                                    continue;

                                                if (!World.Instance.GetCanEntityShootAtTileNow(WorldMapTile.EntityBeingHoveredOver, gun, tileInRange, false, true, false, false))
                                                    continue;

                                                tileInRange.DisplayOverlayType = DisplayOverlayType.EnemyAttack;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (WorldMapTile.TileBeingHoveredOver != null && WorldMapTile.TileBeingHoveredOver.MutableOfficial.TypeData.AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt > 0)
                            {
                                // A hovered tile whose type alerts enemies within a flood range
                                // shows that range around the tile itself.
                                radius = WorldMapTile.TileBeingHoveredOver.MutableOfficial.TypeData.AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt;
                                centerPoint = WorldMapTile.TileBeingHoveredOver;
                            }

                            // Both the splash and EMP cases and the alert-tile case end here; the
                            // flood is run with no entity, and its working list is released under
                            // its own usage key after marking.
                            if (radius > 0 && centerPoint != null)
                            {
                                List<WorldMapTile> totalFloodArea = World.Instance.FillWorkingTilesInRange(null, centerPoint, false, radius, false, false, true, null, WorkingTilesInRangeUsage.Tile_RenderBackgroundCheckForOverlay);
                                for (int i = 0; i < totalFloodArea.Count; i++)
                                    totalFloodArea[i].DisplayOverlayType = DisplayOverlayType.EnemyAttack;
                                World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.Tile_RenderBackgroundCheckForOverlay);
                            }
                        }

                        //if you're hovering over a tile, that is the tile, otherwise try to get it from the unit if there is one
                        WorldMapTile moveCursorTile = WorldMapTile.TileBeingHoveredOver;
                        if (moveCursorTile == null && WorldMapTile.EntityBeingHoveredOver != null)
                            moveCursorTile = WorldMapTile.EntityBeingHoveredOver.GetMutable(false).CurrentMapTile;
                        if (moveCursorTile != null)
                        {
                            // Key bind 11 enables forced critical checks and key bind 12 forced
                            // fire; both feed the shot and splash tests.
                            bool forceCritical = Game.Instance.ActiveKeyBinds[11] != InputSource.None;
                            bool forceFire = Game.Instance.ActiveKeyBinds[12/*ForceFire*/] != InputSource.None;

                            EntitySystem gunCurrentlySelected = local_playercentric_currentlySelectedEntity.LastRingMenuItemType.GetSystemFrom(local_playercentric_currentlySelectedEntity, false);
                            // Only the last chosen ring-menu system counts, and only if it is a
                            // weapon.
                            if (gunCurrentlySelected != null && gunCurrentlySelected.TypeData.Category == EntitySystemCategory.Weapon)
                            {
                                // The first check passes false as its last argument and the
                                // fallback passes true; a tile that fails the first but passes the
                                // second is marked eligible but out of range.
                                if (World.Instance.GetCanEntityShootAtTileNow(local_playercentric_currentlySelectedEntity, gunCurrentlySelected, moveCursorTile, false, forceCritical, true, false))//this handles checking LoS and all that
                                {
                                    // An overlay already set this frame, such as an enemy threat
                                    // mark, is kept; the cursor mark only fills empty tiles.
                                    if (moveCursorTile.DisplayOverlayType == DisplayOverlayType.None)//don't overwrite other things
                                        moveCursorTile.DisplayOverlayType = DisplayOverlayType.PlayerAttack_EligibleAndInRange;

                                    //and now do the AOE as well, if there is one
                                    int splashRadius = gunCurrentlySelected.GetMutable(false).GetEffectiveSplashDamageRadius();
                                    if (splashRadius > 0)
                                    {
                                        ZenmevelPoint point = moveCursorTile.GetWorldCoordinatesAsZenmevelPoint();
                                        // The splash area is scanned as a square around the cursor
                                        // tile; the cursor tile is usually marked already, so the
                                        // empty-tile test skips it.
                                        for (int x = -splashRadius; x <= splashRadius; x++)
                                        {
                                            for (int y = -splashRadius; y <= splashRadius; y++)
                                            {
                                                WorldMapTile tileInRange = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(point.X + x, point.Y + y);
                                                if (tileInRange == null)
                                                    continue;

                                                if (tileInRange.DisplayOverlayType != DisplayOverlayType.None)//don't overwrite other things
                                                    continue;//do the continue here rather than the continue on the next one so that we can let some which are otherwise skipped in.

                                                int distance;
                                                // GetWouldBeHitByAOEShot_OfficialOnly also gives
                                                // each tile's distance from impact, which sets that
                                                // tile's overlay scale through the splash
                                                // multiplier.
                                                if (!tileInRange.GetWouldBeHitByAOEShot_OfficialOnly(local_playercentric_currentlySelectedEntity, gunCurrentlySelected, forceCritical, forceFire, out distance))
                                                    continue;

                                                tileInRange.DisplayOverlayType = DisplayOverlayType.PlayerAttack_AOESplash;
                                                tileInRange.DisplayOverlayScale = Configuration.GetSplashDamageMultiplierForDistance(distance);
                                            }
                                        }
                                    }
                                }
                                else if (World.Instance.GetCanEntityShootAtTileNow(local_playercentric_currentlySelectedEntity, gunCurrentlySelected, moveCursorTile, false, forceCritical, true, true))
                                {//this handles checking LoS and all that
                                    if (moveCursorTile.DisplayOverlayType == DisplayOverlayType.None)//don't overwrite other things
                                        moveCursorTile.DisplayOverlayType = DisplayOverlayType.PlayerAttack_EligibleButOutOfRange;
                                }
                            }
                        }

                        // While key bind 11 is held, every empty tile in the selected weapon's
                        // square range that it can shoot now is marked as range display; this runs
                        // after the cursor marks so it never covers them.
                        if (Game.Instance.ActiveKeyBinds[11/*DisplayBlockedAttackRange*/] != InputSource.None)
                        {
                            AIMutableGameEntityData mutable2 = local_playercentric_currentlySelectedEntity.GetMutable(false);
                            EntitySystem gunCurrentlySelected = local_playercentric_currentlySelectedEntity.LastRingMenuItemType.GetSystemFrom(local_playercentric_currentlySelectedEntity, false);
                            if (mutable2.CurrentMapTile != null && gunCurrentlySelected != null && gunCurrentlySelected.TypeData.Category == EntitySystemCategory.Weapon)
                            {
                                ZenmevelPoint point = mutable2.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint();
                                int range = gunCurrentlySelected.GetMutable(false).GetEffectiveAttackRange();
                                for (int x = -range; x <= range; x++)
                                {
                                    for (int y = -range; y <= range; y++)
                                    {
                                        WorldMapTile tileInRange = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(point.X + x, point.Y + y);
                                        if (tileInRange == null)
                                            continue;

                                        if (tileInRange.DisplayOverlayType != DisplayOverlayType.None) //don't overwrite other things
                                            continue;

                                        // The unit's own tile is left unmarked.
                                        if (tileInRange == mutable2.CurrentMapTile)//do the continue here rather than the continue on the next one so that we can let some which are otherwise skipped in.
                                            continue;

                                        if (!World.Instance.GetCanEntityShootAtTileNow(local_playercentric_currentlySelectedEntity, gunCurrentlySelected, tileInRange, false, true, false, false))
                                            continue;

                                        tileInRange.DisplayOverlayType = DisplayOverlayType.PlayerAttack_RangeDisplay;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion


        if (!Game.ShouldDrawCityMap)
        {
            // RenderNumber counts tiles rendered this frame, from 1 up to the number of tiles
            // drawn; it is reset to 0 first.
            WorldMapTile.RenderNumber = 0;
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile renderTile = tilesToDraw[i];
                WorldMapTile.RenderNumber++;
                // Backgrounds are rendered after all overlay marking, so each tile's
                // DisplayOverlayType is final for this frame.
                renderTile.RenderBackground(this.renderer, blockAllMapClicksDueToGUI, false);
            }


            {//get the floor type logic
                // The random source is reseeded every frame from the map seed plus the mission's
                // city node ID, so the same floor and floor-edge set is picked every frame for a
                // given mission.
                FloorTypeData.random.ReinitializeWithSeed(World.Instance.MapRandomSeed + World.Instance.MissionFromCityMapNodeID);
                CurrentFloorData = FloorTypeData.List[FloorTypeData.random.Next(0, FloorTypeData.List.Count)];
                CurrentFloorEdgeData = FloorEdgeTypeData.List[FloorTypeData.random.Next(0, FloorEdgeTypeData.List.Count)];
            }
            // The fog texture is loaded once at 1024 with repeat wrapping, so the scrolled
            // coordinates below tile seamlessly.
            if (this.imgFog == null)
            {
                this.imgFog = Game.Instance.LoadImage("Floors/Fog/DarkClouds", 1024, CompressionType.None, TextureWrapMode.Repeat);
            }
            this.imgFog.CheckIfNeedsToLoad();
            workingTilesA.Clear();
            workingTilesB.Clear();
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];
                // Floor tiles are split by fog state: tiles seen but without current vision,
                // including those bots can shoot from, go to B and are drawn dimmed on the
                // fog-of-war layer; the rest go to A at full white.
                if (tile.ShouldRenderFloor)
                {
                    if (tile.MutableOfficial.FogOfWarStateShared != FogOfWarState.SeenButNoCurrentVision && tile.MutableOfficial.FogOfWarStateShared != FogOfWarState.SeenButNoCurrentVisionButBotsCanShootYouFromIt)
                        workingTilesA.Add(tile);
                    else
                        workingTilesB.Add(tile);
                }
            }
            Color fogColor = ColorMath.FogOfWarGray;
            // Only a dimness setting below VIEWPORT_SCROLL_CUTOFF changes the fog tint; a negative
            // percentage leaves it unchanged.
            if (Game.Instance.GameSettings.FogOfWarDimness < VIEWPORT_SCROLL_CUTOFF)
            {//Brightness was set to like 50%!  Wow.
                float percentageOfBrightnessToUse = Game.Instance.GameSettings.FogOfWarDimness / 100f;
                if (percentageOfBrightnessToUse >= 0)
                {
                    // Each channel below 1 has its distance from white scaled by the setting: a
                    // channel of 0.5 at dimness 50 gives 1 - 0.5*0.5 = 0.75, a lighter tint.
                    if (fogColor.r < 1)
                    {
                        float invertedOriginal = 1.0f - fogColor.r;
                        float multipliedDown = invertedOriginal * percentageOfBrightnessToUse;
                        fogColor.r = 1.0f - multipliedDown;
                    }
                    if (fogColor.g < 1)
                    {
                        float invertedOriginal = 1.0f - fogColor.g;
                        float multipliedDown = invertedOriginal * percentageOfBrightnessToUse;
                        fogColor.g = 1.0f - multipliedDown;
                    }
                    if (fogColor.b < 1)
                    {
                        float invertedOriginal = 1.0f - fogColor.b;
                        float multipliedDown = invertedOriginal * percentageOfBrightnessToUse;
                        fogColor.b = 1.0f - multipliedDown;
                    }
                }
            }
            //floors
            this.CrossTileRenderHelper(workingTilesA, CurrentFloorData.Image, false, false, 0, true, true, ColorMath.White, ShaderType.Normal, DrawLayer.WorldMap_FloorUnsorted);
            this.CrossTileRenderHelper(workingTilesB, CurrentFloorData.Image, false, false, 0, true, true, fogColor, ShaderType.Normal, DrawLayer.WorldMap_FloorFogOfWar);

            //fog drawing
            if (!Game.Instance.GameSettings.DisableFog)
            {
                // The fog scrolls 60 units per second in X and 10 in Y and wraps at 1024, the fog
                // texture size: 1023 plus 3 gives 1026, which wraps to 2.
                FogUVX += (60 * Game.Instance.GameDeltaTime);
                FogUVY += (10 * Game.Instance.GameDeltaTime);
                while (FogUVX > 1024)
                    FogUVX -= 1024;
                while (FogUVY > 1024)
                    FogUVY -= 1024;
                // The scroll offset is set only around the two fog draws and zeroed right after,
                // so calls later in the frame see 0.
                NextCTLUVX = FogUVX;
                NextCTLUVY = FogUVY;
                this.CrossTileRenderHelper(workingTilesA, imgFog, false, false, 0, true, true, ColorMath.White, ShaderType.Normal, DrawLayer.WorldMap_LargeDebris);
                // Remembered tiles get fog in the fixed FogOfWarGray, not the dimness-adjusted
                // color used for their floors.
                this.CrossTileRenderHelper(workingTilesB, imgFog, false, false, 0, true, true, ColorMath.FogOfWarGray, ShaderType.Normal, DrawLayer.WorldMap_LargeDebris);
                NextCTLUVX = 0f;
                NextCTLUVY = 0f;
            }

            // Tiles that want an exploratory crosshair get the unexplored-boundary image, offset
            // by -64 in X and Y.
            workingTilesA.Clear();
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];
                if (tile.GetShouldHaveExploratoryCrosshair())
                    workingTilesA.Add(tile);
            }
            // Unless visual stimulation is reduced, each color channel pulses between 0.2 and 1.0
            // at its own speed (8, 5 and 12 radians per second), so the tint keeps shifting.
            Color overlayColor = Game.Instance.GameSettings.ReduceVisualStimulation ? ColorMath.White : new Color(0.6f + (Mathf.Sin(Time.time * 8f) * 0.4f), 0.6f + (Mathf.Sin(Time.time * 5f) * 0.4f), 0.6f + (Mathf.Sin(Time.time * 12f) * 0.4f));
            this.SingleTileRenderHelper(workingTilesA, Game.imgUnexploredBoundary, -64, -64, overlayColor, DrawLayer.WorldMap_FogOfWarHigh);

            for(int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];

                // The border flag is recomputed for each drawn tile every frame; it stays false
                // for tiles with no ceiling.
                tile.ShouldRenderCeilingBorder = false;
                if (tile.ShouldRenderCeiling)
                {
                    // A ceiling tile gets a border only if at least one of its eight neighbours is
                    // an existing floor tile that has been seen; a ceiling surrounded only by
                    // missing, non-floor or never-seen tiles is skipped.
                    if ((tile.MapTileToNorth == null
                        || !tile.MapTileToNorth.ShouldRenderFloor
                        || tile.MapTileToNorth.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                        && (tile.MapTileToSouth == null
                        || !tile.MapTileToSouth.ShouldRenderFloor
                        || tile.MapTileToSouth.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                        && (tile.MapTileToEast == null
                        || !tile.MapTileToEast.ShouldRenderFloor
                        || tile.MapTileToEast.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                    && (tile.MapTileToWest == null
                        || !tile.MapTileToWest.ShouldRenderFloor
                        || tile.MapTileToWest.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                    && (tile.MapTileToNorth == null || tile.MapTileToNorth.MapTileToEast == null
                        || !tile.MapTileToNorth.MapTileToEast.ShouldRenderFloor
                        || tile.MapTileToNorth.MapTileToEast.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                        && (tile.MapTileToNorth == null || tile.MapTileToNorth.MapTileToWest == null
                        || !tile.MapTileToNorth.MapTileToWest.ShouldRenderFloor
                        || tile.MapTileToNorth.MapTileToWest.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                        && (tile.MapTileToSouth == null || tile.MapTileToSouth.MapTileToEast == null
                        || !tile.MapTileToSouth.MapTileToEast.ShouldRenderFloor
                        || tile.MapTileToSouth.MapTileToEast.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                        && (tile.MapTileToSouth == null || tile.MapTileToSouth.MapTileToWest == null
                        || !tile.MapTileToSouth.MapTileToWest.ShouldRenderFloor
                        || tile.MapTileToSouth.MapTileToWest.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
                    )
                        continue;

                    tile.ShouldRenderCeilingBorder = true;
                }
            }
            // With internal wall machinery off, border and inner ceiling tiles are drawn together
            // in black; otherwise borders are drawn darkest gray and inner ceilings black in
            // separate calls.
            if (
                Game.Instance.GameSettings.DisableInternalWallMachinery)
            {
                workingTilesA.Clear();
                for (int i = 0; i < tilesToDraw.Count; i++)
                {
                    WorldMapTile tile = tilesToDraw[i];
                    if (tile.ShouldRenderCeilingBorder
                        || tile.ShouldRenderCeiling)
                        workingTilesA.Add(tile);
                }
                this.CrossTileRenderHelper(workingTilesA, imgWallBoundary, false, false, 0f, true, true, 2, ColorMath.Black, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigher);
            }
            else
            {
                workingTilesA.Clear();
                workingTilesB.Clear();
                for (int i = 0; i < tilesToDraw.Count; i++)
                {
                    WorldMapTile tile = tilesToDraw[i];
                    if (tile.ShouldRenderCeilingBorder)
                        workingTilesA.Add(tile);
                    else if (tile.ShouldRenderCeiling)
                        workingTilesB.Add(tile);
                }
                this.CrossTileRenderHelper(workingTilesA, imgWallBoundary, false, false, 0f, true, true, 2, ColorMath.DarkestGray, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigher);
                this.CrossTileRenderHelper(workingTilesB, imgWallBoundary, false, false, 0f, true, true, 2, ColorMath.Black, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigher);
            }
            workingTilesA.Clear();
            workingTilesB.Clear();
            // Each edge pass collects floor tiles whose neighbour on that side is missing or a
            // ceiling; this pass is the north edge.
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];

                if (tile.ShouldRenderFloor)
                {
                    if (tile.MapTileToNorth == null || tile.MapTileToNorth.ShouldRenderCeiling)
                    {
                        workingTilesA.Add(tile);
                    }
                }
            }
            // These calls use an overlay amount of 8 and pass 128, 32, 0, 0 where the shorter
            // overloads pass 128, 128, 0, 0.
            this.CrossTileRenderHelper(workingTilesA, CurrentFloorEdgeData.HorizN, false, false, 0f, true, false, 8, 128, 32, 0, 0, ColorMath.White, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            this.CrossTileRenderHelper(workingTilesB, CurrentFloorEdgeData.HorizN, false, false, 0f, true, false, 8, 128, 32, 0, 0, ColorMath.FogOfWarGray, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            workingTilesA.Clear();
            workingTilesB.Clear();
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];

                if (tile.ShouldRenderFloor)
                {
                    if (tile.MapTileToSouth == null || tile.MapTileToSouth.ShouldRenderCeiling)
                    {
                        workingTilesA.Add(tile);
                    }
                }
            }
            // Compared with the north pass, only the image and the last offset pair (0, 96 instead
            // of 0, 0) differ.
            this.CrossTileRenderHelper(workingTilesA, CurrentFloorEdgeData.HorizS, false, false, 0f, true, false, 8, 128, 32, 0, 96, ColorMath.White, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            this.CrossTileRenderHelper(workingTilesB, CurrentFloorEdgeData.HorizS, false, false, 0f, true, false, 8, 128, 32, 0, 96, ColorMath.FogOfWarGray, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            workingTilesA.Clear();
            workingTilesB.Clear();
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];

                if (tile.ShouldRenderFloor)
                {
                    if (tile.MapTileToEast == null || tile.MapTileToEast.ShouldRenderCeiling)
                    {
                        workingTilesA.Add(tile);
                    }
                }
            }
            // The east and west passes swap the size pair to 32, 128 and set only the Y overlay
            // flag; east uses offset 96, 0 and west 0, 0.
            this.CrossTileRenderHelper(workingTilesA, CurrentFloorEdgeData.VertE, false, false, 0f, false, true, 8, 32, 128, 96, 0, ColorMath.White, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            this.CrossTileRenderHelper(workingTilesB, CurrentFloorEdgeData.VertE, false, false, 0f, false, true, 8, 32, 128, 96, 0, ColorMath.FogOfWarGray, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            workingTilesA.Clear();
            workingTilesB.Clear();
            for (int i = 0; i < tilesToDraw.Count; i++)
            {
                WorldMapTile tile = tilesToDraw[i];

                if (tile.ShouldRenderFloor)
                {
                    if (tile.MapTileToWest == null || tile.MapTileToWest.ShouldRenderCeiling)
                    {
                        workingTilesA.Add(tile);
                    }
                }
            }
            this.CrossTileRenderHelper(workingTilesA, CurrentFloorEdgeData.VertW, false, false, 0f, false, true, 8, 32, 128, 0, 0, ColorMath.White, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);
            this.CrossTileRenderHelper(workingTilesB, CurrentFloorEdgeData.VertW, false, false, 0f, false, true, 8, 32, 128, 0, 0, ColorMath.FogOfWarGray, ShaderType.Normal, DrawLayer.WorldMap_CeilingHigh);


            // Setting this counter to -1 ends the stretch that began when it was set to 20 before
            // the overlay marking.
            WorldMapTile.debug_GetCanBeEnteredBy_AllowedExecutionCount = -1;

            {//action replay drawing
                // tilesToDraw is cleared once the tile passes are done, so the list stays empty
                // until the next frame's culling.
                tilesToDraw.Clear();

                // Only the first queued replay is drawn, and only while a playback entity is set.
                if (World.Instance.PlaybackActionReplayCurrentEntity != null && World.Instance.OfficialActionReplaysToPlay.Count > 0)
                {
                    ActionReplay replay = World.Instance.OfficialActionReplaysToPlay[0];
                    if (replay.ActingEntityPositionIsForProjectile && replay.ActingEntitySystem.TypeData.RangedAttackBeam != null)
                    {
                        ZenmevelPoint startPoint = replay.ActingEntity.CalculateDrawLocation();
                        // The beam starts 64 units above the acting entity's draw location and
                        // ends at the center of the effective target tile.
                        startPoint.Y -= 64;
                        ZenmevelPoint endPoint = replay.TargetTileEffective.CalculateCenterPoint();
                        if(replay.ActingEntitySystem.TypeData.WaveAroundRangedAttackBeam)
                        {
                            // Since sine runs from -1 to 1, the wave moves the start point by -20
                            // to 0 in X and -30 to 0 in Y, and the end point by -80 to 0 and -120
                            // to 0.
                            startPoint.X += Mathf.RoundToInt(-10f + (Mathf.Sin(Time.time * 5f) * 10f));
                            startPoint.Y += Mathf.RoundToInt(-15f + (Mathf.Sin(Time.time * 6f) * 15f));
                            endPoint.X += Mathf.RoundToInt(-40f + (Mathf.Sin(Time.time * 10f) * 40f));
                            endPoint.Y += Mathf.RoundToInt(-60f + (Mathf.Sin(Time.time * 15f) * 60f));
                        }
                        // Beam thickness grows with replay progress and is capped at full sprite
                        // height: progress 0.5 gives 0.6 of SpriteHeight, progress 0.95 or more
                        // gives 1.
                        float heightModifier = 0.1f + replay.TimeProgressNonSim;
                        if (heightModifier > 1)
                            heightModifier = 1;

                        // Moving the start up by one unit keeps the two points from sharing the
                        // same Y.
                        if (startPoint.Y == endPoint.Y)
                            startPoint.Y -= 1;
                        renderer.DrawLineAngled(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            (replay.ActingEntitySystem.TypeData.RangedAttackBeam.SpriteHeight * heightModifier),
                            Color.white, ShaderType.Additive, replay.ActingEntitySystem.TypeData.RangedAttackBeam, 0f, 0f, UVUseType.ExtendedStretched, DrawIn.GameUnits,
                            true, true, AnchorLocation.Length, DrawLayer.WorldMap_LargeDebris);
                    }
                    else if (replay.ActingEntityPositionHasBeenSet && replay.ActingEntityPositionIsForProjectile
                        && replay.ActingEntitySystem.TypeData.RangedAttackAnimator != null
                        && !replay.HasDoneThePassTheHalfwayPointAction)
                    {
                        // A projectile sprite is drawn at its current position and angle only
                        // until the replay has passed its halfway-point action.
                        renderer.DrawImage(replay.ActingEntitySystem.TypeData.RangedAttackAnimator.Image, replay.ActingEntityPosition.X, replay.ActingEntityPosition.Y, ColorMath.White, ShaderType.Normal,
                            replay.AngleForProjectile, 0f, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_LargeDebris);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shortest overload: fixes the overlay amount at 2 and passes 128, 128, 0, 0 for the remaining
    /// size and offset arguments of the full overload.
    /// </summary>
    private void CrossTileRenderHelper(List<WorldMapTile> workingTiles, IGameImage ImageToDraw, bool FlipX, bool FlipY, float RotationDegrees, bool DoExtraOverlayX, bool DoExtraOverlayY, Color Diffuse, ShaderType ShaderType, DrawLayer DrawLayer)
    {
        CrossTileRenderHelper(workingTiles, ImageToDraw, FlipX, FlipY, RotationDegrees, DoExtraOverlayX, DoExtraOverlayY, 2, 128, 128, 0, 0, Diffuse, ShaderType, DrawLayer);
    }
    /// <summary>
    /// Same defaults as the shortest overload, but the caller picks the overlay amount, as the
    /// ceiling draws do with 2.
    /// </summary>
    private void CrossTileRenderHelper(List<WorldMapTile> workingTiles, IGameImage ImageToDraw, bool FlipX, bool FlipY, float RotationDegrees, bool DoExtraOverlayX, bool DoExtraOverlayY, int ExtraOverlayAmount, Color Diffuse, ShaderType ShaderType, DrawLayer DrawLayer)
    {
        CrossTileRenderHelper(workingTiles, ImageToDraw, FlipX, FlipY, RotationDegrees, DoExtraOverlayX, DoExtraOverlayY, ExtraOverlayAmount, 128, 128, 0, 0, Diffuse, ShaderType, DrawLayer);
    }
    #endregion
}
