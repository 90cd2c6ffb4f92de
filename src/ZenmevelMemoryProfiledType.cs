/*
 * Tracks every instance of a subclass through weak references, so that memory samples can report
 * per-type counts of objects that died, survived or appeared since the previous sample. The base
 * constructor adds each new object to one static entry list. DoSample can force a garbage
 * collection, then compares each entry's current liveness with the flag stored at the last sample
 * and tallies the results per runtime type. It writes a tab-separated report, replacing the
 * previous file, and compacts the entry list once more than half of it is null.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Runtime;

public abstract class ZenmevelMemoryProfiledType {

  /// <summary>
  /// The weak reference lets the object be collected while it is tracked. The type is captured at
  /// construction because the object may be gone when the report is written.
  /// </summary>
  private class ZenmevelMemoryProfilingEntry {

    public WeakReference WeakReference;
    public Type ReferencedObjectType;
    public bool WasAliveAtLastSample;

    public ZenmevelMemoryProfilingEntry(ZenmevelMemoryProfiledType Object) {
      this.WeakReference = new WeakReference(Object);
      this.ReferencedObjectType = Object.GetType();
      this.WasAliveAtLastSample = false;
    }

  }
  private class ZenmevelMemoryProfilingSummaryItem {

    public Type SummaryItemType;
    public int CountOfWasAliveAndIsNoLonger;
    public int CountOfWasAliveAndIsStill;
    public int CountOfWasNotAliveAndNowIs;
    

    public ZenmevelMemoryProfilingSummaryItem(Type SummaryItemType) {
      this.SummaryItemType = SummaryItemType;
      this.CountOfWasAliveAndIsNoLonger = 0;
      this.CountOfWasAliveAndIsStill = 0;
      this.CountOfWasNotAliveAndNowIs = 0;
    }

  }
  /// <summary>
  /// Runs for every subclass instance, so all subclasses share the single static list. A new entry
  /// starts as not alive at last sample and counts as newly alive at the first sample that finds
  /// it.
  /// </summary>
  protected ZenmevelMemoryProfiledType() {
    entries.Add(new ZenmevelMemoryProfilingEntry(this));
  }

  private static List<ZenmevelMemoryProfilingEntry> entries = new List<ZenmevelMemoryProfilingEntry>();
  private static readonly List<ZenmevelMemoryProfilingSummaryItem> tempDebugSummaryItems = new List<ZenmevelMemoryProfilingSummaryItem>();

  public static void DoSample(string OptionalSampleTitle, bool DoGarbageCollectionBeforeSample) {
    tempDebugSummaryItems.Clear();
    string debugFileName = Configuration.GetLocalApplicationDataFolder() + "ZenmevelProfiling.txt";
    if (File.Exists(debugFileName))
      File.Delete(debugFileName);

    // A forced full collection makes unreachable objects show as dead, instead of merely not yet
    // collected.
    if (DoGarbageCollectionBeforeSample)
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

    ZenmevelMemoryProfilingEntry entry;
    bool wasAliveAtLastSample;
    bool isAlive;
    ZenmevelMemoryProfilingSummaryItem summaryItem;
    ZenmevelMemoryProfilingSummaryItem correctSummaryItem;

    // Counts slots that were already null before this pass; entries nulled during this pass are
    // counted at the next sample.
    int entriesThatAreNull = 0;


    int entriesIndex=0;
    while (entriesIndex < entries.Count) {
      entry = entries[entriesIndex];

      if (entry == null) {
        entriesThatAreNull++;
      } else {
        wasAliveAtLastSample = entry.WasAliveAtLastSample;
        if (entry.WeakReference.IsAlive)
          isAlive = true;
        else {
          isAlive = false;
          // An entry is dropped only after being dead at two samples in a row. For example, alive
          // at sample 1, dead at sample 2 counts once as no longer alive, and the entry is nulled
          // at sample 3.
          if (!wasAliveAtLastSample)
            entries[entriesIndex] = null;
        }

        entry.WasAliveAtLastSample = isAlive;

        //we just want any summary object from the debug list with the correct type
        correctSummaryItem = null;
        // Linear search for the summary row of this entry's type; a missing row is created next,
        // even for an entry just nulled with no counts.
        for (int taIndex = 0; taIndex < tempDebugSummaryItems.Count; taIndex++) {
          summaryItem = tempDebugSummaryItems[taIndex];
          if (summaryItem.SummaryItemType != entry.ReferencedObjectType)
            continue;
          correctSummaryItem = summaryItem;
          break;
        }

        if (correctSummaryItem == null) {
          correctSummaryItem = new ZenmevelMemoryProfilingSummaryItem(entry.ReferencedObjectType);
          tempDebugSummaryItems.Add(correctSummaryItem);
        }

        if (wasAliveAtLastSample && !isAlive)
          correctSummaryItem.CountOfWasAliveAndIsNoLonger++;

        if (wasAliveAtLastSample && isAlive)
          correctSummaryItem.CountOfWasAliveAndIsStill++;

        if (!wasAliveAtLastSample && isAlive)
          correctSummaryItem.CountOfWasNotAliveAndNowIs++;
      }

      entriesIndex++;
    }

    //sort descending by count
    tempDebugSummaryItems.Sort(
      delegate(ZenmevelMemoryProfilingSummaryItem Left, ZenmevelMemoryProfilingSummaryItem Right) {
        // Sorts by live objects (still alive plus newly alive), highest first, with ties ordered
        // by type name. Rows with 5 and 2 live objects come out in that order.
        int result = (Right.CountOfWasAliveAndIsStill + Right.CountOfWasNotAliveAndNowIs).CompareTo((Left.CountOfWasAliveAndIsStill + Left.CountOfWasNotAliveAndNowIs));
        if (result != 0)
          return result;
        return Left.SummaryItemType.Name.CompareTo(Right.SummaryItemType.Name);
      } );

    using(StreamWriter writer=new StreamWriter(debugFileName)){
      writer.Write(DateTime.Now.ToString());
      if (OptionalSampleTitle != null && OptionalSampleTitle.Length > 0) {
        writer.Write(' ');
        writer.Write(OptionalSampleTitle);
      }
      writer.Write(Environment.NewLine);
      writer.Write("TypeName");
      writer.Write("\tWasAliveAndIsNoLonger");
      writer.Write("\tWasAliveAndStillIs");
      writer.Write("\tWasNotAliveAndNowIs");
      writer.Write(Environment.NewLine);
      for (int i = 0; i < tempDebugSummaryItems.Count; i++) {
        summaryItem = tempDebugSummaryItems[i];
        writer.Write(summaryItem.SummaryItemType.Name);
        writer.Write('\t');
        writer.Write(summaryItem.CountOfWasAliveAndIsNoLonger);
        writer.Write('\t');
        writer.Write(summaryItem.CountOfWasAliveAndIsStill);
        writer.Write('\t');
        writer.Write(summaryItem.CountOfWasNotAliveAndNowIs);
        writer.Write(Environment.NewLine);
      }
      writer.Close();
    }
    tempDebugSummaryItems.Clear();

    // Rebuilds the list without nulls when more than half the slots are null. For example, 6 nulls
    // out of 10 gives 12 > 10, leaving 4 entries in their original order.
    if (entriesThatAreNull * 2 > entries.Count) {
      //shrink the list
      List<ZenmevelMemoryProfilingEntry> oldList = entries;
      entries = new List<ZenmevelMemoryProfilingEntry>();
      for (int i = 0; i < oldList.Count; i++)
      {
        entry = oldList[i];
        if (entry == null)
          continue;
        entries.Add(entry);
      }
      oldList.Clear();
    }
  }

}
