/*
 * Represents one queued use of an ability, carrying its parameters, a message ID and the sending
 * and target account IDs, and moves it between machines and through execution. The Create
 * factories build instances; locally made uses draw fresh IDs from a shared static counter, while
 * deserialized ones keep the ID read from the wire. SerializeTo and DeserializeFrom write and read
 * the same fields in the same fixed order, so the two must change together. TryExecute runs the
 * ability through Ability.TryExecute according to the process mode and the ability's multiplayer
 * model, then forwards the serialized use to the server or to remote players.
 */
using System;
using System.Collections.Generic;

public class QueuedAbilityUse
{
    public float FloatMagnitude;
    /// <summary>
    /// Shared counter for locally created uses. It starts at 1 and wraps back to 1 in Create, so a
    /// MessageID of -1 marks an ID that was never assigned.
    /// </summary>
    private static int NextMessageID = 1;
    public AbilityTypeData AbilityTypeData = (AbilityTypeData)null;
    /// <summary>
    /// -1 means no sender, as when no local account exists at the time Create runs.
    /// </summary>
    public int SendingPlayerAccountID = -1;
    public int MessageID = -1;
    public int IntMagnitude = 0;
    public ZenmevelPoint OriginPoint = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint TargetPoint = ZenmevelPoint.ZeroZeroPoint;
    public int Magnitude = 0;
    public bool UsingDevDebugOverride = false;
    public int TargetPlayerAccountID = -1;
    public AdminCommandType AdminCommandType = AdminCommandType.None;
    public string StringValueToActOn = "";
    public bool RelatedBool = false;
    /// <summary>
    /// Left null, not empty, when a deserialized use carried no replays.
    /// </summary>
    public List<ActionReplay> ActionReplays = (List<ActionReplay>)null;
    /// <summary>
    /// Null until execution or deserialization supplies one. It is serialized behind a presence
    /// flag.
    /// </summary>
    public AbilityUseResult Result = (AbilityUseResult)null;
    /// <summary>
    /// This field and the four below it are local state only, since SerializeTo writes none of
    /// them.
    /// </summary>
    public bool hasTriggeredFadeOut = false;
    /// <summary>
    /// Selects the branch in TryExecute: true takes the received-use path, false the locally
    /// originated path.
    /// </summary>
    public bool HasAlreadyBeenProcessed = false;
    /// <summary>
    /// Host relaying passes this connection index as the one to leave out. It defaults to -1.
    /// </summary>
    public int CameFromMultiplayerClientConnectionIndex = -1;
    public float SecondsSinceSentToTheServer = 0.0f;
    public bool IsWaitingOnResponseFromServer = false;

    /// <summary>
    /// Private, so instances come only from the Create factories or DeserializeFrom.
    /// </summary>
    private QueuedAbilityUse()
    {
    }

    public static QueuedAbilityUse Create(AbilityType AbilityType, int MessageID)
    {
        // AbilityTypeData is looked up by the enum's integer value. NextMessageID is not touched,
        // so a caller that supplies an ID, such as deserialization, keeps that value.
        return new QueuedAbilityUse()
        {
            AbilityTypeData = global::AbilityTypeData.Lookup[(int)AbilityType],
            MessageID = MessageID
        };
    }

    public static QueuedAbilityUse Create(AbilityType AbilityType)
    {
        // Takes the current counter value as this use's ID before advancing the counter.
        QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(AbilityType, QueuedAbilityUse.NextMessageID);
        queuedAbilityUse.SendingPlayerAccountID = Game.Instance.LocalPlayerAccount == null ? -1 : Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
        ++QueuedAbilityUse.NextMessageID;
        // Wraps before overflow. Once ID int.MaxValue - 1 is handed out, the counter reaches
        // int.MaxValue and resets to 1, so IDs stay within 1 to int.MaxValue - 1.
        if (QueuedAbilityUse.NextMessageID >= int.MaxValue)
            QueuedAbilityUse.NextMessageID = 1;
        return queuedAbilityUse;
    }

