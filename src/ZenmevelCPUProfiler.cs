/*
 * Forwards sample begin and end calls to Unity's built-in profiler; EndSample closes the most
 * recently opened sample.
 */
using System.Collections.Generic;

public static class ZenmevelCPUProfiler {

  private static readonly Stack<string> SampleNames = new Stack<string>();
  public static void BeginSample(string SampleName) {
    UnityEngine.Profiler.BeginSample(SampleName);
  }

  public static void EndSample(string SampleName) {
    UnityEngine.Profiler.EndSample();
  }

  private static ZenmevelCharacterBuffer logSinceLastCleanup = new ZenmevelCharacterBuffer();
  public static void CheckForUnclosedSamples() {
  }
}
