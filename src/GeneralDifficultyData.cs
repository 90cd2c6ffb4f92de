/*
 * Builds one settings record per difficulty tier. The constructor sets the tier's tuning values,
 * fills four per-level multiplier tables using a three-band linear curve, assigns a sort rank, and
 * then assembles a localized multi-line description from the final values. Initialize creates
 * records for the enum values from Easy up to Length, stores them in Lookup by enum value and in
 * Sorted by SortOrder, and writes a CSV that compares a pure power curve with the stored shield
 * table at each level. GetShieldMultiplierForLevel and GetAttackMultiplierForLevel read those
 * tables with clamped indexes, so they depend on the constructor having filled them.
 */
using System;
using System.Collections.Generic;

public class GeneralDifficultyData
{
    /// <summary>
    /// Tier this record describes; it is also the Lookup index and the tie-breaker when Sorted is
    /// ordered.
    /// </summary>
    public GeneralDifficulty Difficulty;

    /// <summary>
    /// Localized short name; Initialize uses it as the prefix for this tier's CSV column headers.
    /// </summary>
    public string JustTheName;
    /// <summary>
    /// Name comes straight from the language file, while Description is rebuilt in the constructor
    /// as Name followed by lines summarizing the tuning values.
    /// </summary>
    public string Name, Description;

    public int StartingManufacturingLevel = 50;
    public int ManufacturingLevelIncreasesPerDay = 1;

    public int StartingBotsDivisor = 1;

    public float MultiplierForExoHealth = 1.0f;
    public float MultiplierForNonBossBotHealth = 1.0f;

    /// <summary>
    /// Zero by default; each of the six tiers with a case in the constructor overrides it, from 10
    /// on Casual down to 2 on Misery.
    /// </summary>
    public int MaxHQHealth = 0;
    /// <summary>
    /// Default only; for defined tiers the constructor replaces it with a value derived from the
    /// leveled-robot count and MaxAllowedRobotLevel.
    /// </summary>
    public int EnemyLevelsPerDay = 9;
    public int BotRangeIncreasesEveryXLevels = 10;
    public bool AllowLineageLevelOutliers = false;
    public int EnemyAlertRange = 7;

    /// <summary>
    /// Per-level tables indexed by level minus one; after construction each one holds
    /// MaxAllowedRobotLevel entries, and they stay empty if the constructor returns early.
    /// </summary>
    private readonly List<float> NormalRobotHealthMultiplierByLevel = new List<float>();
    private readonly List<float> BossRobotHealthMultiplierByLevel = new List<float>();

    private readonly List<float> NormalRobotAttackMultiplierByLevel = new List<float>();
    private readonly List<float> BossRobotAttackMultiplierByLevel = new List<float>();

    public float StorePurchasePriceMultiplier = 1.0f;
    public int WinScoreMultiplier = 1;

    public int HandDesignedBotMixForDays = 0;
    public int NoSpecialSeedingBotsForDays = 0;

    /// <summary>
    /// Also sets the number of entries in each multiplier table and the last CSV row at which this
    /// tier still gets values.
    /// </summary>
    public int MaxAllowedRobotLevel = 10;

    public float HealthMagnitudeDependentEffectMultiplier = 1.0f;
    /// <summary>
    /// One count per PotionCategory, sized by the Length sentinel; any entry a tier does not set
    /// stays 0, e.g. Basic on Hard, Expert and Misery.
    /// </summary>
    public int[] PotionTypeCountsByCategory = new int[(int)PotionCategory.Length];//default of 0

    /// <summary>
    /// Rank used to order Sorted; the second switch sets 1 to 6 for Casual through Misery.
    /// </summary>
    public int SortOrder = 0;

    /// <summary>It is used for ONLY generating a csv of the multipliers for each range.</summary>
    private float debugOnly_BaseNormalRobotHealthExponent = -1;

