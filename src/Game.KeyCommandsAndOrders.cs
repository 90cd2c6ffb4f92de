/*
 * Turns the first key-down of a bind into game actions: debug toggles, screenshots, window
 * navigation, unit facing, exo and weapon switching, and orders for the locally selected unit.
 * OnKeyDownFirst filters the event by cutscene, menu and run state, then dispatches on the bind
 * and hands order keys to the static Helper methods. The orders are queued rather than applied: a
 * QueuedAbilityUse goes through Instance.QueueAbilityUse, an ActionReplay goes on the local
 * account's queue, or a ConfirmPopup is shown whose small delegate class queues the order after
 * the click. Facing degrees written by the direction keys are read back by
 * GetFourDirectionOfLastOfficialAction when an ability targets the tile in front of the unit.
 */
using System;
using UnityEngine;

#region package zenmevel.universal.unity
#endregion

public partial class Game {

  /// <summary>
  /// Entry point for the first key-down of a bind. Any exception thrown while handling it is caught
  /// at the bottom and logged with the bind and source, so a failing handler does not propagate to
  /// the caller.
  /// </summary>
  public void OnKeyDownFirst( KeyBind Bind, InputSource Source ) {
    try {
      // The bindings table read below hangs off GameSettings, so input is dropped until both the
      // game singleton and its settings exist.
      if ( this.ShouldDisableInput || Game.Instance == null || Game.Instance.GameSettings == null )
        return;

      //while a cutscene runs, only cancel is handled, and it ends the scene
      if ( Cutscene.CurrentScene != null ) {
        // Only cancel does anything during a cutscene, and it ends the scene; every other bind,
        // debug keys included, is swallowed until the scene is gone.
        if ( Bind == KeyBind.OpenMenuSlashCancel )
          Cutscene.CurrentScene.End();
        return;
      }

      //these need to be able to fire once you've seen the first blocking popup
      switch ( Game.Instance.GameSettings.Bindings.Bindings[Bind].InputContext ) {
        // The bind's InputContext sets how strict the gate is: utility and keyboard-menu binds
        // skip the remaining checks, so they still work while a menu is open or after the run has
        // stopped.
        case InputContext.UtilityAnytime:
        case InputContext.OnKeyboardNavigableMenu:
          //do nothing
          break;
        // Every other context needs the full input check enabled, no menu showing, and a run that
        // is Running or Paused; any other status drops the key here.
        default:
          if ( !this.CanDoFullInputCheck || Game.Instance.IsMenuShowing )
            return;
          //if the game is over and they haven't hit continue, those things should be blocked except for the above
          if ( Game.Instance.RunStatus != RunStatus.Running && Game.Instance.RunStatus != RunStatus.Paused )
            return;
          break;
      }

      bool hadQuickSuccessiveKeyPress = false;
      bool hadDoubleSuccessiveKeyPress = false;
      // The fields keep the bind and time of the last press and of the press before it, but only
      // across an unbroken run of the same bind; a different bind overwrites just the last slot.
      // Example: A at 0 ms then A at 200 ms leaves last = A@200 and nextToLast = A@0; a third A at
      // 350 ms shifts them to A@350 and A@200.
      if ( lastButtonDownFirstBind != Bind ) {
        //just update them
        lastButtonDownFirstBind = Bind;
        lastButtonDownFirstTime = DateTime.Now;
      } else {
        DateTime previousOldestDateTime_Local = lastButtonDownFirstTime;
        lastButtonDownFirstBind = Bind;
        lastButtonDownFirstTime = DateTime.Now;

        hadQuickSuccessiveKeyPress = ( DateTime.Now - previousOldestDateTime_Local ).TotalMilliseconds <= Game.Instance.GameSettings.DoubleTapMilliseconds;

        if ( nextToLastButtonDownFirstBind != Bind ) {
          nextToLastButtonDownFirstBind = Bind;
          nextToLastButtonDownFirstTime = previousOldestDateTime_Local;
        } else {
          //then update the sweep times too
          DateTime previousIntermediateDateTime_Local = nextToLastButtonDownFirstTime;

          nextToLastButtonDownFirstBind = Bind;
          nextToLastButtonDownFirstTime = previousOldestDateTime_Local;

          //if this pushed that to an acceptable range, we also have a double click
          hadDoubleSuccessiveKeyPress = hadQuickSuccessiveKeyPress &&
                                        ( previousOldestDateTime_Local -
                                          previousIntermediateDateTime_Local ).TotalMilliseconds <=
                                        Game.Instance.GameSettings.DoubleTapMilliseconds;

          //always prefer a double click
          if ( hadDoubleSuccessiveKeyPress )
            hadQuickSuccessiveKeyPress = false;
        }
      }

      switch ( Bind ) {
        // DebugNetwork and Debug each switch the other output off before toggling their own, so
        // turning one overlay on through these keys turns the other off.
        case KeyBind.DebugNetwork:
          this.DebugOutputOn = false;
          this.NetworkOutputOn = !this.NetworkOutputOn;
          break;
        case KeyBind.Debug:
          // While debug text is present, a press only clears it; the following press toggles the
          // debug output.
          if ( this.DebugText != "" )
            this.DebugText = "";
          else {
            this.NetworkOutputOn = false;
            this.DebugOutputOn = !this.DebugOutputOn;
          }
          break;
        // A negative NumberOfDebuggingStepsRemaining means the per-frame debugger is off. This
        // key, in developer mode only, flips between -1 and 0, and the switch to 0 is announced as
        // activation.
        case KeyBind.StartStopPerFrameDebugger:
          if ( Game.Instance.IsDeveloperMode ) {
            //any value < 0 works to end things
            if ( Game.Instance.NumberOfDebuggingStepsRemaining >= 0 )
              Game.Instance.NumberOfDebuggingStepsRemaining = -1;
            else {
              Game.Instance.NumberOfDebuggingStepsRemaining = 0;
              ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Per-frame debugger activated.", Verbosity.Displayed );
            }
          }
          break;
        // Stepping both starts the debugger and queues steps: from off (-1) it jumps to 1, and
        // each later press adds one, so two presses starting from off leave 2.
        case KeyBind.NextFrameInPerFrameDebugger:
          if ( Game.Instance.IsDeveloperMode ) {
            //if it is not on, get it going
            if ( Game.Instance.NumberOfDebuggingStepsRemaining < 0 ) {
              Game.Instance.NumberOfDebuggingStepsRemaining = 1;
              ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Per-frame debugger activated.", Verbosity.Displayed );
            } else //if it is already on, just queue one more slice
              Game.Instance.NumberOfDebuggingStepsRemaining++;
          }
          break;
        case KeyBind.DebugDoMemoryProfilingSample:
          if ( Game.Instance.IsDeveloperMode )
            ZenmevelMemoryProfiledType.DoSample( "Manually Triggered Sample", true );
          break;
        // Collects first when GC.GetTotalMemory, read without forcing a collection, exceeds 550 ×
        // 1024 × 1024 bytes.
        case KeyBind.TakeScreenshot:
          if ( GC.GetTotalMemory( false ) > 550 * ( 1024 * 1024 ) ) //550 megabytes
            GC.Collect();
          // The folder is created on demand, and the file name carries a timestamp taken from the
          // current time.
          string directory = Configuration.GetLocalApplicationDataFolder() + "Screenshots/";
          if ( !System.IO.Directory.Exists( directory ) )
            System.IO.Directory.CreateDirectory( directory );
          string fileName = directory + "Screenshot_" +
                            Configuration.GetFormattedDateTimeStamp( DateTime.Now ) + ".png";
          // A capture failure is shown to the player in light red and logged here, so it does not
          // reach the outer catch.
          try {
            Application.CaptureScreenshot( fileName );
          } catch ( Exception e ) {
            ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotTakeScreenshot" ),
                                                      ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( e );
          }
          break;
        // Steps CurrentMessageLogScale to its next enum value and wraps to Off once the integer
        // value passes 3; e.g. from 3 a press gives 4, which is then replaced by Off.
        case KeyBind.MarkAllLocalMessagesAsNew:
          ZenmevelGUIManager.Instance.CurrentMessageLogScale++;
          if ( (int)ZenmevelGUIManager.Instance.CurrentMessageLogScale > 3 )
            ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Off;
          break;
        // The notice is fetched before Language.Initialize runs, so it uses the strings already
        // loaded; the reload always uses "en".
        case KeyBind.DebugReloadLanguageFiles:
          ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "ReloadingLangaugeFiles" ),
                                                    ColorMath.Gold );
          Language.Initialize( "en" );
          break;
#region Ingame
        ////////////
        //  INGAME
        ////////////
        case KeyBind.OpenChatPopup_UKB3:
          // Opens chat only when it is not already drawn and either no textbox has focus or the
          // focused one is chat's own input; the object casts make that a reference comparison.
          if ( !ChatPopup.Instance.ShouldBeDrawnNextGUIFrame &&
               ( ZenmevelGUIManager.Instance.ActiveTextbox == null ||
                 (object)ZenmevelGUIManager.Instance.ActiveTextbox == (object)ChatPopup.Instance.txtInput ) )
            ChatPopup.Instance.Show();
          break;
        // When a window owns keyboard input, the four viewport keys become navigation for that
        // window and nothing else happens.
        case KeyBind.Ingame_MoveViewportLeft_UKB1:
        case KeyBind.Ingame_MoveViewportRight_UKB1:
        case KeyBind.Ingame_MoveViewportDown_UKB1:
        case KeyBind.Ingame_MoveViewportUp_UKB1:
          if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null ) {
            ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation( Bind );
            break;
          }
          // Otherwise they only turn the selected entity, inside a mission, past game start and
          // while player actions are allowed; no movement is ordered here.
          if ( this.RunStatus == RunStatus.GameStart )
            break; //cannot be used on the game start page loaded in via the summer or what have you, just yet
          if ( World.Instance.GetIsInMission() == false )
            break;
          if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
            break;
          GameEntity localSelectedEntity =
            World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID );
          if ( localSelectedEntity == null )
            break;

          // Degrees run clockwise from up: up 0, right 90, down 180, left 270. Each lies in a
          // cardinal band of GetFourDirectionOfLastOfficialAction, so a later front-tile ability
          // targets the tile in the pressed direction.
          switch ( Bind ) {
            case KeyBind.Ingame_MoveViewportUp_UKB1:
              localSelectedEntity.FacingDegreesOfLastOfficialAction = 0;
              break;
            case KeyBind.Ingame_MoveViewportDown_UKB1:
              localSelectedEntity.FacingDegreesOfLastOfficialAction = 180;
              break;
            case KeyBind.Ingame_MoveViewportLeft_UKB1:
              localSelectedEntity.FacingDegreesOfLastOfficialAction = 270;
              break;
            case KeyBind.Ingame_MoveViewportRight_UKB1:
              localSelectedEntity.FacingDegreesOfLastOfficialAction = 90;
              break;
          }
          break;
        // Needs a mission outside game start; unlike the order keys below, it does not ask whether
        // the GUI blocks interaction with the game.
        case KeyBind.CenterOnExo:
          if ( this.RunStatus == RunStatus.GameStart )
            break; //cannot be used on the game start page loaded in via the summer or what have you, just yet
          if ( World.Instance.GetIsInMission() == false )
            break;
          World.Instance.CenterOnCurrentSelectedUnit( false, true );
          break;
        // These orders share three gates: not on the game start page, inside a mission, and no GUI
        // blocking the game. The helpers then check the selected entity and player permissions
        // themselves.
        case KeyBind.WaitOneTurn:
        case KeyBind.Whistle:
        case KeyBind.ToggleStealth:
        case KeyBind.DoHacking:
        case KeyBind.Virus:
        case KeyBind.DeploySentryTurret:
        case KeyBind.DeployMine:
        case KeyBind.SelfDestruct:
          if ( this.RunStatus == RunStatus.GameStart )
            break; //cannot be used on the game start page loaded in via the summer or what have you, just yet
          if ( World.Instance.GetIsInMission() == false )
            break;
          if ( ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame() )
            break; //nothing

          switch ( Bind ) {
            case KeyBind.WaitOneTurn:
              Helper_DoActualLocalWaitLogic();
              break;
            case KeyBind.Whistle:
              Helper_DoActualLocalWhistleLogic();
              break;
            case KeyBind.ToggleStealth:
              Helper_DoActualLocalSecondBarAbilityLogic( AbilityType.ToggleStealth );
              break;
            case KeyBind.DoHacking:
              Helper_DoActualLocalSecondBarAbilityLogic( AbilityType.DoHacking );
              break;
            case KeyBind.Virus:
              Helper_DoActualLocalSecondBarAbilityLogic( AbilityType.Virus );
              break;
            case KeyBind.DeploySentryTurret:
              Helper_DoActualLocalSecondBarAbilityLogic( AbilityType.DeploySentryTurret );
              break;
            case KeyBind.DeployMine:
              Helper_DoActualLocalSecondBarAbilityLogic( AbilityType.DeployMine );
              break;
            case KeyBind.SelfDestruct:
              Helper_DoActualLocalSecondBarAbilityLogic( AbilityType.SelfDestruct );
              break;
          }

          break;

        case KeyBind.SwitchToExo_1_UKB1:
        case KeyBind.SwitchToExo_2_UKB1:
        case KeyBind.SwitchToExo_3_UKB1:
        case KeyBind.SwitchToExo_4_UKB1:
        case KeyBind.CycleExoForward:
        case KeyBind.CycleExoBackward:
          if ( this.RunStatus == RunStatus.GameStart )
            break; //cannot be used on the game start page loaded in via the summer or what have you, just yet
          if ( World.Instance.GetIsInMission() == false )
            break;
          if ( ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame() )
            break; //nothing

          int exoPodIndex;
          switch ( Bind ) {
            // Forward cycling starts one slot past the selected entity's pod and walks the four
            // slots with wraparound, skipping pods whose CurrentMissionIncarnationNotOnTheMap is
            // null, and stops if it comes back to the starting slot. Example: selected in slot 2,
            // slot 3 skipped, slot 0 qualifies, result 0. With no selected entity, slot 1 is used.
            case KeyBind.CycleExoForward: {
              GameEntity currEntity = World.Instance.FindGameEntityByID(
                  World.Instance.LocalSelectedEntityID );
              if ( currEntity == null )
                exoPodIndex = 1;
              else {
                exoPodIndex = World.Instance.GetExoPodIndexOfEntityInMissionByExoPodID( currEntity.ExoPodID );
                int startExo = exoPodIndex;
                exoPodIndex++;
                if ( exoPodIndex > 3 )
                  exoPodIndex = 0;
                ExoPod checkExoPod = World.Instance.AllExoPods[exoPodIndex];
                while ( checkExoPod.CurrentMissionIncarnationNotOnTheMap == null ) {
                  exoPodIndex++;
                  if ( exoPodIndex > 3 )
                    exoPodIndex = 0;
                  checkExoPod = World.Instance.AllExoPods[exoPodIndex];
                  if ( exoPodIndex == startExo ) {
                    //we have searched every option and not found a better one
                    break;
                  }
                }
              }
              break;
            }
            // Backward mirrors the forward walk, stepping down and wrapping from 0 to 3, with the
            // same skip rule and the same stop at the starting slot.
            case KeyBind.CycleExoBackward: {
              GameEntity currEntity = World.Instance.FindGameEntityByID(
                  World.Instance.LocalSelectedEntityID );
              if ( currEntity == null )
                exoPodIndex = 1;
              else {
                exoPodIndex = World.Instance.GetExoPodIndexOfEntityInMissionByExoPodID( currEntity.ExoPodID );
                int startExo = exoPodIndex;
                exoPodIndex--;
                if ( exoPodIndex < 0 )
                  exoPodIndex = 3;
                ExoPod checkExoPod = World.Instance.AllExoPods[exoPodIndex];
                while ( checkExoPod.CurrentMissionIncarnationNotOnTheMap == null ) {
                  exoPodIndex--;
                  if ( exoPodIndex < 0 )
                    exoPodIndex = 3;
                  checkExoPod = World.Instance.AllExoPods[exoPodIndex];
                  if ( exoPodIndex == startExo ) {
                    //we have searched every option and not found a better one
                    break;
                  }
                }
              }
              break;
            }
            // The number keys map to fixed slots 0 to 3; the default branch also yields slot 3.
            case KeyBind.SwitchToExo_1_UKB1:
              exoPodIndex = 0;
              break;
            case KeyBind.SwitchToExo_2_UKB1:
              exoPodIndex = 1;
              break;
            case KeyBind.SwitchToExo_3_UKB1:
              exoPodIndex = 2;
              break;
            case KeyBind.SwitchToExo_4_UKB1:
            default:
              exoPodIndex = 3;
              break;
          }

          // The chosen index is checked against the pod list before use, and a null pod entry also
          // ends the handling.
          if ( exoPodIndex < 0 || exoPodIndex >= World.Instance.AllExoPods.Count )
            break;
          ExoPod exoPodToUseForSwitching = World.Instance.AllExoPods[exoPodIndex];
          if ( exoPodToUseForSwitching == null )
            break;

          Helper_DoSwitchToExo( exoPodToUseForSwitching );

          break;

        case KeyBind.SwitchToRingMenuItem_WeaponSystem1_UKB1:
        case KeyBind.SwitchToRingMenuItem_WeaponSystem2_UKB1:
        case KeyBind.SwitchToRingMenuItem_WeaponSystem3:
        case KeyBind.SwitchToRingMenuItem_WeaponSystem4:
        case KeyBind.SwitchToRingMenuItem_WeaponSystem5:
        case KeyBind.CycleWeaponForward:
        case KeyBind.CycleWeaponBackward:
          // Only acts after game start, inside a mission, with a selected ID other than -1 that
          // still resolves to an entity.
          if ( Game.Instance.RunStatus != RunStatus.GameStart ) {
            if ( World.Instance.GetIsInMission() ) {
              if ( World.Instance.LocalSelectedEntityID == -1 )
                break;
              GameEntity selectedEntity =
                World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID );
              if ( selectedEntity == null )
                break;

              // Length marks that no choice was made; if it survives the switch, the stored item
              // stays unchanged.
              RingMenuItemType ringMenuItemTypeToCheck = RingMenuItemType.Length;
              switch ( Bind ) {
                case KeyBind.SwitchToRingMenuItem_WeaponSystem1_UKB1:
                  ringMenuItemTypeToCheck = RingMenuItemType.UseSystem1;
                  break;
                case KeyBind.SwitchToRingMenuItem_WeaponSystem2_UKB1:
                  ringMenuItemTypeToCheck = RingMenuItemType.UseSystem2;
                  break;
                case KeyBind.SwitchToRingMenuItem_WeaponSystem3:
                  ringMenuItemTypeToCheck = RingMenuItemType.UseSystem3;
                  break;
                case KeyBind.SwitchToRingMenuItem_WeaponSystem4:
                  ringMenuItemTypeToCheck = RingMenuItemType.UseSystem4;
                  break;
                case KeyBind.SwitchToRingMenuItem_WeaponSystem5:
                  ringMenuItemTypeToCheck = RingMenuItemType.UseSystem5;
                  break;
                // Forward wraps to UseSystem1 when the next value reaches ordinal 5 or does not
                // apply to the entity, so it never skips past an inapplicable item to a later one.
                // Example: from ordinal 1, if ordinal 2 does not apply, the result is UseSystem1.
                case KeyBind.CycleWeaponForward:
                  ringMenuItemTypeToCheck = selectedEntity.LastRingMenuItemType + 1;
                  if ( (int)ringMenuItemTypeToCheck >= 5 ||
                       ringMenuItemTypeToCheck.GetIsApplicableTo( selectedEntity ) == false )
                    ringMenuItemTypeToCheck = RingMenuItemType.UseSystem1;
                  break;
                // Backward, on dropping below ordinal 0 or landing on an inapplicable value,
                // restarts at UseSystem5 and steps down until an item applies or UseSystem1 is
                // reached.
                case KeyBind.CycleWeaponBackward:
                  ringMenuItemTypeToCheck = selectedEntity.LastRingMenuItemType - 1;
                  if ( (int)ringMenuItemTypeToCheck < 0 ||
                       ringMenuItemTypeToCheck.GetIsApplicableTo( selectedEntity ) == false ) {
                    ringMenuItemTypeToCheck = RingMenuItemType.UseSystem5;
                    while ( ringMenuItemTypeToCheck.GetIsApplicableTo( selectedEntity ) == false &&
                            ringMenuItemTypeToCheck != RingMenuItemType.UseSystem1 ) {
                      ringMenuItemTypeToCheck--;
                    }
                  }
                  break;
              }
              if ( ringMenuItemTypeToCheck == RingMenuItemType.Length )
                break;
              // The result is stored only if it applies to the entity, so when nothing applies,
              // LastRingMenuItemType keeps its old value.
              if ( ringMenuItemTypeToCheck.GetIsApplicableTo( selectedEntity ) == false )
                break;
              selectedEntity.LastRingMenuItemType = ringMenuItemTypeToCheck;
            }
          }
          break;
        // Restarts non-multiplayer games only, reusing the map type, difficulty, commander, the
        // first four pods' chassis, the multiplayer flag and the ironman flag; it needs at least
        // four pods and commander data.
        case KeyBind.Debug_RegenerateGameAndMission:
          if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && !World.Instance.IsMultiplayer ) {
            if ( World.Instance.AllExoPods.Count >= 4 && World.Instance.CommanderData != null )
              MainMenu.Instance.StartGameButton_HandleClick( World.Instance.CityMapType,
                  World.Instance.Difficulty.Difficulty, World.Instance.CommanderData.Type,
                  World.Instance.AllExoPods[0].ChassisTypeData.Type,
                  World.Instance.AllExoPods[1].ChassisTypeData.Type,
                  World.Instance.AllExoPods[2].ChassisTypeData.Type,
                  World.Instance.AllExoPods[3].ChassisTypeData.Type, World.Instance.IsMultiplayer,
                  World.Instance.IsIronman );
          }
          break;
        // Empties six collections of visual-only state; nothing in the simulation is touched.
        case KeyBind.DebugClearGraphicalEffects:
          Game.Instance.NonSimDebris.Clear();
          Game.Instance.NonSimEffectsBackground.Clear();
          Game.Instance.NonSimEffectsPreCentral.Clear();
          Game.Instance.NonSimEffectsPreForeground.Clear();
          Game.Instance.NonSimFloatingTexts.Clear();
          Game.Instance.NonSimPointsLoggedRecently.Clear();
          break;
        case KeyBind.DebugReloadParticlePatterns:
          ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "ReloadingParticles" ),
                                                    ColorMath.Gold );
          ParticlePatternData.ReadAllExternalConfigurationDataFromDisk();
          break;

        // Developer mode only: the same key opens the window or closes it, depending on whether it
        // is drawn next frame.
        case KeyBind.OpenDebugMenu:
          if ( Game.Instance.IsDeveloperMode ) {
            if ( DeveloperHijinksWindow.Instance.ShouldBeDrawnNextGUIFrame )
              DeveloperHijinksWindow.Instance.Close();
            else
              DeveloperHijinksWindow.Instance.Show();
          }
          break;

        // The per-bind slot is indexed by the bind's integer value, while the normal-layer slot
        // written at the end of this case uses LAYER_NORMAL.
        case KeyBind.Ingame_ConfirmOrAction2_UKB1:
          // A text interjection that takes the press marks it handled in the per-bind slot, and no
          // other handling runs; otherwise the window chain below runs.
          if ( CheckForAdvancingTextInterjection( true ) ) {
            //if we do have one then consume it, and then don't trigger anything else
            Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = InputSource.None;
          } else if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null ) {
            // A window that owns keyboard input consumes confirm whether or not its handler
            // reports the key as handled.
            ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation(
                KeyBind.Ingame_ConfirmOrAction2_UKB1 );
            //we had input, so consume it and don't fire down below the switch either
            break;
          } else {
            //okay anyone else who might want to consume this bit of input gets next shot
            bool isConsumed = false;
            // Visible windows get the key in AllWindows order, and the first whose handler returns
            // true ends the scan.
            for ( int index = 0; index < ZenmevelGUIManager.Instance.AllWindows.Count; index++ ) {
              AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[index];
              if ( !window.ShouldBeDrawnNextGUIFrame )
                continue;
              if ( window.HandleKeyboardNavigation( KeyBind.Ingame_ConfirmOrAction2_UKB1 ) ) {
                isConsumed = true;
                break;
              }
            }
            if ( isConsumed )
              break;
            // An unconsumed confirm is recorded in the LAYER_NORMAL slot together with its source;
            // on the game start page nothing is recorded.
            if ( Game.Instance.RunStatus != RunStatus.GameStart )
              Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[LAYER_NORMAL] =
                  Source; //keep this last
          }
          break;
        // Cancel is tried in order on an ending text interjection, the window owning keyboard
        // input, then every visible window; if none handles it and the game is past start, the
        // escape menu opens.
        case KeyBind.OpenMenuSlashCancel:
          if ( CheckForEndingTextInterjection() ) {
            return;
          }

          AbstractZenmevelWindow windowThatWasTakingKeyboardInput =
            ZenmevelGUIManager.Instance.GetWindowThatIsTakingKeyboardInput();
          // Here the owning window's return value matters: if it reports the key as not handled,
          // the visible-window scan is skipped and the escape menu opens.
          if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null ) {
            if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation( Bind ) ) {
              break;
            }
          } else {
            bool isConsumed = false;
            for ( int index = 0; index < ZenmevelGUIManager.Instance.AllWindows.Count; index++ ) {
              AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[index];
              if ( !window.ShouldBeDrawnNextGUIFrame )
                continue;
              if ( window.HandleKeyboardNavigation( Bind ) ) {
                isConsumed = true;
                break;
              }
            }
            if ( isConsumed )
              break;
          }

          if ( Game.Instance.RunStatus != RunStatus.GameStart )
            EscapeMenu.Instance.Show();

          break;
