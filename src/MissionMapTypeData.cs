/*
 * Keeps one MissionMapTypeData per map type in a static lookup filled once by Initialize, and uses
 * it to build the mission map for a city node. GenerateMapDefinition has InteriorGenerator lay out
 * the map. It then either fills bot spots from the world's final-battle bot list, when the node's
 * type deducts killed enemies, or picks robot types for the current day and lets
 * RoomEnemyPopulator place them room by room. Both paths draw from the MersenneTwister passed in,
 * so the enemy layout depends on its state.
 */
using System;
using System.Collections.Generic;

//For a given kind of mission map, such as a bonus mission, this encapsulates the on-map tiles that are present and of interest.
//
public class MissionMapTypeData
{
  #region Static Initialization
    /// <summary>
    /// Indexed by (int)MissionMapType; entries stay null until Initialize runs.
    /// </summary>
    public static MissionMapTypeData[] Lookup = new MissionMapTypeData[(int)MissionMapType.Length];
    /// <summary>
    /// Each constructor call appends its type here, so the HasInitialized guard is what keeps
    /// repeated Initialize calls from adding duplicates.
    /// </summary>
    public static List<MissionMapType> MapTypeList = new List<MissionMapType>();

    //This cannot be initialized using the MappedData mechanism as that mechanism depends on having all these items already in the dictionary
    private static bool HasInitialized = false;
    public static void Initialize()
    {
      //There are the standard cities, and then each type of bonus mission.
      //
      if ( HasInitialized )
        return;
      HasInitialized = true;
          
      // Builds entries from Standard up to, but not including, Length. The constructor throws for
      // any type its switch doesn't list, so a new map type needs a case there before Initialize
      // can succeed.
      for ( MissionMapType index = MissionMapType.Standard; index < MissionMapType.Length; index++ )
        Lookup[(int)index] = new MissionMapTypeData( index );
    }
  #endregion Static Initialization

  #region Constructor
    public MissionMapType MapType;
    public MissionMapTypeData( MissionMapType TileType )
    {
      MapType = TileType;
      switch ( MapType )
      {
        case MissionMapType.None:
        case MissionMapType.Standard:
        case MissionMapType.Length:
          break;
        default:
          throw new Exception( "MissionMapTypeData.ctor: no switch case defined for MapType '" + MapType + "'!" );
      }

      MapTypeList.Add( MapType );//track all map types
    }
  #endregion Constructor

  #region PreloadAllImages
    public void PreloadAllImages()
    {
    }
  #endregion PreloadAllImages


