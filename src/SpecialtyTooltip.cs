/*
 * A single shared tooltip window that rebuilds its labels for one hovered subject each time
 * ShowDataFor is called. The subject can be a city map node, a map tile, a unit type, a live
 * entity or one of its systems, an exo pod, an ability or a fixed HUD button. The public overloads
 * record which button to align to and forward to one private builder. That builder checks whether
 * the HUD may show, stores the subject, clears the old labels, adds new ones for the first
 * matching subject, then places the window. ShouldBeDrawnNextGUIFrame is cleared after every
 * render, and SubclassUpdateNonSim wipes the subject when no call arrived since the last update,
 * so callers must call ShowDataFor every frame to keep the tooltip up.
 */
using UnityEngine;
using System;

public class SpecialtyTooltip : AbstractZenmevelWindow
{
    /// <summary>
    /// FadeInAmount is restored to this value by SubclassReinitializeForNewGame, so a reset tooltip
    /// starts fully faded in.
    /// </summary>
    public const float STARTING_FADE_IN_AMOUNT = 1f;
    /// <summary>
    /// Width passed to every heading and paragraph label, so it sets the tooltip's text column
    /// width.
    /// </summary>
    public const int MAIN_WIDTH = 750;
    public const int EXTENDED_WIDTH = 700;
    public const float WAIT_TIME = 0.0f;
    /// <summary>
    /// The constructor is private, so this field holds the only instance created here, and every
    /// caller shares its subject and alignment state.
    /// </summary>
    public static SpecialtyTooltip Instance = new SpecialtyTooltip();

    /// <summary>
    /// Static buffer reused for the list of mission-long effects. It is reset before each fill and
    /// emptied again by GetStringAndResetForNextUpdate.
    /// </summary>
    private static readonly ZenmevelCharacterDoubleBuffer entityMissionEffectsBuffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// Subject fields, at most one of which the public overloads fill per call. The builder's
    /// if/else chain renders the first non-null one, and SubclassReinitializeForNewGame resets them
    /// all.
    /// </summary>
    public CityMapNode ParentCityMapNode = null;
    public WorldMapTileTypeData ParentWorldMapTileTypeData = null;
    public GameEntityTypeData ParentGameEntityTypeData = null;
    public WorldMapTile ParentWorldMapTile = null;
    public ExoPod ParentExoPod = null;
    public GameEntity ParentGameEntity = null;
    /// <summary>
    /// Length acts as the "no slot" value. Any other value makes the GameEntity branch describe
    /// only the system in that ring slot instead of the whole entity.
    /// </summary>
    public RingMenuItemType ParentRingMenuItemType = RingMenuItemType.Length; //so it can perhaps differentiate between equipped items and stored ones
    /// <summary>
    /// None means no ability. The builder treats that value as the absence of an ability subject.
    /// </summary>
    public AbilityType ParentAbilityType = AbilityType.None;
    /// <summary>
    /// None means no HUD button case, matching the default branch of the edge-case switch, which
    /// adds nothing.
    /// </summary>
    public SpecialtyTooltipEdgeCaseType ParentEdgeCaseType = SpecialtyTooltipEdgeCaseType.None;
    /// <summary>
    /// Alignment targets for DoWindowPlacement, which checks the button first, then the label, and
    /// otherwise uses the bottom bar or sidebar position.
    /// </summary>
    public ZenmevelLabel LabelToAlignTo = null;
    public ZenmevelButton ButtonToAlignTo = null;
    /// <summary>
    /// Only Down, Right and DownRight move the window. With the default Center, neither the button
    /// nor the label branch sets a position before the screen-edge clamp.
    /// </summary>
    public AnchorLocation ButtonAnchorType = AnchorLocation.Center;
    /// <summary>
    /// Seconds left before a delayed tooltip may show. SubclassUpdateNonSim counts it down while
    /// requests keep arriving. While it is above zero, the builder suppresses drawing unless a tile
    /// type or entity type is passed.
    /// </summary>
    public float WaitTime = 0.0f;
    /// <summary>
    /// Set by each call that passes the HUD checks and cleared by SubclassUpdateNonSim. A frame
    /// with no call therefore triggers a full reset.
    /// </summary>
    public bool WantsToDraw = false;