    /// <summary>
    /// Order matters here: tier values are set first, then EnemyLevelsPerDay and the tables,
    /// because the description reads both the tables (through level 1 lookups) and the final field
    /// values. Any tier without a case returns before that, keeping the field defaults, empty
    /// tables and no name text.
    /// </summary>
    public GeneralDifficultyData(GeneralDifficulty Difficulty)
    {
        this.Difficulty = Difficulty;
        // Suffix for the description lookup key; it stays empty if the constructor returns early.
        string tierTranslationKey = "";
        float baseNormalRobotHealthExponent, baseNormalRobotAttackExponent, baseBossRobotHealthExponent, baseBossRobotAttackExponent, bossRobotAttackExponent;
        switch ( this.Difficulty )
        {
            // The Length sentinel is not a real tier, so nothing past the field defaults is set.
            case GeneralDifficulty.Length:
                return; //do nothing!!
            case GeneralDifficulty.Casual:
                //Label: Light 'n' Groovy
                StartingManufacturingLevel = 10;
                ManufacturingLevelIncreasesPerDay = 1;

                //Desc: [range, shield] You'll take it easy around here! Enemies are much more manageable, never reach top levels, and fewer Robots come to engage.
                StartingBotsDivisor = 3;
                BotRangeIncreasesEveryXLevels = 12;
                tierTranslationKey = "Casual"; //hitting a missing value of the translation file rather than overriding it
                MaxHQHealth = 10;
                MaxAllowedRobotLevel = 10;
                baseNormalRobotHealthExponent = 1.0f;
                baseNormalRobotAttackExponent = 1.11f;
                baseBossRobotAttackExponent = 1.11f;
                baseBossRobotHealthExponent = 1.08f;
                bossRobotAttackExponent = 1.08f;
                PotionTypeCountsByCategory[(int)PotionCategory.Basic] = 3;
                PotionTypeCountsByCategory[(int)PotionCategory.Mainline] = 6;
                PotionTypeCountsByCategory[(int)PotionCategory.Special] = 3;
                WinScoreMultiplier = 3;
                MultiplierForExoHealth = 7;
                HandDesignedBotMixForDays = 10;
                NoSpecialSeedingBotsForDays = 20;
                break;
            case GeneralDifficulty.Easy:
                //Label: Nice 'n' Easy
                StartingManufacturingLevel = 20;
                ManufacturingLevelIncreasesPerDay = 1;

                //Desc: [shield] As you might expect!
                StartingBotsDivisor = 2;
                BotRangeIncreasesEveryXLevels = 9;
                tierTranslationKey = "Easy"; //hitting a missing value of the translation file rather than overriding it
                MaxHQHealth = 7;
                MaxAllowedRobotLevel = 12;
                baseNormalRobotHealthExponent = 1.2f;
                baseNormalRobotAttackExponent = 1.11f;
                baseBossRobotAttackExponent = 1.11f;
                baseBossRobotHealthExponent = 1.08f;
                bossRobotAttackExponent = 1.08f;
                PotionTypeCountsByCategory[(int)PotionCategory.Basic] = 2;
                PotionTypeCountsByCategory[(int)PotionCategory.Mainline] = 6;
                PotionTypeCountsByCategory[(int)PotionCategory.Special] = 4;
                WinScoreMultiplier = 10;
                MultiplierForExoHealth = 3.5f;
                HandDesignedBotMixForDays = 10;
                NoSpecialSeedingBotsForDays = 20;
                break;
            case GeneralDifficulty.Medium:
                //Label: Moderate Mayhem
                StartingManufacturingLevel = 30;
                ManufacturingLevelIncreasesPerDay = 3;

                //Desc: [range, shield] Entirely balanced
                BotRangeIncreasesEveryXLevels = 6;
                EnemyAlertRange = 10;
                tierTranslationKey = "Medium"; //hitting a missing value of the translation file rather than overriding it
                MaxHQHealth = 5;
                MaxAllowedRobotLevel = 15;
                baseNormalRobotHealthExponent = 1.5f;
                baseNormalRobotAttackExponent = 1.11f;
                baseBossRobotAttackExponent = 1.11f;
                baseBossRobotHealthExponent = 1.08f;
                bossRobotAttackExponent = 1.08f;
                PotionTypeCountsByCategory[(int)PotionCategory.Basic] = 1;
                PotionTypeCountsByCategory[(int)PotionCategory.Mainline] = 5;
                PotionTypeCountsByCategory[(int)PotionCategory.Special] = 6;
                WinScoreMultiplier = 15;
                MultiplierForExoHealth = 1.1f;
                MultiplierForNonBossBotHealth = 1.3f;
                HandDesignedBotMixForDays = 5;
                NoSpecialSeedingBotsForDays = 12;
                break;
            case GeneralDifficulty.Hard:
                //Label: Heart Pounder
                StartingManufacturingLevel = 30;
                ManufacturingLevelIncreasesPerDay = 6;

                //Desc: [healthy, healthier, more, range, shield, free store items, survivability] Enemies are stronger and of a higher level, and you... are not.
                BotRangeIncreasesEveryXLevels = 5;
                EnemyAlertRange = 12;
                baseNormalRobotHealthExponent = 2.0f;
                baseNormalRobotAttackExponent = 1.12f;
                baseBossRobotAttackExponent = 1.15f;
                baseBossRobotHealthExponent = 1.09f;
                bossRobotAttackExponent = 1.1f;
                StorePurchasePriceMultiplier = 1.2f;
                tierTranslationKey = "Hard"; //hitting a missing value of the translation file rather than overriding it
                MaxHQHealth = 4;
                MaxAllowedRobotLevel = 18;
                AllowLineageLevelOutliers = true;
                PotionTypeCountsByCategory[(int)PotionCategory.Mainline] = 6;
                PotionTypeCountsByCategory[(int)PotionCategory.Special] = 5;
                PotionTypeCountsByCategory[(int)PotionCategory.Ultra] = 1;
                WinScoreMultiplier = 30;
                MultiplierForNonBossBotHealth = 2.0f;
                HandDesignedBotMixForDays = 3;
                NoSpecialSeedingBotsForDays = 8;
                HealthMagnitudeDependentEffectMultiplier = 1.5f;
                break;
            case GeneralDifficulty.Expert:
                //Label: Shuddering Slaughter
                StartingManufacturingLevel = 40;
                ManufacturingLevelIncreasesPerDay = 9;

                //Desc: The lower powerful of this two-item set
                BotRangeIncreasesEveryXLevels = 4;
                EnemyAlertRange = 14;
                baseNormalRobotHealthExponent = 3.0f;
                baseNormalRobotAttackExponent = 1.13f;
                baseBossRobotAttackExponent = 1.18f;
                baseBossRobotHealthExponent = 1.1f;
                bossRobotAttackExponent = 1.13f;
                StorePurchasePriceMultiplier = 1.6f;
                tierTranslationKey = "Expert"; //hitting a missing value of the translation file rather than overriding it
                MaxHQHealth = 3;
                MaxAllowedRobotLevel = 22;
                AllowLineageLevelOutliers = true;
                MultiplierForExoHealth = 0.75f;
                MultiplierForNonBossBotHealth = 3.0f;
                PotionTypeCountsByCategory[(int)PotionCategory.Mainline] = 5;
                PotionTypeCountsByCategory[(int)PotionCategory.Special] = 5;
                PotionTypeCountsByCategory[(int)PotionCategory.Ultra] = 2;
                WinScoreMultiplier = 50;
                HealthMagnitudeDependentEffectMultiplier = 2.0f;
                break;
            case GeneralDifficulty.Misery:
                //Label: Paralyzing Pain
                StartingManufacturingLevel = 50;
                ManufacturingLevelIncreasesPerDay = 12;

                //Desc: [healthy, healthier, more, range, shield, free store items, survivability] Enemies are extremely powerful and of a high level, and you, are bush league.
                BotRangeIncreasesEveryXLevels = 4;
                EnemyAlertRange = 18;
                baseNormalRobotHealthExponent = 4.0f;
                baseNormalRobotAttackExponent = 1.14f;
                baseBossRobotAttackExponent = 1.19f;
                baseBossRobotHealthExponent = 1.11f;
                bossRobotAttackExponent = 1.14f;
                StorePurchasePriceMultiplier = 2.8f;
                tierTranslationKey = "Misery"; //hitting a missing value of the translation file rather than overriding it
                MaxHQHealth = 2;
                MaxAllowedRobotLevel = 25;
                AllowLineageLevelOutliers = true;
                MultiplierForExoHealth = 0.75f;
                MultiplierForNonBossBotHealth = 3.3f;
                PotionTypeCountsByCategory[(int)PotionCategory.Mainline] = 5;
                PotionTypeCountsByCategory[(int)PotionCategory.Special] = 4;
                PotionTypeCountsByCategory[(int)PotionCategory.Ultra] = 3;
                WinScoreMultiplier = 70;
                HealthMagnitudeDependentEffectMultiplier = 2.0f;
                break;
            // Returning here is what allows the exponent locals to be read below, because every
            // path that reaches the table code has assigned all five of them.
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Missing definitions for GeneralDifficulty " + this.Difficulty, Verbosity.Displayed);
                return;
        }
        // Scales MaxAllowedRobotLevel by the leveled-robot count divided by 50, then rounds. For
        // example, 100 robots on Medium (cap 15) give round(2 × 15) = 30, and 25 robots on Casual
        // (cap 10) give 5.
        EnemyLevelsPerDay = UnityEngine.Mathf.RoundToInt(((float)GameEntityTypeData.RobotsWithLevels_All.Count / 50.0f) * MaxAllowedRobotLevel);
        // All four tables receive baseNormalRobotHealthExponent as their level-1 value; only the
        // growth factor argument differs, so the tables start equal and then diverge according to
        // that factor.
        this.Helper_PopulateMulitplierListByTritileModel(baseNormalRobotHealthExponent, baseNormalRobotAttackExponent, MaxAllowedRobotLevel, this.NormalRobotHealthMultiplierByLevel);
        this.Helper_PopulateMulitplierListByTritileModel(baseNormalRobotHealthExponent, baseBossRobotHealthExponent, MaxAllowedRobotLevel, this.BossRobotHealthMultiplierByLevel);

        this.Helper_PopulateMulitplierListByTritileModel(baseNormalRobotHealthExponent, baseBossRobotAttackExponent, MaxAllowedRobotLevel, this.NormalRobotAttackMultiplierByLevel);
        this.Helper_PopulateMulitplierListByTritileModel(baseNormalRobotHealthExponent, bossRobotAttackExponent, MaxAllowedRobotLevel, this.BossRobotAttackMultiplierByLevel);

        // Ranks set here decide the order of Sorted in Initialize; unknown tiers have already
        // returned above.
        switch ( this.Difficulty )
        {
            case GeneralDifficulty.Casual:
                SortOrder = 1;
                break;
            case GeneralDifficulty.Easy:
                SortOrder = 2;
                break;
            case GeneralDifficulty.Medium:
                SortOrder = 3;
                break;
            case GeneralDifficulty.Hard:
                SortOrder = 4;
                break;
            case GeneralDifficulty.Expert:
                SortOrder = 5;
                break;
            case GeneralDifficulty.Misery:
                SortOrder = 6;
                break;
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Missing sort order for GeneralDifficulty " + this.Difficulty, Verbosity.Displayed);
                break;
        }

        // Name keys are built from the enum name, while the description key uses
        // tierTranslationKey instead.
        JustTheName = Language.Current.GetValue("GameDifficulty_JustTheName_" + this.Difficulty);
        Name = Language.Current.GetValue("GameDifficulty_" + this.Difficulty);
        Description = Language.Current.GetValue("GameDifficultyGroup_Desc_"+tierTranslationKey);
        //Manufacturing Level, ToC/Day, Range 6/5/4/3, Shield Lv 1-15
        Description = Name + "\n" + Description;
        Description = Description + "\n" + String.Format(Language.Current.GetValue("EnemyLevelsPerDayLine"), EnemyLevelsPerDay, GameEntityTypeData.RobotsWithLevels_All.Count);
        Description = Description + "\n" + String.Format(Language.Current.GetValue("BotRangeIncreasesEveryXLevels"), BotRangeIncreasesEveryXLevels);
        Description = Description + "\n" + String.Format(Language.Current.GetValue("ManufacturingLine"), StartingManufacturingLevel, ManufacturingLevelIncreasesPerDay);
        // Level 1 is table index 0, which holds baseNormalRobotHealthExponent in all four tables,
        // so the normal and boss figures on these two lines are the same number.
        Description = Description + "\n" + String.Format(Language.Current.GetValue("EnemyShieldsScalingExponent"), this.GetShieldMultiplierForLevel(1, RobotRole.SuperFrequent).ToString("0.00"), this.GetShieldMultiplierForLevel(1, RobotRole.Boss).ToString("0.00"));
        Description = Description + "\n" + String.Format(Language.Current.GetValue("EnemyAttackScalingExponent"), this.GetAttackMultiplierForLevel(1, RobotRole.SuperFrequent).ToString("0.00"), this.GetAttackMultiplierForLevel(1, RobotRole.Boss).ToString("0.00"));
        Description = Description + "\n" + String.Format(Language.Current.GetValue("EnemyAlertRange"), EnemyAlertRange);
        // Each optional line appears only when its value differs from the field default, so tiers
        // left at defaults get shorter descriptions.
        if (MultiplierForExoHealth != 1)
            Description = Description + "\n" + String.Format(Language.Current.GetValue("ExoHealthLine"), MultiplierForExoHealth.ToString("0.##"));
        if (MultiplierForNonBossBotHealth != 1)
            Description = Description + "\n" + String.Format(Language.Current.GetValue("EnemyHealthLine"), MultiplierForNonBossBotHealth.ToString("0.##"));

        if (HandDesignedBotMixForDays != 0)
            Description = Description + "\n" + String.Format(Language.Current.GetValue("HandDesignedBotMixForDays"), HandDesignedBotMixForDays);
        if (NoSpecialSeedingBotsForDays != 0)
            Description = Description + "\n" + String.Format(Language.Current.GetValue("NoSpecialSeedingBotsForDays"), NoSpecialSeedingBotsForDays);
        if (StorePurchasePriceMultiplier != 1)
            Description = Description + "\n" + String.Format(Language.Current.GetValue("StorePurchasePriceMultiplierLine"), StorePurchasePriceMultiplier.ToString("0.##"));

        Description = Description + "\n" + String.Format(Language.Current.GetValue("PointsMultiplier"), this.WinScoreMultiplier);
    }

