/*
 * Draws one frame and offers small viewport helpers. DrawGame first holds back drawing while
 * assets load, unless the first queued cross-chunk effect is fading out. After that it draws under
 * an IsRendering guard, which the finally block clears. In that pass it draws either a cutscene
 * with letterboxing, or the main-menu art, the inventory backdrops or the world map, then floating
 * texts, effects and debris. Screen space is the default, and only the world map, effects and
 * debris switch to the zoom transform and back.
 */
using System;
using UnityEngine;

public partial class Game {

    public bool IsCrossChunkEffectExit {
        get {
            // An empty queue returns false here instead of indexing element zero; otherwise only
            // the head effect's fading state counts.
            if (this.QueuedCrossChunkEffects.Count == 0)
                return false;
            return this.QueuedCrossChunkEffects[0].IsFadingOut;
        }
    }

    #region rendering

    public void DrawGame() {

        #region if still waiting on something to load, draw a huge loading screen
        // While the head cross-chunk effect fades out, the wait is skipped so that the fade can
        // still be drawn.
        if (this.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw && !this.IsCrossChunkEffectExit) {
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect(); //do this to make sure ActualWidth is up-to-date, and other such things

            //once nothing is outstanding, we wait a number of ticks before allowing drawing, just to be safe
            if ( Instance.RemainingItems == 0 ) {
                // The counter rises only on ticks with nothing outstanding and is not reset when
                // items appear again, so those ticks need not be consecutive.
                this.WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount++;
                // The 31st qualifying tick ends the wait, and the counter goes back to 0 for any
                // later wait; that tick itself still draws nothing.
                if (this.WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount > 30) {
                    //if we've gone enough ticks, then we can allow it to quit
                    this.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
                    this.WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;
                }
            }
        } else {
            //otherwise, we're okay to just continue...
#endregion

            UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle++;
            // The counter wraps to 1 once it passes the last-cycle count: with LastCycle at 3 when
            // a frame begins and the counter at 3, it becomes 4 and wraps to 1.
            if (UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle > UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle)
                UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle = 1;
            UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle = 0;
            UnityRenderer.Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;

            // This returns before the flag is set, so an interleaved call draws nothing and leaves
            // the running pass's flag alone.
            if (this.IsRendering)
                return; //we may occasionally see interleaved calls to fire the Unity render call, since we are giving Unity time to process loaded stuff
            this.IsRendering = true;
            this.ApplyNoZoomTransform();
            try {
                #region Cutscene

                // A cutscene replaces everything else in the frame, and its early return still
                // runs the finally that clears IsRendering.
                if (Cutscene.CurrentScene != null) {
                    Cutscene.DrawCutscene(this.renderer);
                    this.DrawLetterboxing(true);
                    return;
                }

                #endregion
                #region dynamic viewport
                //make sure any changes have been applied before drawing
                this.RecalculateViewport();

                bool backgroundImageShowing = false; //used to reset the fade of the background images when none of them is drawn

                #region Main Menu
                // The menu art draws only when the image needs no further loading and no loading
                // window or multi-stage process is active.
                if (Instance.RunStatus == RunStatus.MainMenu && !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame && Instance.CurrentMultiStageProcess == MultiStageProcessType.None && !imgMainMenu.CheckIfNeedsToLoad()) {
                    backgroundImageShowing = true;
                    // From 0 this reaches 1 after two seconds of game delta time.
                    MainMenuImageAlpha += Instance.GameDeltaTime * 0.5f;
                    //draw the title 
                    float imgScale = ActualWidth / 1920f;
                    // The image is fitted to width, then to height if it would fall short
                    // vertically: at 1280x1024 the width scale 0.667 gives 720 rows, so the scale
                    // becomes 1024/1080, about 0.948, and the right side runs off screen.
                    if ((imgScale * 1080) < ActualHeight)
                        imgScale = ActualHeight / 1080f;

                    this.renderer.DrawImageScaled(imgMainMenu, 0, 0, ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha), ShaderType.Normal, 0f, 0f, imgScale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    if (MainMenu.Instance.ShouldBeDrawnNextGUIFrame) {
                        // The sketch sits 512 pixels in from the bottom-right corner, and the logo
                        // is centred on a 1024-pixel width, 10 pixels from the top.
                        Instance.renderer.DrawImage(mainMenuSketch, Instance.ActualWidth - 512, Instance.ActualHeight - 512, ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha), ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                        Instance.renderer.DrawImage(gameLogo, Mathf.RoundToInt((Instance.ActualWidth - 1024) / 2), 10, ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha), ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    }
                }
                #endregion
                #region Going To Zone
                this.ClampViewportCenter();

                if (Instance.RunStatus != RunStatus.GameStart) {

                    // If a blocking window shows but either image still needs loading, the world
                    // map is drawn instead.
                    if (Instance.IsBlockingWindowShowing && !imgInventoryScreen.CheckIfNeedsToLoad() && !imgNextToInventory.CheckIfNeedsToLoad()) {
                        #region Top priority: Inventory Screen
                        backgroundImageShowing = true;
                        MainMenuImageAlpha += Instance.GameDeltaTime * 0.5f;
                        //draw the title 
                        float imgScale = ActualWidth / 1920f;
                        // This is the same cover fit as the menu, but against a 1280-row reference
                        // height.
                        if ((imgScale * 1280) < ActualHeight)
                            imgScale = ActualHeight / 1280f;
                        this.renderer.DrawImageScaled(imgInventoryScreen, 0, 0, ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha), ShaderType.Normal, 0f, 0f, imgScale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);

                        // The store window's bounds take priority for placing the side images when
                        // it is shown.
                        AbstractZenmevelWindow top = ExoCustomizationWindow.Instance;
                        if (StoreWindow.Instance.ShouldBeDrawnNextGUIFrame)
                            top = StoreWindow.Instance;
                            

                        float scale = ActualHeight / 1280f;
                        float comparisonWidth = -50 * scale;
                        float drawWidth = 768 * scale;
                        float flowSidebar = ActualWidth + 10 - drawWidth;
                        // This keeps the right panel at least 50 scaled pixels right of the
                        // window: at scale 1 on a 1920 width it starts at 1162, and if xMax is
                        // 1500 then 1112 is less than 1500, so it moves to 1550.
                        if (flowSidebar + comparisonWidth < top.Bounds.xMax)
                            flowSidebar = top.Bounds.xMax - comparisonWidth;
                        this.renderer.DrawImageScaled(imgNextToInventory, Mathf.RoundToInt(flowSidebar), 0, ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha), ShaderType.Normal, 0f, 0f, scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);

                        float rightSide = -10;
                        // Mirrored rule for the left panel: it starts at -10 and is pulled left so
                        // that its right edge ends 50 scaled pixels before the window's left edge.
                        if ((rightSide + drawWidth) - comparisonWidth > top.Bounds.x)
                            rightSide = top.Bounds.x - drawWidth + comparisonWidth;
                        this.renderer.DrawImageScaled(imgNextToInventory, Mathf.RoundToInt(rightSide), 0, ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha), ShaderType.Normal, 0f, 0f, scale, true, false, false, DrawFrom.UpperLeftScreen, AnchorLocation.Center, DrawLayer.PreGUI_FreestandingStuffUnsorted);

                        // Backdrops draw only when none of the inventory, store or module
                        // selection windows is showing.
                        if (!InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame
                            && !StoreWindow.Instance.ShouldBeDrawnNextGUIFrame
                            && !SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame)
                            ExoCustomizationWindow.Instance.RenderBackdrops(this.renderer);

                        #endregion
                    } else {
                        // The map is drawn in zoomed space, and the transform is restored so that
                        // the following screen-space steps stay unzoomed.
                        this.ApplyZoomTransform();
                        this.DrawWorldMap();
                        this.ApplyNoZoomTransform();
                    }
                }

