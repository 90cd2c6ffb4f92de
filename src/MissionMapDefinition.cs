/*
 * Holds a generated mission map as a grid of cells plus the abstract room model the grid was built
 * from, and writes both to and reads both from a serialization buffer. Each cell records a tile
 * type, an entity type, the index of the model room it belongs to and an offset back to the
 * top-left cell of a multi-tile piece. The tile setters, neighbor lookups and multi-tile seeding
 * all go through GetCellAtPoint, which returns null outside the grid, so writes off the map are
 * dropped. Serialization writes height, width, every cell row by row, the room model, then
 * FromCityMapNodeID, and deserialization must read them back in that same order. Room connections
 * are stored as indexes into the model's room list and are turned back into references only after
 * every room has been read.
 */
using System;
using System.Collections.Generic;

#region Mission Map Definition (complete definition of a map for later viewing and possible Unity-based editing)
  //This encapsulates the complete map of ST10, ready for later viewing (though also particular kinds of
  //changes could be made for runtime functions, such as updating the water level and pustule growth.)
  //
  public class MissionMapDefinition
  {
    /// <summary>
    /// Jagged grid indexed [y][x]. Each constructor gives every row the same width, which is why
    /// GetWidth and SerializeTo read the width from row 0 alone.
    /// </summary>
    private readonly MissionMapDefinitionCell[][] Cells = null;
    public MapModel Model = null;

    public int FromCityMapNodeID = -1;//for debugging purposes only


    /// <summary>
    /// Allocates the rows but leaves every cell null, so GetCellAtPoint returns null for every
    /// point until cells are assigned.
    /// </summary>
    private MissionMapDefinition( int Width, int Height )
    {
      Cells = new MissionMapDefinitionCell[Height][];
      for ( int y = 0; y < Cells.Length; y++ )
      {
        Cells[y] = new MissionMapDefinitionCell[Width];
      }
    }

    /// <summary>
    /// Adopts the given rows as they are; the width is then whatever row 0 holds.
    /// </summary>
    private MissionMapDefinition( MissionMapDefinitionCell[][] Cells )
    {
      this.Cells = Cells;
    }

    /// <summary>
    /// Fills the grid row by row, so the cell at (x, y) gets primary key y * Width + x; with Width
    /// 4, cell (1, 2) gets key 9. Every cell starts with room index -1, which GetModelRoomByIndex
    /// treats as no room.
    /// </summary>
    private MissionMapDefinition( int Width, int Height, WorldMapTileType DefaultTileType )
    {
      Cells = new MissionMapDefinitionCell[Height][];
      int PrimaryKeyCounter = 0;
      for ( int y = 0; y < Cells.Length; y++ )
      {
        Cells[y] = new MissionMapDefinitionCell[Width];
        for ( int x = 0; x < Cells[y].Length; x++ )
        {
          Cells[y][x] = MissionMapDefinitionCell.Create( -1, PrimaryKeyCounter++, x, y );
          Cells[y][x].TileType = DefaultTileType;
        }
      }
    }
    /// <summary>
    /// The only public way to build a map from scratch; the model and debug node id are attached
    /// after the grid is filled.
    /// </summary>
    public static MissionMapDefinition Create( MapModel Model, int Width, int Height, int FromCityMapNodeID, WorldMapTileType DefaultTileType )
    {
      MissionMapDefinition result = new MissionMapDefinition( Width, Height, DefaultTileType );
      result.Model = Model;
      result.FromCityMapNodeID = FromCityMapNodeID;
      return result;
    }



    #region (de)serialization
      /// <summary>
      /// With zero rows there is no row 0 to measure, so 0 is written as the width to keep the
      /// two-integer header fixed. A 3-wide, 2-high map writes 2, then 3, then six cells.
      /// </summary>
      public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
      {
        Buffer.AddItem( Cells.Length );
        if ( Cells.Length > 0 )
          Buffer.AddItem( Cells[0].Length );
        else
          Buffer.AddItem( 0 );
        for ( int y = 0; y < Cells.Length; y++ )
        {
          MissionMapDefinitionCell[] CellRow = Cells[y];
          for ( int x = 0; x < CellRow.Length; x++ )
          {
            // Each cell writes its key, coordinates, room index, tile and entity types and parent offset.
            CellRow[x].SerializeTo( Buffer, IsForSendingOverNetwork );
          }
        }

        Model.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( FromCityMapNodeID );
      }
      /// <summary>
      /// Reads the header as height then width, matching SerializeTo, then exactly Height * Width
      /// cells in row-major order before the model and node id. A negative dimension means the
      /// buffer is misaligned or corrupt, so it throws rather than building a bad grid.
      /// </summary>
      public static MissionMapDefinition DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
      {
        int Height = InputBuffer.ReadInt32();
        int Width = InputBuffer.ReadInt32();
        if ( Height < 0 || Width < 0 )
          throw new Exception( "MissionMapDefinition.DeserializeFrom: invalid map size " + Width + "x" + Height + "!" );
        //rows are built up as cells are read, so storage only grows with the data actually present
        List<MissionMapDefinitionCell[]> rows = new List<MissionMapDefinitionCell[]>();
        for ( int y = 0; y < Height; y++ )
        {
          List<MissionMapDefinitionCell> row = new List<MissionMapDefinitionCell>();
          for ( int x = 0; x < Width; x++ )
          {
            row.Add( MissionMapDefinitionCell.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
          }
          rows.Add( row.ToArray() );
        }
        MissionMapDefinition result = new MissionMapDefinition( rows.ToArray() );

        result.Model = MapModel.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

        result.FromCityMapNodeID = InputBuffer.ReadInt32();

        return result;
      }
    #endregion (de)serialization


    /// <summary>
    /// A null list yields WorldMapTileType.None; otherwise one entry is picked uniformly by index
    /// from the given generator.
    /// </summary>
    private WorldMapTileType Helper_GetRandomTileTypeFrom( List<WorldMapTileType> TileType, MersenneTwister Random )
    {
      if ( TileType == null )
        return WorldMapTileType.None;
      return TileType[Random.Next( 0, TileType.Count )];
    }

    /// <summary>
    /// Same as the tile helper, but for entity types, with GameEntityType.None for a null list.
    /// </summary>
    private GameEntityType Helper_GetRandomEntityTypeFrom( List<GameEntityType> EntityType, MersenneTwister Random )
    {
      if ( EntityType == null )
        return GameEntityType.None;
      return EntityType[Random.Next( 0, EntityType.Count )];
    }

    /// <summary>
    /// Adds each offset from the configured adjacency list to the target point and stops at the
    /// first neighbor holding a tile. Points off the grid count as blank, since
    /// Helper_GetIsTileNonBlank sees a null cell there.
    /// </summary>
    private bool Helper_GetDoesPointHaveNonBlankNeighbor( ZenmevelPoint targetPoint )
    {
      for ( int i = 0; i < Configuration.FourCardinalAdjacencyArrays[1].Count; i++ )
      {
        ZenmevelPoint p = Configuration.FourCardinalAdjacencyArrays[1][i];
        p.X += targetPoint.X;
        p.Y += targetPoint.Y;
        if ( !Helper_GetIsTileNonBlank( p ) )
          continue;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Blank means off the grid or holding WorldMapTileType.None.
    /// </summary>
    private bool Helper_GetIsTileNonBlank( ZenmevelPoint Point )
    {
      MissionMapDefinitionCell targetCell = GetCellAtPoint( Point );
      if ( targetCell == null )
        return false;
      WorldMapTileType tileType = targetCell.TileType;
      if ( tileType == WorldMapTileType.None )
        return false;

      return true;
    }

    /// <summary>
    /// Keeps the cell's current room index, so only the tile changes and the parent offset is reset
    /// to zero. A point off the grid is logged rather than ignored.
    /// </summary>
    public void SetTileAtPoint( ZenmevelPoint TargetPoint, WorldMapTileType TileType )
    {
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell != null )
        this.SetTileAtPoint( cell.ModelRoomIndex, TargetPoint, TileType, false );
      else
        ZenmevelDebugging.ZenmevelDebugLogSingleLine ( "Null point at " + TargetPoint + " for " + TileType, Verbosity.Displayed );
    }
    /// <summary>
    /// Same as the point overload but built from raw coordinates; it also keeps the cell's room
    /// index and logs points off the grid.
    /// </summary>
    public void SetTileAtPoint( int X, int Y, WorldMapTileType TileType )
    {
      ZenmevelPoint TargetPoint = ZenmevelPoint.Create( X, Y );
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell != null )
        this.SetTileAtPoint( cell.ModelRoomIndex, TargetPoint, TileType , true);
      else
        ZenmevelDebugging.ZenmevelDebugLogSingleLine ( "Null point at " + TargetPoint + " for " + TileType, Verbosity.Displayed );
    }
    /// <summary>
    /// Keeps the cell's room index but sets the given parent offset, for cells that belong to a
    /// multi-tile piece.
    /// </summary>
    public void SetTileAtPoint( int X, int Y, WorldMapTileType TileType, ZenmevelPoint ParentTileOffset )
    {
      ZenmevelPoint TargetPoint = ZenmevelPoint.Create( X, Y );
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell != null )
        this.SetTileAtPoint( cell.ModelRoomIndex, TargetPoint, TileType, true, ParentTileOffset );
      else
        ZenmevelDebugging.ZenmevelDebugLogSingleLine ( "Null point at " + TargetPoint + " for " + TileType, Verbosity.Displayed );
    }


    /// <summary>
    /// Core setter for single-tile pieces: it resets ParentTileOffset to (0, 0), so a cell that was
    /// part of a multi-tile piece no longer points back to that piece's top-left cell. Points off
    /// the grid are skipped silently.
    /// </summary>
    public void SetTileAtPoint( int ModelRoomIndex, ZenmevelPoint TargetPoint, WorldMapTileType TileType, bool Alert )
    {
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell == null )
        return;
      cell.TileType = TileType;
      cell.ParentTileOffset = ZenmevelPoint.ZeroZeroPoint;

      cell.ModelRoomIndex = ModelRoomIndex;

    }
    /// <summary>
    /// Like the four-argument setter, but it keeps the caller's parent offset instead of zeroing
    /// it.
    /// </summary>
    public void SetTileAtPoint( int ModelRoomIndex, ZenmevelPoint TargetPoint, WorldMapTileType TileType, bool Alert, ZenmevelPoint ParentTileOffset )
    {
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell == null )
        return;
      cell.TileType = TileType;
      cell.ParentTileOffset = ParentTileOffset;

      cell.ModelRoomIndex = ModelRoomIndex;

    }
    /// <summary>
    /// This is the setter SeedMultiTile uses; it stores the parent offset exactly as given.
    /// </summary>
    public void SetTileAtPoint( int ModelRoomIndex, ZenmevelPoint TargetPoint, WorldMapTileType TileType, ZenmevelPoint ParentTileOffset )
    {
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell == null )
        return;
      cell.TileType = TileType;
      cell.ParentTileOffset = ParentTileOffset;

      cell.ModelRoomIndex = ModelRoomIndex;

    }

    /// <summary>
    /// Changes only the entity; the tile, room index and parent offset stay as they were.
    /// </summary>
    public void SetTileEntityAtPoint ( ZenmevelPoint TargetPoint, GameEntityType EntityType )
    {
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell == null )
        return;
      cell.EntityType = EntityType;
    }

    /// <summary>
    /// Sets tile and entity together and clears the parent offset, so the cell becomes a
    /// single-tile piece.
    /// </summary>
    public void SetTileAtPoint( int ModelRoomIndex, ZenmevelPoint TargetPoint, WorldMapTileType TileType, GameEntityType EntityType )
    {
      MissionMapDefinitionCell cell = GetCellAtPoint( TargetPoint );
      if ( cell == null )
        return;
      cell.EntityType = EntityType;
      cell.TileType = TileType;
      cell.ParentTileOffset = ZenmevelPoint.ZeroZeroPoint;

      cell.ModelRoomIndex = ModelRoomIndex;
    }
    /// <summary>
    /// Rectangle bounds are half-open: with Left 2 and Right 5, x runs 2, 3 and 4. Parts of the
    /// rectangle off the grid are skipped by the setter.
    /// </summary>
    public void SetAllTilesInRectangle( int ModelRoomIndex, ZenmevelRectangle Rect, WorldMapTileType TileType )
    {
      for ( int x = Rect.Left; x < Rect.Right; x++ )
        for ( int y = Rect.Top; y < Rect.Bottom; y++ )
          this.SetTileAtPoint( ModelRoomIndex, ZenmevelPoint.Create( x, y ), TileType, false );
    }

    public MissionMapDefinitionCell GetCellAtPoint( ZenmevelPoint TargetPoint )
    {
      return GetCellAtPoint( TargetPoint.X, TargetPoint.Y );
    }
    /// <summary>
    /// Y is checked first because the row must exist before its length can bound X.
    /// </summary>
    public MissionMapDefinitionCell GetCellAtPoint( int X, int Y )
    {
      if ( Y < 0 || Y >= Cells.Length )//treat out-of-bounds as blank
        return null;
      MissionMapDefinitionCell[] CellRow = Cells[Y];
      if ( X < 0 || X >= CellRow.Length )
        return null;
      return CellRow[X];
    }

    /// <summary>
    /// A grid with no rows reports width 0 instead of indexing a missing row 0.
    /// </summary>
    public int GetWidth()
    {
      if ( Cells.Length <= 0 )
        return 0;
      return Cells[0].Length;
    }

    public int GetHeight()
    {
      return Cells.Length;
    }

    /// <summary>
    /// Index 0 is north (Y - 1), 1 east, 2 south and 3 west, so Y grows downward. Any other index,
    /// or a neighbor off the grid, gives null.
    /// </summary>
    public MissionMapDefinitionCell GetNeighborByPsuedoAdjacencyIndex( MissionMapDefinitionCell Node, int NeighborIndex )
    {
      ZenmevelPoint targetPoint = Node.Coordinates;
      switch ( NeighborIndex )
      {
        case 0:
          targetPoint.Y -= 1;
          break;
        case 1:
          targetPoint.X += 1;
          break;
        case 2:
          targetPoint.Y += 1;
          break;
        case 3:
          targetPoint.X -= 1;
          break;
        default:
          return null;
      }

      return GetCellAtPoint( targetPoint );
    }

    /// <summary>
    /// Uses the same step rules as the index version: North lowers Y, South raises it, East raises
    /// X and West lowers it.
    /// </summary>
    public MissionMapDefinitionCell GetNeighborByCardinal( MissionMapDefinitionCell Node, FourDirection primaryCardinal )
    {
      // ZenmevelPoint is copied into targetPoint, so adjusting it leaves Node.Coordinates
      // unchanged.
      ZenmevelPoint targetPoint = Node.Coordinates;
      switch ( primaryCardinal )
      {
        case FourDirection.North:
          targetPoint.Y -= 1;
          break;
        case FourDirection.East:
          targetPoint.X += 1;
          break;
        case FourDirection.South:
          targetPoint.Y += 1;
          break;
        case FourDirection.West:
          targetPoint.X -= 1;
          break;
        default:
          return null;
      }

      return GetCellAtPoint( targetPoint );
    }

    /// <summary>
    /// Only reaches a diagonal cell: two directions on the same axis, including the same direction
    /// twice, give null. North then East from (4, 4) steps to (4, 3) and then to (5, 3).
    /// </summary>
    public MissionMapDefinitionCell GetNeighborsNeighborByOrdinalBetweenTwoCardinals( MissionMapDefinitionCell Node, FourDirection primaryCardinal, FourDirection secondaryCardinal )
    {

      if ( primaryCardinal == FourDirection.North || primaryCardinal == FourDirection.South )
        if ( secondaryCardinal == FourDirection.North || secondaryCardinal == FourDirection.South )
          return null;
      if ( primaryCardinal == FourDirection.East || primaryCardinal == FourDirection.West )
        if ( secondaryCardinal == FourDirection.East || secondaryCardinal == FourDirection.West )
          return null;

      ZenmevelPoint targetPoint = Node.Coordinates;
      switch ( primaryCardinal )
      {
        case FourDirection.North:
          targetPoint.Y -= 1;
          break;
        case FourDirection.East:
          targetPoint.X += 1;
          break;
        case FourDirection.South:
          targetPoint.Y += 1;
          break;
        case FourDirection.West:
          targetPoint.X -= 1;
          break;
        default:
          return null;
      }
      switch ( secondaryCardinal )
      {
        case FourDirection.North:
          targetPoint.Y -= 1;
          break;
        case FourDirection.East:
          targetPoint.X += 1;
          break;
        case FourDirection.South:
          targetPoint.Y += 1;
          break;
        case FourDirection.West:
          targetPoint.X -= 1;
          break;
        default:
          return null;
      }


      return GetCellAtPoint( targetPoint );
    }

    /// <summary>
    /// Writes the tile into every cell named by the type's offset list, storing the negated offset
    /// so that cell coordinates plus ParentTileOffset lead back to TopLeftPoint. With top-left (5,
    /// 7) and offset (1, 0), cell (6, 7) gets parent offset (-1, 0). Only the cells in that list
    /// are written.
    /// </summary>
    public void SeedMultiTile( int ModelRoomIndex, ZenmevelPoint TopLeftPoint, WorldMapTileType TileType )
    {
      WorldMapTileTypeData typeData = WorldMapTileTypeData.Lookup[(int)TileType];

      for ( int i = 0; i < typeData.OffsetsToPlaceOtherPartsOfMultiTilePiece.Count; i++ )
      {
        ZenmevelPoint offset = typeData.OffsetsToPlaceOtherPartsOfMultiTilePiece[i]; 
        ZenmevelPoint targetPoint = ZenmevelPoint.Create( TopLeftPoint.X + offset.X, TopLeftPoint.Y + offset.Y );

        this.SetTileAtPoint( ModelRoomIndex, targetPoint, TileType, ZenmevelPoint.Create( -offset.X, -offset.Y ) );
      }
    }

    /// <summary>
    /// Cell room indexes refer to positions in Model.Rooms; the default -1, or any index past the
    /// end, gives null.
    /// </summary>
    public MapModelRoom GetModelRoomByIndex( int Index )
    {
      if ( Index < 0 || Index >= Model.Rooms.Count )
        return null;
      return Model.Rooms[Index];
    }
  }

  /// <summary>
  /// One grid square. Its coordinates and primary key are fixed at creation, and the rest is
  /// content set through the map's setters.
  /// </summary>
  public class MissionMapDefinitionCell
  {
    public int PrimaryKeyWithinMapDefinition;
    public ZenmevelPoint Coordinates;
    /// <summary>
    /// Setting through this property logs the old and new tile when DebugTileTypeSets is on; the
    /// debug flag starts false, so cells built by Create or DeserializeFrom log nothing.
    /// </summary>
    public WorldMapTileType TileType {
      get {
        return tileType;
      }
      set {
        if ( DebugTileTypeSets )
          ZenmevelDebugging.ZenmevelDebugLog( tileType + " -> " + value +"  "+Coordinates, Verbosity.Displayed );
        this.tileType = value;
      }
    }
    public ZenmevelPoint ParentTileOffset = ZenmevelPoint.ZeroZeroPoint;//useful for multi-tile pieces to find their top left
    public GameEntityType EntityType = GameEntityType.None;
    public int ModelRoomIndex = -1;

    public bool DebugTileTypeSets = false;


    /// <summary>
    /// Writing this field directly skips the debug logging done by the TileType setter.
    /// </summary>
    public WorldMapTileType tileType = WorldMapTileType.None;

    /// <summary>
    /// Scratch state for a path search over cells; SerializeTo does not write it, so it is not
    /// saved or restored.
    /// </summary>
    public int TempPathfinding_CumulativeCost = 0;
    public MissionMapDefinitionCell TempPathfinding_ParentTile = null;
    public int TempPathfinding_PathfindingCall = 0;
    public bool TempPathfinding_InOpenList = false;
    public bool TempPathfinding_InClosedList = false;

    private MissionMapDefinitionCell()
    {
    }

    /// <summary>
    /// Tile type and entity type start as None and the parent offset as (0, 0) until a caller sets
    /// them.
    /// </summary>
    public static MissionMapDefinitionCell Create( int ModelRoomIndex, int PrimaryKeyWithinMapDefinition, int X, int Y )
    {
      MissionMapDefinitionCell result = new MissionMapDefinitionCell();
      result.PrimaryKeyWithinMapDefinition = PrimaryKeyWithinMapDefinition;
      result.Coordinates.X = X;
      result.Coordinates.Y = Y;
      result.ModelRoomIndex = ModelRoomIndex;
      return result;
    }

    /// <summary>
    /// Field order here must match DeserializeFrom exactly, since the buffer carries no field tags.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
      Buffer.AddItem( PrimaryKeyWithinMapDefinition );
      Buffer.AddItem( Coordinates.X );
      Buffer.AddItem( Coordinates.Y );
      Buffer.AddItem( ModelRoomIndex );
      Buffer.AddItem( (int)TileType );
      Buffer.AddItem( (int)EntityType );
      Buffer.AddItem( ParentTileOffset.X );
      Buffer.AddItem( ParentTileOffset.Y );
    }
    /// <summary>
    /// Reads key, X, Y and room index first because Create needs them, then the tile, entity and
    /// parent offset. C# evaluates the two ReadInt32 calls left to right, so the offset's X is read
    /// before its Y.
    /// </summary>
    public static MissionMapDefinitionCell DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
      int PrimaryKeyWithinMapDefinition = InputBuffer.ReadInt32();
      int X = InputBuffer.ReadInt32();
      int Y = InputBuffer.ReadInt32();
      int ModelRoomIndex = InputBuffer.ReadInt32();

      MissionMapDefinitionCell result = Create( ModelRoomIndex, PrimaryKeyWithinMapDefinition, X, Y );
      result.TileType = (WorldMapTileType)InputBuffer.ReadInt32();
      result.EntityType = (GameEntityType)InputBuffer.ReadInt32();
      result.ParentTileOffset = ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
      return result;
    }
  }
  #endregion Mission Map Definition (complete definition of a map for later viewing and possible Unity-based editing)

