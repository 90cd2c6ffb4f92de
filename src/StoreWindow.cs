/*
 * Singleton part shop with three tabs, buy, sell and buyback, each showing modules from a
 * different World list as a grid of flow buttons. ReinitializeSlots rebuilds the grid whenever the
 * tab or the sort choice changes, or when ability processing reports a change. It refreshes the
 * comparison dropdown for the current modules, filters and sorts them, and widens every item to
 * fit the longest text. Clicks never change state directly; GetClickAction picks an ability, which
 * is queued on Game with the module's PrimaryKeyID.
 */
using System;
using System.Collections.Generic;

public class StoreWindow : AbstractZenmevelWindow
{
	/// <summary>
	/// Minimum width of a flow button item; ReinitializeSlots widens all items beyond this when
	/// their text needs it.
	/// </summary>
	private const int DEFAULT_FLOWBUTTON_ITEM_WIDTH = 74;
	public static StoreWindow Instance = new StoreWindow();

	/// <summary>
	/// Length is a count sentinel that sizes listPickingButtons and ends the loops over tabs. The
	/// tab names also build language keys such as InventoryListType_Buy and StoreInstructions_Sell.
	/// </summary>
	private enum ListType
	{
		Buy,Sell,Buyback,Length
	}
	private ListType ShowingListType = ListType.Buy;

	private readonly ZenmevelButton[] listPickingButtons = new ZenmevelButton[(int)ListType.Length];
	ZenmevelLabel CreditsLabel = null;
	ZenmevelFlowButtons flowButtons = null;
	ZenmevelSingleSelectDropdown<SystemModuleComparison> comparisonSelect = null;
	ZenmevelLabel BottomInstructionsLabel = null;

	ZenmevelButton cityMapButton = null;
	ZenmevelButton customizationButton = null;
	ZenmevelButton inventoryButton = null;
	ZenmevelButton storeButton = null;

	private StoreWindow()
	{
		IsPaletteStyleWindow = true;
		AllowsDragging = false;
		DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
		CanBeAutoClosed = false;
		OverrideBackgroundStyle = Game.defPanelTextWhite;
		ToolbarTextCharacterSize = 14f;
		ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
		ShouldDrawUnderlyingBox = false;
	}

