/*
 * Builds one descriptor for each ability type, held in a static table indexed by the type's
 * integer value. Initialize runs the private constructor once per type. For each type, the
 * constructor records who may request the ability and where it is processed and played back, along
 * with targeting flags. For abilities that are entity systems, it also loads three icon states and
 * the localized name and description. The multiplayer model can be set only once, through a
 * property that asserts when it is set again or set to NotSet, and the constructor asserts when a
 * type ends up unconfigured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Instances come only from Initialize, because the constructor is private. Callers read them
/// through Lookup[(int)type].
/// </summary>
public class AbilityTypeData
{
    public AbilityType Type;

    public GameImage Icon_Selected;
    public GameImage Icon_Unselected;
    public GameImage Icon_Disabled;
    public String Name;
    public String Description;

    /// <summary>
    /// Set to true only for DoHacking, Virus, DeploySentryTurret and DeployMine.
    /// </summary>
    public bool TargetsTileDirectlyInFrontOfUser = false;
    /// <summary>
    /// Matters only when TargetsTileDirectlyInFrontOfUser is true. DoHacking and Virus clear it,
    /// while the turret and the mine keep the default true.
    /// </summary>
    public bool RequiresOpenTerrainIfTargetingDirectlyInFront = true;

    /// <summary>
    /// Starts as NotSet so that the property setter can tell a first assignment from a second one.
    /// Write it only through MultiplayerModelType.
    /// </summary>
    private AbilityMultiplayerModelType multiplayerModelType = AbilityMultiplayerModelType.NotSet;

    /// <summary>
    /// Set to true only for the text interjection abilities. The constructor then checks that the
    /// chosen model processes on the server.
    /// </summary>
    public bool MustBeProcessedByAllClients = false;
    public bool ShouldNotBeSentToRemoteClients = false;

    /// <summary>
    /// Starts empty, and nothing in this class adds to it.
    /// </summary>
    public List<AbilityUseResultType> ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned = new List<AbilityUseResultType>();

    /// <summary>
    /// Sized to AbilityType.Length, so every enum value below Length has a slot once Initialize has
    /// run. Slots stay null until then.
    /// </summary>
    public static AbilityTypeData[] Lookup = new AbilityTypeData[(int)AbilityType.Length];
    private static bool HasInitialized = false;
    public static readonly List<KeyBind> KeyBindsThatCanDirectlyTriggerAbilities = new List<KeyBind>();

    /// <summary>
    /// Works in order: pick the multiplayer model and flags by type, check that a model was chosen,
    /// check the all-clients rule, then load icons and text for entity systems only. Types that are
    /// not entity systems leave the icons, Name and Description null.
    /// </summary>
    private AbilityTypeData(AbilityType Type)
    {
        this.Type = Type;
        bool isEntitySystem = false;
        String entitySystemFileName = this.Type.ToString();

        // Every branch assigns MultiplayerModelType exactly once. A second assignment would trip
        // the setter's assertion.
        switch (this.Type)
        {
            case AbilityType.None:
            case AbilityType.Length:
                MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;
                break;

            // Player orders and world or campaign events. These are not entity systems, so they
            // get no icons or text.
            case AbilityType.SendActionReplays:
            case AbilityType.BlindlyCreateEntityForFactionOnTile:
            case AbilityType.DeclareMissionDefeat:
            case AbilityType.DeclareMissionVictory:
            case AbilityType.SpawnEntityAtRandomLocation:
            case AbilityType.RemoveGameEntityFromAI:
            case AbilityType.DirectMovementOrderFromPlayer:
            case AbilityType.KeyDirectionalMovementOrderFromPlayer_Deprecated:
            case AbilityType.KeySingleTileMovementOrderFromPlayer:
            case AbilityType.WaitOrderFromPlayer:
            case AbilityType.DirectAttackOrderFromPlayer_GroundShot:
            case AbilityType.DirectAttackOrderFromPlayer_DirectShot:
            case AbilityType.DirectHackOrderFromPlayer:
            case AbilityType.StartSwitchToExo:
            case AbilityType.StartMissionAtCityMapNode:
            case AbilityType.DeclareCampaignDefeat:
            case AbilityType.DeclareCampaignVictory:
            case AbilityType.GrantRandomSystemPart:
            case AbilityType.InstallSystemModule:
            case AbilityType.TransformExoIntoEpicVersion:
            case AbilityType.ArchivePart:
            case AbilityType.UnarchivePart:
            case AbilityType.PutItemInLayaway:
            case AbilityType.RemoveItemFromLayaway:
            case AbilityType.PopulateBuyableItem:
            case AbilityType.BuyItem:
            case AbilityType.SellItem:
            case AbilityType.ElapseDays:
                MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
                break;

            // Entity-system abilities. By default the icon file name is the enum name, and some
            // cases replace it below; for example, ToggleStealth loads
            // "EntitySystems/StealthMove".
            case AbilityType.Whistle:
            case AbilityType.ToggleStealth:
            case AbilityType.DoHacking:
            case AbilityType.Virus:
            case AbilityType.SelfDestruct:
            case AbilityType.DeploySentryTurret:
            case AbilityType.DeployMine:
                MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
                isEntitySystem = true;
                // Uses a nested switch because these cases share the outer settings and differ
                // only in file name and targeting flags. Whistle keeps its enum name as the file
                // name.
                switch (this.Type)
                {
                    case AbilityType.ToggleStealth:
                        entitySystemFileName = "StealthMove";
                        break;
                    case AbilityType.DoHacking:
                        entitySystemFileName = "HackTerminal";
                        TargetsTileDirectlyInFrontOfUser = true;
                        RequiresOpenTerrainIfTargetingDirectlyInFront = false;
                        break;
                    case AbilityType.Virus:
                        TargetsTileDirectlyInFrontOfUser = true;
                        RequiresOpenTerrainIfTargetingDirectlyInFront = false;
                        entitySystemFileName = "InfectRobot";
                        break;
                    case AbilityType.SelfDestruct:
                        entitySystemFileName = "SelfDestructDevice";
                        break;
                    case AbilityType.DeploySentryTurret:
                        TargetsTileDirectlyInFrontOfUser = true;
                        entitySystemFileName = "LayPlayerTurret"; 
                        break;
                    case AbilityType.DeployMine:
                        TargetsTileDirectlyInFrontOfUser = true;
                        entitySystemFileName = "LayMine";
                        break;
                }

                break;
                
                
            case AbilityType.ProcessDisconnectionOfPlayer:
            case AbilityType.RenamePlayer:
                MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
                break;

            // These are the only types that set MustBeProcessedByAllClients, and their model
            // passes the check further down.
            case AbilityType.StartTextInterjection:
            case AbilityType.EndTextInterjection:
                MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients;
                MustBeProcessedByAllClients = true;
                break;

            case AbilityType.EchoAdminCommand:
                MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
                break;

            case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
                MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
                break;
            case AbilityType.QuitGame:
            case AbilityType.QuitGameAndExitToOS:
                MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
                break;

            // An unlisted type asserts and returns at once. Its model stays NotSet and it gets no
            // icons, so the checks below do not raise a second warning for it.
            default:
                ZenmevelDebugging.ProcessAssertionFailure("AbilityTypeData::ctor: no switch case defined for AbilityType '" + Type.ToString() + "'!");
                return; //stop here so we don't get new warnings from the asserts below
        }

        // Catches a case that was reached but never assigned a model.
        if (multiplayerModelType == AbilityMultiplayerModelType.NotSet)
        {
            ZenmevelDebugging.ProcessAssertionFailure("AbilityTypeData::ctor:MultiplayerModelType not set for AbilityType." + Type.ToString());
            return;
        }

        // Only the three models that process on the server are accepted here. Any other model
        // raises an assertion, but the object is still kept.
        if (MustBeProcessedByAllClients)
        {
            switch (multiplayerModelType)
            {
                //these ones are ok in how they are being processed
                case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
                case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
                case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
                    break;
                default:
                    ZenmevelDebugging.ProcessAssertionFailure("AbilityTypeData::ctor: " + Type.ToString() + " has MustBeProcessedByAllClients but multiplayer model is not (prefix)ProcessOnServerEchoToClients.");
                    break;
            }
        }

        // Icons share a base path and differ by suffix. For DoHacking they are
        // "EntitySystems/HackTerminal", "..._Unselected" and "..._Disabled". Text keys use the
        // enum name, as in "AbilityType_DoHacking_Name".
        if (isEntitySystem)
        {
            String fileName = "EntitySystems/" + entitySystemFileName;
			Icon_Selected = Game.Instance.LoadImage(fileName, 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
			Icon_Unselected = Game.Instance.LoadImage(fileName + "_Unselected", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
			Icon_Disabled = Game.Instance.LoadImage(fileName + "_Disabled", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);

			Name = Language.Current.GetValue("AbilityType_" + this.Type.ToString() + "_Name");
			Description = Language.Current.GetValue("AbilityType_" + this.Type.ToString() + "_Desc");
        }

    }

    /// <summary>
    /// Idempotent: HasInitialized makes later calls return at once, so the table is built only
    /// once.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        AbilityTypeData newData;

        // Covers None up to Length - 1, so each of those values gets a descriptor, including None,
        // whose model is NotApplicable.
        for (AbilityType i = AbilityType.None; i < AbilityType.Length; i++)
        {
            newData = new AbilityTypeData(i);
            Lookup[(int)i] = newData;
        }
    }
    public static void PostInitializeAll()
    {
    }

    public void PreloadAllImages()
    {
    }
	public void UnloadAllImages()
    {
    }


    /// <summary>
    /// Write-once property. The constructor is its only writer in this class.
    /// </summary>
    public AbilityMultiplayerModelType MultiplayerModelType
    {
        get
        {
            return multiplayerModelType;
        }
        set
        {
            // The assertions report the problem but do not stop the write; the value is assigned
            // either way.
            if (multiplayerModelType != AbilityMultiplayerModelType.NotSet)
                ZenmevelDebugging.ProcessAssertionFailure("AbilityTypeData.MultiplayerModelType_set called while multiplayerModelType != AbilityMultiplayerModelType.NotSet!");
            if (value == AbilityMultiplayerModelType.NotSet)
                ZenmevelDebugging.ProcessAssertionFailure("AbilityTypeData.MultiplayerModelType_set called with value == AbilityMultiplayerModelType.NotSet!");

            multiplayerModelType = value;
        }
    }
}
