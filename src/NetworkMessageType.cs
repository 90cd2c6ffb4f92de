/// <summary>
/// Sent on the wire as one byte with explicit values. A value must never change or be reused, and
/// new types must fit within 255.
/// </summary>
public enum NetworkMessageType : byte {
    None = 0,

    /// <summary>
    /// The C_ or S_ prefix marks which side receives the message, per the trailing direction notes
    /// (C is client, S is server).
    /// </summary>
    C_LobbyPlayerNameCheck = 1, //C -> S
    S_LobbyPlayerConnecting = 2, //S -> C
    C_LobbyPlayerNumberAssigned = 3,
    C_LobbyGameIsFull = 4,
    S_LobbyPlayerInit = 5,
    C_LobbyPlayerUpdate = 6,
    S_LobbyPlayerUpdate = 7,
    C_LobbyMapUpdate = 8,
    S_LobbyChatMessage = 9,
    C_LobbyChatMessage = 10, //C -> S
    C_LobbyVersionCheck = 11, //C -> S
    S_LobbyQueryAllPlanetControl = 12,
    C_BeginGameFromLobby = 13,
    C_LobbyPlanetControlChange = 14, //C -> S
    S_PlanetControlChangeRequest = 15,

    /// <summary>
    /// When the client is going through the disconnection process, this sends a final message, which is honored on the host.
    /// </summary>
    C_ForceDisconnect = 16,
    
    C_ReconnectPlayer = 17, //C -> S
    S_RequestFullSync = 18,

    C_ClearEntireGame = 19,
    C_SyncPlanet = 20,
    C_SyncForegroundObjects = 21,
    C_SyncPlayer = 22,
    C_SyncComplete = 23,

    S_RememberPlayerConnection = 24,

    C_TurnTimer = 25,
    S_TurnStarting = 26,
    
    C_LobbyReadinessUpdate = 27, //C -> S
    S_LobbyReadinessUpdate = 28,
    S_ReportPause = 29,

    C_ReportPause = 30, //C -> S
                        
    S_ChatMessage = 31,
    C_ChatMessage = 32, //C -> S

    C_LobbyGameOptionsUpdate = 33, //C -> S

    C_FullSync = 34,

    S_RequestSpeedChange = 35, //S -> C
    /// <summary>
    /// Kept in place so the values around it stay fixed.
    /// </summary>
    C_Unused = 36,
    C_PingResponse = 37,
    C_PreSync = 38,
    /// <summary>
    /// 39 is skipped: no member uses that value.
    /// </summary>
    C_GameBeingGeneratedByHost = 40, //C -> S
    S_LoadProgress = 41, //S -> C
    C_LoadProgress = 42, //C -> S

    C_SyncLegacyJournalEntry = 43,

    C_SyncOptions = 44,

    S_LobbyQueryAllData = 45,

    C_SyncJournalEntry = 46,
    C_SyncGalaxyWideStateVariables = 47,
    /// <summary>
    /// Kept only to hold values 48 and 49.
    /// </summary>
    Unused = 48,
    Unused1 = 49,

    C_SendWorldData = 50,

    S_RequestAbilityUse = 51,
    C_NotifyOfAbilityUse = 52,
    C_NotifyOfNewPlayerAccount = 53,
    C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse = 54,
    C_NotifyOfRefusedLoginDueToVersionMismatch = 55,
    C_NotifyOfRefusedLoginDueToLackOfRoom = 56,
    C_NotifyOfAdminKick = 57,
    C_NotifyOfRefusedLoginDueToBan = 58,
    C_NotifyOfRefusedLoginDueToTrialPlayer = 59,
    C_NotifyOfServerHadFatalError = 60,
    C_ReceiveRequestForCustomerID = 61,
    S_ReceiveCustomerID = 62,
    C_NotifyOfRefusedLoginDueToSameProfileNameAsHost = 63,
    C_NotifyOfAdminKickDueToSomeoneElseConnectingWithSameName = 64,
    /// <summary>
    /// Heartbeat messages exist for both directions.
    /// </summary>
    C_Heartbeat = 65,
    S_Heartbeat = 66,
    S_ReconnectPlayer = 67, //C -> S
    /// <summary>
    /// Another name for S_RequestAbilityUse: a client asks the server to run an ability.
    /// </summary>
    S_NotifyOfAbilityUse = S_RequestAbilityUse,
}
