using System;
using System.Collections.Generic;

/// <summary>Mission Maps have "Rooms" in them, and each of those Rooms can be programmatically
/// populated according to various weights. This is where all of that logic takes place.
/// 
/// If you wish to add a different kind of procedural generation of where enemies might be seeded within
/// a Room, this is where you could do it.
/// </summary>
public class RoomEnemyPopulator
{
    /// <summary>
    /// Weighted by duplication: a pattern added with Count 3 sits in the list three times and is
    /// three times as likely to be picked by PopulateRoom.
    /// </summary>
    private readonly List<RoomEnemyPopulationPattern> EligiblePatterns = new List<RoomEnemyPopulationPattern>();
    private readonly List<List<GameEntityTypeData>> EligibleMainEntityTypeSets = new List<List<GameEntityTypeData>>();
    private readonly List<List<GameEntityTypeData>> EligibleSpecialEntityTypeSets = new List<List<GameEntityTypeData>>();
    /// <summary>
    /// Private so instances only come from Create.
    /// </summary>
    private RoomEnemyPopulator()
    {

    }

    public static RoomEnemyPopulator Create()
    {
        return new RoomEnemyPopulator();
    }

    /// <summary>It's a weighted list, which uses duplication to determine weight (so, put duplications of the patterns
    /// you want to appear more commonly).</summary>
    /// <param name="Count">How many of this pattern to add to the weighted list</param>
    /// <param name="Patterns">The pattern(s) to add to the weighted list</param>
    public void AddEligiblePattern(int Count, params RoomEnemyPopulationPattern[] Patterns)
    {
        // A null params array adds nothing; a Count of zero or less also adds nothing because the
        // loop never runs.
        if (Patterns == null)
            return;
        //it's weighted, so just add as many as they request
        for( int i = 0; i < Count; i++ )
            EligiblePatterns.AddRange( Patterns );
    }
    public void StartNewMainEntityTypeSet()
    {
        EligibleMainEntityTypeSets.Add(new List<GameEntityTypeData>());
    }
    public void AddToCurrentMainEntityTypeSet(int Count, params GameEntityTypeData[] EntityTypes)
    {
        if (EntityTypes == null)
            return;
        // Entity types always go into the most recently started set, so StartNewMainEntityTypeSet
        // must be called first or the call is silently ignored.
        if (EligibleMainEntityTypeSets.Count <= 0)
            return; //no current one to add to. StartNewEntityTypeSet before this.
        for (int i = 0; i < Count; i++)
            EligibleMainEntityTypeSets[EligibleMainEntityTypeSets.Count - 1].AddRange(EntityTypes);


    }
    public void StartNewSpecialEntityTypeSet()
    {
        EligibleSpecialEntityTypeSets.Add(new List<GameEntityTypeData>());
    }
    /// <summary>
    /// Same weighting by duplication as the main sets, applied to the last special set started.
    /// </summary>
    public void AddToCurrentSpecialEntityTypeSet(int Count, params GameEntityTypeData[] EntityTypes)
    {
        if (EntityTypes == null)
            return;
        if (EligibleSpecialEntityTypeSets.Count <= 0)
            return; //no current one to add to. StartNewEntityTypeSet before this.
        for (int i = 0; i < Count; i++)
            EligibleSpecialEntityTypeSets[EligibleSpecialEntityTypeSets.Count - 1].AddRange(EntityTypes);
    }