    public void SerializeTo(ZenmevelSerializationBuffer OutputBuffer)
    {
        // The field order here is the wire format that DeserializeFrom reads back one for one.
        // Adding, removing or reordering a field needs the same change there.
        OutputBuffer.AddItem((int)this.AbilityTypeData.Type);
        OutputBuffer.AddItem(this.SendingPlayerAccountID);
        OutputBuffer.AddItem(this.MessageID);
        OutputBuffer.AddItem(this.IntMagnitude);
        OutputBuffer.AddItem(this.OriginPoint.X);
        OutputBuffer.AddItem(this.OriginPoint.Y);
        OutputBuffer.AddItem(this.TargetPoint.X);
        OutputBuffer.AddItem(this.TargetPoint.Y);
        OutputBuffer.AddItem(this.Magnitude);
        OutputBuffer.AddItem(this.RelatedBool);
        OutputBuffer.AddItem(this.FloatMagnitude);
        OutputBuffer.AddItem(this.UsingDevDebugOverride);
        OutputBuffer.AddItem(this.TargetPlayerAccountID);
        OutputBuffer.AddItem((int)this.AdminCommandType);
        // A null list and an empty list both go out as count 0, with no replay data after it.
        if (this.ActionReplays != null && this.ActionReplays.Count > 0)
        {
            OutputBuffer.AddItem(this.ActionReplays.Count);
            for (int index = 0; index < this.ActionReplays.Count; ++index)
                this.ActionReplays[index].SerializeTo(OutputBuffer, true);
        }
        else
            OutputBuffer.AddItem(0);
        OutputBuffer.AddItem(this.StringValueToActOn);
        // Presence flag for Result, so the reader knows whether result data follows.
        OutputBuffer.AddItem(this.Result != null);
        if (this.Result == null)
            return;
        this.Result.SerializeTo(OutputBuffer);
    }