	protected override void SubclassReinitializeForNewGame()
	{
		ShowingListType = ListType.Buy;
		// The dropdown exists only after Init, so it is cleared only once HasInitialized is set.
		if (HasInitialized)
		{
			comparisonSelect.SetItems(null);
		}
	}
	protected override void SubclassInit()
	{
		AddLabel( 922, 40, Language.Current.GetValue( "PartShop" ), BitmapFontType.SpaceExplorerGiant, 26 ).CenterHorizontally = true;
		AddLabel( 20, 10, "" );
		BeginRow();
		for ( ListType listType = ListType.Buy ; listType < ListType.Length ; listType++ )
		{
			// A per-iteration copy, so each delegate captures its own tab rather than the single
			// shared loop variable.
			ListType listTypeForDelegate = listType;
			listPickingButtons[(int)listType] = AddButton( 313, 26, Language.Current.GetValue( "InventoryListType_" + listType ),
				delegate ( bool a )
				{
					ShowingListType = listTypeForDelegate;
					ReinitializeSlots();
				}
			);
		}
		EndRow();
		CreditsLabel = AddLabel( 922, 20, "", BitmapFontType.SpaceExplorerBlackOutline, 13f );
		CreditsLabel.CenterHorizontally = true;
		AddLabel( 20, 10, "" );
		BeginRow();
		AddLabel( 14, 10, "" );
		flowButtons = AddFlowButtons( 890, 474, DEFAULT_FLOWBUTTON_ITEM_WIDTH, DEFAULT_FLOWBUTTON_ITEM_WIDTH, null,
			delegate ( TextLine line, Boolean IsDoubleClick, Boolean IsRightClick )
			{
				// Items whose Tag is not a SystemModule are ignored, and a click that resolves to
				// None queues nothing.
				if ( line.Tag == null || !( line.Tag is SystemModule ) )
					return;
				SystemModule module = (SystemModule)line.Tag;
				AbilityType consequence = GetClickAction( IsRightClick, module );
				if ( consequence == AbilityType.None )
					return;
				QueuedAbilityUse use = QueuedAbilityUse.Create( consequence );
				use.IntMagnitude = module.PrimaryKeyID;
				Game.Instance.QueueAbilityUse( use );
			}
			,delegate ( TextLine line )
			{
				if ( line.Tag == null || !(line.Tag is SystemModule))
					return;
				SystemModule module = (SystemModule)line.Tag;
				ExoCustomizationWindow.Instance.ModuleMouseover( module );
			}
		);
		flowButtons.SpacingBetweenRowsY = 20;
		flowButtons.TextOffsetY = -22;
		flowButtons.SecondaryTextOffsetY = 48;
		AddLabel( 14, 10, "" );
		EndRow();
		AddLabel( 20, 12, "" );
		BeginRow();
		AddAutosizedOneLineLabel( Language.Current.GetValue( "SortBy" ), BitmapFontType.SpaceExplorerBlackOutline, 13f );
		comparisonSelect = AddSingleSelect<SystemModuleComparison>( 350, 26, null,
			delegate ( SystemModuleComparison NewSelection )
			{
				ReinitializeSlots();
			}
			,delegate ( SystemModuleComparison Item )
			{
				return Item.GetName();
			}
		);
		EndRow();
		BottomInstructionsLabel = AddLabel( 922, 60, "", BitmapFontType.SpaceExplorerBlackOutline, 13f );
		AddLabel( 20, 10, "" );
		BeginRow();
		cityMapButton = AddButton( 110, 26, Language.Current.GetValue( "ReturnToCityMap" ),
			delegate ( bool a )
			{
				Close();
			}
		);
		customizationButton = AddButton( 110, 26, Language.Current.GetValue( "ReturnToCustomization" ),
			delegate ( bool a )
			{
				Close();
				ExoCustomizationWindow.Instance.ReShow();
			}
		);
		inventoryButton = AddButton( 110, 26, Language.Current.GetValue( "SwitchToInventory" ),
			delegate ( bool a )
			{
				ShouldBeDrawnNextGUIFrame = false;
				InventoryWindow.Instance.Show();
			}
		);
		storeButton = AddButton( 110, 26, Language.Current.GetValue( "SwitchToStore" ),
			delegate ( bool a )
			{
			}
		);
		// The store button does nothing when pressed and is always drawn highlighted, marking this
		// window as the current one.
		storeButton.UnselectedStyle = storeButton.SelectedStyle = Game.defButtonHighlighted;
		EndRow();
		SetFromControls();
		// After SetFromControls lays out the row, the four buttons are placed side by side from x
		// = 0, each starting at the previous button's xMax + 7. With 110-wide buttons, that gives
		// x = 0, 117, 234 and 351.
		float offset = 0;
		cityMapButton.childBounds.x = offset;
		customizationButton.childBounds.x = cityMapButton.childBounds.xMax + 7;
		inventoryButton.childBounds.x = customizationButton.childBounds.xMax + 7;
		storeButton.childBounds.x = inventoryButton.childBounds.xMax + 7;
		CenterWindow();
	}
	private void Close()
	{
		ShouldBeDrawnNextGUIFrame = false;
		// SubclassReinitializeForNewGame sets the tab back to Buy and empties the dropdown.
		ReinitializeForNewGame();
	}
	protected override bool SubclassPreRender()
	{
		CenterWindow();
		CreditsLabel.SetText( string.Format( Language.Current.GetValue( "Credits" ), World.Instance.Credits ) );
		// The instruction key follows the current tab, for example StoreInstructions_Buybback for
		// the Buyback tab.
		BottomInstructionsLabel.SetText( Language.Current.GetValue( "StoreInstructions_" + ShowingListType ) );
		return base.SubclassPreRender();
	}

	public void Show()
	{
		if ( !HasInitialized )
			Init();
		// While the mission result window is up, Show returns after Init without showing the
		// store.
		if ( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame )
			return;
		ReinitializeSlots();
		ShouldBeDrawnNextGUIFrame = true;
	}

