
/// <summary>
/// Names the bindable input actions, from debug tools and camera panning to exo switching, weapon
/// slots and abilities. Values are implicit and sequential from None = 0 to
/// ShowDetailedTextTooltips = 60, so adding a member mid-list renumbers every action after it.
/// </summary>
public enum KeyBind {
    None,

    TakeScreenshot,
    MarkAllLocalMessagesAsNew,

    Debug,
    DebugNetwork,
    StartStopPerFrameDebugger,
    NextFrameInPerFrameDebugger,

    Ingame_MoveExoLeft,
    Ingame_MoveExoRight,
    Ingame_MoveExoDown,
    Ingame_MoveExoUp,

    HoldToSeeAttackRangesAndGroundFire,
    HoldToSeeEnemyAttackRanges,

    SmoothZoomIn,
    SmoothZoomOut,

    Ingame_MoveViewportLeft_UKB1,
    Ingame_MoveViewportRight_UKB1,
    Ingame_MoveViewportDown_UKB1,
    Ingame_MoveViewportUp_UKB1,

    HoldToPanViaMouse,
    Ingame_ConfirmOrAction2_UKB1,

    CenterOnExo,

    WaitOneTurn,

    OpenMenuSlashCancel,


    OpenChatPopup_UKB3,

    DebugReloadLanguageFiles,

    OpenDebugMenu,
    SwapLeftAndRightMouseButtons,
    DebugDoMemoryProfilingSample,

    Shift,

    SwitchToExo_1_UKB1,
    SwitchToExo_2_UKB1,
    SwitchToExo_3_UKB1,
    SwitchToExo_4_UKB1,
    /// <summary>
    /// Weapon-slot values are not contiguous: slots 1 to 3 are 34 to 36, while slots 4 and 5 are 39
    /// and 40, after two debug actions.
    /// </summary>
    SwitchToRingMenuItem_WeaponSystem1_UKB1,
    SwitchToRingMenuItem_WeaponSystem2_UKB1,
    SwitchToRingMenuItem_WeaponSystem3,

    Debug_RegenerateGameAndMission,

    DebugReloadParticlePatterns,
    SwitchToRingMenuItem_WeaponSystem4,
    SwitchToRingMenuItem_WeaponSystem5,
    Whistle,
    ToggleStealth,
    DoHacking,
    Virus,
    DeploySentryTurret,
    DeployMine,
    SelfDestruct,
    CycleExoForward,
    CycleExoBackward,
    CycleWeaponForward,
    CycleWeaponBackward,
    LayawayModifier,
    HoldToSkipAnimationOfEnemyMoves,
    DebugClearGraphicalEffects,
    Pan_Up,
    Pan_Down,
    Pan_Left,
    Pan_Right,
    Ingame_SpeedUp,
    ShowDetailedTextTooltips,
    
    /// <summary>
    /// Equals 61, the count of actions including None. ShiftModifier is declared after it on
    /// purpose: declared before, Length would take the next implicit value, Shift + 1 = 30.
    /// </summary>
    Length,

    /// <summary>
    /// ShiftModifier is another name for Shift.
    /// </summary>
    ShiftModifier = Shift
}
