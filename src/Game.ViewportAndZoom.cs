using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;

using UnityEngine;

using System.Security.Cryptography;


//the Game - contains control logic, but not much in the way of actual objects or game
//data, just manages these higher-level features
public partial class Game
{
    private void CrossTileRenderHelper( List<WorldMapTile> workingTiles, IGameImage ImageToDraw, bool FlipX, bool FlipY, float RotationDegrees, bool DoExtraOverlayX, bool DoExtraOverlayY, int ExtraOverlayAmount, int WidthPerTile, int HeightPerTile, int OffsetX, int OffsetY, Color Diffuse, ShaderType ShaderType, DrawLayer DrawLayer )
    {
        if ( workingTiles.Count == 0 )
            return;

        for ( int i = 0; i < workingTiles.Count; i++ )
        {
            WorldMapTile mapTile = workingTiles[i];
            mapTile.HasRenderedCTL = false;
        }

        int maxTilesUp = 1, maxTilesRight = 1, tilesForThisRow = 1;
        for ( int i = 0; i < workingTiles.Count; i++ )
        {
            WorldMapTile mapTile = workingTiles[i];
            if ( mapTile.HasRenderedCTL )
            {
                continue; //overlap found, continue
            }
            mapTile.HasRenderedCTL = true; //essentially checking it off, stating that it's not needed anymore

            WorldMapTile originalMapTile = mapTile;

            //move east while we can, calculating how far this should go
            maxTilesUp = 1;
            maxTilesRight = 1;
            while ( mapTile.MapTileToEast != null )
            {
                if ( mapTile.MapTileToEast.HasRenderedCTL )
                {
                    break; //prematurely end, can't cross existing chains, it will go too far
                }
                maxTilesRight++;
                mapTile = mapTile.MapTileToEast;
                mapTile.HasRenderedCTL = true;
            }

            WorldMapTile topMapTile = originalMapTile.MapTileToSouth;
            while ( topMapTile != null )
            {
                if ( topMapTile.HasRenderedCTL )
                {
                    break; //overlap found, end
                }
                if ( !CrossTileRenderHelper_DoesHaveSufficientColumnsInRow( topMapTile, maxTilesRight ) )
                {
                    break; //not enough spots available in this row, end
                }

                mapTile = topMapTile;
                mapTile.HasRenderedCTL = true;
                tilesForThisRow = 1;
                while ( mapTile.MapTileToEast != null )
                {
                    if ( tilesForThisRow >= maxTilesRight )
                    {
                        break; //end the row
                    }
                    tilesForThisRow++;
                    mapTile = mapTile.MapTileToEast;
                    mapTile.HasRenderedCTL = true;
                }
                maxTilesUp++;

                //and go onwards
                topMapTile = topMapTile.MapTileToSouth;
            }

            int extraWidthX = DoExtraOverlayX ? ExtraOverlayAmount : 0;
            int extraWidth = DoExtraOverlayX ? ExtraOverlayAmount : 0;
            int extraHeightY = DoExtraOverlayY ? ExtraOverlayAmount : 0;
            int extraHeight = DoExtraOverlayY ? ExtraOverlayAmount : 0;

            int widthToDrawWith = maxTilesRight * WidthPerTile;
            int heightToDrawWith = maxTilesUp * HeightPerTile;
            int drawX = -extraWidthX + originalMapTile.MapTileRectangleInWorldCoordinates.X + OffsetX;
            int drawY = -extraHeightY + originalMapTile.MapTileRectangleInWorldCoordinates.Y + OffsetY;
            this.renderer.DrawImage( ImageToDraw, drawX, drawY, Diffuse, ShaderType, RotationDegrees, 0, FlipX, FlipY,
                                NextCTLUVX - drawX, NextCTLUVY - ( drawY + heightToDrawWith - extraHeightY ),
                                widthToDrawWith + extraWidthX + extraWidth, heightToDrawWith + extraHeightY + extraHeight,
                                false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.Center,
                                DrawLayer );
        }
    }

    private bool CrossTileRenderHelper_DoesHaveSufficientColumnsInRow( WorldMapTile TileToSearchFrom, int ColumnsRequired )
    {
        if ( TileToSearchFrom == null )
            return false;
        if ( TileToSearchFrom.HasRenderedCTL )
            return false;
        int foundCount = 1;

        while ( TileToSearchFrom.MapTileToEast != null )
        {
            if ( TileToSearchFrom.MapTileToEast.HasRenderedCTL ) //existing chain, no good
            {
                return false;
            }

            foundCount++;
            TileToSearchFrom = TileToSearchFrom.MapTileToEast;
            if ( foundCount >= ColumnsRequired )
            {
                return true;
            }
        }

        return false;
    }



