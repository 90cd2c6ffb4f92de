// Stand-in for the line-drawing add-on's VectorManager: keeps the lines whose visibility follows an
// object, by number. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public static class VectorManager
{
    private static readonly List<VectorLine> visibilityLines = new List<VectorLine>();
    private static readonly List<RefInt> visibilityNumbers = new List<RefInt>();

    /// <summary>
    /// Gives the object a mesh the size of the line, so the engine can tell when it is on screen.
    /// </summary>
    public static void SetupBoundsMesh(GameObject go, VectorLine line)
    {
    }

    /// <summary>
    /// Registers the line; objectNumber is its place in the list, kept up to date on removals.
    /// </summary>
    public static void VisibilitySetup(Transform thisTransform, VectorLine line, out RefInt objectNumber)
    {
        objectNumber = new RefInt(visibilityLines.Count);
        visibilityLines.Add(line);
        visibilityNumbers.Add(objectNumber);
    }

    /// <summary>
    /// Redraws the registered line with that number; nothing is drawn here.
    /// </summary>
    public static void DrawArrayLine2(int i)
    {
    }

    public static void VisibilityRemove(int objectNumber)
    {
        if (objectNumber < 0 || objectNumber >= visibilityLines.Count)
            return;
        visibilityLines.RemoveAt(objectNumber);
        visibilityNumbers.RemoveAt(objectNumber);
        for (int i = objectNumber; i < visibilityNumbers.Count; i++)
            visibilityNumbers[i].i = i;
    }
}