    /// <summary>
    /// Appends numberOfLevelsToPopulate values to the list. It raises baseTheoreticalExponent to
    /// that count to get a top target, then lays out straight segments reaching 20%, 50% and 100%
    /// of the rise from baseValue at the ends of three index bands. Worked for Casual normal health
    /// (base 1.0, factor 1.11, 10 levels): top ≈ 2.839, targets ≈ 1.368, 1.920 and 2.839, bands
    /// ending at indexes 4, 7 and 9, with steps ≈ 0.092, 0.184 and 0.460.
    /// </summary>
    private void Helper_PopulateMulitplierListByTritileModel(float baseValue, float baseTheoreticalExponent, int numberOfLevelsToPopulate, List<float> listToPopulate)
    {
        // Records the first growth factor this instance receives; only the CSV written by
        // Initialize reads it.
        if (this.debugOnly_BaseNormalRobotHealthExponent == -1)
            this.debugOnly_BaseNormalRobotHealthExponent = baseTheoreticalExponent;

        // Repeated multiplication gives the factor raised to the level count, e.g. 1.11 multiplied
        // 10 times ≈ 2.839.
        float valueAtMaxLevel = 1.0f;
        for (int i = 0; i < numberOfLevelsToPopulate; i++)
        {
            valueAtMaxLevel *= baseTheoreticalExponent;
        }


        //Consider (at a higher working health, such as tick) three "tiers" in the exponent values
        //target value for the first tier is: not exceeding 20% of the delta from 1 to the value at max level
        //target value for the second tier is now 50%
        //target value for the third tier is now 100% (or conceptually just add 20% to whatever) 
        float deltaFromBaseToMaxLevel = valueAtMaxLevel - baseValue;
        // Band targets are the base plus a fifth of the rise, plus half of it, and plus all of it.
        float multiplierValueAtEndOfBaseTier = baseValue + deltaFromBaseToMaxLevel * 1.00f / 5.00f;
        float multiplierValueAtEndOfMiddleTier = baseValue + deltaFromBaseToMaxLevel * 1.00f / 2.00f;
        float multiplierValueAtEndOfSecondTier = baseValue + deltaFromBaseToMaxLevel;

        //Use those goal values to relate out single exponent for a power curve
        //Figure out the level within the power at which the value will be:
        //For simplicity, the middle and end tiers have the same width (once we round)
        int highestLevelOfBaseTier = UnityEngine.Mathf.CeilToInt(numberOfLevelsToPopulate / (float)3);
        // Band boundaries as indexes: for 10 levels they are ceil(3.33) = 4 and ceil(6.67) = 7,
        // with a last index of 9; for 15 levels they are 5, 10 and 14.
        int lowestLevelOfEndTier = UnityEngine.Mathf.CeilToInt(numberOfLevelsToPopulate * 2 / (float)3);
        int highestLevelOfEndTier = numberOfLevelsToPopulate - 1;
        // Per-index step for each band, dividing each band's rise by its width in indexes so that
        // the band lands exactly on its target.
        float multiplierDeltaPerLevelInTier1 = (multiplierValueAtEndOfBaseTier - baseValue) / highestLevelOfBaseTier;
        float multiplierDeltaPerLevelInTier2 = (multiplierValueAtEndOfMiddleTier - multiplierValueAtEndOfBaseTier ) / (lowestLevelOfEndTier - highestLevelOfBaseTier);
        float multiplierDeltaPerLevelInTier3 = (multiplierValueAtEndOfSecondTier - multiplierValueAtEndOfMiddleTier ) / (highestLevelOfEndTier - lowestLevelOfEndTier);
        //24 would be:
        //20% would put us at 8. 8*1.1 = 2.8
        //50% would put us at 12. 2.8 + (12-8)*.2 = 3.6
        //100% would put us at 24. 3.6 + (24-12)*.1 = 4.8
        for ( int i = 0; i <= highestLevelOfBaseTier; i++ )
        {
            // Covers indexes 0 through highestLevelOfBaseTier, so the first entry is baseValue
            // itself and the last one is the first band's target.
            int passedInLevel = i;
            listToPopulate.Add( baseValue + (((float)passedInLevel)*multiplierDeltaPerLevelInTier1));
        }
        //25 would be: 
        //20% would put us at 9, and not be eligible for midTier
        //50% would put us at 13. 2.8 + (13-8)*.2 = 3.8
        //100% would put us at 25. 3.8 + (25-13)*.1 = 4.9, 
        for (int i = highestLevelOfBaseTier+1; i <= lowestLevelOfEndTier; i++)
        {
            // Offset counted from the end of the first band, so index highestLevelOfBaseTier + 1
            // sits one tier-2 step above the first target.
            int passedInLevel = i - highestLevelOfBaseTier;
            listToPopulate.Add(multiplierValueAtEndOfBaseTier + ((float)passedInLevel) * multiplierDeltaPerLevelInTier2);
        }
        // Stops at numberOfLevelsToPopulate - 1, so the three loops add (h + 1) + (l - h) + (n - 1
        // - l) = n entries in total, e.g. 5 + 5 + 4 = 15 for a cap of 15.
        for (int i = lowestLevelOfEndTier+1; i <= highestLevelOfEndTier; i++)
        {
            int passedInLevel = i - lowestLevelOfEndTier;
            listToPopulate.Add(multiplierValueAtEndOfMiddleTier + ((float)passedInLevel) * multiplierDeltaPerLevelInTier3);
        }
    }

