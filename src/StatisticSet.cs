/*
 * Keeps play statistics (creation day, seconds played and, for per-installation sets, achievements
 * with their unlock times) and writes or reads them as Name:value text lines. The static members
 * act on Game.Instance.GameSettings.AllTimeStatistics. RecordSecondPlayed adds time and then saves
 * the whole settings once 58 seconds have passed since the last save, timed by
 * TimeOfLastSaveAllSetsToDisk. Serialization emits a begin line, a version line, the fields and an
 * end line, and ReadFromStringArray consumes lines through a shared index up to that end line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class StatisticSet
{
  private const int STATS_VERSION = 1;

  public StatisticsSetType Type = StatisticsSetType.PerInstallation;
  /// <summary>
  /// Created only for PerInstallation sets and null for other types, so each use checks the type or
  /// null first.
  /// </summary>
  public readonly Dictionary<AchievementType, DateTime> Achievements = null;
  public int YearCreated = 0;
  public int DayOfYearCreated = 0;
  public int SecondsPlayed = 0;

  public StatisticSet(StatisticsSetType Type)
  {
    this.YearCreated = DateTime.Now.Year;
    this.DayOfYearCreated = DateTime.Now.DayOfYear;
    this.Type = Type;
    if (Type == StatisticsSetType.PerInstallation)
    {
      Achievements = new Dictionary<AchievementType, DateTime>();
    }
  }
  public static void RecordSecondPlayed(int Seconds)
  {
    Game.Instance.GameSettings.AllTimeStatistics.SecondsPlayed += Seconds;

    CheckForNeedingToSaveStatisticsToDisk();
  }
  /// <summary>
  /// Limits disk writes. If the last save was 40 s ago, nothing is written; at 58 s or more, the
  /// settings are saved and the timer resets.
  /// </summary>
  private static void CheckForNeedingToSaveStatisticsToDisk()
  {
    if ((DateTime.Now - TimeOfLastSaveAllSetsToDisk).TotalSeconds >= 58)
      SaveAllSetsToDisk();
  }
  public static void SaveAllSetsToDisk()
  {
    Game.Instance.GameSettings.SaveToDisk();
    TimeOfLastSaveAllSetsToDisk = DateTime.Now;
  }
  public static void AddAchievement(AchievementType AchievementType)
  {
    if (Game.Instance.GameSettings.AllTimeStatistics.AddAchievement_Instance(AchievementType))
    {
    }
  }
  public static void ClearAllAchievements()
  {
    if (Game.Instance.GameSettings.AllTimeStatistics != null &&
        Game.Instance.GameSettings.AllTimeStatistics.Achievements != null)
    {
      Game.Instance.GameSettings.AllTimeStatistics.Achievements.Clear();
      ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("ClearedAllLocalAchievements"), ColorMath.White);
    }
  }
  /// <summary>
  /// Returns true only for a new achievement; a repeat unlock keeps the first recorded time. Sets
  /// of other types return false without touching the null dictionary.
  /// </summary>
  private bool AddAchievement_Instance(AchievementType AchievementType)
  {
    if (this.Type == StatisticsSetType.PerInstallation)
      if (!this.Achievements.ContainsKey(AchievementType))
      {
        this.Achievements[AchievementType] = DateTime.Now;
        return true;
      }
    return false;
  }

  #region Serialization
  public void SerializeToStringBuilder(StringBuilder Builder, string StatisticSetName)
  {
    Builder.Append("BeginningOfStatisticSet:").AppendLine(StatisticSetName);
    Builder.Append("StatsVersion:").AppendLine(STATS_VERSION.ToString());
    // Only PerInstallation sets write fields; other types produce just the begin, version and end
    // lines. The Achievements line is left out when the dictionary is empty.
    if (this.Type == StatisticsSetType.PerInstallation)
    {
      this.SerializeIntToStringBuilder(Builder, "YearCreated:", this.YearCreated);
      this.SerializeIntToStringBuilder(Builder, "DayOfYearCreated:", this.DayOfYearCreated);
      this.SerializeIntToStringBuilder(Builder, "SecondsPlayed:", this.SecondsPlayed);
      if (this.Achievements.Count > 0)
        SerializeIntToDateTimeDictionaryToStringBuilder(Builder, "Achievements", this.Achievements);

    }
    // The ":1" gives the end line a second field, since the reader takes split[1] of every line
    // before it checks the name.
    Builder.AppendLine("EndOfStatisticSet:1");
  }
  /// <summary>
  /// The caller's name already ends with ':' (for example, "SecondsPlayed:" and 3600 give
  /// SecondsPlayed:3600), unlike the array writers, which add the colon themselves.
  /// </summary>
  private void SerializeIntToStringBuilder(StringBuilder Builder, String IntName, int Int)
  {
    Builder.Append(IntName).Append(Int).AppendLine();
  }
  /// <summary>
  /// Writes index,value pairs joined by ';'; for example, name Counts with {5, 7} gives
  /// Counts:0,5;1,7.
  /// </summary>
  private void SerializeIntArrayToStringBuilder(StringBuilder Builder, String ArrayName, int[] Array)
  {
    Builder.Append(ArrayName).Append(":");
    bool first = true;
    for (int i = 0; i < Array.Length; i++)
    {
      if (first)
        first = false;
      else
        Builder.Append(";");

      Builder.Append(i).Append(",").Append(Array[i]);
    }
    Builder.AppendLine();
  }
  private void SerializeLongToStringBuilder(StringBuilder Builder, String LongName, long Long)
  {
    Builder.Append(LongName).Append(Long).AppendLine();
  }
  private void SerializeLongArrayToStringBuilder(StringBuilder Builder, String ArrayName, long[] Array)
  {
    Builder.Append(ArrayName).Append(":");
    bool first = true;
    for (int i = 0; i < Array.Length; i++)
    {
      if (first)
        first = false;
      else
        Builder.Append(";");

      Builder.Append(i).Append(",").Append(Array[i]);
    }
    Builder.AppendLine();
  }
  private void SerializeIntToDateTimeDictionaryToStringBuilder(StringBuilder Builder, String ArrayName, Dictionary<AchievementType, DateTime> Dictionary)
  {
    Builder.Append(ArrayName).Append(":");
    bool first = true;
    foreach (KeyValuePair<AchievementType, DateTime> entry in Dictionary)
    {
      if (first)
        first = false;
      else
        Builder.Append(";");

      // ToBinary turns the DateTime, Kind included, into one long whose text holds no ',' or ';',
      // and FromBinary reverses it when reading.
      Builder.Append((int)entry.Key).Append(",").Append(entry.Value.ToBinary().ToString());
    }
    Builder.AppendLine();
  }
  /// <summary>
  /// Reads from CurrentLineIndex onward and returns on the EndOfStatisticSet line without moving
  /// past it, so the caller's index is left on that line. Without an end line, the index finishes
  /// at Lines.Length. Every line must contain ':', and unknown names are logged and skipped.
  /// </summary>
  public static StatisticSet ReadFromStringArray(String[] Lines, ref int CurrentLineIndex, StatisticsSetType Type)
  {
    StatisticSet ToReturn = new StatisticSet(Type);
    int versionfound = STATS_VERSION;
    for (; CurrentLineIndex >= 0 && CurrentLineIndex < Lines.Length; CurrentLineIndex++)
    {
      String line = Lines[CurrentLineIndex];
      String[] split = line.Split(':');
      String lineName = split[0];
      String lineValue = split[1];

      switch (lineName)
      {
        case "EndOfStatisticSet": return ToReturn;
        case "BeginningOfStatisticSet": break;
        case "StatsVersion":
          versionfound = Convert.ToInt32(lineValue);
          break;
        case "YearCreated":
          ToReturn.YearCreated = Convert.ToInt32(lineValue);
          break;
        case "DayOfYearCreated":
          ToReturn.DayOfYearCreated = Convert.ToInt32(lineValue);
          break;
        case "SecondsPlayed":
          ToReturn.SecondsPlayed = Convert.ToInt32(lineValue);
          break;
        case "Achievements":
          if (ToReturn.Type == StatisticsSetType.PerInstallation)
            DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(lineValue, ToReturn.Achievements);
          break;
        default:
          ZenmevelDebugging.ZenmevelDebugLog("Warning Only: Unrecognized lineName in reading statistics:" + Environment.NewLine + lineName + Environment.NewLine + line, Verbosity.Silent);
          break;
      }
    }
    return ToReturn;
  }
  private static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntArray(String String, int[] Array)
  {
    foreach (String pair in String.Split(';'))
    {
      String[] items = (pair.Split(','));
      int index = Convert.ToInt32(items[0]);

      if (index > 0 && index < Array.Length)
        Array[index] = Convert.ToInt32(items[1]);
    }
  }
  private static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoLongArray(String String, long[] Array)
  {
    foreach (String pair in String.Split(';'))
    {
      String[] items = (pair.Split(','));
      int index = Convert.ToInt32(items[0]);

      if (index > 0 && index < Array.Length)
        Array[index] = Convert.ToInt64(items[1]);
    }
  }
  private static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(String String, Dictionary<AchievementType, DateTime> Dictionary)
  {
    foreach (String pair in String.Split(';'))
    {
      String[] items = (pair.Split(','));
      int key = Convert.ToInt32(items[0]);
      long binaryTime = Convert.ToInt64(items[1]);
      // The integer key is cast straight to AchievementType, and a repeated key keeps the last
      // time read.
      Dictionary[(AchievementType)key] = DateTime.FromBinary(binaryTime);
    }
  }
  #endregion

  #region Mutable Statics
  /// <summary>
  /// Set when the type is initialized, so the first throttled save comes no sooner than 58 seconds
  /// after that.
  /// </summary>
  public static DateTime TimeOfLastSaveAllSetsToDisk = DateTime.Now;
  #endregion
}