    private void SingleTileRenderHelper( List<WorldMapTile> workingTiles, IGameImage ImageToDraw, int OffsetX, int OfsetY, Color Diffuse, DrawLayer DrawLayer )
    {
        if ( workingTiles.Count == 0 )
            return;

        for ( int i = 0; i < workingTiles.Count; i++ )
        {
            WorldMapTile mapTile = workingTiles[i];
            int drawX = OffsetX + mapTile.MapTileRectangleInWorldCoordinates.X;
            int drawY = OfsetY + mapTile.MapTileRectangleInWorldCoordinates.Y;
            this.renderer.DrawImage( ImageToDraw, drawX, drawY, Diffuse, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftGameUnits, DrawLayer );
        }
    }


    #region Debug Text

    public void DrawDebugText()
    {

        if ( ( DateTime.Now - this.lastDebugTextTime ).TotalMilliseconds >= 200 )
        {
            this.lastDebugTextTime = DateTime.Now;
            if (this.NextDebugText != "" && this.RunStatus == RunStatus.Running)
            {
                this.DebugText = this.NextDebugText;
                this.NextDebugText = "";
            }

            string output = this.DebugText;
            if (this.DebugOutputOn)
            {
                int countActive;
                int countInactive;
                int countCustom;
                int countPermanent;
                GameImage.CountImagesInUnmanagedMemory(out countActive, out countInactive, out countCustom, out countPermanent);


                StringBuilder debugStringBuilder = new StringBuilder();
                debugStringBuilder.AppendLine();
                debugStringBuilder.AppendLine("------------- GAME SPEED -----------------");
                debugStringBuilder.Append("FPS: ").Append(AverageFramesPerSecond.ToString("0.0"))
                                  .Append(" Delta Time: ").Append(this.GameDeltaTime.ToString("0.0000"))
                                  .Append(" Indirect Draws: ").Append((DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount).ToString())
                                  .Append(" Direct Draws: ").Append((DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount).ToString())
                                  .Append(" Direct Texture Swaps: ").AppendLine(DelayedRenderer.LastDirect_MaterialSetCount.ToString());
                debugStringBuilder.Append("NonSimDebris:").Append(Instance.NonSimDebris.Count);
                debugStringBuilder.Append(",NonSimEffectsBackground:").Append(Instance.NonSimEffectsBackground.Count);
                debugStringBuilder.Append(",NonSimEffectsPreCentral:").Append(Instance.NonSimEffectsPreCentral.Count);
                debugStringBuilder.Append(",NonSimEffectsPreForeground:").Append(Instance.NonSimEffectsPreForeground.Count);
                debugStringBuilder.Append(",NonSimFloatingTexts:").Append(Instance.NonSimFloatingTexts.Count);
                debugStringBuilder.Append(",NonSimPointsLoggedRecently:").Append(Instance.NonSimPointsLoggedRecently.Count);
                debugStringBuilder.AppendLine();
                if (perfLog_RecentAITimes.Count > 0)
                {
                    debugStringBuilder.Append("Last AI time: ").Append(perfLog_RecentAITimes[0].ToString("0")).Append("ms, average of last 10 AI times: ");
                    float sum = 0;
                    int count = 0;
                    for (int i = 0; i < perfLog_RecentAITimes.Count && i < 10; i++)
                    {
                        sum += perfLog_RecentAITimes[i];
                        count++;
                    }
                    float average = sum / count;
                    debugStringBuilder.Append(average.ToString("0")).AppendLine("ms");
                }


                debugStringBuilder.AppendLine( "------------- MEMORY -----------------" );
                debugStringBuilder.Append("Managed Memory: ").Append(GC.GetTotalMemory(false).ToString("#,##0")).
                                   Append(" / Max Gen: ").Append(GC.MaxGeneration.ToString()).
                                   Append(" / Collect0: ").Append(GC.CollectionCount(0).ToString()).
                                   Append(" / CollectMax: ").AppendLine(GC.CollectionCount(GC.MaxGeneration).ToString());
                debugStringBuilder.Append("Active Images In Unmanaged Mem: ").Append(countActive.ToString("#,##0")).
                                   Append(" / Inactive: ").Append(countInactive.ToString("#,##0")).
                                   Append(" / Custom: ").Append(countCustom.ToString("#,##0")).
                                   Append(" / Permanent: ").Append(countPermanent.ToString("#,##0")).
                                   Append(" / Texture Loads: ").AppendLine(GameImage.LoadedTextureCallCounts.ToString("#,##0"));
                debugStringBuilder.Append("NV: ").Append(DelayedRenderer.matNormalVectors.Count.ToString("#,##0")).
                                   Append(" ND: ").Append(DelayedRenderer.matNormalDelayeds.Count.ToString("#,##0")).
                                   Append(" NI: ").Append(DelayedRenderer.matNormalImmediates.Count.ToString("#,##0")).
                                   Append(" A: ").Append(DelayedRenderer.matAdditives.Count.ToString("#,##0")).
                                   Append(" E: ").Append(DelayedRenderer.matExperimentals.Count.ToString("#,##0")).
                                   Append(" H: ").Append(DelayedRenderer.matHSVs.Count.ToString("#,##0")).
                                   Append(" HA: ").Append(DelayedRenderer.matHSVAdditives.Count.ToString("#,##0")).
                                   Append(" IA: ").Append(DelayedRenderer.matInverseAdditives.Count.ToString("#,##0")).
                                   Append(" IAA: ").Append(DelayedRenderer.matInverseAdditiveWithAlphas.Count.ToString("#,##0")).
                                   Append(" IS: ").Append(DelayedRenderer.matInverseSubtractives.Count.ToString("#,##0")).
                                   Append(" M: ").Append(DelayedRenderer.matMultiplicatives.Count.ToString("#,##0")).
                                   Append(" PB: ").Append(DelayedRenderer.matPartialBlends.Count.ToString("#,##0")).AppendLine();
                debugStringBuilder.AppendLine("------------- COMMANDS -----------------");
                debugStringBuilder.Append("Total Ability Uses: ").Append(this.TotalQueuedAbilityUsesThisSession.ToString("#,##0")).
                                   Append(" / Current Queue: ").Append(queuedAbilityUses.Count.ToString("#,##0")).
                                   Append(" / Current Waiting-on-response: ").AppendLine(this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count.ToString("#,##0"));
                debugStringBuilder.Append("Run status: ").Append(this.RunStatus.ToString()).
                                   Append(" Tile count: ").AppendLine(World.Instance.AllMapTilesInPlay.Count.ToString());
                debugStringBuilder.Append(" Local replays: ").Append(this.LocalPlayerAccount == null ? "0" : this.LocalPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Count().ToString()).
                                   Append(" Official replays: ").Append(World.Instance.OfficialActionReplaysToPlay.Count).
                                   Append(" REPLAY: ").AppendLine(World.Instance.OfficialActionReplaysToPlay.Count == 0 ? "None" : World.Instance.OfficialActionReplaysToPlay[0].Type.ToString());
                debugStringBuilder.AppendLine("------------- MISC STATS -----------------");
                if (NumberSkippedCallsWhileApplicationDoesNotHaveFocus > 0)
                    debugStringBuilder.Append("Skipped Frames While Application Did Not Have Focus: ").AppendLine(NumberSkippedCallsWhileApplicationDoesNotHaveFocus.ToString("#,##0"));
                if (NumberEntityUpdatesInMultiplayer > 0 || NumberAbilityUsesInMultiplayer > 0)
                    debugStringBuilder.Append("MP Entity Updates: ").Append(NumberEntityUpdatesInMultiplayer.ToString("#,##0")).
                                       Append(" MP Ability Uses: ").AppendLine(NumberAbilityUsesInMultiplayer.ToString("#,##0"));
                debugStringBuilder.Append("Music: ").Append(currentMusic == null ? "None" : currentMusic.PartialFilename).
                                   Append(" / Ambient: ").Append(currentAmbientTrack == null ? "None" : currentAmbientTrack.PartialFilename).
                                   Append(" / Disk Theads: ").AppendLine(inProgressWWWCount.ToString());
                debugStringBuilder.Append("Screen: ").Append(ActualWidth.ToString()).Append("x").Append(ActualHeight.ToString()).
                                   Append(" / Viewport: ").Append(ViewportWidth.ToString()).Append("x").AppendLine(ViewportHeight.ToString());
                debugStringBuilder.Append("Viewport Center: ").Append(ViewportCenterX.ToString()).Append("x").Append(ViewportCenterY.ToString()).
                                   Append(" Fades Active: ").Append(QueuedCrossChunkEffects.Count.ToString()).Append(" Diffuse: ").Append(this.renderer.UseDiffuseOffset.ToString()).Append(",").AppendLine(this.renderer.BaseUseDiffuseAlternative.ToString());
                if (IsDeveloperMode)
                    debugStringBuilder.Append("Robot Count: ").AppendLine(World.Instance.RobotPopulation.ToString());
                if (Instance.RunStatus != RunStatus.GameStart)
                {
                    debugStringBuilder.AppendLine("------------- GAME STATE -----------------");
                    debugStringBuilder.Append("TileBeingHoveredOver: ");
                    if (WorldMapTile.TileBeingHoveredOver == null)
                        debugStringBuilder.Append("null").AppendLine();
                    else
                        debugStringBuilder.Append(WorldMapTile.TileBeingHoveredOver.GetMutable(false).TypeData.TileType.ToString()).Append(",").Append(WorldMapTile.TileBeingHoveredOver.MapTilePrimaryKeyID).AppendLine();
                    debugStringBuilder.Append("EntityBeingHoveredOver: ");
                    if (WorldMapTile.EntityBeingHoveredOver == null)
                        debugStringBuilder.Append("null").AppendLine();
                    else
                        debugStringBuilder.Append(WorldMapTile.EntityBeingHoveredOver.TypeData.Type.ToString()).Append(",").Append(WorldMapTile.EntityBeingHoveredOver.PrimaryKeyID.ToString()).AppendLine();
                    debugStringBuilder.Append("CityMapNodeBeingHoveredOver: ");
                    if (WorldMapTile.CityMapNodeBeingHoveredOver == null)
                        debugStringBuilder.Append("null").AppendLine();
                    else
                        debugStringBuilder.Append(WorldMapTile.CityMapNodeBeingHoveredOver.TypeData.Type.ToString()).Append(",").
                                           Append(WorldMapTile.CityMapNodeBeingHoveredOver.PrimaryKeyID.ToString()).Append(",").
                                           Append(WorldMapTile.CityMapNodeBeingHoveredOver.WorkingInt).AppendLine();
                }
                debugStringBuilder.AppendLine();

                output += debugStringBuilder.ToString();
            } else if (this.NetworkOutputOn)
            {
                string oldOutput = output;
                output = oldOutput + "\n\n**************CLIENT**************\n" + NetworkClientWrapper.Instance.GetPerformanceString()
                                             + "\n**************SERVER**************\n" + NetworkServerWrapper.Instance.GetPerformanceString();
            }
            this.lastDebugText = output;
        }

        if ( this.lastDebugText != "" )
        {
            this.renderer.DrawSpriteTextAutosized( this.lastDebugText, 10, 10, Mathf.FloorToInt( ActualWidth - 10 ), 0, 0, AnchorLocation.DownLeft,
                                                    ColorMath.LightGray, BitmapFontType.SommetBlackTinyPlain, 11, DrawIn.ScreenUnits, NonWindowFadeDisplayType.DebugText, false, defPanelTextWhite, DrawLayer.DebugText );
        }
    }


