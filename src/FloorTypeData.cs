/*
 * Builds one descriptor for each floor type with its repeating texture, stored in an array indexed
 * by the enum value. Initialize runs once and lists only the types whose image loaded, which
 * leaves out None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloorTypeData
{
    public FloorType Type;
    public IGameImage Image;

    public static MersenneTwister random = new MersenneTwister(0);

    public static List<FloorTypeData> List = new List<FloorTypeData>();
    public static FloorTypeData[] Lookup = new FloorTypeData[(int)FloorType.Length];

    /// <summary>
    /// Loads "Floors/&lt;Type&gt;" for every real type. None and Length keep a null Image.
    /// </summary>
    public FloorTypeData(FloorType Type)
    {
        this.Type = Type;

        switch (this.Type)
        {
            case FloorType.None:
            case FloorType.Length:
                break;
            default:
                //image load includes path
                Image = Game.Instance.LoadImage("Floors/" + Type, 1024, CompressionType.None, TextureWrapMode.Repeat);
                break;
        }
    }

    private static bool HasInitialized = false;

    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        FloorTypeData newData;

        // Every value from None to Length - 1 gets a slot in Lookup, but List gets only the
        // entries with a non-null Image.
        for (FloorType i = FloorType.None; i < FloorType.Length; i++)
        {
            newData = new FloorTypeData(i);
            Lookup[(int)i] = newData;
            if (newData != null && newData.Image != null)
                List.Add(newData);
        }
    }
}
