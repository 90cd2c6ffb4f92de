/*
 * Builds one edge-image descriptor for each floor edge type and keeps them in an array indexed by
 * the enum value. Every type except None loads four repeating edge images from a folder named
 * after the type. Initialize runs once and also collects into List only the descriptors that
 * actually loaded images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloorEdgeTypeData
{
    public FloorEdgeType Type;

    public IGameImage HorizN;
    public IGameImage HorizS;
    public IGameImage VertE;
    public IGameImage VertW;

    public static List<FloorEdgeTypeData> List = new List<FloorEdgeTypeData>();
    public static FloorEdgeTypeData[] Lookup = new FloorEdgeTypeData[(int)FloorEdgeType.Length];

    /// <summary>
    /// Loads the images from "Floors/Edges/&lt;Type&gt;/", for example
    /// "Floors/Edges/&lt;Type&gt;/VertW". None and Length load nothing and keep null images.
    /// </summary>
    public FloorEdgeTypeData(FloorEdgeType Type)
    {
        this.Type = Type;

        switch (this.Type)
        {
            case FloorEdgeType.None:
            case FloorEdgeType.Length:
                break;
            default:
                HorizN = Game.Instance.LoadImage("Floors/Edges/" + Type + "/HorizN", 128, CompressionType.None, TextureWrapMode.Repeat);
                HorizS = Game.Instance.LoadImage("Floors/Edges/" + Type + "/HorizS", 128, CompressionType.None, TextureWrapMode.Repeat);
                VertE = Game.Instance.LoadImage("Floors/Edges/" + Type + "/VertE", 128, CompressionType.None, TextureWrapMode.Repeat);
                VertW = Game.Instance.LoadImage("Floors/Edges/" + Type + "/VertW", 128, CompressionType.None, TextureWrapMode.Repeat);
                break;
        }
    }

    private static bool HasInitialized = false;

    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        FloorEdgeTypeData newData;

        // Covers None up to Length - 1. List skips entries whose HorizN is null, which leaves out
        // None.
        for (FloorEdgeType i = FloorEdgeType.None; i < FloorEdgeType.Length; i++)
        {
            newData = new FloorEdgeTypeData(i);
            Lookup[(int)i] = newData;
            if (newData != null && newData.HorizN != null)
                List.Add(newData);
        }
    }
}