	private void ReinitializeSlots()
	{
		// The previous sort choice is kept only if the rebuilt working comparisons list still
		// contains it. Otherwise it falls back to the list's first item.
		SystemModuleComparison OldSelectedComparison = comparisonSelect.GetSelectedItem();
		comparisonSelect.SetItems(null);

		List<SystemModule> ToUse = new List<SystemModule>();
		// The World list is copied, so filtering and sorting change only this local list.
		ToUse.AddRange(GetDisplayedPartsList());

		SystemModuleComparison.SetWorkingComparisonsListForModules(ToUse, EntitySystemCategory.None);
		if (!SystemModuleComparison.WorkingComparisonsList.Contains(OldSelectedComparison))
			OldSelectedComparison = null;
		comparisonSelect.SetItems(SystemModuleComparison.WorkingComparisonsList);
		comparisonSelect.SetSelectedItem(OldSelectedComparison);
		comparisonSelect.SetSelectionToFirstItemIfCurrentlyNull();

		comparisonSelect.GetSelectedItem().Filter(ToUse, EntitySystemCategory.None);
		comparisonSelect.GetSelectedItem().Sort(ToUse, EntitySystemCategory.None, true);

		List<TextLine> lines = new List<TextLine>();
		int itemWidth = DEFAULT_FLOWBUTTON_ITEM_WIDTH;
		for (int i = 0; i < ToUse.Count; i++)
		{
			SystemModule module = ToUse[i];
			string midText = comparisonSelect.GetSelectedItem().GetDisplayStringFor( module, EntitySystemCategory.None );
			// Each button's text is the rarity colour string, then $ and the cost (the sell price
			// on the Sell tab), then two spaces and the comparison value when there is one. For
			// example, a cost of 120 with a value of 5 gives the colour string followed by "$120
			// 5".
			string buttonText = module.RarityData.ColorString + "$" + module.CalculateCurrencyCost(ShowingListType == ListType.Sell).ToString() + (midText == "" ? "" : "  " + midText);
			// The measured text width plus 4 can raise itemWidth. All items then share the widest
			// value, which never falls below 74.
			int width = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(buttonText, BitmapFontType.SpaceExplorerBlackOutline, 13f).Width + 4;
			if (itemWidth < width)
				itemWidth = width;
			lines.Add(new TextLine(module.TypeData.Icon, buttonText, BitmapFontType.SpaceExplorerBlackOutline, 13f, ColorMath.White, 500, module).AddBackgroundBoxTypes(module.RarityData.defNormal, module.RarityData.defHighlighted));
			// Only the Buy tab shows a Layaway caption; every other item gets an empty secondary
			// text. Because one line is added per module, lines[i] matches ToUse[i].
			if (module.IsOnLayaway && ShowingListType == ListType.Buy )
				lines[i].SecondaryText = Language.Current.GetValue( "Layaway" );
			else
				lines[i].SecondaryText = "";
		}
		flowButtons.ItemWidth = itemWidth;
		flowButtons.SetItems(lines);
		// Highlights the current tab's button and gives the other tab buttons the default style.
		for (ListType type = ListType.Buy; type < ListType.Length; type++)
		{
			ZenmevelButton button = listPickingButtons[(int)type];
			button.UnselectedStyle = button.SelectedStyle = ShowingListType == type ? Game.defButtonHighlighted : Game.defButton;
		}
	}

	public void HandleNotificationOfChangeFromAbilityProcessing()
	{
		ReinitializeSlots();
	}

	/// <summary>
	/// On the Buy tab, a module already on layaway is taken off it, and holding the shift modifier
	/// puts it on layaway. Otherwise the module is bought if World.Credits cover its non-sell cost;
	/// for example, a cost of 300 with 250 credits gives None. Sell always sells. Buyback buys
	/// under the same credit check as Buy.
	/// </summary>
	private AbilityType GetClickAction( Boolean IsRightClick, SystemModule Module )
	{
		switch ( ShowingListType )
		{
			case ListType.Buy:
				if ( Module.IsOnLayaway )
					return AbilityType.RemoveItemFromLayaway;
				if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.ShiftModifier] != InputSource.None )
					return AbilityType.PutItemInLayaway;
				if ( Module.CalculateCurrencyCost( false ) > World.Instance.Credits )
					return AbilityType.None;
				return AbilityType.BuyItem;
			case ListType.Sell:
				return AbilityType.SellItem;
			case ListType.Buyback:
				if ( Module.CalculateCurrencyCost( false ) > World.Instance.Credits )
					return AbilityType.None;
				return AbilityType.BuyItem;
		}
		return AbilityType.None;
	}
	private List<SystemModule> GetDisplayedPartsList()
	{
		switch ( ShowingListType )
		{
			case ListType.Buy:
				return World.Instance.BuyableParts;
			case ListType.Sell:
				return World.Instance.InventoryParts;
			case ListType.Buyback:
				return World.Instance.BuybackableParts;
		}
		return null;
	}

	protected override bool CustomHandleKeyboard( KeyBind Bind )
	{
		// The cancel key closes the store and reports the key as handled; every other key is
		// reported unhandled.
		switch ( Bind )
		{
			case KeyBind.OpenMenuSlashCancel:
				Close();
				return true;
		}
		return false;
	}
}