#region MapModel (abstract model of the map which is then serialized to a no-longer-abstract map definition
  //This may be dramatic overkill, but at least it should be fun.
  public class MapModelRoom
  {
    /// <summary>
    /// Back reference used when serializing, to turn ConnectedRooms into positions within
    /// Model.Rooms.
    /// </summary>
    public MapModel Model = null;
    /// <summary>
    /// The room's area is the union of these rectangles, each scanned with half-open bounds by
    /// ContainsTileOfType.
    /// </summary>
    public readonly List<ZenmevelRectangle> ComponentRectangles = new List<ZenmevelRectangle>();
    public ZenmevelPoint OriginalCenter = ZenmevelPoint.ZeroZeroPoint;
    public readonly List<MapModelRoom> ConnectedRooms = new List<MapModelRoom>();
    public WorldMapTileType FloorType = WorldMapTileType.None;
    public WorldMapTileType FeatureType = WorldMapTileType.None;

    public MapModelRoomRole OriginalRole = MapModelRoomRole.None;

    //deserialization only (store the references until we HAVE them all)
    public List<int> DeserializationOnly_ConnectedRoomIndexes = null;
/*for pathfinding...*/
    public int TempPathfinding_CumulativeCost = 0;
    /// <summary>
    /// Path-search scratch state for searches over rooms rather than cells; it is not serialized.
    /// </summary>
    public MapModelRoom TempPathfinding_ParentTile = null;
    public int TempPathfinding_PathfindingCall = 0;
    public bool TempPathfinding_InOpenList = false;
    public bool TempPathfinding_InClosedList = false;
    /// <summary>
    /// The params array lets callers pass any number of rectangles, or none, as DeserializeFrom
    /// does before it adds rectangles read from the buffer.
    /// </summary>
    public MapModelRoom( MapModel Model, ZenmevelPoint OriginalCenter, WorldMapTileType FloorType, MapModelRoomRole Role, params ZenmevelRectangle[] ComponentRectangles )
    {
      this.Model = Model;
      this.OriginalCenter = OriginalCenter;
      this.FloorType = FloorType;
      this.OriginalRole = Role;
      this.ComponentRectangles.AddRange( ComponentRectangles );
    }

    /// <summary>
    /// Writes center, floor type, role and feature type, then the counted rectangles as X, Y, Width
    /// and Height, then connected rooms as indexes into Model.Rooms. A connected room missing from
    /// that list is written as -1 by IndexOf, which DeserializeFrom rejects.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
      Buffer.AddItem( this.OriginalCenter.X );
      Buffer.AddItem( this.OriginalCenter.Y );
      Buffer.AddItem( (int)this.FloorType );
      Buffer.AddItem( (int)this.OriginalRole );
      Buffer.AddItem( (int)this.FeatureType );
      Buffer.AddItem( this.ComponentRectangles.Count );
      for ( int i = 0; i < this.ComponentRectangles.Count; i++ )
      {
        Buffer.AddItem( this.ComponentRectangles[i].X );
        Buffer.AddItem( this.ComponentRectangles[i].Y );
        Buffer.AddItem( this.ComponentRectangles[i].Width );
        Buffer.AddItem( this.ComponentRectangles[i].Height );
      }
      Buffer.AddItem( this.ConnectedRooms.Count );
      for ( int i = 0; i < this.ConnectedRooms.Count; i++ )
        Buffer.AddItem( Model.Rooms.IndexOf( this.ConnectedRooms[i] ) );
    }
    /// <summary>
    /// Connections cannot be resolved yet because later rooms have not been read, so their indexes
    /// are kept in DeserializationOnly_ConnectedRoomIndexes until MapModel.DeserializeFrom links
    /// them.
    /// </summary>
    public static MapModelRoom DeserializeFrom( MapModel Model, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
      ZenmevelPoint OriginalCenter = ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
      WorldMapTileType FloorType = (WorldMapTileType)InputBuffer.ReadInt32();
      MapModelRoomRole Role = (MapModelRoomRole)InputBuffer.ReadInt32();
      MapModelRoom result = new MapModelRoom( Model, OriginalCenter, FloorType, Role );
      result.FeatureType = (WorldMapTileType)InputBuffer.ReadInt32();
      int CountA = InputBuffer.ReadInt32();
      for ( int i = 0; i < CountA; i++ )
      {
        result.ComponentRectangles.Add( ZenmevelRectangle.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );
      }
      result.DeserializationOnly_ConnectedRoomIndexes = new List<int>();
      CountA = InputBuffer.ReadInt32();
      for ( int i = 0; i < CountA; i++ )
      {
        result.DeserializationOnly_ConnectedRoomIndexes.Add( InputBuffer.ReadInt32() );
      }

      return result;
    }

    /// <summary>
    /// Scans each rectangle's cells in the map definition and returns on the first cell whose tile
    /// matches; a room with no rectangles returns false.
    /// </summary>
    public bool ContainsTileOfType( MissionMapDefinition MapDefinition, WorldMapTileType TileType )
    {
      for ( int i = 0; i < this.ComponentRectangles.Count; i++ )
      {
        ZenmevelRectangle Rect = this.ComponentRectangles[i];
        for ( int x = Rect.Left; x < Rect.Right; x++ )
          for ( int y = Rect.Top; y < Rect.Bottom; y++ )
          {
            MissionMapDefinitionCell cell = MapDefinition.GetCellAtPoint( x, y );
            if ( cell.TileType != TileType )
              continue;
            return true;
          }
      }

      return false;
    }
  }
  /// <summary>
  /// Holds the rooms in a list whose positions serve as room ids, both for cell ModelRoomIndex
  /// values and for serialized connections.
  /// </summary>
  public class MapModel
  {
    public ZenmevelRectangle OverallBounds = ZenmevelRectangle.AllZerosInstance;
    public readonly List<MapModelRoom> Rooms = new List<MapModelRoom>();

    private MapModel()
    {
    }

    /// <summary>
    /// Shifts the bounds left by their X and up by their Y so the stored origin becomes (0, 0);
    /// bounds at (10, 4) sized 20x15 become (0, 0) sized 20x15.
    /// </summary>
    public static MapModel Create( ZenmevelRectangle OverallBounds )
    {
      MapModel result = new MapModel();
      result.OverallBounds = OverallBounds;
      int OffsetXToRecenter = result.OverallBounds.X;
      int OffsetYToRecenter = result.OverallBounds.Y;
      result.OverallBounds = result.OverallBounds.MoveLeft( OffsetXToRecenter ).MoveUp( OffsetYToRecenter );
      for ( int i = 1; i < result.Rooms.Count; i++ )
      {
        MapModelRoom room = result.Rooms[i];
        room.OriginalCenter.X -= OffsetXToRecenter;
        room.OriginalCenter.Y -= OffsetYToRecenter;
      }

      return result;
    }

    /// <summary>
    /// The new room's id is its position in Rooms, which is the list's count just before it is
    /// added.
    /// </summary>
    public MapModelRoom PlaceRoom( ZenmevelPoint Location, WorldMapTileType NewRoomType, MapModelRoomRole Role, params ZenmevelRectangle[] ComponentRectangles )
    {
      MapModelRoom room;
      this.Rooms.Add( room = new MapModelRoom( this, Location, NewRoomType, Role, ComponentRectangles ) );

      return room;
    }

    /// <summary>
    /// Field order must match DeserializeFrom: bounds X, Y, Width, Height, room count, then each
    /// room.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
      Buffer.AddItem( OverallBounds.X );
      Buffer.AddItem( OverallBounds.Y );
      Buffer.AddItem( OverallBounds.Width );
      Buffer.AddItem( OverallBounds.Height );
      Buffer.AddItem( Rooms.Count );
      for ( int i = 0; i < Rooms.Count; i++ )
        Rooms[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }
    public static MapModel DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
      MapModel result = new MapModel();
      result.OverallBounds = ZenmevelRectangle.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
      int Count = InputBuffer.ReadInt32();
      for ( int i = 0; i < Count; i++ )
      {
        result.Rooms.Add( MapModelRoom.DeserializeFrom( result, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
      }
      // Second pass: every room now exists, so each stored index can become a reference. An index
      // outside the room list throws instead of linking the wrong room.
      for ( int i = 0; i < result.Rooms.Count; i++ )
      {
        MapModelRoom room = result.Rooms[i];
        for ( int j = 0; j < room.DeserializationOnly_ConnectedRoomIndexes.Count; j++ )
        {
          int connectedIndex = room.DeserializationOnly_ConnectedRoomIndexes[j];
          if ( connectedIndex < 0 || connectedIndex >= result.Rooms.Count )
            throw new Exception( "MapModel.DeserializeFrom: invalid connected room index '" + connectedIndex + "'!" );
          room.ConnectedRooms.Add( result.Rooms[connectedIndex] );
        }
        // The index list is dropped once it has been linked, so it exists only while loading.
        room.DeserializationOnly_ConnectedRoomIndexes = null;
      }
      return result;
    }
  }
  #endregion MapModel (abstract model of the map which is then serialized to a no-longer-abstract map definition
