public enum AOEType
{
	None,
	Radial,
	Line,
	Diagonal,
	Conical,
    Ring
}
public enum AbilityUseResultType
{
    Unknown,
	Success,
	ExceptionOccurredDoNotEchoUnderAnyCircumstances,
	/// <summary>
	/// Only the client returns this, for an ability that cannot run yet but may run after something
	/// else has happened.
	/// </summary>
	DeferExecution, //this is only used on the client when processing an ability that cannot currently happen, but can actually happen after something has happened
	NotSupposedToFinishExecution,
	UnspecifiedErrorTypeThatShouldBeReplacedWithSomethingReal,
	EntityNotFound,
    EntityAlreadyMoved,
	EntityAlreadyActed,
	EntityCannotPathThere,
	EntityHasNoLineOfSight,
	EntityActionPointsInsufficient,
	EntityHasNoTile,
    EntityCannotEnterTile,
	SecondEntityNotFound,
	SystemNotFound,
	SystemAttackPowerZero,
	SystemAttackRangeZero,
	SystemAmmoInsufficient,
    ModuleNotFound,
    ModuleTooExpensive,
    ExoNotFound,
    ExoAlreadyControlled,
    ExoAlreadyUpgraded,
    ExoNotPowerBalanced,
    SecondExoNotFound,
    ModuleSlotNotFound,
    WorldMapTileNotFound,
    WorldMapTileIsNotDoor,
    WorldMapTileCannotBePlacedThere,
    TrialExceeded,
    CityMapNodeNotFound,
    CityMapNodeHasNoMission,
    CityMapNodeCompleted,
    CiityMapNodeInFog,
    MissionInProgress,
    CampaignOver,
    ProcessLacksDevPermissions,
    PlayerCannotAddActionReplay,
    ActionIsNotValidToExecute,
    StoreIndexInvalid,
    StoreIndexIsOnLayaway
}
/// <summary>
/// AbilityType values are implicit, counted up from None = 0. Inserting or reordering members
/// changes every later value.
/// </summary>
public enum AbilityType : int
{
	None,
    PlayExitCrossChunkEffectFromMainMenu,
    QuitGame,
    QuitGameAndExitToOS,
    ProcessDisconnectionOfPlayer,
    EchoAdminCommand,
    StartTextInterjection,
    EndTextInterjection,    
    SendActionReplays,
    BlindlyCreateEntityForFactionOnTile,
    DeclareMissionDefeat,
    DeclareMissionVictory,
    SpawnEntityAtRandomLocation,
    RemoveGameEntityFromAI,
    RenamePlayer,
    DirectMovementOrderFromPlayer,
    /// <summary>
    /// This deprecated member stays so that every later value keeps its number.
    /// </summary>
    KeyDirectionalMovementOrderFromPlayer_Deprecated,
    KeySingleTileMovementOrderFromPlayer,
    WaitOrderFromPlayer,
    DirectAttackOrderFromPlayer_GroundShot,
    DirectAttackOrderFromPlayer_DirectShot,
    DirectHackOrderFromPlayer,
    StartSwitchToExo,
    StartMissionAtCityMapNode,
    DeclareCampaignDefeat,
    DeclareCampaignVictory,
    GrantRandomSystemPart,
    InstallSystemModule,
    TransformExoIntoEpicVersion,
    ArchivePart,
    UnarchivePart,
    Whistle,
    ToggleStealth,
    PutItemInLayaway,
    RemoveItemFromLayaway,
    PopulateBuyableItem,
    BuyItem,
    SellItem,
    DoHacking,
    Virus,
    SelfDestruct,
    DeploySentryTurret,
    DeployMine,
    ElapseDays,
    /// <summary>
    /// Length is one past the last real ability, so it can size arrays indexed by AbilityType.
    /// </summary>
    Length
}
///<summary>The multiplayer model for an ability that lasts longer than one frame.  Do not change the numbers here, they need to coincide with previously-checked-in-values.</summary>
public enum AbilityMultiplayerModelType : int
{
    ///<summary>If this index comes up for some reason in an AbilityObject, we have a problem!</summary>
    NotSet,
    ///<summary>Send from server. Won't work for players, so only use with setting MustBeSetByServerProcess to true!  Will play back exactly on the server, and play back the server-defined start time elsewhere.</summary>
    MustBeRequestedByServerProcessOnServerPlaybackOnClients,
    ///<summary>May be used either by the server or clients, to make the call.  Will play back exactly on server, and play back the server-defined start time elsewhere.</summary>
    MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients,
    ///<summary>Send from client. Will play back exactly on the server, and play back the server-defined start time elsewhere.</summary>
    MustBeRequestedByClientProcessOnServerPlaybackOnClients,
    ///<summary>Do some checking before asking the server, and no checking to do whatsoever allow on the server itself.  Useful for the type of AOE calls that the player only wants to do if it's doable -- since the server shouldn't do anything other than copy the results, it shouldn't be doing checks on their behalf. Will play back exactly on the server, and play back the server-defined start time elsewhere.</summary>
    PreprocessOnClientPlaybackOnServerAndRemoteClients,
    ///<summary>Doesn't go to the server at all.  Will play back exactly on whatever process this is created on.</summary>
    ProcessOnClientOnly,
    ///<summary>Either a client or the server could initiate this, and either a client or the server could validate it.  But only one client gets to initiate it.  If it gets initiated by a client, the server then handles the validation.  Will play back exactly on the server, and play back the server-defined start time elsewhere.</summary>
    PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients, //Like a combination of MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients and MustBeRequestedByClientProcessOnServerPlaybackOnClients
    ///<summary>Use only for things with NO start frame or duration!  Will play back exactly on whatever machine this creates it.</summary>
    NotApplicable
}
/// <summary>
/// The values are implicit. Adding new members at the end keeps the existing numbers.
/// </summary>
public enum AchievementBaseType { None, WinMissionWithOnlyExo, WinMissionWithoutUsingStealth, WinMissionWithoutUsingStandardWeapon, WinCampaignWithoutEpicExos, WinCampaignWithOnlyExoType, WinCampaignWithoutTakingHQDamage, WinCampaignWithoutLosingAnyExos, WinCampaign, WinCampaignWithCommander, DoAllAssassinationsInMissionWithPistol, WinHostageMissionWithoutLosingACryopod, Destroy20BotsInOneAction, Destroy50BotsInOneAction, Destroy100BotsInOneAction, WinCampaignOnIronman }
/// <summary>
/// The order gives Bronze 0, Silver 1 and Gold 2.
/// </summary>
public enum AchievementLevel { Bronze, Silver, Gold }