    public static QueuedAbilityUse DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer)
    {
        AbilityType Type = (AbilityType)InputBuffer.ReadInt32();
        int sendingPlayerAccountID = InputBuffer.ReadInt32();
        int MessageID = InputBuffer.ReadInt32();
        // Uses the ID-taking Create, so the local message counter is not advanced and the sender's
        // ID is kept.
        QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Type, MessageID);
        queuedAbilityUse.SendingPlayerAccountID = sendingPlayerAccountID;
        queuedAbilityUse.IntMagnitude = InputBuffer.ReadInt32();
        queuedAbilityUse.OriginPoint.X = InputBuffer.ReadInt32();
        queuedAbilityUse.OriginPoint.Y = InputBuffer.ReadInt32();
        queuedAbilityUse.TargetPoint.X = InputBuffer.ReadInt32();
        queuedAbilityUse.TargetPoint.Y = InputBuffer.ReadInt32();
        queuedAbilityUse.Magnitude = InputBuffer.ReadInt32();
        queuedAbilityUse.RelatedBool = InputBuffer.ReadBool();
        queuedAbilityUse.FloatMagnitude = InputBuffer.ReadFloat();
        queuedAbilityUse.UsingDevDebugOverride = InputBuffer.ReadBool();
        // A received debug override is honoured only when this game runs in developer mode;
        // otherwise it is cleared.
        if (queuedAbilityUse.UsingDevDebugOverride && !Game.Instance.IsDeveloperMode)
            queuedAbilityUse.UsingDevDebugOverride = false;
        queuedAbilityUse.TargetPlayerAccountID = InputBuffer.ReadInt32();
        queuedAbilityUse.AdminCommandType = (AdminCommandType)InputBuffer.ReadInt32();
        int actionReplayCount = InputBuffer.ReadInt32();
        if (actionReplayCount > 0)
        {
            queuedAbilityUse.ActionReplays = new List<ActionReplay>();
            for (int index = 0; index < actionReplayCount; ++index)
            {
                // Each replay is read against the current world version, and a null return is
                // dropped. The list can therefore be shorter than the count read, and it stays
                // empty rather than null if every read returns null.
                ActionReplay actionReplay = ActionReplay.DeserializeFrom(InputBuffer, Configuration.GetCurrentWorldVersion(), true);
                if (actionReplay != null)
                    queuedAbilityUse.ActionReplays.Add(actionReplay);
            }
        }
        queuedAbilityUse.StringValueToActOn = InputBuffer.ReadString();
        if (InputBuffer.ReadBool())
        {
            // Marks this use as the one being deserialized while its Result is read. A nested call
            // that finds the marker already set throws, and the finally clears the marker even
            // when reading fails.
            if (Game.Instance.IsInAbilityDeserializationOrProcessing != null)
                throw new Exception("AbilityUseResult.DeserializeFrom called from within ability deserialization or processing");
            Game.Instance.IsInAbilityDeserializationOrProcessing = queuedAbilityUse;
            try
            {
                queuedAbilityUse.Result = AbilityUseResult.DeserializeFrom(InputBuffer);
            }
            finally
            {
                Game.Instance.IsInAbilityDeserializationOrProcessing = (QueuedAbilityUse)null;
            }
        }
        return queuedAbilityUse;
    }

    /// <summary>
    /// Returns false only when Ability.TryExecute answers DeferExecution. Every other outcome
    /// returns true, including rejected uses and unpopulated results.
    /// </summary>
    public bool TryExecute()
    {
        // The model and the send rule come from the effective type data rather than the stored
        // AbilityTypeData.
        AbilityTypeData effectiveTypeData = Ability.GetEffectiveTypeData(this.AbilityTypeData.Type);
        AbilityMultiplayerModelType effectiveMultiplayerModelType = Ability.GetEffectiveMultiplayerModelType(this.AbilityTypeData.Type);

        // Received path: the use arrives marked as already processed and is applied here only if
        // the mode and model allow it.
        if (this.HasAlreadyBeenProcessed)
        {
            // A host does not run a received use whose model is client-only or processed on the
            // server. It raises an assertion in developer mode and returns true without executing.
            if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
            {
                switch (effectiveMultiplayerModelType)
                {
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        if (Game.Instance.IsDeveloperMode)
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer but Model==ProcessOnClientOnly! (" + (object)this.AbilityTypeData.Type + ")");
                        return true;

                    case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
                        if (Game.Instance.IsDeveloperMode)
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer, Model==(prefix)ProcessOnServerEchoToClients, but was already processed on client! (" + (object)this.AbilityTypeData.Type + ")");
                        return true;
                }
            }

            // A client likewise refuses a received use whose model is client-only.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            {
                switch (effectiveMultiplayerModelType)
                {
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        if (Game.Instance.IsDeveloperMode)
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerClient and Model==ProcessOnClientOnly but was already processed! (" + (object)this.AbilityTypeData.Type + ")");
                        return true;
                }
            }

            // Only a host creates a Result when none came with the use; a client applies the
            // Result it received.
            if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost && this.Result == null)
                this.Result = AbilityUseResult.CreateNew();

            AbilityUseResultType abilityUseResultType = Ability.TryExecute(this, this.Result);
            if (abilityUseResultType == AbilityUseResultType.DeferExecution)
                return false;
            // Unlike the locally originated path, an unpopulated result here throws instead of
            // asserting.
            if (this.Result.ResultType == AbilityUseResultType.Unknown)
                throw new Exception("QueuedAbilityUse.Execute: SinglePlayer case: Ability.Execute (" + (object)this.AbilityTypeData.Type + ") did not populate this.Result.ResultType!");

            if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
            {
                // After executing, the host serializes the use with its Result and sends it to all
                // players. The originating connection index is passed as the one to exclude,
                // unless the type data forbids sending to remote clients.
                if (!effectiveTypeData.ShouldNotBeSentToRemoteClients)
                {
                    // The temporary buffer is acquired and released in a try/finally, so it is
                    // returned even if serializing or sending throws.
                    ZenmevelSerializationBuffer temporaryBufferWhenAvailable = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        this.SerializeTo(temporaryBufferWhenAvailable);
                        World.Instance.ServerOnlySendToAllPlayersExcept(NetworkMessageType.C_NotifyOfAbilityUse, temporaryBufferWhenAvailable, new int[1] { this.CameFromMultiplayerClientConnectionIndex });
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                }
            }
        }
        else
        {
            // Locally originated path: a fresh Result is created and the ability runs first
            // wherever the mode and model allow, then the use is sent on.
            ZenmevelSerializationBuffer temporaryBufferWhenAvailable;
            switch (Game.Instance.ProcessMode)
            {
                // Host: executes immediately, then sends the serialized use to each account with a
                // live connection (CurrentConnectionIndex >= 0) other than the local account.
                case ProcessMode.SinglePlayerOrMultiplayerHost:
                    this.Result = AbilityUseResult.CreateNew();
                    AbilityUseResultType abilityUseResultType = Ability.TryExecute(this, this.Result);
                    if (abilityUseResultType == AbilityUseResultType.DeferExecution)
                        return false;
                    if (this.Result.ResultType == AbilityUseResultType.Unknown)
                    {
                        if (Game.Instance.IsDeveloperMode)
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.Execute: MultiplayerServer case: Ability.Execute (" + (object)this.AbilityTypeData.Type + ") did not populate this.Result.ResultType!");
                        return true;
                    }
                    // Results flagged as exceptions are never echoed to other players.
                    if (this.Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances)
                        return true;
                    temporaryBufferWhenAvailable = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        this.SerializeTo(temporaryBufferWhenAvailable);
                        for (int index = 0; index < World.Instance.AllPlayerAccounts.Count; ++index)
                        {
                            PlayerAccount allPlayerAccount = World.Instance.AllPlayerAccounts[index];
                            if (allPlayerAccount.CurrentConnectionIndex >= 0 && allPlayerAccount.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                                allPlayerAccount.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_NotifyOfAbilityUse, temporaryBufferWhenAvailable);
                        }
                        break;
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                // Client: the two preprocess models and the client-only model run locally first,
                // with the same result checks as the host. Server-processed models do not execute
                // here.
                case ProcessMode.MultiplayerClient:
                    switch (effectiveMultiplayerModelType)
                    {
                        case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                        case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                            this.Result = AbilityUseResult.CreateNew();
                            AbilityUseResultType abilityUseResultType1 = Ability.TryExecute(this, this.Result);
                            if (abilityUseResultType1 == AbilityUseResultType.DeferExecution)
                                return false;
                            if (this.Result.ResultType == AbilityUseResultType.Unknown)
                            {
                                if (Game.Instance.IsDeveloperMode)
                                    ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.Execute: MultiplayerClient process-on-client-first case: Ability.Execute (" + (object)this.AbilityTypeData.Type + ") did not populate this.Result.ResultType!");
                                return true;
                            }
                            if (this.Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances)
                                return true;
                            break;
                    }

                    // Every model except client-only is sent to the server; client-only uses stay
                    // local.
                    if (effectiveMultiplayerModelType != AbilityMultiplayerModelType.ProcessOnClientOnly)
                    {
                        ZenmevelSerializationBuffer temporaryBufferWhenAvailable1 = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            this.SerializeTo(temporaryBufferWhenAvailable1);
                            // For models the server processes, the local player's own use is
                            // flagged as awaiting the server's response. The preprocess models,
                            // which already ran above, are not flagged.
                            switch (effectiveMultiplayerModelType)
                            {
                                case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                                case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                                    break;
                                default:
                                    if (this.SendingPlayerAccountID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                                    {
                                        this.IsWaitingOnResponseFromServer = true;
                                        break;
                                    }
                                    break;
                            }

                            NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_NotifyOfAbilityUse, temporaryBufferWhenAvailable1.ToString());
                            break;
                        }
                        finally
                        {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }
                    }
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Passes cleanup on to the Result when one exists; a use without a Result has nothing to clean
    /// up.
    /// </summary>
    public void CleanupAfterUse()
    {
        if (this.Result == null)
            return;
        this.Result.CleanupAfterUse();
    }
}