  #region GenerateMapDefinition
    public MissionMapDefinition GenerateMapDefinition( CityMapNode Node, MersenneTwister Random )
    {
      GC.Collect();

      // The room loop below reads MapDefinition.Model, so the map returned by the generator has to
      // carry its model.
      InteriorGenerator artGen = new InteriorGenerator();

      MissionMapDefinition MapDefinition;
      MapDefinition = artGen.GenerateMapDefinition( Node, Random );


      //For a bonus mission, we already know what enemies have been killed in the mission, so we skip the logic
      //that handles that for a normal city.
      //
      if ( Node.TypeData.KilledNormalEnemiesAreDeductedFromFinalBattle ||
           Node.TypeData.KilledBossEnemiesAreDeductedFromFinalBattle )
      {
        // Returning here skips RoomEnemyPopulator entirely, so these maps get only the
        // final-battle bots.
        PopulateFromFinalBattleList( MapDefinition, Node, Random );
        return MapDefinition;
      }

      // The populator is filled in a fixed order: the eligible pattern, then the main entity set,
      // then the special set, and only afterwards are the rooms populated.
      RoomEnemyPopulator enemies = RoomEnemyPopulator.Create();
      enemies.AddEligiblePattern( 1, RoomEnemyPopulationPattern.OnBotSpots );
      enemies.StartNewMainEntityTypeSet();

      // With DaysLeft 47 this gives daysPassed 3. A DaysLeft above 50 gives a negative value,
      // which the hand-designed switch sends to its default case.
      int daysPassed = 50 - World.Instance.DaysLeft;

      GameEntityTypeData curData = null;
      List<GameEntityTypeData> eligibles = new List<GameEntityTypeData>();

      // While daysPassed is below the difficulty's HandDesignedBotMixForDays, a fixed list per day
      // is used; with that setting at 5 and daysPassed 3, the case 3 list applies. Day 9 and later
      // share the default list.
      if ( World.Instance.Difficulty.HandDesignedBotMixForDays > daysPassed )
      {
        //do it manually.
        switch ( daysPassed ) 
        {
          case 0:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouterController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotDruidPuppetController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotFrierL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMagicMisotL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMortarL1] );
            break;
          case 1:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouterController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouter] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMagicMisotL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMagicMortarL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSniperL1] );
            break;
          case 2:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouterController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouter] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSlicerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotTankL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSniperL1] );
            break;
          case 3:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotHealerController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouter] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSlicerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotTankL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotFrierL1] );
            break;
          case 4:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotHealerController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMortarL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSlicerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotLascrawlerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotChainGunnerL1] );
            break;
          case 5:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotShieldGenController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMortarL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRetZapperL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotLascrawlerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotChainGunnerL1] );
            break;
          case 6:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotShieldGenController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotMagicMortarL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRetZapperL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRetFlingerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotLongarmL1] );
            break;
          case 7:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotDruidPuppetController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotTankL2] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRetZapperL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRetFlingerL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotLongarmL1] );
            break;
          case 8:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotDruidPuppetController] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotTankL2] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotLascalierL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRespondersL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSlimeTongueL1] );
            break;
          case 9:
          default:
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotScouter] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotManySlashesL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotLascalierL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotRespondersL1] );
            eligibles.Add( GameEntityTypeData.Lookup[(int)GameEntityType.BotSlimeTongueL1] );
            break;
        }
      }
      else
      {
        // Otherwise each normal robot that has a role and whose seeding window includes
        // daysPassed, inclusive at both ends, is eligible; for daysPassed 12, a robot with minimum
        // 10 and maximum 12 qualifies.
        for ( int i = 0; i < GameEntityTypeData.RobotsWithLevels_Normal.Count; i++ )
        {
          curData = GameEntityTypeData.RobotsWithLevels_Normal[i];
          if ( curData.MinimumDayForSeeding > daysPassed )
            continue;
          if ( curData.MaximumDayForSeeding < daysPassed )
            continue;
          if ( curData.RobotRole == RobotRole.None )
            continue;
          eligibles.Add( curData );
        }
      }

      // Random entries are removed until at most five remain. Each hand-designed list has exactly
      // five, so only the data-driven list can be trimmed.
      while ( eligibles.Count > 5 )
        eligibles.RemoveAt( Random.Next( 0, eligibles.Count ) );

      for ( int i = 0; i < eligibles.Count; i++ )
      {
        curData = eligibles[i];
        // The first argument is the robot role's numeric value times ten, so a role with value 2
        // passes 20.
        enemies.AddToCurrentMainEntityTypeSet( (int)curData.RobotRole * 10, curData );
      }


      // Special robots go through the same day and role filter but are neither capped at five nor
      // randomly trimmed.
      enemies.StartNewSpecialEntityTypeSet();
      for ( int i = 0; i < GameEntityTypeData.RobotsWithLevels_Special.Count; i++ )
      {
        curData = GameEntityTypeData.RobotsWithLevels_Special[i];
        if ( curData.MinimumDayForSeeding > daysPassed )
          continue;
        if ( curData.MaximumDayForSeeding < daysPassed )
          continue;
        if ( curData.RobotRole == RobotRole.None )
          continue;
        enemies.AddToCurrentSpecialEntityTypeSet( (int)curData.RobotRole * 10, curData );
      }


      // Every room except Door rooms is handed to the populator along with the node's type.
      for ( int i = 0; i < MapDefinition.Model.Rooms.Count; i++ )
      {
        MapModelRoom room = MapDefinition.Model.Rooms[i];
        if ( room.OriginalRole == MapModelRoomRole.Door ) 
          continue; //don't populate door rooms

        enemies.PopulateRoom( MapDefinition, room, Node.TypeData.Type, Random );
      }

      return MapDefinition;
    }

    /// <summary>
    /// Only BotSpot tiles without an entity are filled. Every LastMissionBots entry contributes its
    /// type CountForLastMission times, and boss enemies are left out unless the node type deducts
    /// killed bosses.
    /// </summary>
    public void PopulateFromFinalBattleList( MissionMapDefinition MapDefinition, CityMapNode Node, MersenneTwister Random )
    {
      List<MissionMapDefinitionCell> TilesToPopulate = new List<MissionMapDefinitionCell>();
      MissionMapDefinitionCell cell;
      // GetWidth reads row 0, so the scan assumes rows of equal length, as the map's constructors
      // build them.
      for ( int x = 0; x < MapDefinition.GetWidth(); x++ )
      {
        for ( int y = 0; y < MapDefinition.GetHeight(); y++ )
        {
          cell = MapDefinition.GetCellAtPoint( x, y );
          if ( cell.EntityType != GameEntityType.None )
            continue;
          if ( cell.TileType != WorldMapTileType.BotSpot )
            continue;
          TilesToPopulate.Add( cell );
        }
      }


      List<GameEntityType> typesToPopulate = new List<GameEntityType>();
      LastMissionBot setup;
      for ( int i = 0; i < World.Instance.LastMissionBots.Length; i++ )
      {
        setup = World.Instance.LastMissionBots[i];

        if ( !Node.TypeData.KilledBossEnemiesAreDeductedFromFinalBattle &&
             setup.TypeData.Category == GameEntityCategory.BossEnemy )
          continue;//skip boss enemies when not wanted

        for ( int j = 0; j < setup.CountForLastMission; j++ )
          typesToPopulate.Add( setup.TypeData.Type );
      }

      //now randomly put those together
      while ( TilesToPopulate.Count > 0 && typesToPopulate.Count > 0 )
      {
        // Each pass pairs a random remaining spot with a random remaining type and removes both,
        // so the loop stops when either list runs out. With 3 spots and 5 queued bots, 3 are
        // placed and 2 are not; with 5 spots and 3 bots, 2 spots stay empty.
        int tileToPopIndex = Random.Next( 0, TilesToPopulate.Count );
        int typeToPopIndex = Random.Next( 0, typesToPopulate.Count );
        cell = TilesToPopulate[tileToPopIndex];
        cell.EntityType = typesToPopulate[typeToPopIndex];
        TilesToPopulate.RemoveAt( tileToPopIndex );
        typesToPopulate.RemoveAt( typeToPopIndex );
      }
    }
  #endregion GenerateMapDefinition
}