    private void WriteDebugBuildingProgessTo( StringBuilder debugStringBuilder )
    {
    }
    #endregion

    #region Viewport
    public int ViewportX { get { return this.viewportX; } }
    public int ViewportY { get { return this.viewportY; } }
    public int ViewportWidth { get { return this.viewportWidth; } }
    public int ViewportHeight { get { return this.viewportHeight; } }
    public int ViewportCenterX { get { return this.viewportCenterXRounded; } }
    public int ViewportCenterY { get { return this.viewportCenterYRounded; } }

    public void SmoothlyMoveCenterTo( int X, int Y )
    {
        float speedX = 500, speedY = 500;

        if ( Mathf.Abs( X - this.viewportCenterXActual ) < 100 )
            speedX = 250;
        if ( Mathf.Abs( Y - this.viewportCenterYActual ) < 100 )
            speedY = 250;

        if ( this.viewportCenterXActual < X )
        {
            this.viewportCenterXActual += ( speedX * this.GameDeltaTime );
            if ( this.viewportCenterXActual > X )
                this.viewportCenterXActual = X;
        }
        else if ( this.viewportCenterXActual > X )
        {
            this.viewportCenterXActual -= ( speedX * this.GameDeltaTime );
            if ( this.viewportCenterXActual < X )
                this.viewportCenterXActual = X;
        }

        if ( this.viewportCenterYActual < Y )
        {
            this.viewportCenterYActual += ( speedY * this.GameDeltaTime );
            if ( this.viewportCenterYActual > Y )
                this.viewportCenterYActual = Y;
        }
        else if ( this.viewportCenterYActual > Y )
        {
            this.viewportCenterYActual -= ( speedY * this.GameDeltaTime );
            if ( this.viewportCenterYActual < Y )
                this.viewportCenterYActual = Y;
        }

        this.RecalculateViewport();
    }