                // Resetting to 0 makes the next background appearance fade in from transparent.
                if (!backgroundImageShowing)
                    MainMenuImageAlpha = 0f;
                #endregion
                #region Floating Texts
                for (int i = 0; i < this.NonSimFloatingTexts.Count; i++) {
                    NonSimFloatingText nsft = this.NonSimFloatingTexts[i];
                    nsft.Render(this.renderer);
                }
                #endregion


                #region NonSimEffect Rendering
                // The three effect lists each render to their own layer under the zoom transform.
                ApplyZoomTransform();
                for (int i = 0; i < this.NonSimEffectsBackground.Count; i++) {
                    NonSimEffect nse = this.NonSimEffectsBackground[i];
                    nse.Render(this.renderer, DrawLayer.NonSimEffects_Background);
                }
                for (int i = 0; i < this.NonSimEffectsPreCentral.Count; i++) {
                    NonSimEffect nse = this.NonSimEffectsPreCentral[i];
                    nse.Render(this.renderer, DrawLayer.NonSimEffects_PreCenterEntities);
                }
                for (int i = 0; i < this.NonSimEffectsPreForeground.Count; i++) {
                    NonSimEffect nse = this.NonSimEffectsPreForeground[i];
                    nse.Render(this.renderer, DrawLayer.NonSimEffects_PreCentralTileLayers);
                }
                // Entries are judged against the wall clock, not game time, and any entry two or
                // more seconds old is dropped.
                DateTime thresholdDateForPointLogging = DateTime.Now.AddSeconds(-2);
                // The loop walks backwards so that RemoveAt does not shift unvisited entries.
                for (int i = NonSimPointsLoggedRecently.Count - 1; i >= 0; i--) {
                    if (NonSimPointsLoggedRecently[i].RightItem <= thresholdDateForPointLogging)
                        NonSimPointsLoggedRecently.RemoveAt(i);
                }

                #endregion
                #region NonSimDebris Rendering

                for (int i = 0; i < this.NonSimDebris.Count; i++) {
                    NonSimLargeDebris nsld = this.NonSimDebris[i];
                    nsld.Render(this.renderer);
                }
                #endregion
                // Debris stays in zoomed space, and the transform returns to unzoomed before the
                // diffuse offset is cleared.
                ApplyNoZoomTransform();

                this.renderer.UseDiffuseOffset = false;
                #endregion
            } finally {
                // Clearing the flag here lets the next call draw even after an exception or an
                // early return.
                this.IsRendering = false;
            }
        }
    }

    #endregion

    #region utility functions

    /// <summary>
    /// Used to produce the canonical viewport rectangle; as you can guess, it's just for convenience
    /// </summary>
    /// <returns></returns>
    public ZenmevelRectangle GetViewportRectangle() {
        // This packs the four viewport fields into one rectangle in X, Y, width, height order.
        ZenmevelRectangle rect = ZenmevelRectangle.Create(ViewportX, ViewportY, ViewportWidth, ViewportHeight);
        return rect;
    }

    public static bool ShouldDrawCityMap {
        get {
            // The city map is shown whenever the world reports no mission in progress.
            return !World.Instance.GetIsInMission();
        }
    }


    #endregion
}
