/*
 * Builds one Achievement object per AchievementType by reading the enum member's name, and records
 * when achievements are earned. The constructor splits the name on underscores into a base type,
 * an optional exo-category or commander token, and a trailing difficulty. It then loads the
 * localized name, description and on/off icons using keys built from those parts. Initialize must
 * run first: it fills the static Achievements dictionary and AllAchievements list and builds the
 * display order. Callers report results through the ImmediatelyMarkComplete overloads, which
 * choose matching achievements at or below a difficulty and send each to MarkComplete.
 * MarkComplete records the type, informs Steam and queues the achievement in
 * RecentlyUnlockedAchievements.
 */
using System;
using System.Collections.Generic;

public class Achievement
{
    /// <summary>
    /// Holds the value passed to the constructor, which Initialize also uses as this object's key
    /// in Achievements.
    /// </summary>
    public AchievementType Type = AchievementType.None;
    public AchievementBaseType BaseType = AchievementBaseType.None;   // The type minus anything that specifies its level by the mission or campaign
    /// <summary>
    /// Filled from the language table in the constructor; for types with a parsed difficulty it
    /// ends with that difficulty's short name in parentheses.
    /// </summary>
    public string Name = "";
    public string Description = "";
    public GameImage OnImage = null;
    public GameImage OffImage = null;
    public AchievementLevel Level = AchievementLevel.Bronze;
    public bool IsToBeDisplayed = true;
    /// <summary>
    /// Zero unless the type name starts with EXP, in which case it is the number between EXP and
    /// the first underscore.
    /// </summary>
    public int AssociatedExpansion = 0;
    /// <summary>
    /// False for types whose name starts with Unused. Those still get an entry in the Achievements
    /// dictionary, but Initialize leaves them out of AllAchievements, so the grouped
    /// ImmediatelyMarkComplete overloads never reach them.
    /// </summary>
    public bool IsValid = true;

    // Stuff potentially related to specific general difficulty types or specific commander types

    private GeneralDifficulty RelatedDifficulty = GeneralDifficulty.Easy;
    /// <summary>
    /// Set only for WinCampaignWithCommander types, from the second name token; otherwise it stays
    /// None, which is the value the commander overload compares against.
    /// </summary>
    private CommanderType RelatedCommanderType = CommanderType.None;
    /// <summary>
    /// Holds two chassis types for one exo category and is filled only for the two only-exo base
    /// types; the entity overload matches an achievement when the reported chassis is either of
    /// them.
    /// </summary>
    private readonly List<GameEntityType> RelatedEntityTypes = new List<GameEntityType>();

