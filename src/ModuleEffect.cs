    /// <summary>
    /// One effect of a module: a type definition looked up by enum, a category restriction, a
    /// magnitude and an item-level investment, with creation, copying, serialization and display
    /// text. Every instance comes from the private constructor, which resolves TypeData from
    /// ModuleEffectTypeData.Lookup by the enum's int value and preloads its images. SerializeTo
    /// writes type, category, magnitude and investment in that order, and DeserializeFrom reads
    /// them back in the same order. Display text fills the type's name format with the magnitude,
    /// either as a whole number or multiplied by 100 as a percentage.
    /// </summary>
    public class ModuleEffect
    {
        public ModuleEffectTypeData TypeData;
        public EntitySystemCategory AppliesOnlyToSystemCategory = EntitySystemCategory.None;
        public int OriginalItemLevelInvestment = 0;
        public float Magnitude = 0;
        private ModuleEffect( ModuleEffectType Type )
        {
            this.TypeData = ModuleEffectTypeData.Lookup[ (int)Type ];
            this.PreloadAllImages();
        }
        /// <summary>
        /// Investment defaults to 0 when not given.
        /// </summary>
        public static ModuleEffect Create(ModuleEffectType Type, EntitySystemCategory AppliesOnlyToSsytemCategory, float Magnitude, int OriginalItemLevelInvestment = 0 )
        {
            return new ModuleEffect( Type )
                   {
                       AppliesOnlyToSystemCategory = AppliesOnlyToSsytemCategory,
                       Magnitude = Magnitude,
                       OriginalItemLevelInvestment = OriginalItemLevelInvestment
                   };
        }

        public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
        {
            // The field order must match DeserializeFrom: type, category, magnitude, investment.
            Buffer.AddItem( (int)TypeData.Type ).AddItem( (int) AppliesOnlyToSystemCategory ).AddItem( Magnitude ).AddItem( OriginalItemLevelInvestment );
        }
        public static ModuleEffect DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
        {
            ModuleEffectType Type = (ModuleEffectType) InputBuffer.ReadInt32();
            // Object initializer assignments run in written order, so the three reads happen in
            // the same order SerializeTo wrote them.
            return new ModuleEffect( Type )
                   {
                       AppliesOnlyToSystemCategory = (EntitySystemCategory)InputBuffer.ReadInt32(),
                       Magnitude = InputBuffer.ReadFloat(),
                       OriginalItemLevelInvestment = InputBuffer.ReadInt32()
                   };
        }

        public void PreloadAllImages()
        {
            this.TypeData.PreloadAllImages();
        }

        /// <summary>
        /// Builds a new instance that resolves TypeData again from the type and copies the three
        /// value fields.
        /// </summary>
        public ModuleEffect GetDeepCopy()
        {
            return new ModuleEffect( TypeData.Type )
                   {
                       AppliesOnlyToSystemCategory = this.AppliesOnlyToSystemCategory,
                       Magnitude = this.Magnitude,
                       OriginalItemLevelInvestment = this.OriginalItemLevelInvestment
                   };
        }

        public string GetDisplayName()
        {
            // A magnitude of 3.6 shown as a whole number gives "4", and 0.25 shown as a percent
            // gives "25", which is placed into the type's name format.
            if ( this.TypeData.DisplayAsWholeNumberInsteadOfPercent )
                return string.Format( this.TypeData.Name, this.Magnitude.ToString("0") );
            else
                return string.Format( this.TypeData.Name, (this.Magnitude * 100f).ToString("0") );
        }

        public void WriteOneLineDescriptionToBuffer( ZenmevelCharacterDoubleBuffer Buffer, EntitySystemCategory InContextOfSystemCategory )
        {
            // In debug output the investment is prefixed in parentheses.
            if ( Game.Instance.DebugOutputOn )
                Buffer.Add( "(" ).Add( OriginalItemLevelInvestment ).Add( ")" );
            // The category tag is added only for a restricted effect when the caller gives no
            // category of its own; its text comes from the language key "EntitySystemCategory_"
            // plus the enum name.
            if ( this.AppliesOnlyToSystemCategory != EntitySystemCategory.None
              && InContextOfSystemCategory == EntitySystemCategory.None)
                Buffer.Add( "(" ).Add( Language.Current.GetValue("EntitySystemCategory_" + this.AppliesOnlyToSystemCategory) ).Add( ") " );
            // Uses the same number formatting as GetDisplayName.
            if ( this.TypeData.DisplayAsWholeNumberInsteadOfPercent )
                Buffer.Add( string.Format( this.TypeData.Name, this.Magnitude.ToString("0") ) );
            else
                Buffer.Add( string.Format( this.TypeData.Name, (this.Magnitude * 100f).ToString("0") ) );
        }
    }