    public void CenterViewportOn( int X, int Y )
    {
        this.viewportCenterXActual = X;
        this.viewportCenterYActual = Y;

        this.RecalculateViewport();
    }

    public void ClampViewportCenter()
    {
        if ( Game.ShouldDrawCityMap )
        {
            this.MinViewportCenterX = this.ViewportWidth / 2;
            this.MaxViewportCenterX = 4096 - this.ViewportWidth / 2;
            this.MinViewportCenterY = this.ViewportHeight / 2;
            this.MaxViewportCenterY = 2400 - this.ViewportHeight / 2;

            this.MinViewportCenterX -= 150;
            this.MaxViewportCenterX += 150;
            this.MaxViewportCenterY += 150;
        }

        if ( this.viewportCenterXActual > this.MaxViewportCenterX )
            this.viewportCenterXActual = this.MaxViewportCenterX;
        if ( this.viewportCenterXActual < this.MinViewportCenterX )
            this.viewportCenterXActual = this.MinViewportCenterX;
        if ( this.viewportCenterYActual > this.MaxViewportCenterY )
            this.viewportCenterYActual = this.MaxViewportCenterY;
        if ( this.viewportCenterYActual < this.MinViewportCenterY )
            this.viewportCenterYActual = this.MinViewportCenterY;
    }