    /// <summary>
    /// Guards Initialize so the tables, lists and CSV are built only once.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Indexed by the enum's integer value; slots for values the loop does not construct stay null.
    /// </summary>
    public static GeneralDifficultyData[] Lookup = new GeneralDifficultyData[(int)GeneralDifficulty.Length];
    
    public static List<GeneralDifficultyData> Sorted = new List<GeneralDifficultyData>();

    /// <summary>
    /// After the first call, later calls return at once without rebuilding anything. Lookup holds
    /// only nulls and Sorted stays empty until this runs.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;
        // Walks the enum values upward from Easy and stops before the Length sentinel.
        for (GeneralDifficulty i = GeneralDifficulty.Easy; i < GeneralDifficulty.Length; i++)
        {
            GeneralDifficultyData difficulty = new GeneralDifficultyData(i);
            Lookup[(int)i] = difficulty;
            if (difficulty != null)
            {
                Sorted.Add(difficulty);
            }
        }
        // Orders by SortOrder and breaks ties by enum value, so the resulting order is
        // deterministic.
        Sorted.Sort((r1, r2) => { int sort = r1.SortOrder.CompareTo(r2.SortOrder); if (sort == 0) sort = r1.Difficulty.CompareTo(r2.Difficulty); return sort; });

        // Builds a CSV whose header is a Level cell followed by an _Old and a _New column per
        // sorted tier; maxLevel becomes the largest MaxAllowedRobotLevel and sets the row count.
        ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
        buffer.Add("\"Level\"");
        int maxLevel = 0;
        foreach (GeneralDifficultyData data in Sorted)
        {
            buffer.Add( "," ).Add(data.JustTheName).Add("_Old");
            buffer.Add("," ).Add(data.JustTheName).Add("_New");
            if (maxLevel < data.MaxAllowedRobotLevel)
                maxLevel = data.MaxAllowedRobotLevel;
        }
        for (int i = 0; i < maxLevel; i++ )
        {
            int robotLevel = i + 1;
            buffer.Add(Environment.NewLine);
            buffer.Add(robotLevel);
            foreach (GeneralDifficultyData data in Sorted)
            {
                // The comma is written even when the row level exceeds this tier's cap, so columns
                // stay aligned and the cell is simply left blank.
                buffer.Add(",");
                if (robotLevel <= data.MaxAllowedRobotLevel)
                {
                    // The _Old cell is the recorded growth factor raised to the row level: an
                    // unbanded power curve for comparison.
                    float exponentFirstRobotHealthOnlyDesiredType = data.debugOnly_BaseNormalRobotHealthExponent;
                    float baseValueFirstRobotHealthOnlyCalc = 1.0f;
                    for (int j = 0; j < robotLevel; j++)
                        baseValueFirstRobotHealthOnlyCalc *= exponentFirstRobotHealthOnlyDesiredType;
                    buffer.Add(baseValueFirstRobotHealthOnlyCalc.ToString("0.00"));
                }
                buffer.Add(",");
                // The _New cell is the stored normal-role shield table value for the same level.
                if (robotLevel <= data.MaxAllowedRobotLevel)
                    buffer.Add(data.GetShieldMultiplierForLevel(i + 1, RobotRole.SuperFrequent).ToString("0.00"));
            }
        }
        Configuration.WriteToInfoFile("BalanceInfo_DifficultyBotScaling.csv", buffer.ToString(), false, -1);
    }

    /// <summary>
    /// Uses the boss table for Boss and the normal table for any other role, then clamps level - 1
    /// into range. Level 0 or below returns the level-1 value, and level 20 on a 15-entry table
    /// returns index 14.
    /// </summary>
    public float GetShieldMultiplierForLevel(int Level, RobotRole RobotRole )
    {
        List<float> usedList = RobotRole == RobotRole.Boss ? BossRobotHealthMultiplierByLevel : NormalRobotHealthMultiplierByLevel;
        int valueWanted = Level - 1; //so, passing level 1 is index 0, et
        if (valueWanted < 0)
            valueWanted = 0;
        if (valueWanted >= usedList.Count )
            valueWanted = usedList.Count - 1;
        return usedList[valueWanted];
    }

    /// <summary>
    /// Same role choice and index clamping as the shield lookup, applied to the attack tables.
    /// </summary>
    public float GetAttackMultiplierForLevel(int Level, RobotRole RobotRole)
    {
        List<float> usedList = RobotRole == RobotRole.Boss ? BossRobotAttackMultiplierByLevel : NormalRobotAttackMultiplierByLevel;
        int valueWanted = Level - 1; //so, passing level 1 is index 0, et
        if (valueWanted < 0)
            valueWanted = 0;
        if (valueWanted >= usedList.Count)
            valueWanted = usedList.Count - 1;
        return usedList[valueWanted];
    }
}