    /// <summary>
    /// Shared static scratch lists avoid allocating per call, so PopulateRoom is not reentrant and
    /// must not run on two threads at once.
    /// </summary>
    private static readonly List<ZenmevelPoint> tempStatic_PopulateRoomTargets1 = new List<ZenmevelPoint>(),
        tempStatic_PopulateRoomTargets2 = new List<ZenmevelPoint>();
    private static List<MissionMapDefinitionCell> workingMapCells = new List<MissionMapDefinitionCell>();
    public static List<GameEntityTypeData> workingEntityTypes = new List<GameEntityTypeData>();
    /// <summary>
    /// Picks one weighted pattern, gathers empty spawn cells of this room, fills special spots
    /// first and then normal spots, drawing every choice from the given Random so a seed reproduces
    /// the layout.
    /// </summary>
    public void PopulateRoom(MissionMapDefinition MapDefinition, MapModelRoom Room, CityMapNodeType CityMapNodeType, MersenneTwister Random)
    {
        if (EligiblePatterns.Count <= 0)
            return; //nothing we can do...

        // IndexOf returns -1 for a room not in the model, so no cell matches and nothing is
        // seeded.
        int roomIndex = MapDefinition.Model.Rooms.IndexOf(Room);
        RoomEnemyPopulationPattern pattern = EligiblePatterns[Random.Next(0, EligiblePatterns.Count)];

        List<ZenmevelPoint> normalSpawnPoints = tempStatic_PopulateRoomTargets1, specialSpawnPoints = tempStatic_PopulateRoomTargets2;
        normalSpawnPoints.Clear();
        specialSpawnPoints.Clear();

        int roomCellCount = 0;

        //STEP 1: Develop lists of potential spawning points
        switch (pattern)
        {
            case RoomEnemyPopulationPattern.OnBotSpots:
                for( int i = 0; i < MapDefinition.GetWidth(); i++ )
                {
                    for( int j = 0; j < MapDefinition.GetHeight(); j++ )
                    {
                        ZenmevelPoint ap = ZenmevelPoint.Create(i, j);
                        MissionMapDefinitionCell cell = MapDefinition.GetCellAtPoint(ap);
                        // Only cells belonging to this room count; roomCellCount tallies them even
                        // when occupied.
                        if (cell.ModelRoomIndex != roomIndex)
                            continue;
                        roomCellCount++;

                        // Cells that already hold an entity are skipped so hand-placed enemies are
                        // never overwritten.
                        if (cell.EntityType != GameEntityType.None)
                            continue;

                        switch( cell.TileType )
                        {
                            case WorldMapTileType.BotSpot:
                                normalSpawnPoints.Add(ap);
                                break;
                            case WorldMapTileType.BotSpotSpecial:
                                specialSpawnPoints.Add(ap);
                                break;
                        }
                    }
                }
                break;
        }

        //STEP 2: Seed the enemy types in place, for the special stuff
        if (World.Instance.Difficulty.NoSpecialSeedingBotsForDays < 50 - World.Instance.DaysLeft && specialSpawnPoints.Count > 0)
        {
            List<GameEntityTypeData> specialEntityTypes = null;
            if (EligibleSpecialEntityTypeSets.Count > 0)
                specialEntityTypes = EligibleSpecialEntityTypeSets[Random.Next(0, EligibleSpecialEntityTypeSets.Count)];

            if (specialEntityTypes != null)
            {
                for( int i = 0; i < specialSpawnPoints.Count; i++ )
                {
                    // Every special spot is filled, each with an independent weighted pick, so
                    // repeats are allowed.
                    GameEntityTypeData gameEntityTypeData = specialEntityTypes[Random.Next(0, specialEntityTypes.Count)];
                    MissionMapDefinitionCell cell = MapDefinition.GetCellAtPoint(specialSpawnPoints[i]);
                    cell.EntityType = gameEntityTypeData.Type;
                }
            }
        }

        List<GameEntityTypeData> mainEntityTypes = null;
        if (EligibleMainEntityTypeSets.Count > 0)
            mainEntityTypes = EligibleMainEntityTypeSets[Random.Next(0, EligibleMainEntityTypeSets.Count)];
        //STEP 3: Seed the main enemies in place
        if ( mainEntityTypes != null && mainEntityTypes.Count > 0 )
        {
            //First, populate the working list of entity types to randomly pull from
            workingEntityTypes.Clear();
            // Copied into the shared working list; reverse order changes which index each type
            // gets and so which type a given random draw returns.
            for ( int i = mainEntityTypes.Count-1; i >= 0; i-- )
                workingEntityTypes.Add(mainEntityTypes[i]);

            //Now, while we have spawn points available, and while we have an enemy available to spawn
            //pick a random spawn point, and remove it from the list.
            //then pick a random enemy.
            //
            //then place the enemy at the spawn point
            //
            //check if there's still at least 1 spawn point and at least 1 entity type. If not, break the while
            while (normalSpawnPoints.Count > 0 && workingEntityTypes.Count > 0)
            {
                // Each spot is removed once drawn, so every normal spot is filled at most once and
                // the loop ends when spots run out.
                int spawnPointIndex = Random.Next(0, normalSpawnPoints.Count);
                MissionMapDefinitionCell cell = MapDefinition.GetCellAtPoint(normalSpawnPoints[spawnPointIndex]);
                normalSpawnPoints.RemoveAt(spawnPointIndex);
                // A missing cell still consumes its spot, so the loop cannot spin on it.
                if (cell == null)
                    continue;
                if (workingEntityTypes.Count <= 0)
                    break;
                GameEntityTypeData gameEntityTypeData = workingEntityTypes[Random.Next(0, workingEntityTypes.Count)];
                cell.EntityType = gameEntityTypeData.Type;
            }            
        }
	}
}