    public void SetViewportCenter( int CenterX, int CenterY )
    {
        this.viewportCenterXActual = CenterX;
        this.viewportCenterYActual = CenterY;

        this.ClampViewportCenter();

        this.RecalculateViewport();
    }

    public void RecalculateViewport()
    {
        this.ClampViewportCenter();

        this.viewportWidth = Mathf.RoundToInt( ActualWidth / this.zoom );
        this.viewportHeight = Mathf.RoundToInt( ActualHeight / this.zoom );

        if ( this.RunStatus != RunStatus.GameStart )
        {
            float newViewportCenterXActual = this.viewportCenterXActual;
            float newViewportCenterYActual = this.viewportCenterYActual;
            this.viewportCenterXActual = newViewportCenterXActual;
            this.viewportCenterYActual = newViewportCenterYActual;
            this.viewportCenterXRounded = Mathf.RoundToInt( newViewportCenterXActual );
            this.viewportCenterYRounded = Mathf.RoundToInt( newViewportCenterYActual );
        }

        this.ViewportRectangle = ZenmevelRectangle.Create(
                                            this.viewportCenterXRounded - ( this.viewportWidth >> 1 ),
                                            this.viewportCenterYRounded - ( this.viewportHeight >> 1 ),
                                            this.viewportWidth, this.viewportHeight );
        this.viewportX = this.ViewportRectangle.X;
        this.viewportY = this.ViewportRectangle.Y;

        ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();
    }
    #endregion

    #region Zoom
    public static float MaxZoom
    {
        get
        {
            if ( Game.ShouldDrawCityMap )
                return 0.5f;
            else return FullMaxZoom;
        }
    }
    public float Zoom { get { return this.zoom; } }
    public float GetEffectiveAdditiveZoom( bool IsForZoomIn )
    {
        if ( this.isTargetZooming )
        {
            if ( ( this.Zoom < this.targetZoom ) == IsForZoomIn )
                return this.targetZoom;
            else
                return this.zoom;
        }
        else return this.zoom;
    }

    public void SetZoomWithSpeed( float value, bool GoImmediately, bool CenterZoom, float Speed )
    {
        this.nonCenterZoomScreenPoint = ZenmevelMouseInput.Instance.ScreenPoint;
        if ( GoImmediately )
        {
            this.targetZoom = 0;
            this.targetZoomSpeed = 0;
            this.isTargetZooming = false;

            this.isCenterZooming = true;
            this.SetZoomInner( value );
        }
        else
        {
            this.targetZoom = value;
            this.targetZoomSpeed = Speed;
            this.isTargetZooming = true;

            this.isCenterZooming = CenterZoom;
            //the actual zooming will happen when we run game tick
        }

        this.ClampViewportCenter();
    }

    private void SetZoomInner( float value )
    {
        this.zoom = value;
        if ( this.zoom > 1f )
            this.zoom = 1f;
        if ( this.zoom < MaxZoom )
            this.zoom = MaxZoom;
        this.RecalculateViewport();
        this.ClampViewportCenter();
    }

    public void CheckZoom()
    {
        if ( LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return;
        if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 ) //no need when we're fading
            return;
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame || ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame
                    || QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || ZenmevelGUIManager.Instance.GetHasOpenWindow( false, false, false ) )
            return;

