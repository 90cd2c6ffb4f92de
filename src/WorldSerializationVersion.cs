/// <summary>
    /// This is used for save/load purposes. When serializing, it is saved as a singular byte.
    /// </summary>
    public enum WorldSerializationVersion {
        /// <summary>
        /// Saved as a single byte, so the members must stay within 0 to 255 and keep their order;
        /// None = 0 means no version was read.
        /// </summary>
        None = 0,
        /// <summary>
        /// This is the version in the far past, where the game stored the world map data in the Adventures directory, not in an Expeditions subfolder.
        /// </summary>
        _1,
        /// <summary>
        /// This is the version in the past where the game stored Expeditions in folders, meaning that the map data was in a subfolder of Adventures.
        /// </summary>
        _2,
        /// <summary>
        /// This is the version where min and max x and z ints were dropped from the header.
        /// </summary>
        _3,
        /// <summary>
        /// This is the version where minimap data/discovery was changed to being tied into the tiles.
        /// </summary>
        _4,
        /// <summary>
        /// this is the version where hull was changed to power, and reaching 6 means the player is dead, etc.
        /// </summary>
        _5,
        /// <summary>
        /// This is the version where BumpedRecently was removed from several Entity classes.
        /// </summary>
        _6,
        /// <summary>
        /// This is the version where the Tile entries were moved from the VisibleTile side into the MapTile side.
        /// </summary>
        _7,
        /// <summary>
        /// This is the version where we did the massive data compression change
        /// </summary>
        _8,
        /// <summary>
        /// This is the version where we stopped using individual files per map chunk, but instead did a size-sorted zip of them
        /// </summary>
        _9,
        /// <summary>
        /// This is the version right after world grid movement constraints were tightened to ensure consistency there.
        /// </summary>
        _10,
        /// <summary>
        /// This is the version right after overlays were stored alongside their respective terrain, with overlays being the lower 16-bits of the int, and terrain being the upper 16.
        /// </summary>
        _11,
        /// <summary>
        /// This is the version right after terrain Z heights were added
        /// </summary>
        _12,
        Version10_ExoActions,
        Version11_NonExoTwoWeapons,
        BrokeStealthLastTurn,
        AddedTokenHP,
        IsSummonedEnemyUnit,
        FluctatingEconomies,
        IsNewModules,
        SpecialGunModeAndExoVisionRange,
        Absolute_26_City_Map_Revisions,
        /// <summary>
        /// This goes along with a save format change. That "next" version is the next version of that save format, whatever it is.
        /// </summary>
        Next
    } // WorldSerializationVersion
