    /// <summary>
    /// Secondary tile functions; None is zero, so an unset field reads as None.
    /// </summary>
    public enum WorldMapTileSecondarySpecialFunction {
        None,
        BasicLand,
    }
