public enum WorldMapTileSpecialFunction {
        /// <summary>
        /// None is 0 and is the default for any tile without a special function.
        /// </summary>
        None,
        Blockade, //expected to have a world section entry
        OutOfBounds,
    }