    /// <summary>
    /// Sets the window up as a passive overlay. It cannot be dragged or auto-closed, takes no mouse
    /// input, lets clicks pass to the game, and sits on the special tooltip draw layer.
    /// </summary>
    private SpecialtyTooltip()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        DrawLayer = DrawLayer.GUI_TooltipSpecial;
        CanBeAutoClosed = false;
        OverrideBackgroundStyle = Game.defPanelTextDarker;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
        ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
        CanReceiveMouseInput = false;
        FadeInSpeed = 3f;
        OverrideBackgroundStyle = Game.defPanelTextDarker;
    }

    /// <summary>
    /// Clears every subject and alignment target and restores full fade. SubclassUpdateNonSim also
    /// calls this after an update with no request, so a stale subject never lingers. WaitTime,
    /// WantsToDraw and ButtonAnchorType are not touched here.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        this.ParentCityMapNode = null;
        this.ParentWorldMapTileTypeData = null;
        this.ParentGameEntityTypeData = null;
        this.ParentWorldMapTile = null;
        this.ParentGameEntity = null;
        this.ParentExoPod = null;
        this.ParentRingMenuItemType = RingMenuItemType.Length;
        this.ParentAbilityType = AbilityType.None;
        this.ParentEdgeCaseType = SpecialtyTooltipEdgeCaseType.None;
        this.ButtonToAlignTo = null;
        this.LabelToAlignTo = null;
        this.FadeInAmount = STARTING_FADE_IN_AMOUNT;
    }

    protected override void SubclassInit()
    {
    }

    /// <summary>
    /// Does it by the button and aligns to that if the button is not null
    /// </summary>
    public void ShowDataFor( GameEntityTypeData ParentGameEntityTypeData, ZenmevelButton ButtonToAlignTo, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        this.ButtonToAlignTo = ButtonToAlignTo;
        this.ShowDataFor( null, null, ParentGameEntityTypeData, null, null, null, RingMenuItemType.Length, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, ButtonAnchorType, IgnoreWaitTime );
    }
    public void ShowDataFor( ExoPod ParentExoPod, ZenmevelButton ButtonToAlignTo, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        this.ButtonToAlignTo = ButtonToAlignTo;
        this.ShowDataFor( null, null, null, null, null, ParentExoPod, RingMenuItemType.Length, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, ButtonAnchorType, IgnoreWaitTime );
    }
    public void ShowDataFor( GameEntity ParentGameEntity, ZenmevelButton ButtonToAlignTo, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        this.ButtonToAlignTo = ButtonToAlignTo;
        this.ShowDataFor( null, null, null, null, ParentGameEntity, null, RingMenuItemType.Length, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, ButtonAnchorType, IgnoreWaitTime );
    }
    /// <summary>
    /// Same as the entity overload, but the ring slot makes the builder show only that slot's
    /// system, with its power, range and ammo.
    /// </summary>
    public void ShowDataFor( GameEntity ParentGameEntity, RingMenuItemType ParentRingMenuItemType, ZenmevelButton ButtonToAlignTo, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        this.ButtonToAlignTo = ButtonToAlignTo;
        this.ShowDataFor( null, null, null, null, ParentGameEntity, null, ParentRingMenuItemType, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, ButtonAnchorType, IgnoreWaitTime );
    }
    public void ShowDataFor( AbilityType ParentAbilityType, ZenmevelButton ButtonToAlignTo, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        this.ButtonToAlignTo = ButtonToAlignTo;
        this.ShowDataFor( null, null, null, null, null, null, RingMenuItemType.Length, ParentAbilityType, SpecialtyTooltipEdgeCaseType.None, ButtonAnchorType, IgnoreWaitTime );
    }
    public void ShowDataFor( SpecialtyTooltipEdgeCaseType ParentEdgeCaseType, ZenmevelButton ButtonToAlignTo, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        this.ButtonToAlignTo = ButtonToAlignTo;
        this.ShowDataFor( null, null, null, null, null, null, RingMenuItemType.Length, AbilityType.None, ParentEdgeCaseType, ButtonAnchorType, IgnoreWaitTime );
    }

    /// <summary>
    /// Overloads without a button clear both alignment targets. The DownRight anchor then goes
    /// unused, because DoWindowPlacement reads the anchor only for a button or label.
    /// </summary>
    public void ShowDataFor( CityMapNode ParentCityMapNode, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        ButtonToAlignTo = null;
        this.ShowDataFor( ParentCityMapNode, null, null, null, null, null, RingMenuItemType.Length, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, AnchorLocation.DownRight, IgnoreWaitTime );
    }
    public void ShowDataFor( WorldMapTile ParentWorldMapTile, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        ButtonToAlignTo = null;
        this.ShowDataFor( null, null, null, ParentWorldMapTile, null, null, RingMenuItemType.Length, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, AnchorLocation.DownRight, IgnoreWaitTime );
    }
    public void ShowDataFor( GameEntity ParentGameEntity, bool IgnoreWaitTime )
    {
        LabelToAlignTo = null;
        ButtonToAlignTo = null;
        this.ShowDataFor( null, null, null, null, ParentGameEntity, null, RingMenuItemType.Length, AbilityType.None, SpecialtyTooltipEdgeCaseType.None, AnchorLocation.DownRight, IgnoreWaitTime );
    }

    /// <summary>
    /// Builds the tooltip. It returns early when the HUD is hidden, the hide-GUI key is bound, or
    /// the mouse is outside the game window. It then stores the subject, rebuilds the labels for
    /// the first non-null subject in a fixed order, and finally sizes and places the window.
    /// </summary>
    private void ShowDataFor( CityMapNode ParentCityMapNode, WorldMapTileTypeData ParentWorldMapTileTypeData, GameEntityTypeData ParentGameEntityTypeData, WorldMapTile ParentWorldMapTile, GameEntity ParentGameEntity, ExoPod ParentExoPod, RingMenuItemType ParentRingMenuItemType, AbilityType ParentAbilityType, SpecialtyTooltipEdgeCaseType ParentEdgeCaseType, AnchorLocation ButtonAnchorType, bool IgnoreWaitTime )
    {
        // These early returns happen before WantsToDraw is set. A blocked call therefore counts as
        // no request, and the next SubclassUpdateNonSim resets the tooltip.
        if (!Game.Instance.ShowGameHUD)
            return;

        if ( Game.Instance.ActiveKeyBinds[(int)KeyBindTypes.HideGUI] != InputSource.None )
            return;

        if ( !ZenmevelMouseInput.Instance.InsideGameWindow )
            return;

        // Both flags are raised before the emptiness check. An empty request hides the window but
        // still counts as a request, so the stored subject survives that update.
        ShouldBeDrawnNextGUIFrame = true;
        WantsToDraw = true;

        //okay, check if we wanted to display literally nothing
        if (ParentCityMapNode == null
            && (ParentWorldMapTileTypeData == null || ParentWorldMapTileTypeData.SuppressTooltip) 
            && (ParentGameEntityTypeData == null && ParentGameEntity == null && ParentExoPod == null)
            && (ParentWorldMapTile == null || ParentWorldMapTile.GetMutable().TypeData.SuppressTooltip)
            && ParentAbilityType == AbilityType.None
            && ParentEdgeCaseType == SpecialtyTooltipEdgeCaseType.None)
        {
            // A tile type or tile whose type has SuppressTooltip counts as empty. For example,
            // ShowDataFor(tile, false) on such a tile ends here with nothing drawn. A ring slot
            // alone does not count as content.
            ShouldBeDrawnNextGUIFrame = false;
            return;            
        }

        // Zeroing the countdown lets this and later calls draw at once instead of waiting.
        if (IgnoreWaitTime)
            WaitTime = 0f;


        // The delay applies to every subject except tile types and entity types. Those two bypass
        // it, so shop and research entries show immediately.
        if (WaitTime > 0 && ParentWorldMapTileTypeData == null && ParentGameEntityTypeData == null)
        {
            ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        FactionOwnership OwnershipOfPlacer = FactionOwnership.PlayerSquad;

        // Subjects without type data snap to full opacity. Type-data subjects keep the window's
        // current FadeInAmount.
        if ( ParentWorldMapTileTypeData == null && ParentGameEntityTypeData == null )
            FadeInAmount = 1f;

        // Stored on the instance so DoWindowPlacement, the per-frame update and reinitialisation
        // all see the same subject.
        this.ParentCityMapNode = ParentCityMapNode;
        this.ParentWorldMapTileTypeData = ParentWorldMapTileTypeData;
        this.ParentGameEntityTypeData = ParentGameEntityTypeData;
        this.ParentWorldMapTile = ParentWorldMapTile;
        this.ParentGameEntity = ParentGameEntity;
        this.ParentExoPod = ParentExoPod;
        this.ParentRingMenuItemType = ParentRingMenuItemType;
        this.ParentAbilityType = ParentAbilityType;
        this.ParentEdgeCaseType = ParentEdgeCaseType;
        this.ButtonAnchorType = ButtonAnchorType;

        // The same window is rebuilt on every call, so the previous labels must be removed before
        // new ones are added.
        ClearAndResetWindowContent();


        // Padding and text size shared by the heading and paragraph labels of every branch below.
        float namePadding = 15f;
        float contentTextSize = 14f;

        // Branch order sets priority: city node, tile type, tile, entity type, entity, exo pod,
        // ability, then edge case. Only the first non-null subject is shown.
        if ( this.ParentCityMapNode != null )
        {
            string UpgradeLabel = "";
            // A suffix is added only when the node's upgrade exo type itself upgrades further. For
            // example, if the node upgrades to type A and A upgrades into B, the suffix is the
            // localized format filled with B's name.
            if ( this.ParentCityMapNode.UpgradesExoType != GameEntityType.None )
            {
                GameEntityTypeData Upgrades = GameEntityTypeData.Lookup[(int)this.ParentCityMapNode.UpgradesExoType];
                if ( Upgrades.UpgradesIntoType != GameEntityType.None )
                {
                    UpgradeLabel = string.Format( Language.Current.GetValue( "BahamutNameSuffix" ), GameEntityTypeData.Lookup[(int)Upgrades.UpgradesIntoType].Name );
                }
            }
            // The [#ffcd21] colour tag starts every heading in this window, so all subject names
            // share one colour.
            AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + this.ParentCityMapNode.TypeData.Name + UpgradeLabel, BitmapFontType.SpaceExplorerBlackOutline, namePadding );

            string Traits = "";

            this.AddAutosizedMultiLineLabel( this.ParentCityMapNode.TypeData.Description + Traits, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
        }
        else if ( this.ParentWorldMapTileTypeData != null )
        {
            AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + this.ParentWorldMapTileTypeData.Name, BitmapFontType.SpaceExplorerBlackOutline, namePadding );
            
            string PotionString = "";

            // An index of -1 means hacking this tile type triggers no potion consequence, so
            // PotionString stays empty.
            if ( ParentWorldMapTileTypeData.OnHackingCausesPotionConsequenceIndex != -1 ) //this is for showing that downloading can trigger a potion. I suppose it works for firewalls too
            {
                // A known potion shows its effect text, looked up by the enum name appended to the
                // key prefix. An unknown potion shows the generic unknown-suffix text instead.
                if ( World.Instance.GetIsPotionIndexKnown( ParentWorldMapTileTypeData.OnHackingCausesPotionConsequenceIndex ) )
                {
                    PotionConsequenceType cons = World.Instance.GetPotionConsequenceForIndex( ParentWorldMapTileTypeData.OnHackingCausesPotionConsequenceIndex );
                    PotionString = Language.Current.GetValue( "TriggeredPotionEffect_" + cons );
                }
                else
                {
                    PotionString = Language.Current.GetValue( "PotionTerminalDescriptionSuffix_Unknown" );
                }
            }
            // The description is used as a format string with PotionString as argument {0}. Types
            // without a potion insert an empty string there.
            this.AddAutosizedMultiLineLabel( string.Format( this.ParentWorldMapTileTypeData.Description, PotionString ), BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
            if ( this.ParentWorldMapTileTypeData.IsBuilding )
            {
                // The "#,##0" format adds thousands separators, so a max health of 12500 prints as
                // 12,500.
                AddAutosizedOneLineLabel( 20, string.Format( Language.Current.GetValue( "BuildingHealthLineForType" ), this.ParentWorldMapTileTypeData.MaxHealth.ToString("#,##0") ), BitmapFontType.SpaceExplorerBlackOutline, 14f );
            }
        }
        else if ( this.ParentWorldMapTile != null )
        {

            // The temporary buffer is acquired from the buffer class and released when the using
            // block ends, after the heading label has been built from it.
            using (ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer())
            {
                buffer.Add( "[#ffcd21]" );
                // When the type asks for it, the tile level is written before the name, inside the
                // same yellow heading.
                if (this.ParentWorldMapTile.MutableOfficial.TypeData.ShouldShowTileLevel)
                    buffer.Add(string.Format(Language.Current.GetValue("RobotLevel"), WorldMapTile.GetTileLevel()));
                    
                buffer.Add( this.ParentWorldMapTile.MutableOfficial.TypeData.Name );

                // Only tile types that damage units standing on them get the mine suffix, filled
                // with the tile's effective attack power.
                if ( ParentWorldMapTile.MutableOfficial.TypeData.DamagesEntityByAmountWhenAnyUnitStandsOnIt > 0 )
                    buffer.Add( " " ).Add( string.Format( Language.Current.GetValue( "MineDescriptionSuffix" ), ParentWorldMapTile.MutableOfficial.GetEffectiveAttackPower() ) );

                // Hackable and must-be-hacked tiles both append the hacking cost to the heading.
                if ( ParentWorldMapTile.MutableOfficial.TypeData.IsHackableComputer || ParentWorldMapTile.MutableOfficial.TypeData.MustBeHacked )
                    buffer.Add(" ").Add(string.Format(Language.Current.GetValue("TileHackCost"), ParentWorldMapTile.GetHackingCost()));

                //adding TileID and X/Y so that we can specifically identify these nodes when playing in debug mode or on mission
                if (Game.Instance.DebugOutputOn)
                    buffer.Add( " ID: " ).Add( ParentWorldMapTile.MapTilePrimaryKeyID ).Add(" X: ").Add( ParentWorldMapTile.WorldMapCoordinateCol ).Add(" Y: ").Add( ParentWorldMapTile.WorldMapCoordinateRow );

                // A building's health is shown only when some faction owns it. Unowned buildings
                // show no health.
                if ( ParentWorldMapTile.MutableOfficial.TypeData.IsBuilding )
                {
                    if ( ParentWorldMapTile.MutableOfficial.FactionOwnership != FactionOwnership.None )
                    {
                        int MaxHealth = this.ParentWorldMapTile.MutableOfficial.CalculateMaxHealth();
                        int CurrentHealth = this.ParentWorldMapTile.MutableOfficial.CalculateCurrentHealth();

                        // The [#ffffff] tag switches back to white so the health figures are not
                        // in heading colour.
                        buffer.Add( "[#ffffff]      " ).Add( string.Format( Language.Current.GetValue( "BuildingHealthLineForTile" ), CurrentHealth.ToString("#,##0"), MaxHealth.ToString("#,##0") ) );
                    }
                }

                AddLabel( MAIN_WIDTH, 20, buffer.ToString(), BitmapFontType.SpaceExplorerBlackOutline, namePadding );
            }

            // Same potion logic as the tile-type branch. Here the consequence is read from
            // PotionConsequencesByPotionIndex rather than through GetPotionConsequenceForIndex.
            string PotionString = "";

            if ( ParentWorldMapTile.MutableOfficial.TypeData.OnHackingCausesPotionConsequenceIndex != -1 )
            {
                if ( World.Instance.GetIsPotionIndexKnown( ParentWorldMapTile.MutableOfficial.TypeData.OnHackingCausesPotionConsequenceIndex ) )
                {
                    PotionConsequenceType cons = World.Instance.PotionConsequencesByPotionIndex[ParentWorldMapTile.MutableOfficial.TypeData.OnHackingCausesPotionConsequenceIndex];
                    PotionString = Language.Current.GetValue( "TriggeredPotionEffect_" + cons );
                }
                else
                {
                    PotionString = Language.Current.GetValue( "PotionTerminalDescriptionSuffix_Unknown" );
                }
            }
            this.AddAutosizedMultiLineLabel( string.Format( ParentWorldMapTile.MutableOfficial.TypeData.Description, PotionString ), BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
        }
        else if ( this.ParentGameEntityTypeData != null ) //prospective exo/unit. Usually, this is going to be from research/shops
        {
            string ParentString = "";
            // ParentString is empty, so the heading is just the colour tag and the calculated
            // name.
            AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + ParentString + this.ParentGameEntityTypeData.CalculateName(), BitmapFontType.SpaceExplorerBlackOutline, namePadding ); //NOTE: without this one we can't see it because we start the tint at the top
            
            this.AddAutosizedMultiLineLabel( ParentString + this.ParentGameEntityTypeData.Description, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );

            // Stats are shown only for units. A null mutable makes AddGameEntityStats use the
            // type-based row.
            if ( this.ParentGameEntityTypeData.IsUnit )
            {
                AddGameEntityStats( ParentGameEntityTypeData, null, null, OwnershipOfPlacer );
            }
        }
        else if ( this.ParentGameEntity != null )
        {
            string ParentString = "";
            AIMutableGameEntityData Mutable = this.ParentGameEntity.GetMutable();

            // A ring slot other than Length switches to a single-system view. The health,
            // mission-effect and description lines further down are then skipped.
            if ( ParentRingMenuItemType != RingMenuItemType.Length )
            {
                EntitySystem SpecificSystem = ParentRingMenuItemType.GetSystemFrom( ParentGameEntity );
                // If the slot has no system, no label is added and the tooltip is placed with no
                // content.
                if ( SpecificSystem != null )
                {
                    AIMutableSystemData SysMut = SpecificSystem.GetMutable();
                    int range = SysMut.GetEffectiveAttackRange();
                    float attackPower = SysMut.GetEffectiveAttackPower();
                    
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + SpecificSystem.TypeData.Name, BitmapFontType.SpaceExplorerBlackOutline, namePadding );

                    // Format arguments are {0} power, {1} range, {2} current ammo and {3} max
                    // ammo, all from the system's effective values.
                    AddAutosizedOneLineLabel( string.Format(Language.Current.GetValue( "UnitStatsRowMilRow3"), attackPower, range, SysMut.CalculateCurrentAmmo(), SysMut.GetEffectiveMaxAmmo() ), BitmapFontType.MirForParagraphs, 14f );

                    AddAutosizedMultiLineLabel( SpecificSystem.TypeData.Description, BitmapFontType.MirForParagraphs, 14f, MAIN_WIDTH );
                }
            }
            else
            {
                // Exos get a compact health heading and a weapon ammo line. Every other category
                // gets a faction tag, a weapon list and unit stats.
                if ( ParentGameEntity.TypeData.Category == GameEntityCategory.Exo )
                {
                    using (ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer())
                    {
                        // Heading reads short name, then current/max health, for example "Name
                        // 40/60".
                        buffer.Add("[#ffcd21]").Add(ParentString).Add(ParentGameEntity.TypeData.ShortName).Add(" ")
                            .Add(Mutable.CalculateCurrentHealth()).Add("/").Add(Mutable.CalculateMaxHealth());

                        // The regen suffix appears only when some damage taken is still eligible
                        // to regenerate, and it is filled with that amount.
                        if ( Mutable.DamageTakenThatIsEligibleForRegen > 0 ) 
                            buffer.Add(" ").Add(string.Format( Language.Current.GetValue( "ExoRegenTooltipSuffix" ), Mutable.DamageTakenThatIsEligibleForRegen ));

                        AddLabel(MAIN_WIDTH, 20, buffer.ToString(), BitmapFontType.SpaceExplorerBlackOutline, namePadding);  
                    }


                    // Builds one line with each weapon as "Name (ammo)". Max ammo is added only
                    // during a mission, for example "Laser (3/5)" in a mission and "Laser (3)"
                    // outside one.
                    using (ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer())
                    {
                        // The first weapon gets no separator, so the line has no leading space.
                        bool FirstAdded = true;

                        for ( int i = 0; i < ParentGameEntity.Systems.Count; i++ )
                        {
                            EntitySystem sys = ParentGameEntity.Systems[i];
                            if ( !sys.TypeData.GetIsWeapon() )
                                continue;
                            AIMutableSystemData sysMut = sys.GetMutable();

                            if ( FirstAdded )
                                FirstAdded = false;
                            else
                                buffer.Add(" ");

                            buffer.Add("[#ffcd21]");
                            buffer.Add(sys.TypeData.Name);
                            buffer.Add("[#ffffff]");

                            buffer.Add(" (");
                            buffer.Add(sysMut.CalculateCurrentAmmo());
                            
                            if (World.Instance.GetIsInMission())
                            {
                                buffer.Add("/");
                                buffer.Add(sysMut.GetEffectiveMaxAmmo());
                            }

                            buffer.Add(")");
                        }
                        // This line uses the paragraph font and a height of 26 rather than the 20
                        // used by headings.
                        AddLabel(MAIN_WIDTH, 26, buffer.ToString(), BitmapFontType.MirForParagraphs, contentTextSize);
                    }

                    // The trap avoidance line is shown only when the unit's summed stat is above
                    // zero.
                    int TrapAvoidance = Mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseTrapAvoidanceLevel );
                    
                    if ( TrapAvoidance > 0 )
                    {
                        AddAutosizedOneLineLabel( string.Format( Language.Current.GetValue( "ExoMouseoverTrapSkill" ), TrapAvoidance ), BitmapFontType.MirForParagraphs, contentTextSize );
                    }
                    

                }
                else
                {
                    // Only the three listed ownerships add a " - faction" tag. Any other ownership
                    // leaves it empty.
                    string FactionLabel = "";

                    switch ( ParentGameEntity.GetMutable().FactionOwnership )
                    {
                    case FactionOwnership.RobotArmy:
                        FactionLabel = " - " + Language.Current.GetValue( "RobotArmy" );
                        break;
                    case FactionOwnership.PlayerSquad:
                        FactionLabel = " - " + Language.Current.GetValue( "PlayerSquad" );
                        break;
                    case FactionOwnership.ThirdPartyAggressors:
                        FactionLabel = " - " + Language.Current.GetValue( "ThirdPartyAggressors" );
                        break;
                    }

                    string WeaponList = "";

                    // Walks the type's slots and uses each index to read the entity's Systems
                    // list. Indexes beyond that list, or with a null system, are skipped. Weapons
                    // are joined as the localized prefix followed by "A, B".
                    for ( int i = 0; i < ParentGameEntity.TypeData.SystemSlots.Count; i++ )
                    {
                        EntitySystemSlot slot = ParentGameEntity.TypeData.SystemSlots[i];
                        if ( ParentGameEntity.Systems.Count <= i || ParentGameEntity.Systems[i] == null )
                        {
                            continue;
                        }
                        if ( ParentGameEntity.Systems[i].TypeData.GetIsWeapon() )
                        {
                            if ( WeaponList == "" )
                                WeaponList += Language.Current.GetValue("WeaponsLinePrefix");
                            else
                                WeaponList += ", ";
                            WeaponList += ParentGameEntity.Systems[i].TypeData.Name;
                        }
                    }

                    // The heading joins the name, the faction tag and the grey weapon list on one
                    // line.
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + ParentString + ParentGameEntity.TypeData.CalculateName() + FactionLabel + "  [#999999]" + WeaponList, BitmapFontType.SpaceExplorerBlackOutline, namePadding );

                    if ( this.ParentGameEntity.ExtraHoverText != "" )
                        this.AddAutosizedMultiLineLabel( this.ParentGameEntity.ExtraHoverText, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );

                    // Live units pass their mutable and real ownership, so AddGameEntityStats
                    // picks the ally or enemy row.
                    if ( ParentGameEntity.TypeData.IsUnit )
                    {
                        AddGameEntityStats( ParentGameEntity.TypeData, Mutable, ParentGameEntity, Mutable.FactionOwnership  );
                    }
                }

                // Shared by exos and other entities, but not by the single-system view: a title,
                // then one line per mission-long effect.
                if ( Mutable.EffectsAppliedForDurationOfMission.Count > 0 )
                {
                    AddAutosizedOneLineLabel( Language.Current.GetValue("EffectsForTheRestOfThisMission" ), BitmapFontType.SpaceExplorerBlackOutline, 13f );
                    // The static buffer may hold text from an earlier use, so it is reset before
                    // filling. Newlines go between effects, never after the last one.
                    entityMissionEffectsBuffer.EnsureResetForNextUpdate();
                    for ( int i = 0; i < Mutable.EffectsAppliedForDurationOfMission.Count; i++ )
                    {
                        if ( i > 0 )
                            entityMissionEffectsBuffer.Add("\n");

                        Mutable.EffectsAppliedForDurationOfMission[i].WriteOneLineDescriptionToBuffer( entityMissionEffectsBuffer, EntitySystemCategory.None );
                    }
                    AddAutosizedMultiLineLabel( entityMissionEffectsBuffer.GetStringAndResetForNextUpdate(), BitmapFontType.SpaceExplorerBlackOutline, 13f, MAIN_WIDTH );
                }

                // An empty description adds no label, so nothing blank is appended.
                string description = this.ParentGameEntity.TypeData.Description;
                if ( description != "" )
                   this.AddAutosizedMultiLineLabel( description, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
            }
        }
        else if ( this.ParentExoPod != null )
        {
            using (ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer())
            {
                // The exo pod heading uses its chassis short name only.
                buffer.Add("[#ffcd21]").Add(this.ParentExoPod.ChassisTypeData.ShortName);
                AddLabel(MAIN_WIDTH, 20, buffer.ToString(), BitmapFontType.SpaceExplorerBlackOutline, namePadding);  
            }

            // Max health is formatted with thousands separators, like the other health rows.
            AddAutosizedOneLineLabel( 20, string.Format( Language.Current.GetValue( "UnitStatsRow1ForExoPodOnCityMap" ), this.ParentExoPod.GetEffectiveMaxHealth().ToString("#,##0") ), BitmapFontType.MirForParagraphs, contentTextSize );
            // Adds one row per weapon system with power, range and max ammo. Non-weapon systems
            // are skipped.
            for ( int i = 0; i < this.ParentExoPod.Systems.Count; i++ )
            {
                EntitySystem sys = this.ParentExoPod.Systems[i];
                if ( !sys.TypeData.GetIsWeapon() )
                    continue;

                AIMutableSystemData sysMut = sys.GetMutable();
                AddAutosizedOneLineLabel( 20, string.Format( Language.Current.GetValue( "UnitStatsRow1ForExoPodOnCityMap_Weapon" ), sys.TypeData.Name, sysMut.GetEffectiveAttackPower(), sysMut.GetEffectiveAttackRange(), sysMut.GetEffectiveMaxAmmo() ), BitmapFontType.MirForParagraphs, contentTextSize );
            }

            string description = this.ParentExoPod.ChassisTypeData.Description;
            if ( description != "" )
                this.AddAutosizedMultiLineLabel( description, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
        }
        else if ( this.ParentAbilityType != AbilityType.None )
        {
            // Without a local exo nothing is added, because the mine figure below depends on that
            // exo's stats.
            GameEntity exo = World.Instance.GetLocalExoEntity();

            if ( exo != null )
            {
                AbilityTypeData ability = AbilityTypeData.Lookup[(int)this.ParentAbilityType];
                AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + ability.Name, BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                string CustomSuffix = "";

                if ( ability.Type == AbilityType.DeployMine )
                {
                    // Mine power comes from the mine tile type scaled by 1 plus the exo's
                    // spawned-unit strength boost. For example, a boost of 0.25 gives a multiplier
                    // of 1.25.
                    int mineAttackPower = WorldMapTileTypeData.Lookup[(int)WorldMapTileType.Mine].GetEffectiveAttackPower( 1f + exo.GetMutable().GetEffectiveSpawnedUnitStrengthBoost() );
                    // The mine line is added after a blank line, and only when the computed power
                    // is above zero.
                    if ( mineAttackPower > 0 )
                        CustomSuffix = "\n\n" + string.Format( Language.Current.GetValue( "MineDescriptionSuffix" ), mineAttackPower );
                }

                this.AddAutosizedMultiLineLabel( ability.Description + CustomSuffix, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
            }
        }
        else if ( this.ParentEdgeCaseType != SpecialtyTooltipEdgeCaseType.None )
        {
            // Each HUD button case writes a heading and a paragraph. Values not listed here add
            // nothing.
            switch ( this.ParentEdgeCaseType )
            {
            case SpecialtyTooltipEdgeCaseType.CommanderButton:
                {
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + World.Instance.CommanderData.Name, BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                    this.AddAutosizedMultiLineLabel( World.Instance.CommanderData.Description, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
                    break;
                }
            case SpecialtyTooltipEdgeCaseType.EnemyForcesButton:
                {
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + Language.Current.GetValue("RobotCommandTooltip_Header" ), BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                    this.AddAutosizedMultiLineLabel( Language.Current.GetValue("RobotCommandTooltip" ), BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
                    break;
                }
            case SpecialtyTooltipEdgeCaseType.HQButton:
                {
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + Language.Current.GetValue("HQHealthMechanicTooltip_Header" ), BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                    // The format receives current HQ health as {0} and the difficulty's max HQ
                    // health as {1}.
                    this.AddAutosizedMultiLineLabel( string.Format(Language.Current.GetValue("HQHealthMechanicTooltip" ), World.Instance.HQHealth, World.Instance.Difficulty.MaxHQHealth), BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );

                    break;
                }
            case SpecialtyTooltipEdgeCaseType.MissionButton:
                {
                    // Looks up the node the mission was launched from. If it is missing, the
                    // tooltip gets no labels.
                    CityMapNode CityMapNode = World.Instance.FindCityMapNodeByID( World.Instance.MissionFromCityMapNodeID );
                    if ( CityMapNode != null )
                    {
                        AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + CityMapNode.TypeData.Name, BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                        this.AddAutosizedMultiLineLabel( CityMapNode.TypeData.Description, BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
                    }
                    break;
                }
            case SpecialtyTooltipEdgeCaseType.StoreButton:
                {
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + Language.Current.GetValue( "PartShop" ), BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                    this.AddAutosizedMultiLineLabel( Language.Current.GetValue( "PartShopTooltip" ), BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
                    break;
                }
            case SpecialtyTooltipEdgeCaseType.WaitButton:
                {
                    AddLabel( MAIN_WIDTH, 20, "[#ffcd21]" + Language.Current.GetValue( "EndTurn_TooltipHeader" ), BitmapFontType.SpaceExplorerBlackOutline, namePadding );
                    this.AddAutosizedMultiLineLabel( Language.Current.GetValue("EndTurn_Tooltip"), BitmapFontType.MirForParagraphs, contentTextSize, MAIN_WIDTH );
                    break;
                }
            }
        }


        SetFromControls(); //this has to come after all of the controls are setup. If not, then you get odd overlapping of controls.

        // Placement also runs in SubclassPreRender each frame, so the tooltip follows a button
        // that moves after this call.
        DoWindowPlacement();
    }

    /// <summary>
    /// Positions the window next to the button, otherwise next to the label, otherwise at a default
    /// spot. The gap is 6 + 6 = 12 pixels, so a button with xMax 300 and yMax 100 under DownRight
    /// puts the window at (312, 112).
    /// </summary>
    public void DoWindowPlacement()
    {
        if (ButtonToAlignTo != null)
        {
            switch (ButtonAnchorType)
            {
                case AnchorLocation.Down:
                    SetX(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.x));
                    SetY(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
                case AnchorLocation.Right:
                    SetX(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    SetY(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.y));
                    break;
                case AnchorLocation.DownRight:
                    SetX(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    SetY(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
            }

            // Clamps to the screen so the window stays fully visible. For example, with
            // ActualWidth 1920 and a window 500 wide, x becomes 1920 - 500 - 6 = 1414, leaving a
            // 6-pixel margin.
            if (windowBoxBounds.xMax > Game.Instance.ActualWidth)
                SetX(Game.Instance.ActualWidth - Mathf.RoundToInt(windowBoxBounds.width) - 6);
            if (windowBoxBounds.yMax > Game.Instance.ActualHeight)
                SetY(Game.Instance.ActualHeight - Mathf.RoundToInt(windowBoxBounds.height) - 6);
        }
        else if (LabelToAlignTo != null)
        {
            switch (ButtonAnchorType)
            {
                case AnchorLocation.Down:
                    SetX(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.x));
                    SetY(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
                case AnchorLocation.Right:
                    SetX(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    SetY(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.y));
                    break;
                case AnchorLocation.DownRight:
                    SetX(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    SetY(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
            }
            // Same clamp as the button branch, applied to label-aligned placement.
            if (windowBoxBounds.xMax > Game.Instance.ActualWidth)
                SetX(Game.Instance.ActualWidth - Mathf.RoundToInt(windowBoxBounds.width) - 6);
            if (windowBoxBounds.yMax > Game.Instance.ActualHeight)
                SetY(Game.Instance.ActualHeight - Mathf.RoundToInt(windowBoxBounds.height) - 6);
        }
        else
        {
            // With the city bottom bar visible, the window is left-aligned with the bar and its
            // bottom sits 20 pixels above the bar's top. Otherwise it goes to the bottom-left, 10
            // pixels past the mission sidebar's right edge.
            if (CityBottomBarWindow.Instance.ShouldBeDrawnNextGUIFrame)
            {
                SetX(Mathf.RoundToInt(CityBottomBarWindow.Instance.Bounds.x));
                SetY(Mathf.RoundToInt(CityBottomBarWindow.Instance.Bounds.y - this.Bounds.height - 20f));
            }
            else
            {
                CenterBottomLeftWindow(10 + Mathf.RoundToInt(MissionSidebarWindow.Instance.Bounds.xMax), 10);
            }
        }
    }

    /// <summary>
    /// Adds one stats row. Player-squad and no-AI entities use the ally format. Other live entities
    /// use the enemy format, which also takes the virus cost as {6}. With no mutable, the row comes
    /// from the type's lineage-adjusted health and biggest-gun figures.
    /// </summary>
    public void AddGameEntityStats( GameEntityTypeData TypeData, AIMutableGameEntityData Mutable, GameEntity ActualEntity, FactionOwnership OwnershipOfPlacer )
    {
        if ( Mutable != null )
        {
            if ( Mutable.FactionOwnership == FactionOwnership.PlayerSquad || TypeData.DoesNotHaveAI )
            {
                AddAutosizedOneLineLabel( 20, string.Format( Language.Current.GetValue( "UnitStatsRow1ForUnitAlly" ), Mutable.CalculateCurrentHealth().ToString("#,##0"), Mutable.CalculateMaxHealth().ToString("#,##0"), Mutable.GetAttackPowerOnBiggestGunICouldFireForTooltipsOnly(), Mutable.GetRangeOnBiggestGunICouldFireForTooltipsOnly(), Mutable.GetCurrentAmmoOnBiggestGunICouldFireForTooltipsOnly(), Mutable.GetMaxAmmoOnBiggestGunICouldFireForTooltipsOnly() ), BitmapFontType.MirForParagraphs, 14f );
            }
            else
            {
                AddAutosizedOneLineLabel( 20, string.Format( Language.Current.GetValue( "UnitStatsRow1ForUnitEnemy" ), Mutable.CalculateCurrentHealth().ToString("#,##0"), Mutable.CalculateMaxHealth().ToString("#,##0"), Mutable.GetAttackPowerOnBiggestGunICouldFireForTooltipsOnly(), Mutable.GetRangeOnBiggestGunICouldFireForTooltipsOnly(), Mutable.GetCurrentAmmoOnBiggestGunICouldFireForTooltipsOnly(), Mutable.GetMaxAmmoOnBiggestGunICouldFireForTooltipsOnly(), TypeData.CalculateVirusCost() ), BitmapFontType.MirForParagraphs, 14f );
            }
        }
        else
        {
            AddAutosizedOneLineLabel( 20, string.Format( Language.Current.GetValue( "UnitStatsRow1ForType" ), TypeData.GetMaxHealthAdjustedForLineageLevel().ToString("#,##0"), TypeData.GetAttackPowerOnBiggestGunICanFireForTooltipsOnly(), TypeData.GetRangeOnBiggestGunICanFireForTooltipsOnly(), TypeData.GetMaxAmmoOnBiggestGunICanFireForTooltipsOnly(), TypeData.CalculateVirusCost() ), BitmapFontType.MirForParagraphs, 14f );
        }
    }

    /// <summary>
    /// Runs placement before each render so the position tracks the latest button or label bounds.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        DoWindowPlacement();
        return true;
    }

    /// <summary>
    /// Runs once per update. No request since the last update means the subject is wiped and the
    /// wait is zeroed. A request means the wait counts down and the flag is lowered, so the tooltip
    /// must be requested again before the next update.
    /// </summary>
    public override void SubclassUpdateNonSim( bool ShouldBeDrawnNextGUIFrame )
    {

        if ( !this.WantsToDraw )
        {
            // Zeroing here means a fresh hover starts with no delay unless a caller raises
            // WaitTime again.
            this.WaitTime = 0f;
            this.SubclassReinitializeForNewGame();
        }
        else
        {
            // GameDeltaTime is subtracted each update. For example, a 0.5 wait with 0.1-second
            // updates suppresses drawing for about five updates.
            this.WaitTime -= Game.Instance.GameDeltaTime;
            this.WantsToDraw = false;
        }
    }

    /// <summary>
    /// Clearing this after every render hides the tooltip unless another ShowDataFor call raises it
    /// before the next GUI frame.
    /// </summary>
    protected override void SubclassPostRender()
    {
        ShouldBeDrawnNextGUIFrame = false;
    }
}