        bool wantsToZoomIn = this.ActiveKeyBinds[(int)InputCaching.KeyBind.ZoomIn] == InputSource.Keyboard
                          || this.ActiveKeyBinds[(int)InputCaching.KeyBind.ZoomIn] == InputSource.Mouse;
        bool wantsToZoomOut = this.ActiveKeyBinds[(int)InputCaching.KeyBind.ZoomOut] == InputSource.Keyboard
                          || this.ActiveKeyBinds[(int)InputCaching.KeyBind.ZoomOut] == InputSource.Mouse;
        if ( wantsToZoomIn || wantsToZoomOut )
        {
            this.targetZoom = 0;
            this.targetZoomSpeed = 0;
            this.isTargetZooming = false;
            float usedZoomAmount = this.GameSettings.KeyboardDirectZoomSpeed;
            if (this.ActiveKeyBinds[(int)InputCaching.KeyBind.ActivateSprint] != InputSource.None)
                usedZoomAmount *= 2;

            if (this.zoom < 0.5f)
            {
                usedZoomAmount *= this.zoom / 0.5f;
            }

            this.accumulatedCheckZoomTicks += Instance.GameDeltaTime;
            if ( this.accumulatedCheckZoomTicks < 0.032 )
                return;
            usedZoomAmount *= this.accumulatedCheckZoomTicks;
            if ( usedZoomAmount <= 0)
                return;
            this.accumulatedCheckZoomTicks = 0;


            if ( wantsToZoomIn )
            {
                ZenmevelPoint pointPreZoom = Instance.PointFromCursor( ZenmevelMouseInput.Instance.ScreenPoint );

                float newZoom = this.Zoom + usedZoomAmount;
                this.SetZoomInner( newZoom );

                if ( this.GameSettings.KeyboardZoomInCenterOnCursor
                    && this.ActiveKeyBinds[(int)InputCaching.KeyBind.ActivateByLayer] == InputSource.None )
                {
                    //after having set the zoom, we can see where the cursor is now
                    ZenmevelPoint pointPostZoom = Instance.PointFromCursor( ZenmevelMouseInput.Instance.ScreenPoint );
                    //and translate it as the difference between those two chunks
                    int newViewportCenterX = this.ViewportCenterX + ( pointPreZoom.X - pointPostZoom.X );
                    int newViewportCenterY = this.ViewportCenterY + ( pointPreZoom.Y - pointPostZoom.Y );
                    this.SetViewportCenter( newViewportCenterX,
                                            newViewportCenterY );
                }
            }
            else
            {
                this.SetZoomInner( this.Zoom - usedZoomAmount );
            }
        }
        else if (this.isTargetZooming)
        {
            float zoomSpeed = this.targetZoomSpeed;
            if (this.zoom < 0.5f)
            {
                zoomSpeed *= this.zoom / 0.5f;
            }

            this.accumulatedCheckZoomTicks += Instance.GameDeltaTime;
            if ( this.accumulatedCheckZoomTicks < 0.032 )
                return;
            zoomSpeed *= this.accumulatedCheckZoomTicks;
            if ( zoomSpeed <= 0 )
                return;
            this.accumulatedCheckZoomTicks = 0;

            if ( this.Zoom < this.targetZoom )
            {
                ZenmevelPoint pointPreZoom = Instance.PointFromCursor( this.nonCenterZoomScreenPoint );
                float newZoom = this.Zoom + zoomSpeed;
                if ( newZoom >= this.targetZoom )
                    newZoom = this.targetZoom;

                this.SetZoomInner( newZoom );

                if ( newZoom >= this.targetZoom )
                {
                    this.targetZoom = 0;
                    this.targetZoomSpeed = 0;
                    this.isTargetZooming = false;
                }

                if ( !this.isCenterZooming
                    && this.ActiveKeyBinds[(int)InputCaching.KeyBind.ActivateByLayer] == InputSource.None )
                {
                    //after having set the zoom, we can see where the cursor is now
                    ZenmevelPoint pointPostZoom = Instance.PointFromCursor( this.nonCenterZoomScreenPoint );
                    //and translate it as the difference between those two chunks
                    int newViewportCenterX = this.ViewportCenterX + ( pointPreZoom.X - pointPostZoom.X );
                    int newViewportCenterY = this.ViewportCenterY + ( pointPreZoom.Y - pointPostZoom.Y );
                    this.SetViewportCenter( newViewportCenterX,
                                            newViewportCenterY );
                }
            }
            else
            {
                this.SetZoomInner( this.Zoom - zoomSpeed );
                this.isCenterZooming = true;
                if ( this.Zoom <= this.targetZoom )
                {
                    this.SetZoomInner(this.targetZoom);
                    this.targetZoom = 0;
                    this.targetZoomSpeed = 0;
                    this.isTargetZooming = false;
                }
            }
        }
    }
    public void ApplyZoomTransform()
    {
        this.renderer.UseRenderScale = this.zoom < 1;
        this.renderer.RenderScale = this.zoom;
    }
    public void ApplyNoZoomTransform()
    {
        this.renderer.UseRenderScale = false;
        this.renderer.RenderScale = zoom;
    }
    #endregion

    #region Mouse Scroll
    public bool IsBlockingWindowShowing
    {
        get
        {
            if ( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame || ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame
                || InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame || SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame )
                return true;
            else return false;
        }
    }
    public void MouseScroll()
    {
        if ( Game.GetApplicationShouldActAsIfItDoesNotHaveFocus( false, false ) )
            return;
        if ( Game.Instance.IsBlockingWindowShowing )
            return;
        if ( Instance.RunStatus == RunStatus.GameStart )
            return;

        if ( World.Instance.GetIsInMission() )
        {
            if ( !this.GameSettings.AllowEdgePanningInMissions )
                return;
        }
        else if ( !this.GameSettings.AllowEdgePanningInCityMap )
            return;

        int adjustAmount = Mathf.CeilToInt( this.GameSettings.BasePanSpeed
                                            * this.GameDeltaTime / this.Zoom );
        if ( adjustAmount < 1 )
            adjustAmount = 1;
        if ( this.ActiveKeyBinds[(int)InputCaching.KeyBind.ActivateSprint] != InputSource.None )
            adjustAmount *= 2;

        int newViewportCenterX = this.ViewportCenterX;
        int newViewportCenterY = this.ViewportCenterY;
        bool shouldSet = false;
        if ( ZenmevelMouseInput.Instance.ScreenPoint.X <= 10 )
        {
            newViewportCenterX -= adjustAmount;
            shouldSet = true;
        }
        else if ( ZenmevelMouseInput.Instance.ScreenPoint.X >= ActualWidth - 10 )
        {
            newViewportCenterX += adjustAmount;
            shouldSet = true;
        }
        if ( ZenmevelMouseInput.Instance.ScreenPoint.Y <= 10 )
        {
            newViewportCenterY -= adjustAmount;
            shouldSet = true;
        }
        else if ( ZenmevelMouseInput.Instance.ScreenPoint.Y >= ActualHeight - 10 )
        {
            newViewportCenterY += adjustAmount;
            shouldSet = true;
        }

        if ( shouldSet )
            this.SetViewportCenter( newViewportCenterX, newViewportCenterY );
    }
    #endregion


    public static bool GetApplicationShouldActAsIfItDoesNotHaveFocus( bool ConsiderAutoPauseDisablingToggle, bool ReturnFalseIfWindowed )
    {
        if ( Instance != null && Instance.GameSettings != null )
        {
            if ( ReturnFalseIfWindowed && !Game.Instance.GameSettings.IsFullscreen )
                return false;
        }
#if UNITY_WEBGL
        return !ApplicationHasFocus;
#else
        return !ApplicationHasFocus;
#endif
    }

    public void InitializeGUIIfNotInitialized()
    {
        if ( this.hasFinishedInitializingGUI )
            return;

        bool hadAnyFailures = false;

        //textboxes
        if ( !this.CheckForGUIImageInit_GUIStyleStateBackground( MainCameraLogic.Instance.CurrentSkin.textField.normal, guiTextboxActive ) ) hadAnyFailures = true;
        if ( !this.CheckForGUIImageInit_GUIStyleStateBackground( MainCameraLogic.Instance.CurrentSkin.textField.active, guiTextboxActive ) ) hadAnyFailures = true;
        if ( !this.CheckForGUIImageInit_GUIStyleStateBackground( MainCameraLogic.Instance.CurrentSkin.textField.focused, guiTextboxActive ) ) hadAnyFailures = true;

        //if there is a failure, there was no backing image... just keep going until we don't have a failure, aka we have finished loading
        if ( hadAnyFailures )
            return;

        this.hasFinishedInitializingGUI = true;
    }

    private bool CheckForGUIImageInit_CustomStyleNormalBackground( int CustomStyle, GameImage Image )
    {
        if ( Image == null )
            return false;
        if ( Image.Texture == null )
        {
            Image.QueueForLoading();
            return false;
        }

        if ( MainCameraLogic.Instance.CurrentSkin.customStyles[CustomStyle].normal.background == null )
            MainCameraLogic.Instance.CurrentSkin.customStyles[CustomStyle].normal.background = Image.Texture;
        return true;
    }
    private bool CheckForGUIImageInit_GUIStyleStateBackground( GUIStyleState State, GameImage Image )
    {
        if ( Image == null )
            return false;
        if ( Image.Texture == null )
        {
            Image.QueueForLoading();
            return false;
        }

        if ( State.background == null )
            State.background = Image.Texture;
        return true;
    }

    public static ZenmevelPoint SnapPointToScreen( int DrawingRectangleWidth, int DrawingRectangleHeight, ZenmevelPoint DrawingRectangleCurrentTopLeft )
    {
        if ( DrawingRectangleCurrentTopLeft.Y < 14 ) //top edge of H elements
            DrawingRectangleCurrentTopLeft.Y = 14;
        if ( DrawingRectangleCurrentTopLeft.Y > Instance.ActualHeight - DrawingRectangleHeight ) //bottom edge
            DrawingRectangleCurrentTopLeft.Y = Instance.ActualHeight - DrawingRectangleHeight;
        if ( DrawingRectangleCurrentTopLeft.X < 0 ) //left edge of H elements
            DrawingRectangleCurrentTopLeft.X = 0;
        if ( DrawingRectangleCurrentTopLeft.X > Instance.ActualWidth - DrawingRectangleWidth ) //right edge
            DrawingRectangleCurrentTopLeft.X = Instance.ActualWidth - DrawingRectangleWidth;
        return DrawingRectangleCurrentTopLeft;
    }

    void DrawLetterboxing( bool OverrideGameStart )
    {
        if ( this.RunStatus == RunStatus.GameStart && !OverrideGameStart )
            return;
        int gameUnitsWidth = 1024;
        int gameUnitsHeight = 704;
        int myWidth = this.GameUnitsOffsetX >> 1;
        int myHeight = this.GameUnitsOffsetY >> 1;
        if ( myHeight > 0 )
        {
            //top
            renderer.DrawLineHorizontal( GameUnitsOffsetX - 1, GameUnitsOffsetX + gameUnitsWidth + 1, myHeight - 1,
                                        ZenmevelLineType.Normal, myHeight+1, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLow );

            //bottom
            renderer.DrawLineHorizontal( GameUnitsOffsetX - 1, GameUnitsOffsetX + gameUnitsWidth + 1, GameUnitsOffsetY + gameUnitsHeight + myHeight + 2,
                                        ZenmevelLineType.Normal, myHeight+2, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLow );
        }
        if ( myWidth > 0 )
        {
            //left
            renderer.DrawLineVertical( myWidth - 1, -1, this.ActualHeight + 1,
                                        ZenmevelLineType.Normal, myWidth+1, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLow );

            //right
            renderer.DrawLineVertical( GameUnitsOffsetX + gameUnitsWidth + myWidth + 2, -1, this.ActualHeight + 1,
                                        ZenmevelLineType.Normal, myWidth+2, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLow );
        }
    }

    public void SetProcessMode( ProcessMode ProcessMode )
    {
        if ( this.ProcessMode == ProcessMode )
            return;
        this.ProcessMode = ProcessMode;
    }

    public void CancelAllQueuedAbilityUses()
    {
        this.queuedAbilityUses.Clear();
        this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Clear();
    }
    public bool GetHasQueuedAbilityUses()
    {
        return queuedAbilityUses.Count > 0 || this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count > 0;
    }
    public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse )
    {
        this.QueueAbilityUse(QueuedAbilityUse, false);
    }
    public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse, bool IsToResolveBeingStuckInInvalidChunk )
    {
        this.TotalQueuedAbilityUsesThisSession++;
        this.queuedAbilityUses.Add( QueuedAbilityUse );
    }

    

    public bool GetAreThereAnyPendingAbilityUsesForEntity( PlayerAccount Account )
    {
        if ( Account == null )
            return false;
        return GetAreThereAnyPendingAbilityUsesForEntity( Account, null );
    }
    public bool GetAreThereAnyPendingAbilityUsesForEntity( PlayerAccount Account, params AbilityType[] AbilityTypesToCheckFor )
    {
        PlayerAccount account;
        for ( int i = 0; i < this.queuedAbilityUses.Count; i++ )
        {
            account = World.Instance.GetPlayerAccountByPrimaryID( this.queuedAbilityUses[i].SendingPlayerAccountID );
            if ( account != Account )
                continue;
            if ( AbilityTypesToCheckFor != null && !ZenmevelArrayMethods.Contains( AbilityTypesToCheckFor, this.queuedAbilityUses[i].AbilityTypeData.Type ) )
                continue;
            return true;
        }
        for ( int i = 0; i < this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
        {
            account = World.Instance.GetPlayerAccountByPrimaryID( this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i].SendingPlayerAccountID );
            if ( account != Account )
                continue;
            if ( AbilityTypesToCheckFor != null && !ZenmevelArrayMethods.Contains( AbilityTypesToCheckFor, this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i].AbilityTypeData.Type ) )
                continue;
            return true;
        }
        return false;
    }

    public PlayerAccount LocalPlayerAccount { get { return this.localPlayerAccount; } }
    public void SetLocalPlayerAccount( PlayerAccount PlayerAccount )
    {
        if ( Instance.RunStatus == RunStatus.GameStart )
            ZenmevelDebugging.ProcessAssertionFailure( "Error: attempt to get LocalPlayerAccount when RunStatus == GameStart!"); //can happen in theory
        if ( this.localPlayerAccount == PlayerAccount )
            return;

        this.localPlayerAccount = PlayerAccount;
    }//sets the local account
}
