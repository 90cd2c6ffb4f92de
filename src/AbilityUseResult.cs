/*
 * Holds the outcome of one ability use so it can be written to a serialization buffer and rebuilt
 * on the receiving side. The outcome covers a result type, updated map tiles, generated tile IDs,
 * spawned entities, a related tile ID, a connection flag, an optional new module and exo pod, and
 * a pre-serialized string. A result made by CreateNew can be filled freely, while one made by
 * DeserializeFrom accepts writes only while it is being read and is read-only afterwards. When the
 * game demands it, the guarded members throw unless
 * Game.Instance.IsInAbilityDeserializationOrProcessing is non-null. List data is handed back in
 * insertion order through per-list cursors that are not serialized, so readers must call the
 * Get-next methods in the order the producer called the Add methods.
 */
using System.Collections.Generic;

    public class AbilityUseResult
    {
        #region static: Creation
        /// <summary>
        /// Builds a result that the local process fills in; the true flag lets the setters and Add
        /// methods work without the deserialization window. The constructor is private, so this and
        /// DeserializeFrom are the only ways to get an instance.
        /// </summary>
        public static AbilityUseResult CreateNew()
        {
            return new AbilityUseResult( true );
        }
        #endregion

        #region really just return-only stuff, though these are destined to be sent on multiplayer later anyway
        
        /// <summary>
        /// Stays Unknown until a producer sets it; it is the first value written by SerializeTo, as
        /// an int.
        /// </summary>
        private AbilityUseResultType resultType = AbilityUseResultType.Unknown;
        public AbilityUseResultType ResultType
        {
            get
            {
                // Throws only when the game's strict setting is on and no ability is being
                // processed or deserialized; with the setting off, access is allowed anywhere.
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.ResultType_get called when not in ability processing" );
                return this.resultType;
            }
            set
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.ResultType_set called when not in ability processing" );
                // Writes are accepted for locally generated results, or for a received result only
                // while DeserializeFrom is filling it, so a received result cannot be changed once
                // returned.
                if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                    throw new System.Exception( "Error: AbilityUseResult.ResultType_set called when !this.IsBeingGeneratedByThisProcess" );
                this.resultType = value;
            }
        }

        /// <summary>
        /// Created on the first AddUpdatedMapTile; while null, SerializeTo writes a count of 0.
        /// </summary>
        private List<WorldMapTile> updatedMapTileData = null;
        /// <summary>
        /// Read cursor for GetNextUpdatedMapTileData; not serialized, so a deserialized copy starts
        /// at 0, and the shown code never moves it back, so each tile is handed out once.
        /// </summary>
        private int notSerialized_index_GetNextUpdatedMapTileData = 0;
        public void AddUpdatedMapTile( WorldMapTile MapTile )
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.AddUpdatedMapTile called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new System.Exception( "Error: AbilityUseResult.AddUpdatedMapTile called when !this.IsBeingGeneratedByThisProcess" );
            if ( this.updatedMapTileData == null )
                this.updatedMapTileData = new List<WorldMapTile>();
            this.updatedMapTileData.Add( MapTile );
        }
        /// <summary>
        /// Returns tiles in insertion order and advances the cursor, returning null when the list
        /// is absent or used up; with two tiles added, three calls give tile 0, tile 1, then null.
        /// There is no write-permission check, so a received result can be read here.
        /// </summary>
        public WorldMapTile GetNextUpdatedMapTileData()
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.GetNextUpdatedMapTileData called when not in ability processing" );
            if (this.updatedMapTileData == null || this.updatedMapTileData.Count <= this.notSerialized_index_GetNextUpdatedMapTileData)
                return null;
            WorldMapTile MapTile = this.updatedMapTileData[this.notSerialized_index_GetNextUpdatedMapTileData];
            this.notSerialized_index_GetNextUpdatedMapTileData += 1;
            return MapTile;
        }
        /// <summary>
        /// Linear search by MapTilePrimaryKeyID returning the first match, or null; it does not
        /// touch the Get-next cursor.
        /// </summary>
        public WorldMapTile GetUpdatedMapTileDataFor( int MapTileID )
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing" );
            if ( this.updatedMapTileData == null )
                return null;
            for ( int i = 0; i < this.updatedMapTileData.Count; i++ )
            {
                WorldMapTile Next = this.updatedMapTileData[ i ];
                if ( Next.MapTilePrimaryKeyID != MapTileID )
                    continue;
                return Next;
            }
            return null;
        }

        /// <summary>
        /// Created on the first AddGeneratedTileID; written as a count followed by each int.
        /// </summary>
        private List<int> GeneratedTileIDs = null;
        /// <summary>
        /// Read cursor for GetGeneratedTileID, not serialized, starting at 0 on both sides.
        /// </summary>
        private int notSerialized_index_GetGeneratedRandomInt = 0;
        public void AddGeneratedTileID( int RandomInt )
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.AddGeneratedRandomInt called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new System.Exception( "Error: AbilityUseResult.AddGeneratedRandomInt called when !this.IsBeingGeneratedByThisProcess" );
            if ( this.GeneratedTileIDs == null )
                this.GeneratedTileIDs = new List<int>();
            this.GeneratedTileIDs.Add( RandomInt );
        }
        /// <summary>
        /// Hands out IDs in insertion order; returns 0 when the list is absent or used up, so a
        /// stored 0 and an exhausted list look the same to the caller.
        /// </summary>
        public int GetGeneratedTileID()
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing" );
            if (this.GeneratedTileIDs == null || this.GeneratedTileIDs.Count <= this.notSerialized_index_GetGeneratedRandomInt)
                return 0;
            int ToReturn = this.GeneratedTileIDs[ this.notSerialized_index_GetGeneratedRandomInt ];
            this.notSerialized_index_GetGeneratedRandomInt += 1;
            return ToReturn;
        }


        /// <summary>
        /// Stays null on a received result when the sent count was 0; DeserializeFrom fills it
        /// directly rather than through AddNewlySpawnedEntity.
        /// </summary>
        private List<GameEntity> newlySpawnedEntities = null;
        private int notSerialized_index_GetNextNewlySpawnedEntity = 0;
        public void AddNewlySpawnedEntity( GameEntity NewEntity )
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.AddNewlySpawnedEntity called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new System.Exception( "Error: AbilityUseResult.AddNewlySpawnedEntity called when !this.IsBeingGeneratedByThisProcess" );
			if ( this.newlySpawnedEntities == null )
				this.newlySpawnedEntities = new List<GameEntity>();
			this.newlySpawnedEntities.Add( NewEntity );
        }
        /// <summary>
        /// Returns the backing list itself, or null if nothing was added. Unlike the other getters
        /// it also requires write permission, so on a received result it throws once
        /// DeserializeFrom has returned.
        /// </summary>
        public IEnumerable<GameEntity> GetNewlySpawnedEntitiesAddedDuringThisProcessing()
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.GetNewlySpawnedEntitiesAddedDuringThisProcessing called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new System.Exception( "Error: AbilityUseResult.GetNewlySpawnedEntitiesAddedDuringThisProcessing called when !this.IsBeingGeneratedByThisProcess" );
            return this.newlySpawnedEntities;
        }
        /// <summary>
        /// Unlike the other Get-next methods this throws when nothing is left, with the current
        /// ability context in the message; check GetHasMoreNewlySpawnedEntities first to avoid it.
        /// </summary>
        public GameEntity GetNextNewlySpawnedEntity()
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new System.Exception( "Error: AbilityUseResult.GetNextNewlySpawnedEntity called when not in ability processing" );
            if (this.newlySpawnedEntities == null || this.newlySpawnedEntities.Count <= this.notSerialized_index_GetNextNewlySpawnedEntity)
                throw new System.Exception( "AbilityUseResult.GetNextNewlySpawnedEntity(): error, no new entities left!  Indicates client not processing result from server properly. (probably was AbilityType." + Game.Instance.IsInAbilityDeserializationOrProcessing + ")" );
            GameEntity Entity = this.newlySpawnedEntities[ this.notSerialized_index_GetNextNewlySpawnedEntity ];
            this.notSerialized_index_GetNextNewlySpawnedEntity += 1;
            return Entity;
        }
        /// <summary>
        /// Has no processing guard. With 3 entities and 3 GetNextNewlySpawnedEntity calls, the
        /// cursor is 3, so 3 &lt;= 3 and it returns false.
        /// </summary>
        public bool GetHasMoreNewlySpawnedEntities()
        {
            if ( this.newlySpawnedEntities == null )
                return false;
            if ( this.newlySpawnedEntities.Count <= this.notSerialized_index_GetNextNewlySpawnedEntity )
                return false;
            return true;
        }
        
        /// <summary>
        /// Defaults to 0 and is always serialized, even when unset.
        /// </summary>
        private int relatedTileID = 0;
        public int RelatedTileID
        {
            get
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.relatedTileID_get called when not in ability processing" );
                return this.relatedTileID;
            }
            set
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.relatedTileID_set called when not in ability processing" );
                if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                    throw new System.Exception( "Error: AbilityUseResult.relatedTileID_set called when !this.IsBeingGeneratedByThisProcess" );
                this.relatedTileID = value;
            }
        }
        

        /// <summary>
        /// Defaults to false and is serialized as a bool right after RelatedTileID.
        /// </summary>
        private bool currentIsConnectedForRelatedPlayerAccount = false;
        public bool CurrentIsConnectedForRelatedPlayerAccount
        {
            get
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.currentIsConnectedForRelatedPlayerAccount_get called when not in ability processing" );
                return this.currentIsConnectedForRelatedPlayerAccount;
            }
            set
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.currentIsConnectedForRelatedPlayerAccount_set called when not in ability processing" );
                if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                    throw new System.Exception( "Error: AbilityUseResult.currentIsConnectedForRelatedPlayerAccount_set called when !this.IsBeingGeneratedByThisProcess" );
                this.currentIsConnectedForRelatedPlayerAccount = value;
            }
        }

        /// <summary>
        /// Null means no module; SerializeTo writes a presence bool before the module body.
        /// </summary>
        private SystemModule newlyCreatedSystemModule = null;
        public SystemModule NewlyCreatedSystemModule
        {
            get
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.newlyCreatedSystemModule_get called when not in ability processing" );
                return newlyCreatedSystemModule;
            }
            set
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.newlyCreatedSystemModule_set called when not in ability processing" );
                if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                    throw new System.Exception( "Error: AbilityUseResult.newlyCreatedSystemModule_set called when !this.IsBeingGeneratedByThisProcess" );
                this.newlyCreatedSystemModule = value;
            }
        }

        /// <summary>
        /// Null means no exo pod; serialized the same way as the module, right after it.
        /// </summary>
        private ExoPod newlyCreatedExoPod = null;
        public ExoPod NewlyCreatedExoPod
        {
            get
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.newlyCreatedExoPod_get called when not in ability processing" );
                return this.newlyCreatedExoPod;
            }
            set
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.newlyCreatedExoPod_set called when not in ability processing" );
                if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                    throw new System.Exception( "Error: AbilityUseResult.newlyCreatedExoPod_set called when !this.IsBeingGeneratedByThisProcess" );
                this.newlyCreatedExoPod = value;
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null and is written last by SerializeTo.
        /// </summary>
        private string preSerializedData = "";
        public string PreSerializedData
        {
            get
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.preSerializedData_get called when not in ability processing" );
                return this.preSerializedData;
            }
            set
            {
                if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing && Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                    throw new System.Exception( "Error: AbilityUseResult.preSerializedData_set called when not in ability processing" );
                if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                    throw new System.Exception( "Error: AbilityUseResult.preSerializedData_set called when !this.IsBeingGeneratedByThisProcess" );
                this.preSerializedData = value;
            }
        }
        #endregion

        #region constructors and serialization
        /// <summary>
        /// True only for results from CreateNew; the backing field is readonly, so this never
        /// changes for an instance.
        /// </summary>
        public bool IsBeingGeneratedByThisProcess
        {
            get
            {
                return this.isBeingGeneratedByThisProcess;
            }
        }

        readonly bool isBeingGeneratedByThisProcess = false;
        /// <summary>
        /// True only between the start and end of DeserializeFrom, opening the setters and Add
        /// methods on a received result.
        /// </summary>
        bool isInTheMiddleOfBeingDeserialized = false;
        AbilityUseResult( bool isBeingGeneratedByThisProcess )
        {
            this.isBeingGeneratedByThisProcess = isBeingGeneratedByThisProcess;
        }

        /// <summary>
        /// The write order here must match DeserializeFrom exactly: type, tile count and tiles, ID
        /// count and IDs, related tile, connection flag, entity count and entities, module flag and
        /// module, exo pod flag and pod, string. Values are read through the guarded properties, so
        /// under the strict setting this must also run during ability processing.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer )
        {
            OutputBuffer.AddItem( (int) this.ResultType );
            // A null list is written as count 0, and the reader then leaves its own list null.
            if ( this.updatedMapTileData == null )
                OutputBuffer.AddItem( 0 );
            else
            {
                OutputBuffer.AddItem( this.updatedMapTileData.Count );
                for ( int i = 0; i < this.updatedMapTileData.Count; i++ )
                    this.updatedMapTileData[ i ].SerializeTo( OutputBuffer, true );
            }
            if ( this.GeneratedTileIDs == null )
                OutputBuffer.AddItem( 0 );
            else
            {
                OutputBuffer.AddItem( this.GeneratedTileIDs.Count );
                for ( int i = 0; i < this.GeneratedTileIDs.Count; i++ )
                    OutputBuffer.AddItem( this.GeneratedTileIDs[ i ] );
            }
            OutputBuffer.AddItem( this.RelatedTileID );
            OutputBuffer.AddItem( this.CurrentIsConnectedForRelatedPlayerAccount );
            
            if ( this.newlySpawnedEntities == null )
                OutputBuffer.AddItem( 0 );
            else
            {
                OutputBuffer.AddItem( this.newlySpawnedEntities.Count );
                for ( int i = 0; i < this.newlySpawnedEntities.Count; i++ )
                    this.newlySpawnedEntities[ i ].SerializeTo( OutputBuffer, true );
            }
            
            // The presence bool tells the reader whether a module body follows.
            OutputBuffer.AddItem( this.NewlyCreatedSystemModule != null );
            if ( this.NewlyCreatedSystemModule != null )
                this.NewlyCreatedSystemModule.SerializeTo( OutputBuffer, true );
			
            OutputBuffer.AddItem( this.NewlyCreatedExoPod != null );
			if ( this.NewlyCreatedExoPod != null )
				this.NewlyCreatedExoPod.SerializeTo( OutputBuffer, true );

            OutputBuffer.AddItem( this.PreSerializedData );
        }
        /// <summary>
        /// Creates a result marked as not generated here, opens the write window, fills it through
        /// the same setters and Add methods used by producers, and closes the window before
        /// returning.
        /// </summary>
        public static AbilityUseResult DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
        {
            AbilityUseResult Result = new AbilityUseResult( false );
            Result.isInTheMiddleOfBeingDeserialized = true;
            Result.ResultType = (AbilityUseResultType) InputBuffer.ReadInt32();

			// Count prefix; 0 or a negative value skips the loop and leaves the list null.
			int max = InputBuffer.ReadInt32();
            for ( int i = 0; i < max; i++ )
                Result.AddUpdatedMapTile( WorldMapTile.DeserializeFrom( InputBuffer, Configuration.GetCurrentWorldVersion(), true ) );
            
			max = InputBuffer.ReadInt32();
			for ( int i = 0; i < max; i++ )
                Result.AddGeneratedTileID( InputBuffer.ReadInt32() );

            Result.RelatedTileID = InputBuffer.ReadInt32();
            Result.CurrentIsConnectedForRelatedPlayerAccount = InputBuffer.ReadBool();

			max = InputBuffer.ReadInt32();
            // With a count of 0 the field stays null, so GetNextNewlySpawnedEntity would throw on
            // this result.
            if ( max > 0 )
            {
                Result.newlySpawnedEntities = new List<GameEntity>();
                for ( int i = 0; i < max; i++ )
                {
                    GameEntity Entity = GameEntity.DeserializeFrom( InputBuffer, true, Configuration.GetCurrentWorldVersion() );
                    Result.newlySpawnedEntities.Add( Entity );
                }
            }

            SystemModule NewModule = null;
            // The module body is always read when its flag is set, even if it is then dropped, so
            // the buffer stays aligned for the exo pod and string that follow.
            if ( InputBuffer.ReadBool() )
            {
                NewModule = SystemModule.DeserializeFrom( InputBuffer, true, Configuration.GetCurrentWorldVersion(), null );
                // A module whose type is deprecated is read but not kept, leaving
                // NewlyCreatedSystemModule null on the receiver.
                if (NewModule.TypeData.IsDeprecated)
                {
                    //do nothing; we ignore it
                }
                else
                {
                    Result.NewlyCreatedSystemModule = NewModule;
                }
            }

            if ( InputBuffer.ReadBool() )
                Result.NewlyCreatedExoPod = ExoPod.DeserializeFrom( InputBuffer, true, Configuration.GetCurrentWorldVersion() );

            Result.PreSerializedData = InputBuffer.ReadString();

            // Closes the write window; from here on, setters and Add methods on this result throw.
            Result.isInTheMiddleOfBeingDeserialized = false;
            return Result;
        }
        #endregion
        /// <summary>
        /// Empties the spawned-entity list but keeps the list object and its cursor. After this
        /// GetHasMoreNewlySpawnedEntities returns false because the count of 0 is no larger than
        /// the cursor. Other data is left as is.
        /// </summary>
        public void CleanupAfterUse()
        {
            if ( this.newlySpawnedEntities != null )
                this.newlySpawnedEntities.Clear();
        }

    }
