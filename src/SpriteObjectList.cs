/*
 * Pools SpriteObjects of one fixed size and hands them out in order, one per GetNextSpriteObject
 * call, reusing pooled objects before creating new ones. Each list adds itself to a static
 * registry. ResetAll then either destroys and empties every pool or just rewinds each pool's
 * cursor, depending on a game setting.
 */
using System.Collections.Generic;

public class SpriteObjectList
{
    private static List<SpriteObjectList> RegisteredSpriteObjectLists = new List<SpriteObjectList>();
    private int FixedWidth;
    private int FixedHalfWidth;
    private int FixedHeight;
    private int FixedHalfHeight;
    /// <summary>
    /// Index of the last handed-out object; -1 means none has been handed out since the last reset.
    /// </summary>
    private int CurrentSpriteObjectIndex = -1;
    private List<SpriteObject> snObjects = new List<SpriteObject>();

    public SpriteObjectList(int FixedWidth, int FixedHalfWidth, int FixedHeight, int FixedHalfHeight)
    {
        this.FixedWidth = FixedWidth;
        this.FixedHalfWidth = FixedHalfWidth;
        this.FixedHeight = FixedHeight;
        this.FixedHalfHeight = FixedHalfHeight;
        // Pre-fills 300 objects. This leaves the cursor at 299, so those objects are handed out
        // again only after a reset rewinds it.
        for (int index = 0; index < 300; ++index)
            this.GetNextSpriteObject();
        SpriteObjectList.RegisteredSpriteObjectLists.Add(this);
    }

    public SpriteObject GetNextSpriteObject()
    {
        ++this.CurrentSpriteObjectIndex;
        // Reused objects are returned as they were last configured; nothing on them is reset.
        if (this.CurrentSpriteObjectIndex < this.snObjects.Count)
            return this.snObjects[this.CurrentSpriteObjectIndex];
        SpriteObject spriteObject = new SpriteObject(this.FixedWidth, this.FixedHalfWidth, this.FixedHeight, this.FixedHalfHeight);
        this.snObjects.Add(spriteObject);
        return spriteObject;
    }

    public void ClearSpriteObjects()
    {
        // Destroys each object's meshes before dropping it, walking backwards so RemoveAt never
        // shifts an entry not yet visited.
        for (int index = this.snObjects.Count - 1; index >= 0; --index)
        {
            this.snObjects[index].DestroyInternals();
            this.snObjects.RemoveAt(index);
        }
        this.CurrentSpriteObjectIndex = -1;
    }

    public static void ResetAll()
    {
        int index;
        if (Game.Instance.GameSettings.DestroySpriteObjectsBetweenFrames)
        {
            index = 0;
            while (index < SpriteObjectList.RegisteredSpriteObjectLists.Count)
            {
                SpriteObjectList.RegisteredSpriteObjectLists[index].ClearSpriteObjects();
                ++index;
            }
        }
        else
        {
            index = 0;
            while (index < SpriteObjectList.RegisteredSpriteObjectLists.Count)
            {
                SpriteObjectList.RegisteredSpriteObjectLists[index].CurrentSpriteObjectIndex = -1;
                ++index;
            }
        }
    }
}
