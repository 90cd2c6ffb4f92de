/*
 * Runs the game's per-frame non-simulation work and its simulation step. Sound clips are loaded
 * once per filename into InstantSounds and played on the first idle object of a pool. Music,
 * ambient tracks, image streaming and update downloads are advanced in UpdateStreaming, and
 * floating text, debris, effects and queued cross-chunk effects in UpdateNonFixedAnimations.
 * ProcessSimStep handles cutscenes, the play-time limit, reconnect prompts, timed sounds,
 * host-side inactivity disconnects and queued ability uses before the world sim cascade.
 * UpdateDisplay draws a frame after IncrementDrawCycle resets per-frame renderer state.
 * LoadingImageCount from UpdateStreaming and the hasUpdatedCrossChunkEffects flag tie the
 * cross-chunk effect queue to both update paths.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public partial class Game {
    /// <summary>
    /// Forwards to the full overload with true and 200 for the last two arguments.
    /// </summary>
    public bool PlaySound( string Filename, SoundType Type ) {
        return PlaySound( Filename, Type, true, 200 );
    }
    /// <summary>
    /// Same as above, but also defaults the type to GeneralSound, which GetVolume maps to the
    /// effect volume.
    /// </summary>
    public bool PlaySound(string Filename) {
        return PlaySound(Filename, SoundType.GeneralSound, true, 200);
    }
    /// <summary>
    /// Every path returns true, including the early exits and the case where no pool object is free
    /// and the sound is dropped without playing.
    /// </summary>
    public bool PlaySound( string Filename, SoundType Type, bool PlayEvenIfMightAlreadyBePlaying, int MaxMsPerSound ) {
        if ( Filename == "" || GameSettings.DisableSound ) return true;

        // Ensures InstantSounds has an entry for this filename before it is read below, loading
        // the clip on first use.
        InitializeSound( Filename );

        RefPair<AudioClip,DateTime> Sound = InstantSounds[Filename];
        // A null entry is how InitializeSound records a clip it could not find, so a missing sound
        // returns here on every later call without another load attempt.
        if ( Sound == null || Sound.LeftItem == null ) return true;

        GameObject availableObj = GetFirstAvailableSoundObject();
        if ( availableObj != null ) {
            // The play time stamped here is what IsSoundPotentiallyPlaying compares against.
            Sound.RightItem = DateTime.Now;
            availableObj.audio.volume = GetVolume( Type, Filename );
            availableObj.audio.clip = Sound.LeftItem;
            availableObj.audio.Play();
        }

        return true;
    }
    /// <summary>
    /// Tries InstantSounds/ first and then InstantSounds/NonMovement/ under Resources. A miss is
    /// logged, shown as a local message and cached as null, so the message appears once per
    /// filename. A hit is stamped one minute in the past, so IsSoundPotentiallyPlaying reports
    /// false before the first play unless the clip is longer than 60 seconds.
    /// </summary>
    public void InitializeSound( string Filename ) {
        if ( !InstantSounds.ContainsKey( Filename ) ) {
            AudioClip WWWClip = (AudioClip)Resources.Load("InstantSounds/" + Filename);
                    if ( WWWClip == null ) WWWClip = (AudioClip)Resources.Load ("InstantSounds/NonMovement/" + Filename);
                    if ( WWWClip == null ) {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( Language.Current.GetValue("CouldNotFindSound") + " '" + Filename + "'", Verbosity.Silent );
                        ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue("CouldNotFindSound") + " '" + Filename + "'", ColorMath.LightRed );
                        InstantSounds[ Filename ] = null;
                    } else {
                        InstantSounds[Filename] = RefPair<AudioClip,DateTime>.Create( WWWClip, DateTime.Now.AddMinutes( -1.0f ) );
                    }
                
        }
    }
    /// <summary>
    /// Estimates from the last play time rather than asking an audio source. Unknown or failed
    /// filenames report false and are not loaded here.
    /// </summary>
    public bool IsSoundPotentiallyPlaying(string Filename) {
        if ( !InstantSounds.ContainsKey( Filename ) ) return false;

        RefPair<AudioClip,DateTime> Sound = InstantSounds[Filename];
        if ( Sound == null || Sound.LeftItem == null ) return false;

        // A short 200 ms window counts as playing even if the clip is shorter than that.
        if ( DateTime.Now.Subtract( Sound.RightItem ).TotalMilliseconds < 200 ) return true;

        // Example: a 1.5 s clip played 0.8 s ago is still reported as playing, but one played 2 s
        // ago is not.
        if ( DateTime.Now.Subtract( Sound.RightItem ).TotalSeconds < Sound.LeftItem.length ) return true;

        return false;

    }
    /// <summary>
    /// Linear scan of the pool that skips null objects, objects without an audio component and busy
    /// sources. It returns null when every object is in use, and PlaySound then drops the sound.
    /// </summary>
    public static GameObject GetFirstAvailableSoundObject() {
        GameObject currentObj;
        for ( int i = 0; i < Instance.soundObjs.Length; i++ ) {
            currentObj = Instance.soundObjs[i];
            if ( currentObj == null ) {
                //oops, what was this thing doing without being initialized?
                continue;
            } else if ( currentObj.audio == null ) {
                continue;
            } else if ( currentObj.audio.isPlaying ) {
                continue;
            } else {
                return currentObj;
            }
        }
        return null;
    }
    /// <summary>
    /// Picks the settings volume for the type, scales all of them by 0.8 and clamps only at the
    /// top. Example: a voice volume of 1.0 with VoiceLoud gives 1.0 × 1.5 × 0.8 = 1.2, which clamps
    /// to 1.0. A voice volume of 0.5 gives 0.6. Any type not listed throws.
    /// </summary>
    public static float GetVolume( SoundType Type, string Filename ) {
        float result;
        switch( Type ) {
            case SoundType.GeneralSound: result = Instance.GameSettings.EffectiveSoundVolume; break;
            case SoundType.Interface: result = Instance.GameSettings.EffectiveSoundVolume; break;
            case SoundType.Ambience: result = Instance.GameSettings.EffectiveAmbientTrackVolume; break;
            case SoundType.VoiceNormal: result = Instance.GameSettings.EffectiveVoiceTrackVolume; break;
            case SoundType.VoiceLoud: result = Instance.GameSettings.EffectiveVoiceTrackVolume * 1.5f; break;
            default: throw new Exception( "Unknown sound type!" );
        }

        //all sounds slightly quieter
        result *= 0.8f;

        if ( result > 1.0f ) result = 1.0f;

        return result;
    }

    /// <summary>
    /// Destroys the current ambient track before creating the new one, so at most one is held in
    /// currentAmbientTrack.
    /// </summary>
    public void PlayNewAmbientTrack( string PartialFilename ) {
        if ( currentAmbientTrack != null ) {
            currentAmbientTrack.Destroy();
            currentAmbientTrack = null;
        }

        currentAmbientTrack = new GameAmbientTrack( PartialFilename, 1.0f, 1.0f );
    }

    /// <summary>
    /// Clears hasUpdatedCrossChunkEffects first, so UpdateCrossChunkEffects can run once more
    /// during this pass.
    /// </summary>
    public void UpdateNonFixedAnimations() {
        ZenmevelGUIManager.Instance.UpdateNonSim();
        NonWindowFadeDisplayTypeData.UpdateAllNonSim();
        this.hasUpdatedCrossChunkEffects = false;

        if ( Instance.RunStatus == RunStatus.GameStart ) {
            // Pans the main menu image back and forth between plus and minus half the spare width
            // of a 2048-wide image. Example: on a 1280-wide screen, (2048 − 1280) >> 1 = 384, so
            // the offset moves by GameDeltaTime × 0.5 per call, clamps at ±384 and reverses
            // direction there.
            int maxAllowedOffset = (2048 - Game.GetScreenWidth()) >> 1;
            if ( MainMenuImageIsMovingLeft ) {
                MainMenuImageOffset -= Instance.GameDeltaTime * 0.5f;
                if ( MainMenuImageOffset <= -maxAllowedOffset ) {
                    MainMenuImageOffset = -maxAllowedOffset;
                    MainMenuImageIsMovingLeft = false;
                }
            } else {
                MainMenuImageOffset += Instance.GameDeltaTime * 0.5f;
                if ( MainMenuImageOffset >= maxAllowedOffset ) {
                    MainMenuImageOffset = maxAllowedOffset;
                    MainMenuImageIsMovingLeft = true;
                }
            }
        }

        NonSimFloatingText floatText;
        // Items whose UpdateNonSim returns false are removed in place. The i-- keeps the element
        // that shifts into slot i from being skipped. The effect lists below use the same pattern.
        for ( int i = 0; i < NonSimFloatingTexts.Count; i++ ) {
            floatText = NonSimFloatingTexts[i];
            if ( !floatText.UpdateNonSim() ) { NonSimFloatingTexts.RemoveAt( i ); i--; }
        }
        NonSimEffect effect;
        for ( int i = 0; i < NonSimEffectsBackground.Count; i++ ) {
            effect = NonSimEffectsBackground[i];
            if ( !effect.UpdateNonSim() ) { NonSimEffectsBackground.RemoveAt( i ); i--; }
        }
        for ( int i = 0; i < NonSimEffectsPreCentral.Count; i++ ) {
            effect = NonSimEffectsPreCentral[i];
            if ( !effect.UpdateNonSim() ) { NonSimEffectsPreCentral.RemoveAt( i ); i--; }
        }
        for ( int i = 0; i < NonSimEffectsPreForeground.Count; i++ ) {
            effect = NonSimEffectsPreForeground[i];
            if ( !effect.UpdateNonSim() ) { NonSimEffectsPreForeground.RemoveAt( i ); i--; }
        }
        // Debris is removed when its RemainingTimeToLive runs out, not by the return value of its
        // update.
        for ( int i = 0; i < NonSimDebris.Count; i++ ) {
            NonSimLargeDebris LargeDebris = NonSimDebris[i];
            LargeDebris.UpdateNonSim();
            if ( LargeDebris.RemainingTimeToLive <= 0.0f ) { NonSimDebris.RemoveAt( i ); i--; }
        }
        // While the loading window wants to show, only the cross-chunk effect queue advances, and
        // it is held until its head effect is fading out. Entity, world, map-tile and diffuse
        // updates are skipped entirely for that call.
        if ( LoadingWindow.Instance.WouldBeShownIfNotBlocked ) {
            UpdateCrossChunkEffects( true );
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
        } else {
            EntitySystemTypeData.UpdateNonSim();
            World.Instance.ProcessNonSimStepOsOnAllMachines();
            // LoadingImageCount comes from UpdateStreaming. While images are still loading, the
            // head effect is held in the same way as under the loading window.
            if ( LoadingImageCount > 0 ) UpdateCrossChunkEffects( true );
            else UpdateCrossChunkEffects( false );

            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();

            CurrentNonSimCycle++;
            // Wraps the counter to 0 after 200,000,000 so it stays well inside int range.
            if ( CurrentNonSimCycle > 200000000 ) CurrentNonSimCycle = 0;
            WorldMapEntityDiffuse.Update();
            if ( !Instance.GameSettings.ReduceVisualStimulation ) WorldMapCorruptButEnterableDiffuse.Update();
            for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ ) {
                WorldMapTile tile = World.Instance.AllMapTilesInPlay[i];
                tile.UpdateNonSim();
            }  
            GameEntityTypeData.UpdateNonSim();
        }
    }

    public static int GetScreenWidth() {
        return UnityEngine.Screen.width;
    }

    public static int GetScreenHeight() {
        return UnityEngine.Screen.height;
    }

    /// <summary>
    /// Runs at most once between resets of the flag in UpdateNonFixedAnimations. The flag is set
    /// even when the head effect is held back. Only the first queued effect is updated, and it
    /// leaves the queue when its UpdateNonSim returns true, so effects play one after another in
    /// the order they were queued.
    /// </summary>
    public void UpdateCrossChunkEffects( bool MustBeFadingOut ) {
        if ( hasUpdatedCrossChunkEffects ) return;
        hasUpdatedCrossChunkEffects = true;
        CrossChunkEffect.UpdateStaticNonSim();
        if ( QueuedCrossChunkEffects.Count > 0 ) {
            CrossChunkEffect effect = QueuedCrossChunkEffects[0];
            if ( ( MustBeFadingOut || WaitUntilAllAssetsAreLoadedBeforeTryingToDraw ) && !effect.IsFadingOut ) return; //otherwise we can get jerkiness from stuff still being loaded in, and a loading window flashing up in the middle of the loading window
            if ( effect.UpdateNonSim() ) QueuedCrossChunkEffects.RemoveAt( 0 );
        }
    }
    /// <summary>
    /// Makes two passes over the images that are loading. The first counts loads in progress and
    /// high-priority entries. The second starts new loads within the remaining budget and drops
    /// finished or failed images. After that it manages music and ambient tracks (unless UI-less)
    /// and the update-download progress window.
    /// </summary>
    public void UpdateStreaming() {
        int highPriorityStart = 0;
        int highPriorityDone = 0;
        // The budget is the cap minus loads already in progress. For example, with a cap of 4 and
        // 3 images loading, one more may start this call. During a cross-chunk exit the budget is
        // zero.
        int WWWsToStart = MAX_INPROGRESS_WWW;
        if ( Instance.IsCrossChunkEffectExit ) WWWsToStart = 0; //don't load up more stuff while fading in/out
        //first, add up how many are in progress, so we'll know how many to start
        //also, add up how many are in progress with a high priority start
        //and how many are done with a high priority start
        LoadingImageCount = 0;
        // During a cross-chunk exit the whole pass is skipped, so LoadingImageCount stays 0.
        if ( GameImage.LoadingGameImages.Count > 0 && !IsCrossChunkEffectExit ) {
            GameImage Image;
            for ( int i = 0; i < GameImage.LoadingGameImages.Count; i++ ) {
                Image = GameImage.LoadingGameImages[i];
                if ( Image.IsHighPriorityLoad ) highPriorityStart++;
                if ( Image.IsCurrentlyLoading ) {
                    LoadingImageCount++;
                    WWWsToStart--;
                } else {
                    // This counts high-priority images that are not loading at the moment. The
                    // second pass uses it to hold back normal images.
                    if ( Image.IsHighPriorityLoad ) highPriorityDone++;
                }
            }
            //with the counters reset, we now know how many we'll need to start
            for ( int i = 0; i < GameImage.LoadingGameImages.Count; i++ ) {
                Image = GameImage.LoadingGameImages[i];
                // An image that is neither loading nor loaded may start. Loading or already loaded
                // images go to the else branch, which removes them once CheckLoad reports them
                // loaded.
                if ( !Image.IsCurrentlyLoading && !Image.CheckLoad() ) {
                    // Normal images start only after every idle high-priority image has been
                    // started, because each such start decrements highPriorityDone. Example: with
                    // two idle high-priority images, a normal image earlier in the list is passed
                    // over, and normal images after both high-priority ones may start once the
                    // count reaches 0.
                    if ( WWWsToStart > 0 && ( highPriorityDone <= 0 || Image.IsHighPriorityLoad ) ) {
                        if ( Image.StartLoading() ) {
                            WWWsToStart--;
                            LoadingImageCount++;
                            if ( Image.IsHighPriorityLoad ) highPriorityDone--;
                        }
                    }
                } else {
                    if ( Image.CheckLoad() ) {
                        GameImage.LoadingGameImages.RemoveAt( i );
                        i--;
                        continue;
                    }
                }
                // Skipped when the branch above already removed the image, since i would then
                // point at the previous element. Index order here matters when editing.
                if ( Image.FailedToLoad || Image.Data.IsNullFile ) {
                    GameImage.LoadingGameImages.RemoveAt( i );
                    i--;
                }
            }
        }
        // This is the count of high-priority entries seen in the first pass, taken before any
        // removals in the second.
        LoadingHighPriorityItems = highPriorityStart;
        if ( !IsUILess ) {
            #region music selection and setup
            // With music disabled or no lookup table, any current music is destroyed each call.
            if ( GameSettings.DisableMusic || MusicTypeData.Lookup == null ) {
                if ( currentMusic != null ) {
                    currentMusic.Destroy();
                    currentMusic = null;
                }
            } else {
                bool isPaused = false;
                // The music type is chosen in priority order: comic window, start screen, then
                // mission or outside music.
                if ( ComicWindow.Instance.ShouldBeDrawnNextGUIFrame )
                    currentMusicTypeData = MusicTypeData.Lookup[(int)( MusicType.Comic )];
                else if ( RunStatus == RunStatus.GameStart )
                    currentMusicTypeData = MusicTypeData.Lookup[(int)( MusicType.StartScreen )];
                else {
                    if ( World.Instance.GetIsInMission() )
                        currentMusicTypeData = MusicTypeData.Lookup[(int)( MusicType.MissionGeneral )];
                    else
                        currentMusicTypeData = MusicTypeData.Lookup[(int)( MusicType.OutsideGeneral )];
                }
                if ( DateTime.Now < MusicPausedUntil ) isPaused = true;
                if ( currentMusicTypeData != null ) {
                    //fade out and dispose, then the next cycle will restart us in a new song
                    if ( currentMusic != null && ( currentMusic.HasFinishedPlaying || currentMusic.MusicType != currentMusicTypeData.Type ) ) {
                        currentMusic.Destroy();
                        currentMusic = null;
                    }
                    if ( currentMusic == null && currentMusicTypeData.Type != MusicType.None ) {
                        // An empty working playlist is refilled from the full list and shuffled
                        // three times. Tracks are then taken from the front and removed, so every
                        // track in the full list plays once before any repeats. Example: A, B, C
                        // might shuffle to C, A, B, which play in that order before the next
                        // refill.
                        if ( currentMusicTypeData.MusicListWorking.Count <= 0 ) {
                            currentMusicTypeData.MusicListWorking.AddRange( currentMusicTypeData.MusicListFull );
                            if ( currentMusicTypeData.MusicListWorking.Count > 0 ) {
                                Configuration.Randomize<string>( currentMusicTypeData.MusicListWorking, Configuration.PermanentRandom );
                                Configuration.Randomize<string>( currentMusicTypeData.MusicListWorking, Configuration.PermanentRandom );
                                Configuration.Randomize<string>( currentMusicTypeData.MusicListWorking, Configuration.PermanentRandom );
                            }
                        }
                        if ( currentMusicTypeData.MusicListWorking.Count > 0 ) {
                            string nextFileName = currentMusicTypeData.MusicListWorking[0];
                            currentMusicTypeData.MusicListWorking.RemoveAt( 0 );
                            // The name has already been removed from the working list, so when the
                            // download cap is reached that track is not played in this round.
                            if ( Instance.inProgressWWWCount < Game.MAX_INPROGRESS_WWW )
                                currentMusic = new GameMusic(nextFileName, currentMusicTypeData.Type, FullMaxZoom, 0.005f);
                        }
                    }
                    if ( currentMusic != null ) {
                        // Music plays only when no multi-stage process is running and no pause set
                        // through MusicPausedUntil is in effect. Otherwise it is paused.
                        if ( Instance.CurrentMultiStageProcess == MultiStageProcessType.None && !isPaused )
                            currentMusic.EnsurePlaying();
                        else
                            currentMusic.Pause( FullMaxZoom );
                    }
                }
            }
            #endregion
            #region ambient tracks
            // An ambient track is paused during a multi-stage process and destroyed once it
            // reports completion.
            if ( currentAmbientTrack != null ) {
                if ( Instance.CurrentMultiStageProcess == MultiStageProcessType.None )
                    currentAmbientTrack.EnsurePlaying();
                else
                    currentAmbientTrack.Pause( FullMaxZoom );
                if ( currentAmbientTrack.HasCompleted ) {
                    currentAmbientTrack.Destroy();
                    currentAmbientTrack = null;
                }
            }
            // With sound enabled, the ambient track is only removed on the start screen. The else
            // branch below removes it in all cases when sound is disabled.
            if ( !GameSettings.DisableSound ) {
                //we'll hard-disable ambient tracks on the start screen, because they clashed with the startup video
                if ( Instance.RunStatus == RunStatus.GameStart ) {
                    if ( currentAmbientTrack != null ) {
                        currentAmbientTrack.Destroy();
                        currentAmbientTrack = null;
                    }
                }
            } else
            #endregion
            if ( GameSettings.DisableSound ) {
                if ( currentAmbientTrack != null ) {
                    currentAmbientTrack.Destroy();
                    currentAmbientTrack = null;
                }
            }
        }

        // While updates remain queued or one is downloading, the progress window is shown and the
        // next download is advanced. Once only downloaded updates remain, the window is hidden but
        // StartDownloadingNextUpdate is still called.
        if ( Instance.UpdatesToDownload.Count > 0 || Instance.UpdateWWW != null ) {
            if ( !UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame ) UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = true;
            Instance.StartDownloadingNextUpdate();
        } else if ( Instance.DownloadedUpdates.Count > 0 ) {
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;  //goes away once everything is done downloading
            Instance.StartDownloadingNextUpdate();
        } else {
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;
        }
    }
    public void PingHandling() {
    }
    public void SetRunStatus( RunStatus Status ) {
        RunStatus LastRunStatus = RunStatus;
        RunStatus = Status;
    }
    /// <summary>
    /// Returns true only when it consumes a SkipNextFrame request, and then nothing else runs this
    /// step. Every other path returns false.
    /// </summary>
    public bool ProcessSimStep() {
        if ( World.Instance.SkipNextFrame ) {
            World.Instance.SkipNextFrame = false;
            return true;
        }

        if ( Cutscene.CurrentScene != null ) {
            Cutscene.ProcessSimForCurrentCutscene();
        }

        #region play time limit
        bool PlayerTimeExpired = false;
        // Applies only on a single-player game or host, while running, with a positive limit.
        // Example: with a 30-minute limit and play started 31 minutes ago, the message is shown on
        // every step. PlayerTimeExpired then blocks direct controls below, but the sim keeps
        // running.
        if ( Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost
                && Instance.RunStatus == RunStatus.Running
                && Instance.GameSettings.NumberOfMinutesToAllowPlay > 0
                && World.Instance.StartedPlayingAt < ( DateTime.Now ).AddMinutes( -Instance.GameSettings.NumberOfMinutesToAllowPlay ) ) {
            ZenmevelGUIManager.Instance.StartCentralScreenMessage( Language.Current.GetValue("NumberOfMinutesToAllowPlay_Expired"), 3f );
            PlayerTimeExpired = true;
        }
        #endregion
        #region reconnecting
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient ) {
            // Clients are prompted at most once every 60 seconds, and only while none of the
            // listed menus are open. The time is stamped when the prompt is shown, not when a
            // reconnect is tried.
            if ( DisconnectedFromServer &&
                    ( ( DateTime.Now - LastTriedReconnect ).TotalSeconds > 60.0d )
                        && !SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame
                        && !EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame
                        && !ChatPopup.Instance.ShouldBeDrawnNextGUIFrame
                        && !InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame
                        && !EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame ) {
    
                LastTriedReconnect = DateTime.Now;
                ConfirmPopup.Instance.Show( "", Language.Current.GetValue("Reconnect"),
                    NetworkClientWrapper.Instance.TryReconnect,
                    null );
            }
        }
        #endregion
        #region ambient sounds
        if ( World.Instance.GetIsInMission() ) {
            // In a mission, a countdown in GameDeltaTime units triggers a random one of the twelve
            // listed ambience sounds and then draws a new interval between 10 and 25.
            if ( TimeRemainingUntilNextAmbientSound > 0 ) { TimeRemainingUntilNextAmbientSound -= Instance.GameDeltaTime; }
            else { TimeRemainingUntilNextAmbientSound = Configuration.PermanentRandom.NextFloat( 10, 25 ); Instance.PlayRandomSound( SoundType.Ambience, new string[] { "Ambiance1", "Ambiance2", "Ambiance3", "Ambiance4", "Ambiance5", "Ambiance6", "Ambiance7", "Ambiance8", "Ambiance9", "Ambiance10", "Ambiance11", "Ambiance12" } ); }
        }
        #endregion
        #region queued sound effects
        RefPair<RefPair<string,SoundType>, float> sound;
        // Runs backwards so RemoveAt does not shift entries not yet visited. Each entry pairs a
        // (filename, type) pair with a remaining delay. Example: a delay of 0.25 with a delta of
        // 0.1 goes to 0.15, then 0.05, then −0.05, so the sound plays on the third step.
        for ( int i = QueuedSounds.Count - 1; i >= 0; i-- ) {
            sound = QueuedSounds[i];
            sound.RightItem -= Instance.GameDeltaTime;
            if ( sound.RightItem <= 0 ) {
                PlaySound( sound.LeftItem.LeftItem, sound.LeftItem.RightItem );
                QueuedSounds.RemoveAt( i );
            }
        }
        #endregion
        if ( Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost ) {
            #region disconnect timeouts
            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                // Skips accounts that are not connected and the host's own account, which is
                // matched by username against the local profile name.
                if ( !account.DoNotReferenceOnClient_IsConnected ) continue;
                if ( account.Username == Instance.CurrentLocalPlayerProfile.ProfileName ) continue;
                if ( account.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity() ) {
                    // The pending-use check keeps more than one disconnection use from being
                    // queued for the same account.
                    if ( !Instance.GetAreThereAnyPendingAbilityUsesForEntity( account, new AbilityType[] { AbilityType.ProcessDisconnectionOfPlayer } ) ) {
                        QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.ProcessDisconnectionOfPlayer );
                        use.SendingPlayerAccountID = account.PlayerPrimaryKeyID;
                        Instance.QueueAbilityUse( use );
                    }
                }
            }
            #endregion
        }

        ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();
        // Sim work below runs only while running or paused. Zoom and scroll input are handled only
        // while running.
        if ( RunStatus == RunStatus.Running || RunStatus == RunStatus.Paused ) {
            #region process what used to be real-time updates when running
            if ( RunStatus == RunStatus.Running ) {
                CheckZoom();
                MouseScroll();
            }
            if ( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame )
                ConnectionStatusWindow.Instance.Close( true );
            #endregion

            if ( !World.Instance.GetIsInMission() ) {
                for ( int i = 0; i < World.Instance.AllCityMapNodes.Count; i++ ) {
                    World.Instance.AllCityMapNodes[i].ProcessSim();
                }
                if ( Instance.ProcessMode != ProcessMode.MultiplayerClient ) {
                    // Victory is declared by the host or single player only, and only while no
                    // campaign end has been detected yet.
                    if ( World.Instance.DetectedCampaignEnd == GameEndType.None && World.Instance.GetIsCampaignVictoryConditionSatisfied() )
                        Instance.QueueAbilityUse( QueuedAbilityUse.Create(AbilityType.DeclareCampaignVictory));    
                }
            }

            if ( !PlayerTimeExpired && RunStatus != RunStatus.GameStart ) {
                ProcessChangesFromDirectControls();
            }
            #region actions and sim cascade
            // Order matters here: queued abilities run first, then per-loop cleanup, then the
            // primary sim step and its per-turn handling, then any instant playback, and finally
            // the ongoing action replay.
            HandleQueuedAbilityUses();
            World.Instance.GeneralPerLoopCleanupOnAllMachines();
            World.Instance.ProcessSimStepOnPrimaryMachineOnly();
            World.Instance.HandlePrimarySimPerTurnStuff(); //NOTE: This must be after ProcessSimStepOnPrimaryMachineOnly, not before it
            if ( World.Instance.InstantlyPlaybackNext ) {
                World.Instance.InstantlyPlaybackNext = false;
                World.Instance.InstantlyPlaybackAnyOutstandingActions_DontCallFromGUI();
            }
            World.Instance.ContinuePlayBackOfCurrentActionReplayEntity();
            if ( World.Instance.PlaybackActionReplayPauseTimeAtEnd > 0f ) World.Instance.PlaybackActionReplayPauseTimeAtEnd = 0f;
            #endregion
        }
        return false;
    }
    /// <summary>
    /// Tries each queued ability in order. Successful ones are cleaned up and removed, while
    /// failures stay queued for later steps. The counter counts attempts, not successes.
    /// IsInAbilityDeserializationOrProcessing points at the ability being executed and is cleared
    /// in finally blocks, so it is null again even if TryExecute throws. The exception still ends
    /// the loop for this step.
    /// </summary>
    public void HandleQueuedAbilityUses() {
        int i;
        QueuedAbilityUse ability;
        try {
            Instance.NumberOfQueuedAbilityUsesProcessedThisStep = 0;
            for ( i = 0; i < queuedAbilityUses.Count; i++ ) {
                Instance.NumberOfQueuedAbilityUsesProcessedThisStep++;
                ability = queuedAbilityUses[i];
                Instance.IsInAbilityDeserializationOrProcessing = ability;
                try {
                    if ( ability.TryExecute() ) {
                        ability.CleanupAfterUse();
                        queuedAbilityUses.RemoveAt( i ); i--;
                        // On a client, the local player's own abilities that still await a server
                        // reply are tracked after removal so they can be aged below.
                        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient 
                                && ability.SendingPlayerAccountID == Instance.LocalPlayerAccount.PlayerPrimaryKeyID 
                                && ability.IsWaitingOnResponseFromServer )
                            queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Add( ability );
                    }
                } finally {
                    Instance.IsInAbilityDeserializationOrProcessing = null;
                }
            }
        } finally {
            Instance.IsInAbilityDeserializationOrProcessing = null;
        }
        // Tracked abilities age by GameDeltaTime and are dropped once the reply has arrived or
        // after 60 seconds.
        for ( i = 0; i < queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ ) {
            ability = queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i];
            ability.SecondsSinceSentToTheServer += Instance.GameDeltaTime;
            if ( !ability.IsWaitingOnResponseFromServer || ability.SecondsSinceSentToTheServer >= 60f ) {
                queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( i ); i--;
            }
        }
    }
    /// <summary>
    /// Linear search comparing with ZenmevelPoint's == operator against each logged point.
    /// </summary>
    public bool NonSimPointsLoggedRecentlyContains( ZenmevelPoint Point ) {
        for ( int i = 0; i < NonSimPointsLoggedRecently.Count; i++ ) {
            if ( NonSimPointsLoggedRecently[i].LeftItem == Point ) return true;
        }
        return false;
    }
    /// <summary>
    /// Does nothing while the game HUD is hidden. To keep texts from overlapping, Y is decreased by
    /// 15 / zoom, rounded, until the point is not among the recently logged points. Example: at
    /// zoom 1 each step is 15, at zoom 2 it is 8, and at zoom 0.5 it is 30. The final point is then
    /// logged.
    /// </summary>
    public void AddNonSimFloatingText( string Text, ZenmevelPoint LocationCenter, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, Color Color, DrawLayer Layer, DrawIn DrawIn ) {
        if ( !Instance.ShowGameHUD ) return;

        while ( NonSimPointsLoggedRecentlyContains( LocationCenter ) ) LocationCenter.Y -= Mathf.RoundToInt( 15f / zoom );
        NonSimPointsLoggedRecently.Add( RefPair<ZenmevelPoint,DateTime>.Create( LocationCenter, DateTime.Now ) );

        NonSimFloatingText item = NonSimFloatingText.Create( Text, FontType, CharacterSize, MovementSpeedY, TimeToLive, Layer );
        item.DrawIn = DrawIn;
        item.LocationCenter = LocationCenter.ToVector2();
        item.Color = Color;
        NonSimFloatingTexts.Add( item );
    }
    /// <summary>
    /// Returns the same instance so callers can chain its setup calls, as the debris helpers below
    /// do.
    /// </summary>
    public NonSimLargeDebris AddNonSimLargeDebris( NonSimLargeDebris LargeDebris ) {
        NonSimDebris.Add( LargeDebris );
        return LargeDebris;
    }
    /// <summary>
    /// The flags are checked in priority order: SlowlyRise, then ShouldJustFadeOut, then
    /// DoGiantSmite, then the default fly-off. The random sign sends the fly-off variants left or
    /// right.
    /// </summary>
    public void DoStandardDebrisDrop( ZenmevelPoint LocationCenter, IGameImage Img, bool SlowlyRise, bool ShouldJustFadeOut, bool DoGiantSmite, float RotationDegrees ) {
        int positiveNegativeModifier = Configuration.PermanentRandom.NextBool() ? 1 : -1;
        if ( SlowlyRise )
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 0f, 2.0f, 0f, 999f ) )
                .SetToRiseSlowly( 100, 50 );
        else if ( ShouldJustFadeOut )
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 0f, 2.0f, 0f, 999f ) );
        else if ( DoGiantSmite )
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 300, 1f, 0f, 999f ) )
                .SetToFlyOffInAnUpwardsDirection( MIN_WIDTH * positiveNegativeModifier, 1600 * positiveNegativeModifier );
        else
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 200f, 0f, 0f, .5f ) )
                .SetToFlyOffInAnUpwardsDirection( MIN_HEIGHT * positiveNegativeModifier, 1200 * positiveNegativeModifier );
    }
    /// <summary>
    /// Spawns two debris pieces from the same image. One draws the left half (offset 0) and one the
    /// right half (offset SpriteHalfWidth), with opposite directions passed to
    /// SetToFlyOffInAnUpwardsHalfDirection. The giant-smite variant passes 300 and 20f where the
    /// normal one passes 200 and 10f.
    /// </summary>
    public void DoStandardDebrisDropSplitInHalf(ZenmevelPoint LocationCenter, IGameImage Img, bool DoGiantSmite, float RotationDegrees ) {
        if ( DoGiantSmite ) {
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 20f, 1.5f, 0f, 999f ) )
                .SetToFlyOffInAnUpwardsHalfDirection(300, 300, true)
                .SetWhiteness(1, 3)
                .ForceXOffsetAndWidth(0, Img.SpriteHalfWidth);
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 20f, 1.5f, 0f, 999f ) )
                .SetToFlyOffInAnUpwardsHalfDirection(300, 300, false)
                .SetWhiteness(1, 3)
                .ForceXOffsetAndWidth(Img.SpriteHalfWidth, Img.SpriteHalfWidth);
        } else {
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 10f, 1.5f, 0f, 999f ) )
                .SetToFlyOffInAnUpwardsHalfDirection( 200, 200, true )
                .SetWhiteness( 1, 3 )
                .ForceXOffsetAndWidth( 0, Img.SpriteHalfWidth );
            Instance.AddNonSimLargeDebris( new NonSimLargeDebris( Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 10f, 1.5f, 0f, 999f ) )
                .SetToFlyOffInAnUpwardsHalfDirection( 200, 200, false )
                .SetWhiteness( 1, 3 )
                .ForceXOffsetAndWidth( Img.SpriteHalfWidth, Img.SpriteHalfWidth );
        }
    }
    /// <summary>
    /// For every texture data that has a root texture, unloads each image using it.
    /// GameImage.IsCurrentlyForcingUnloadOfEverything is held true for the loop and set back to
    /// false afterwards.
    /// </summary>
    public void UnloadAllTextures() {
        GameImage.IsCurrentlyForcingUnloadOfEverything = true;
        GameImage.TextureData textureData;
        for ( int i = 0; i < GameImage.AllGameImageTextureDatas.Count; i++ ) {
            textureData = GameImage.AllGameImageTextureDatas[i];
            if ( !textureData.HasRootTexture ) continue;
            for ( int j = 0; j < textureData.ImagesUsingThis.Count; j++ )
                textureData.ImagesUsingThis[j].UnloadTexture();
        }
        GameImage.IsCurrentlyForcingUnloadOfEverything = false;
    }
    /// <summary>
    /// Skipped entirely when UI-less. Per-frame state is reset before DrawGame. The three renderer
    /// flags are returned to false before debug text, version text and GUI drawing.
    /// DelayedRenderer.SortToOptimize runs last, after every line batch and the GUI have been
    /// registered.
    /// </summary>
    public void UpdateDisplay( bool IsFullVisualUpdate ) {
        if ( IsUILess ) return;

        IncrementDrawCycle();
        CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
        NonWindowFadeDisplayTypeData.IncrementDrawCycle();
        DrawGame();
        renderer.BaseUseDiffuseAlternative = false;
        renderer.UseDiffuseOffset = false;
        renderer.UseMiddlingLightingModel = false;
        DrawDebugText();


        #region version text
        // Version text is built fresh each frame, only on the start screen or in the escape menu,
        // and only with no cutscene running.
        if ( ( Instance.RunStatus == RunStatus.GameStart || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame ) 
                && Cutscene.CurrentScene == null ) {
            versionMessageBufferTop.Add( Language.Start_version ).Add( ' ' ).Add( GameVersionString );
            if ( Instance.IsDeveloperMode ) versionMessageBufferTop.Add( "  [#f0e938]DEV MODE[#ffffff]" );
            if ( !Instance.hasFinishedInitializingGUI ) versionMessageBufferTop.Add( " GUI INIT..." );
            if ( NetworkServerWrapper.Instance.IsServerRunning )
                versionMessageBufferTop.Add( " (" ).Add( Language.Start_server ).Add( ' ' ).Add( Instance.GameSettings.NetworkPort ).Add( ')' );
            if ( NetworkClientWrapper.Instance.IsClientRunning )
                versionMessageBufferTop.Add( " (" ).Add( Language.Start_client ).Add( ' ' ).Add( NetworkClientWrapper.Instance.LastPort ).Add( ')' );

            if ( Instance.IsTrialModeEffective )
                versionMessageBufferBottom.Add( Language.Start_trial );

            if ( IS_STEAM_VERSION || Steamworks.IsRunning ) {
                // The Steam line always starts with a newline. If trial text is already present,
                // an extra newline puts a blank line between the two.
                if ( versionMessageBufferBottom.GetLength() > 0 ) versionMessageBufferBottom.Add( '\n' );
                versionMessageBufferBottom.Add( '\n' ).Add( Language.Start_Steam ).Add( " (" ).Add( Steamworks.PersonaName ).Add( ')' );
            }

            renderer.DrawSpriteText( versionMessageBufferTop.GetStringAndResetForNextUpdate(), 2, 2, 14, ColorMath.White, BitmapFontType.SpaceExplorerBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff );
            if ( Instance.CurrentMultiStageProcess == MultiStageProcessType.None ) {
                renderer.DrawSpriteText( versionMessageBufferBottom.GetStringAndResetForNextUpdate(), 2, 24, 13, ColorMath.White, BitmapFontType.SpaceExplorerBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff );
            }
        }
        #endregion


        if ( ZenmevelVectorLineBatch.lineBatches != null ) {
            ZenmevelVectorLineBatch lineBatch;
            for ( int i = 0; i < ZenmevelVectorLineBatch.lineBatches.Count; i++ ) {
                lineBatch = ZenmevelVectorLineBatch.lineBatches[i];
                DelayedRenderer.RegisterLineBatchForDrawingInLayer( lineBatch.DrawLayer, lineBatch );
            }
        }

        ZenmevelGUIManager.Instance.Render( renderer );

        DelayedRenderer.SortToOptimize();
    }
    /// <summary>
    /// Wraps the draw counter to 0 after 200,000 and resets the delayed-renderer usage and the
    /// renderer before each frame is drawn.
    /// </summary>
    public void IncrementDrawCycle() {
        drawCycleNonSim++;
        if ( drawCycleNonSim > 200000 ) drawCycleNonSim = 0;
        DelayedRenderer.ResetUsage();
        Delayed9PartSprite.ResetUsage();
        ClearDisplay( Color.black );
        renderer.Reset();
    }
    public void ClearDisplay( Color ColorToClearTo ) {
    }
    /// <summary>
    /// Closes any popup already showing before opening this one. A null or empty header is replaced
    /// with the localized general-notice text.
    /// </summary>
    public void ShowExternalPopup( string Header, string Text ) {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ) Popup.Instance.Close( false );
        if ( Header == null || Header == "" ) {
            Header = Language.Current.GetValue("GeneralNotice");
        }
        Popup.Instance.Show( Header, Text, false, OptOutType.None );
    }
    /// <summary>
    /// Unlike ShowExternalPopup, this passes the header through unchanged.
    /// </summary>
    public void ShowInternalPopup( string Header, string Text ) {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ) Popup.Instance.Close( false );
        Popup.Instance.Show( Header, Text, false, OptOutType.None );
    }
    public void ShowOptOutPopup( string Header, string Text, OptOutType OptOutType ) {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ) Popup.Instance.Close( false );
        Popup.Instance.Show( Header, Text, false, OptOutType );
    }

    /// <summary>
    /// Acts only when the size differs from the last one seen. Setting orthographicSize to half the
    /// pixel height makes one world unit one pixel, and centring the camera at (width/2, height/2)
    /// makes the view span 0 to width and 0 to height. Example: at 1920×1080 the size is 540 and
    /// the position is (960, 540, −1). The music and sound objects are moved to the same point.
    /// </summary>
    public void SetOrthographicPerfect() {
        if ( Instance == null || Instance.MainCameraCamera == null ) return;

        if ( LastWidth != ActualWidth || LastHeight != ActualHeight ) {
            LastWidth = ActualWidth;
            LastHeight = ActualHeight;
            Instance.MainCameraCamera.orthographicSize = Instance.MainCameraCamera.pixelHeight / 2.0f;
            Vector3 posToSet = new Vector3( Instance.MainCameraCamera.pixelWidth / 2.0f, Instance.MainCameraCamera.pixelHeight / 2.0f, -1.0f );
            Instance.MainCameraCamera.transform.position = posToSet;
            if ( Instance.musicObj != null ) Instance.musicObj.transform.position = posToSet;
            GameObject currentObj;
            for ( int i = 0; i < Instance.soundObjs.Length; i++ ) {
                currentObj = Instance.soundObjs[i];
                if ( currentObj != null )
                    currentObj.transform.position = posToSet;
            }
            foreach ( GameObject audObj in audioObjects )
                audObj.transform.position = posToSet;

            Vector.SetCamera( true );
        }
    }

    /// <summary>
    /// Effects are appended to the end of the queue, and UpdateCrossChunkEffects processes them
    /// from the front one at a time.
    /// </summary>
    public void AddQueuedCrossChunkEffect( CrossChunkEffect Effect ) {
        QueuedCrossChunkEffects.Add( Effect );
    }
}