    /// <summary>
    /// Everything is derived from the enum member's name, so renaming an AchievementType member
    /// changes its base type, qualifiers, language keys and icon paths together.
    /// </summary>
    public Achievement(AchievementType Type)
    {
        this.Type = Type;

        string TypeString = this.Type.ToString();

        // Unused types skip all parsing and loading, so Name and Description stay empty and both
        // images stay null.
        if (TypeString.StartsWith("Unused"))
        {
            IsValid = false;
        }
        else
        {
            // Determine the associated expansion from the type's name string

            if (TypeString.StartsWith("EXP"))
            {
                // For a name such as EXP2_Something, the first token EXP2 becomes 2; if the
                // remainder is not numeric, Convert.ToInt32 throws and nothing here catches it.
                this.AssociatedExpansion = Convert.ToInt32(TypeString.Split('_')[0].Replace("EXP", ""));
            }

            // Check if the achievement is available in this build (different application IDs between trial and full version)

            ExpansionsStatus Campaign01Status = ExpansionsStatus.Available;
            if (this.AssociatedExpansion != 0)
            {
                Campaign01Status = ExpansionsStatus.Available;
            }

            // Break the string into the base type and the qualifiers (if any)

            string[] splitTypeString = TypeString.Split('_');

            try
            {
                // Enum.Parse throws for a first token that is not an AchievementBaseType member;
                // the catch only logs, so BaseType stays None, which no switch case below handles.
                AchievementBaseType BaseType = (AchievementBaseType)Enum.Parse(typeof(AchievementBaseType), splitTypeString[0]);
                this.BaseType = BaseType;
            }
            catch
            {
                ZenmevelDebugging.ZenmevelDebugLog("Warning! Unable to parse base type from AchievementType." + this.Type, Verbosity.Displayed);
            }

            // Determine if there are any qualifiers relating to specific general difficulty types or specific commander types

            bool IdentifierIsADifficultyLevel = false;

            // With a single token there is no qualifier, so RelatedDifficulty keeps its default.
            if (splitTypeString.Length > 1)
            {
                try
                {
                    // Only the last token is tried, so WinCampaignWithOnlyExoType_Assault_Hard
                    // yields Hard, and the category Assault is read further down. If the last
                    // token is not a difficulty, the catch leaves the flag false.
                    GeneralDifficulty Diff = (GeneralDifficulty)Enum.Parse(typeof(GeneralDifficulty), splitTypeString[splitTypeString.Length - 1]);
                    this.RelatedDifficulty = Diff;
                    IdentifierIsADifficultyLevel = true;
                }
                catch
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Warning! Unable to parse related difficulty level from AchievementType." + this.Type, Verbosity.Displayed);
                }
            }
            // These two flags tell the steps below what the second name token holds: an exo
            // category or a commander.
            bool OnlyExoRequiresExoCategorySet = false;
            bool RelatesToSpecificCommanderType = false;

            // Cases with an empty body need no extra parsing beyond the difficulty. Only the
            // only-exo types read a category, and only the commander type reads a commander.
            switch (this.BaseType)
            {
                case AchievementBaseType.WinMissionWithOnlyExo:
                    OnlyExoRequiresExoCategorySet = true;
                    break;
                case AchievementBaseType.WinMissionWithoutUsingStealth:
                    break;
                case AchievementBaseType.WinMissionWithoutUsingStandardWeapon:
                    break;

                case AchievementBaseType.WinCampaignWithoutEpicExos:
                    break;
                case AchievementBaseType.WinCampaignWithOnlyExoType:
                    OnlyExoRequiresExoCategorySet = true;
                    break;
                case AchievementBaseType.WinCampaignWithoutTakingHQDamage:
                    break;
                case AchievementBaseType.WinCampaignWithoutLosingAnyExos:
                    break;
                // WinCampaign and WinCampaignOnIronman clear the flag but keep the parsed
                // RelatedDifficulty. As a result, each difficulty variant uses its own full-name
                // language key with no appended suffix, while the difficulty filter in
                // ImmediatelyMarkComplete still applies to them.
                case AchievementBaseType.WinCampaign:                    
                    IdentifierIsADifficultyLevel = false;
                    break;
                case AchievementBaseType.WinCampaignWithCommander:
                    RelatesToSpecificCommanderType = true;
                    break;

                case AchievementBaseType.DoAllAssassinationsInMissionWithPistol:
                    break;

                case AchievementBaseType.WinHostageMissionWithoutLosingACryopod:
                    break;

                //mini ability stuff that isn't yet done
                case AchievementBaseType.Destroy20BotsInOneAction:
                    break;
                case AchievementBaseType.Destroy50BotsInOneAction:
                    break;
                case AchievementBaseType.Destroy100BotsInOneAction:
                    break;
                case AchievementBaseType.WinCampaignOnIronman:                    
                    IdentifierIsADifficultyLevel = false;
                    break;
            }
            // For WinMissionWithOnlyExo_Siege_Hard, the second token Siege adds the Siege1 and
            // Siege2 chassis. An unrecognized category only logs and leaves the list empty, so the
            // entity overload can never match that achievement.
            if (OnlyExoRequiresExoCategorySet)
            {
                if (splitTypeString.Length > 1)
                {
                    string ExoCategory = splitTypeString[1];

                    if (ExoCategory == "Assault")
                    {
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Assault1);
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Assault2);
                    }
                    else if (ExoCategory == "Siege")
                    {
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Siege1);
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Siege2);
                    }
                    else if (ExoCategory == "Sniper")
                    {
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Sniper1);
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Sniper2);
                    }
                    else if (ExoCategory == "Ninja")
                    {
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Tank1);
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Tank2);
                    }
                    else if (ExoCategory == "Brawler")
                    {
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Brawler1);
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Brawler2);
                    }
                    else if (ExoCategory == "Science")
                    {
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Science1);
                        this.RelatedEntityTypes.Add(GameEntityType.PlayerChassis_Science2);
                    }
                    else
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("Warning! Unable to parse exo category from AchievementType." + this.Type, Verbosity.Displayed);
                    }
                }
            }
            if (RelatesToSpecificCommanderType)
            {
                if (splitTypeString.Length > 1)
                {
                    try
                    {
                        // For WinCampaignWithCommander_Axis_Hard this parses Axis; if parsing
                        // fails, RelatedCommanderType stays None.
                        CommanderType Commander = (CommanderType)Enum.Parse(typeof(CommanderType), splitTypeString[1]);
                        this.RelatedCommanderType = Commander;
                    }
                    catch
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("Warning! Unable to parse related commander type from AchievementType." + this.Type, Verbosity.Displayed);
                    }
                }
            }

            // Load the localized texts and the achievement icons.

            if ( Campaign01Status == ExpansionsStatus.Available || Campaign01Status == ExpansionsStatus.TrialOnly)
            {
                // We need to generate the unique key
                string baseTypeString = TypeString;
                // When a difficulty was parsed, the language key drops the difficulty token and
                // keeps the base type plus any category or commander token. All difficulties of
                // such a type therefore share one text entry. Example:
                // WinCampaignWithCommander_Axis_Hard gives
                // AchievementType_WinCampaignWithCommander_Axis, and Name later gets the Hard
                // display name appended in parentheses.
                if (IdentifierIsADifficultyLevel)
                {
                    baseTypeString = this.BaseType.ToString();
                    if (OnlyExoRequiresExoCategorySet && splitTypeString.Length > 1)
                        baseTypeString += "_" + splitTypeString[1];
                    else if (RelatesToSpecificCommanderType && splitTypeString.Length > 1)
                        baseTypeString += "_" + splitTypeString[1];
                }
                // Without a parsed difficulty the whole type name is used, for example
                // AchievementType_WinCampaign_Hard.
                string TypeStringForLanguage = "AchievementType_" + baseTypeString;

                this.Name = Language.Current.GetValue(TypeStringForLanguage);

                if (IdentifierIsADifficultyLevel)
                {
                    // The difficulty's enum value is used as the index into
                    // GeneralDifficultyData.Lookup.
                    this.Name += " (" + GeneralDifficultyData.Lookup[(int)this.RelatedDifficulty].JustTheName + ")";
                }

                // The description uses the same key with _Desc appended, so one description serves
                // every difficulty of a qualified type.
                this.Description = Language.Current.GetValue(TypeStringForLanguage + "_Desc"); ;
                // Unlike the texts, icons are looked up by the full type name, so each difficulty
                // variant needs its own _On and _Off image.
                this.OnImage = Game.Instance.LoadImage("Achievements/" + TypeString + "_On", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false);
                this.OffImage = Game.Instance.LoadImage("Achievements/" + TypeString + "_Off", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false);
            }
            else
            {
                // Mark the achievement as not to be displayed if it's a campaign one and that campaign isn't available in this build.
                this.Name = TypeString + "*";
                this.IsToBeDisplayed = false;
            }
        }
    }

    /// <summary>
    /// Records this achievement as earned. In effective trial mode it returns immediately, so
    /// nothing is recorded, played or sent.
    /// </summary>
    private void MarkComplete()
    {
        if (Game.Instance.IsTrialModeEffective)
            return;

        // check to see if we've already done this
        bool IsPreviouslyCompleted = Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey(Type);
        // The earlier-completion flag is read before this call so that it reflects the state from
        // before this unlock is recorded.
        StatisticSet.AddAchievement(this.Type);

        // The sound plays on every non-trial call, including calls for an achievement that was
        // already completed.
        Game.Instance.PlaySound("Achievement", SoundType.Interface);

        // Steam is told at most once per type, as tracked in CompletedAchievementsSteam. This step
        // runs before the earlier-completion return, so a type already in the statistics but never
        // sent to Steam is still sent.
        if (Steamworks.IsRunningAchievements)
        {
            if (!Game.Instance.GameSettings.CompletedAchievementsSteam.ContainsKey(this.Type))
            {
                Game.Instance.GameSettings.CompletedAchievementsSteam[this.Type] = true;
                Steamworks.SetAchievement(this.Type.ToString());
                Steamworks.FinishSetAchievements();
            }
        }

        // Only a first-time unlock is queued in RecentlyUnlockedAchievements and announced with a
        // local message.
        if (IsPreviouslyCompleted)
            return;

        RecentlyUnlockedAchievements.Add(this);
        ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("AchievementUnlocked") + Name, ColorMath.LightYellow);
    }

    /// <summary>
    /// Single-type entry point. It returns at once if the all-time statistics already hold the
    /// type. Otherwise it indexes Achievements, which throws KeyNotFoundException before Initialize
    /// has run or for None. Unused types are in that dictionary, so they can be completed through
    /// this overload.
    /// </summary>
    public static void ImmediatelyMarkComplete(AchievementType AchievementType)
    {
        if (Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey(AchievementType))
            return; //no point in running the code again to check everything further
        Achievements[AchievementType].MarkComplete();
    }
    /// <summary>
    /// Marks every valid achievement of BaseType whose own difficulty sorts at or below Difficulty,
    /// so a win on a harder setting also earns the easier variants. Example: if Hard's SortOrder is
    /// above Medium's, reporting Hard completes the _Medium variant, and a variant with a higher
    /// SortOrder than Hard is skipped. Each match goes through the single-type overload, which
    /// skips ones already earned.
    /// </summary>
    public static void ImmediatelyMarkComplete(AchievementBaseType BaseType, GeneralDifficulty Difficulty)
    {
        GeneralDifficultyData CurrentDifficulty = GeneralDifficultyData.Lookup[(int)Difficulty];

        //find all achievements of matching base type that are less than or equal to this difficulty
        for ( int i = 0; i < AllAchievements.Count; i++ )
        {
            Achievement TestAchievement = AllAchievements[i];
            if (TestAchievement.BaseType != BaseType)
                continue; //wrong base type

            GeneralDifficultyData TestDifficulty = GeneralDifficultyData.Lookup[(int)TestAchievement.RelatedDifficulty];
            // Equal sort orders pass this check, so the variant for the reported difficulty itself
            // is included.
            if (CurrentDifficulty.SortOrder < TestDifficulty.SortOrder)
                continue; //harder difficulty

            ImmediatelyMarkComplete( TestAchievement.Type );
        }
    }
    /// <summary>
    /// Uses the same difficulty filter and also requires the reported chassis to be one of the
    /// achievement's related chassis; achievements with an empty list never match.
    /// </summary>
    public static void ImmediatelyMarkComplete(AchievementBaseType BaseType, GameEntityType RelatedEntityType, GeneralDifficulty Difficulty)
    {
        GeneralDifficultyData CurrentDifficulty = GeneralDifficultyData.Lookup[(int)Difficulty];

        //find all achievements of matching base type that are less than or equal to this difficulty
        for ( int i = 0; i < AllAchievements.Count; i++ )
        {
            Achievement TestAchievement = AllAchievements[i];
            if (TestAchievement.BaseType != BaseType)
                continue; //wrong base type

            if (!TestAchievement.RelatedEntityTypes.Contains(RelatedEntityType))
                continue; //wrong entity type

            GeneralDifficultyData TestDifficulty = GeneralDifficultyData.Lookup[(int)TestAchievement.RelatedDifficulty];
            if (CurrentDifficulty.SortOrder < TestDifficulty.SortOrder)
                continue; //harder difficulty

            ImmediatelyMarkComplete( TestAchievement.Type );
        }
    }
    /// <summary>
    /// Uses the same difficulty filter and also requires an exact commander match. Passing None
    /// matches every achievement of the base type that has no parsed commander.
    /// </summary>
    public static void ImmediatelyMarkComplete(AchievementBaseType BaseType, CommanderType RelatedCommanderType, GeneralDifficulty Difficulty)
    {
        GeneralDifficultyData CurrentDifficulty = GeneralDifficultyData.Lookup[(int)Difficulty];

        //find all achievements of matching base type that are less than or equal to this difficulty
        for ( int i = 0; i < AllAchievements.Count; i++ )
        {
            Achievement TestAchievement = AllAchievements[i];
            if (TestAchievement.BaseType != BaseType)
                continue; //wrong base type

            if (TestAchievement.RelatedCommanderType != RelatedCommanderType)
                continue; //wrong commander type

            GeneralDifficultyData TestDifficulty = GeneralDifficultyData.Lookup[(int)TestAchievement.RelatedDifficulty];
            if (CurrentDifficulty.SortOrder < TestDifficulty.SortOrder)
                continue; //harder difficulty

            ImmediatelyMarkComplete( TestAchievement.Type );
        }
    }

    // Static methods and fields

    public static Dictionary<AchievementType, Achievement> Achievements = new Dictionary<AchievementType, Achievement>();
    /// <summary>
    /// Holds only valid achievements, in enum order; the grouped ImmediatelyMarkComplete overloads
    /// scan this list.
    /// </summary>
    public static List<Achievement> AllAchievements = new List<Achievement>();
    /// <summary>
    /// Sets the order in which achievements are listed; Initialize checks that it covers every
    /// valid type.
    /// </summary>
    public static List<AchievementType> AchievementTypesInDisplayOrder = new List<AchievementType>();

    /// <summary>
    /// Must run before any ImmediatelyMarkComplete call, because those index Achievements and scan
    /// AllAchievements. It clears both of those collections, while AchievementTypesInDisplayOrder
    /// is appended to without being cleared.
    /// </summary>
    public static void Initialize()
    {
        Achievements.Clear();
        AllAchievements.Clear();

        // Create all the achievements and throw them into the dictionary.

        for (AchievementType Type = AchievementType.None; Type < AchievementType.Count; Type++)
        {
            // None is the starting value of the loop and has no achievement; Count is the
            // exclusive upper bound.
            if (Type == AchievementType.None)
                continue;

            // Each constructor call loads texts and icons, so Language.Current and Game.Instance
            // must be ready before Initialize runs.
            Achievement Achievement = new Achievement(Type);
            Achievements[Type] = Achievement;
            if (Achievement.IsValid)
                AllAchievements.Add(Achievement);
        }

        // Compile a list of achievements to display

        // Don't forget! - If you add a new achievement type and don't add it here,
        //                 it'll log an error close to the bottom of this function.
        //                 (helps catch if you forget)

        //campaigns
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaign_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaign_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaign_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaign_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaign_Expert);

        //campaign with commander type
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Axis_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Axis_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Axis_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Axis_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Axis_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Emma_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Emma_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Emma_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Emma_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Emma_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Meg_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Meg_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Meg_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Meg_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Meg_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Tuck_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Tuck_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Tuck_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Tuck_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Tuck_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Genji_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Genji_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Genji_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Genji_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Genji_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Rey_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Rey_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Rey_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Rey_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithCommander_Rey_Expert);

        //campaigns (special rules)
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutEpicExos_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutEpicExos_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutEpicExos_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutEpicExos_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutEpicExos_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Assault_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Assault_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Assault_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Assault_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Assault_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Siege_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Siege_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Siege_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Siege_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Siege_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Sniper_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Sniper_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Sniper_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Sniper_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Sniper_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Ninja_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Ninja_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Ninja_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Ninja_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Ninja_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Brawler_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Brawler_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Brawler_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Brawler_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Brawler_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Science_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Science_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Science_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Science_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithOnlyExoType_Science_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutTakingHQDamage_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutTakingHQDamage_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutTakingHQDamage_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutTakingHQDamage_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutTakingHQDamage_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutLosingAnyExos_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutLosingAnyExos_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutLosingAnyExos_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutLosingAnyExos_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignWithoutLosingAnyExos_Expert);

        //ironman only. gotta kick `em while they're down in these tough times
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignOnIronman_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignOnIronman_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignOnIronman_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignOnIronman_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinCampaignOnIronman_Expert);


        //standalone missions (same special rules types as campaigns)
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Assault_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Assault_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Assault_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Assault_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Assault_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Siege_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Siege_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Siege_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Siege_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Siege_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Sniper_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Sniper_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Sniper_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Sniper_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Sniper_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Ninja_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Ninja_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Ninja_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Ninja_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Ninja_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Brawler_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Brawler_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Brawler_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Brawler_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Brawler_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Science_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Science_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Science_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Science_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithOnlyExo_Science_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStealth_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStealth_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStealth_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStealth_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStealth_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStandardWeapon_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStandardWeapon_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStandardWeapon_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStandardWeapon_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinMissionWithoutUsingStandardWeapon_Expert);

        //missions (special cases outside campaign)
        AchievementTypesInDisplayOrder.Add(AchievementType.DoAllAssassinationsInMissionWithPistol_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.DoAllAssassinationsInMissionWithPistol_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.DoAllAssassinationsInMissionWithPistol_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.DoAllAssassinationsInMissionWithPistol_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.DoAllAssassinationsInMissionWithPistol_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinHostageMissionWithoutLosingACryopod_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinHostageMissionWithoutLosingACryopod_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinHostageMissionWithoutLosingACryopod_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinHostageMissionWithoutLosingACryopod_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.WinHostageMissionWithoutLosingACryopod_Expert);

        //mini ability stuff that isn't implemented yet
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy20BotsInOneAction_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy20BotsInOneAction_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy20BotsInOneAction_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy20BotsInOneAction_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy20BotsInOneAction_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy50BotsInOneAction_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy50BotsInOneAction_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy50BotsInOneAction_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy50BotsInOneAction_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy50BotsInOneAction_Expert);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy100BotsInOneAction_Casual);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy100BotsInOneAction_Easy);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy100BotsInOneAction_Medium);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy100BotsInOneAction_Hard);
        AchievementTypesInDisplayOrder.Add(AchievementType.Destroy100BotsInOneAction_Expert);

        // Every valid achievement missing from the display list raises an assertion failure that
        // names it. Invalid types are not checked, and display entries without a valid achievement
        // are not reported.
        for (int i = 0; i < AllAchievements.Count; i++)
        {
            if (!AchievementTypesInDisplayOrder.Contains(AllAchievements[i].Type))
            {
                ZenmevelDebugging.ProcessAssertionFailure("Achievement::Initialize(): AchievementType." + AllAchievements[i].Type +
                                                       " is not added to AchievementTypesInDisplayOrder!");
            }
        }
    }

    /// <summary>
    /// MarkComplete adds first-time unlocks here; nothing shown removes entries.
    /// </summary>
    public static readonly List<Achievement> RecentlyUnlockedAchievements = new List<Achievement>();
}