#endregion
      }
    } catch ( Exception e ) {
      ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Bind:" + Bind + " Source:" + Source + " \n" + e.ToString(),
                                              Verbosity.Displayed );
    }
  }

  /// <summary>
  /// Moves the local exo one tile in Direction. HasGivenOrderThisFrame is set before any check, so
  /// it reads true for the frame even when the move is then rejected.
  /// </summary>
  private static void Helper_GiveMovementOrder( FourDirection Direction ) {
    HasGivenOrderThisFrame = true;
    GameEntity localEntity = World.Instance.GetLocalExoEntity();
    if ( localEntity == null )
      return;
    WorldMapTile currentMapTile = localEntity.GetMutable().CurrentMapTile;
    if ( currentMapTile == null )
      return;
    WorldMapTile destinationTile = currentMapTile.GetNeighborByDirection( Direction );
    if ( destinationTile == null )
      return;
    // Turning happens before the checks, so the exo faces the tile even when the move is refused;
    // a hack attempt on that tile replaces the move.
    localEntity.RotateToFaceTile( destinationTile );
    //see if this is hackable
    if ( Helper_CheckForHackAction( localEntity, destinationTile ) )
      return;
    //now double-check to make sure you can enter
    if ( !destinationTile.GetCanBeEnteredBy( localEntity ) )
      return;
    if ( !destinationTile.GetCanEntityMoveHereInOneTurn( localEntity ) )
      return;
    //alright, if we made it here we have a valid tile and direction
    if ( Instance.ProcessMode != ProcessMode.MultiplayerClient ) {
      // Outside a multiplayer client, the replay is built locally, checked with IsValidToExecute,
      // marked as a direct order and placed on the account's server-only queue.
      ActionReplay newReplay = ActionReplay.Create_MoveSingle( localEntity, destinationTile,
                                                              //we need some output that is consistent for multiplayer, but otherwise is
                                                              //fully random between singleplayer and multiplayer games
                                                              Configuration.PermanentRandom.Next() );
      if ( !newReplay.IsValidToExecute() ) {
        //this would be a bad thing to happen here, it means that the checks didn't work correctly above
        return;
      }
      newReplay.IsFromDirectOrder = true;
      Instance.LocalPlayerAccount
              .QueuedActionReplaysForAccount_ServerOnly_Add( newReplay );
    } else {
      //in the context of multiplayer, we need to pack up what action the player took, and send that over to the server
      //the server will then figure out the action replay that results, and send it back
      QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( AbilityType.KeySingleTileMovementOrderFromPlayer );
      queuedUse.IntMagnitude = localEntity.PrimaryKeyID;
      queuedUse.TargetPoint.X = destinationTile.MapTilePrimaryKeyID;
      Instance.QueueAbilityUse( queuedUse );
    }
  }

  /// <summary>
  /// Returns true when the move that led here should be dropped: a hack order is pending, replays
  /// are playing, the hack costs too much, or a confirm popup was opened. False means no hack was
  /// started or blocked, so normal movement may continue.
  /// </summary>
  private static bool Helper_CheckForHackAction( GameEntity Entity, WorldMapTile Tile ) {
    if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
      return false;

    // While a hack order is pending or official replays are still queued to play, every movement
    // through here is swallowed.
    if ( Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( Game.Instance.LocalPlayerAccount,
                                                                 AbilityType.DirectHackOrderFromPlayer ) )
      return true;

    //duplicate code, but waaaay faster
    if ( World.Instance.OfficialActionReplaysToPlay.Count > 0 )
      return true;

    // wasBlockedLastCheck remembers whether the previous check ended on a too-expensive target, so
    // the warning appears once per run: two checks in a row on the same costly door show it only
    // the first time. Any check that gets this far and does not end blocked clears the flag.
    bool lastTime_WasBlockedLastCheck = wasBlockedLastCheck;
    wasBlockedLastCheck = false;
    AIMutableMapTileData data = Tile.GetMutable();
    // Only doors and hackable computers go on; a door the entity can already open counts as normal
    // movement.
    if ( !Tile.GetIsDoor() &&
        !data.TypeData.IsHackableComputer )
      return false;

    if ( Tile.GetIsDoorThatCanBeOpenedBy( Entity ) )
      return false;

    AIMutableGameEntityData details = Entity.GetMutable();
    WorldMapTile currentMapTile = details.CurrentMapTile;
    if ( currentMapTile == null )
      return false;

    // The target must be adjacent or the entity's own tile, i.e. Manhattan distance 0 or 1.
    if ( currentMapTile.GetManhattanTo( Tile ) > 1 )
      return false;

    // Example: capacity 3 and cost 5 is blocked, and the message is formatted with 3 and 5;
    // capacity 5 and cost 5 goes ahead.
    int effectiveRemainingCapacity = details.GetEffectiveHackingRemainingCapacity();
    int costToHackThis = Tile.GetHackingCost();
    if ( costToHackThis > effectiveRemainingCapacity ) {
      //hmm, they just hovered over a door that they could hack but isn't enough budget... let's show a message
      if ( !lastTime_WasBlockedLastCheck )
        ZenmevelGUIManager.Instance.AddLocalMessage(
            String.Format( Language.Current.GetValue( data.TypeData
                                                          .LocaKeyForHackRequiredButTooExpensive ),
                          effectiveRemainingCapacity, costToHackThis ), ColorMath.White
        );
      wasBlockedLastCheck = true;
      return true;
    }

    //if they made it here, we are actually hacking the thing
    CodeForDelegateItemRI hackInfoForDelegate = new CodeForDelegateItemRI();
    // The popup callback keeps the entity ID and the tile, not the entity, and looks the entity up
    // again when clicked.
    hackInfoForDelegate.entityIDForDelegate = Entity.PrimaryKeyID;
    hackInfoForDelegate.tileForDelegate = Tile;

    // The description stays the unknown text unless the tile's potion index is already known and
    // maps to a type other than None.
    string whatItDoes = Language.Current.GetValue( "PotionTerminalDescriptionSuffix_Unknown" );
    if ( World.Instance.GetIsPotionIndexKnown( data.TypeData.OnHackingCausesPotionConsequenceIndex ) ) {
      PotionConsequenceType type =
        World.Instance.GetPotionConsequenceForIndex( data.TypeData.OnHackingCausesPotionConsequenceIndex );
      if ( type != PotionConsequenceType.None )
        whatItDoes = Language.Current.GetValue( "TriggeredPotionEffect_" + type );
    }

    // Returns true as soon as the popup is shown; the hack itself is queued only if the player
    // confirms.
    ConfirmPopup.Instance.Show( Language.Current.GetValue( "Hack_ConfirmHeader" ),
                                String.Format( Language.Current.GetValue( data.TypeData
                                                                               .LocaKeyForHackConfirmation ),
                                              effectiveRemainingCapacity, costToHackThis, whatItDoes ),
                                hackInfoForDelegate.DoConfirmClick );
    return true;
  }

  /// <summary>
  /// Issues an attack from a system against a tile. Holding the weapon-adjustments layer picks the
  /// ground-shot ability and is also passed to the range check; holding the secondary-alt layer
  /// sets alternate fire mode.
  /// </summary>
  private static void Helper_DoClickAttackOrderLogic( EntitySystem WithSystem, GameEntity ByEntity,
                                                      WorldMapTile AgainstTile ) {
    if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
      return;

    if ( World.Instance.GetCanEntityShootAtTileNow( ByEntity, WithSystem, AgainstTile, false,
                                                  Game.Instance.ActiveKeyBinds[
                                                      (int)InputLayer.Ingame_WeaponAdjustments] !=
                                                  InputSource.None ) ) {
      ZenmevelButtonClickDelegate postConfirmAction = null;
      CodeForDelegateItemII del = new CodeForDelegateItemII();
      del.WithSystem = WithSystem;
      del.ByEntity = ByEntity;
      del.AgainstTile = AgainstTile;
      bool useAlternateFireMode = Game.Instance.ActiveKeyBinds[(int)InputLayer.Ingame_WeaponAdjustments] !=
                                 InputSource.None;
      if ( useAlternateFireMode )
        del.abilityTypeThatWouldResult = AbilityType.DirectAttackOrderFromPlayer_GroundShot;
      else
        del.abilityTypeThatWouldResult = AbilityType.DirectAttackOrderFromPlayer_DirectShot;
      del.usingAlternateFireMode = Game.Instance.ActiveKeyBinds[(int)InputLayer.Ingame_HoldSecondaryAlt_Special
      ] != InputSource.None;

      // Before sending, tests whether the local exo's own tile would be caught by the shot's area;
      // if it would, the player must confirm first, otherwise the order is queued at once.
      bool wouldHitOurOwnTeamLol = false;
      GameEntity localExo = World.Instance.GetLocalExoEntity();
      if ( localExo != null ) {
        AIMutableGameEntityData localExoDetails = localExo.GetMutable();
        if ( localExoDetails.CurrentMapTile != null ) {
          if ( localExoDetails.CurrentMapTile.GetWouldBeHitByAOEShot_OfficialOnly(
                  del.ByEntity, del.WithSystem, useAlternateFireMode, del.usingAlternateFireMode ) )
            wouldHitOurOwnTeamLol = true;
        }
      }

      if ( wouldHitOurOwnTeamLol ) {
        ConfirmPopup.Instance.Show( Language.Current.GetValue( "WouldHitSelf_ConfirmHeader" ),
                                    Language.Current.GetValue( "WouldHitSelf_ConfirmBody" ),
                                    postConfirmAction ?? new ZenmevelButtonClickDelegate( del.DoConfirm_PostShown ) );
      } else {
        Helper_DoPostConfirmAttackOrderLogic( del.WithSystem, del.ByEntity, del.AgainstTile,
                                             del.abilityTypeThatWouldResult, del.usingAlternateFireMode );
      }
    }
  }

  /// <summary>
  /// Holds the attack arguments so the confirm popup's click can queue the same order later through
  /// Helper_DoPostConfirmAttackOrderLogic.
  /// </summary>
  private class CodeForDelegateItemII {
    public EntitySystem WithSystem;
    public GameEntity ByEntity;
    public WorldMapTile AgainstTile;
    public AbilityType abilityTypeThatWouldResult;
    public bool usingAlternateFireMode;

    public void DoConfirm_PostShown( bool WasRightClick ) {
      Helper_DoPostConfirmAttackOrderLogic( this.WithSystem, this.ByEntity, this.AgainstTile,
                                           this.abilityTypeThatWouldResult, this.usingAlternateFireMode );
    }
  }

  /// <summary>
  /// Confirm target for a hack. The entity is resolved by ID at click time, and a missing entity or
  /// tile is reported as a fatal error instead of queuing anything.
  /// </summary>
  private class CodeForDelegateItemRI {
    public int entityIDForDelegate;
    public WorldMapTile tileForDelegate;

    public void DoConfirmClick( bool WasRightClick ) {
      GameEntity entityForDelegate = World.Instance.GetEntityByID( this.entityIDForDelegate );
      if ( entityForDelegate == null || this.tileForDelegate == null ) {
        Game.Instance.AddFatalError( new Exception( "One of these was null..." ) );
        return;
      }

      //if they made it here, we are actually hacking the thing
      ActionReplay newReplay = ActionReplay.Create_Attack( AbilityType.DirectHackOrderFromPlayer, entityForDelegate,
                                                          this.tileForDelegate,
                                                          599 );
      if ( !newReplay.IsValidToExecute() ) {
        //this would be a bad thing to happen here, it means that the checks didn't work correctly above
        return;
      }
      // Queued the same way as a local move: marked as a direct order and added to the account's
      // server-only queue.
      newReplay.IsFromDirectOrder = true;
      Instance.LocalPlayerAccount
              .QueuedActionReplaysForAccount_ServerOnly_Add( newReplay );
    }
  }

  /// <summary>
  /// Packs the attack into one QueuedAbilityUse: entity ID in IntMagnitude, system ID in
  /// OriginPoint.X, tile ID in TargetPoint.X and alternate fire in RelatedBool. No checks are
  /// repeated here, so when reached through the popup, the checks are the ones made when it was
  /// shown.
  /// </summary>
  private static void Helper_DoPostConfirmAttackOrderLogic( EntitySystem WithSystem, GameEntity ByEntity,
                                                           WorldMapTile AgainstTile,
                                                           AbilityType abilityTypeThatWouldResult,
                                                           bool usingAlternateFireMode ) {
    //in the context of multiplayer, we need to pack up what action the player took, and send that over to the server
    //the server will then figure out the action replay that results, and send it back
    QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( abilityTypeThatWouldResult );
    queuedUse.IntMagnitude = ByEntity.PrimaryKeyID;
    queuedUse.OriginPoint.X = WithSystem.PrimaryKeyID;
    queuedUse.TargetPoint.X = AgainstTile.MapTilePrimaryKeyID;
    queuedUse.RelatedBool = usingAlternateFireMode;
    Instance.QueueAbilityUse( queuedUse );
  }

  /// <summary>
  /// Queues a wait for the selected entity, carrying only its ID; nothing is queued without a
  /// selection or when player actions are disallowed.
  /// </summary>
  public static void Helper_DoActualLocalWaitLogic() {
    GameEntity selectedEntity = World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID, false );
    if ( selectedEntity == null )
      return;
    if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
      return;
    //in the context of multiplayer, we need to pack up what action the player took, and send that over to the server
    //the server will then figure out the action replay that results, and send it back
    QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( AbilityType.WaitOrderFromPlayer );
    queuedUse.IntMagnitude = selectedEntity.PrimaryKeyID;
    Instance.QueueAbilityUse( queuedUse );
  }

  /// <summary>
  /// Same shape as the wait order, with the Whistle ability.
  /// </summary>
  public static void Helper_DoActualLocalWhistleLogic() {
    GameEntity selectedEntity = World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID, false );
    if ( selectedEntity == null )
      return;
    if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
      return;
    //in the context of multiplayer, we need to pack up what action the player took, and send that over to the server
    //the server will then figure out the action replay that results, and send it back
    QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( AbilityType.Whistle );
    queuedUse.IntMagnitude = selectedEntity.PrimaryKeyID;
    Instance.QueueAbilityUse( queuedUse );
  }

  /// <summary>
  /// Queues a second-bar ability for the selected entity. Abilities that target the tile in front
  /// take that tile from the entity's facing and send its ID in TargetPoint.X; the rest send only
  /// the entity ID.
  /// </summary>
  public static void Helper_DoActualLocalSecondBarAbilityLogic( AbilityType Ability ) {
    if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
      return;

    GameEntity localSelectedEntity = World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID );
    if ( localSelectedEntity == null )
      return;
    AIMutableGameEntityData exodetails = localSelectedEntity.GetMutable();
    AbilityTypeData abilityTypeData = AbilityTypeData.Lookup[(int)( Ability )];

    // -1 means no target tile, and TargetPoint is then left as created.
    int magnitudeToUse = -1;
    if ( abilityTypeData.TargetsTileDirectlyInFrontOfUser ) {
      //determine the direction
      FourDirection localDirection =
        GetFourDirectionOfLastOfficialAction( localSelectedEntity, false );
      // The strict facing lookup is used, so off-cardinal facings such as 40° give Length, leave
      // no target tile and produce the warning below.
      WorldMapTile targetTile = null;
      if ( localDirection != FourDirection.Length &&
          exodetails.CurrentMapTile != null ) {
        targetTile = exodetails.CurrentMapTile
                              .GetNeighborByDirection( localDirection );
      }

      // Fails with a light-red message naming the ability when there is no tile ahead, or when
      // open terrain is required and the tile ahead is not open.
      if ( targetTile == null ||
          ( !targetTile.MutableOfficial.TypeData.IsOpenTerrain &&
            abilityTypeData.RequiresOpenTerrainIfTargetingDirectlyInFront ) ) {
        ZenmevelGUIManager.Instance.AddLocalMessage(
            String.Format( Language.Current.GetValue( "UnableToUseTargetOnTileInFrontOfExoAbility" ),
                          abilityTypeData.Name ), ColorMath.LightRed );
        return;
      } else {
        // Hacking never queues its own ability use here; it goes through the hack check, which may
        // open the confirm popup or show the cost warning.
        if ( Ability == AbilityType.DoHacking ) {
          //this checks for a potential door... note that it may not be one, and has checks in for not being one
          Helper_CheckForHackAction( localSelectedEntity, targetTile );
          return; //we still want to do this here instead of the bottom, per above
        }

        //hey, that works
        magnitudeToUse = targetTile.MapTilePrimaryKeyID;
      }
    }

    //in the context of multiplayer, we need to pack up what action the player took, and send that over to the server
    //the server will then figure out the action replay that results, and send it back
    QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( Ability );
    queuedUse.IntMagnitude = localSelectedEntity.PrimaryKeyID;
    if ( magnitudeToUse != -1 )
      queuedUse.TargetPoint.X = magnitudeToUse;
    Instance.QueueAbilityUse( queuedUse );
  }

  /// <summary>
  /// Maps facing degrees to a direction. 0–30 and 330–360 give North, 60–120 East, 150–210 South
  /// and 240–300 West. The slices around each diagonal give the nearer cardinal only when
  /// AlwaysReturnACardinal is true, and Length otherwise. Example: 40° gives North or Length, 50°
  /// East or Length, 100° East; values above 360 give Length.
  /// </summary>
  private static FourDirection GetFourDirectionOfLastOfficialAction( GameEntity Entity, bool AlwaysReturnACardinal ) {
    FourDirection direction = FourDirection.Length;
    if ( Entity.FacingDegreesOfLastOfficialAction >= 0f && Entity.FacingDegreesOfLastOfficialAction <= 30f )
      direction = FourDirection.North;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 45f )
      direction = AlwaysReturnACardinal ? FourDirection.North : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 60f )
      direction = AlwaysReturnACardinal ? FourDirection.East : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction <= 120f )
      direction = FourDirection.East;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 135f )
      direction = AlwaysReturnACardinal ? FourDirection.East : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 150f )
      direction = AlwaysReturnACardinal ? FourDirection.South : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction <= 210f )
      direction = FourDirection.South;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 225f )
      direction = AlwaysReturnACardinal ? FourDirection.South : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 240f )
      direction = AlwaysReturnACardinal ? FourDirection.West : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction <= 300f )
      direction = FourDirection.West;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 315f )
      direction = AlwaysReturnACardinal ? FourDirection.West : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction < 330f )
      direction = AlwaysReturnACardinal ? FourDirection.North : FourDirection.Length;
    else if ( Entity.FacingDegreesOfLastOfficialAction >= 330f && Entity.FacingDegreesOfLastOfficialAction <= 360f )
      direction = FourDirection.North;
    return direction;
  }

  //the idea behind these two methods is to figure out if another window should consume the key press first,
  //such as closing the password screen box without also issuing a command to your exo, for instance
  private bool CheckForEndingTextInterjection() {
    //once the game is in progress!
    if ( Game.Instance.RunStatus == RunStatus.GameStart )
      return false;

    if ( Game.Instance.LocalPlayerAccount == null )
      return false;

    return false;
  }

  private bool CheckForAdvancingTextInterjection( bool CanActuallyAdvance ) {
    //once the game is in progress!
    if ( Game.Instance.RunStatus == RunStatus.GameStart )
      return false;

    return false;
  }

  /// <summary>
  /// Queues StartSwitchToExo from the current entity to the target pod, unless that pod already has
  /// an entity in the mission; the pod ID goes in TargetPoint.X and the starting entity ID in
  /// IntMagnitude.
  /// </summary>
  public static void Helper_DoSwitchToExo( ExoPod exoPod ) {
    if ( Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
      return;

    if ( World.Instance.GetEntityInMissionByExoPodID( exoPod.PrimaryKeyID ) != null )
      return; //already handled!  no swapping to an exo that's already in mission

    int startEntityID = World.Instance.LocalSelectedEntityID;
    // With nothing selected, the first pod in list order that has no off-map incarnation and has
    // an entity in the mission supplies the start; if none does, -1 is sent.
    if ( startEntityID == -1 ) {
      //we need to figure out one to use, down here
      for ( int i = 0; i < World.Instance.AllExoPods.Count; i++ ) {
        ExoPod possibleStartingExo = World.Instance.AllExoPods[i];
        if ( possibleStartingExo.CurrentMissionIncarnationNotOnTheMap != null )
          continue; //this one can't be used to start
        GameEntity inMission =
          World.Instance.GetEntityInMissionByExoPodID( possibleStartingExo.PrimaryKeyID );
        if ( inMission == null )
          continue;
        else {
          startEntityID = inMission.PrimaryKeyID;
          break;
        }
      }
    }

    QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( AbilityType.StartSwitchToExo );
    queuedUse.IntMagnitude = startEntityID;
    queuedUse.TargetPoint.X = exoPod.PrimaryKeyID;
    Instance.QueueAbilityUse( queuedUse );
  }
}
