using System.Collections.Generic;

public class AIMutableWorldData
{
    public bool IsForAI = false; //when things read from this, they will branch; that way there can be things that only exist while the AI is thinking
    public readonly List<WorldMapTile> MapTiles_InvincibilityGranters = new List<WorldMapTile>();
    public int AllowedToAutoreviveExoDuringThisMission = 0;
    public int AllRobotsFrozenTurnsLeft = 0;

    public AIMutableWorldData( bool IsForAI )
    {
        this.IsForAI = IsForAI;
    }

    /// <summary>
    /// Copies mission state into Dest and replaces its tile list. IsForAI is not copied, so Dest
    /// keeps its own branch.
    /// </summary>
    public void CopyTo( AIMutableWorldData Dest )
    {
        Dest.MapTiles_InvincibilityGranters.Clear();
        Dest.MapTiles_InvincibilityGranters.AddRange( MapTiles_InvincibilityGranters );
        Dest.AllowedToAutoreviveExoDuringThisMission = AllowedToAutoreviveExoDuringThisMission;
        Dest.AllRobotsFrozenTurnsLeft = AllRobotsFrozenTurnsLeft;
    }

    public void ClearAllMissionLevelData()
    {
        MapTiles_InvincibilityGranters.Clear();
        AllowedToAutoreviveExoDuringThisMission = 0;
        AllRobotsFrozenTurnsLeft = 0;
    }
}
