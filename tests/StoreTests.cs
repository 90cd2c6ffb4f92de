using System.Linq;
using System.Reflection;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Clicks the middle of a control of a window that is showing, then runs the script that follows.
    /// </summary>
    private static string ClickControl( AbstractZenmevelWindow Window, AbstractZenmevelControl Control, string Then = "frames 5\nscreen" )
    {
        return Player.Run( "click " + (int)( Window.Bounds.x + Control.childBounds.x + Control.childBounds.width / 2 ) + " " +
                           (int)( Window.Bounds.y + Control.childBounds.y + Control.childBounds.height / 2 ) + "\n" + Then );
    }

    /// <summary>
    /// Clicks the store's part button whose price label shows this price (the label is drawn above the button).
    /// </summary>
    private static string ClickPart( string Screen, int Price, string Then = "frames 5\nscreen" )
    {
        string line = Screen.Split( '\n' ).First( l => l.Contains( ": $" + Price + " " ) || l.TrimEnd().EndsWith( ": $" + Price ) );
        string[] xy = line.Substring( 0, line.IndexOf( ':' ) ).Split( ',' );
        return Player.Run( "click " + ( int.Parse( xy[0] ) + 10 ) + " " + ( int.Parse( xy[1] ) + 40 ) + "\n" + Then );
    }

    /// <summary>
    /// The customization window's slot button for a module slot of a system of the exo shown.
    /// </summary>
    private static ZenmevelButton SlotButton( ExoPod Exo, EntitySystem Sys, int Slot )
    {
        System.Type type = typeof( ExoCustomizationWindow );
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        if ( Sys.TypeData.Category != EntitySystemCategory.Weapon )
        {
            string name = Sys.TypeData.Category == EntitySystemCategory.Shields ? "ShieldSystemModuleSlots" : Sys.TypeData.Category + "SystemModuleSlots";
            return ( (ZenmevelButton[])type.GetField( name, flags ).GetValue( ExoCustomizationWindow.Instance ) )[Slot];
        }
        ZenmevelButton[][] weaponSlots = (ZenmevelButton[][])type.GetField( "WeaponSystemModuleSlots", flags ).GetValue( ExoCustomizationWindow.Instance );
        for ( int w = 0; w < weaponSlots.Length; w++ )
        {
            if ( Exo.GetSystemIndexFromWeaponIndex( w ) == Exo.Systems.IndexOf( Sys ) )
                return weaponSlots[w][Slot];
        }
        return null;
    }

    [Fact]
    public void APartBoughtInTheStoreIsScrappedBoughtBackAndEquippedOnAnExo()
    {
        Player.StartNewWorld();
        // Until the new world has loaded, the loading window holds back keys.
        Player.Run( "frames 30" );
        // Credits as a mission's kills would have granted them.
        World.Instance.Credits = 5000;
        ZenmevelButton storeButton = CityPlayerForcesWindow.Instance.controls.OfType<ZenmevelButton>().First( b => b.MiddleImage == Game.imgStore );
        string screen = ClickControl( CityPlayerForcesWindow.Instance, storeButton );
        Assert.True( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.Contains( "PartShop", screen );

        // Buy: a part that fits an empty slot of the first exo, at a price whose label no other
        // part shares, so the click is on that part.
        ExoPod exo = World.Instance.AllExoPods[0];
        SystemModule part = World.Instance.BuyableParts.Where( m => World.Instance.BuyableParts.Count( o => o.CalculateCurrencyCost( false ) == m.CalculateCurrencyCost( false ) ) == 1 )
            .Where( m => exo.Systems.Any( s => s != null && m.GetIsEligibleToGoIn( s ) && s.Modules.Contains( null ) ) )
            .OrderBy( m => m.CalculateCurrencyCost( false ) ).First();
        int price = part.CalculateCurrencyCost( false );
        int buyableBefore = World.Instance.BuyableParts.Count;
        screen = ClickPart( screen, price );
        Assert.Equal( 5000 - price, World.Instance.Credits );
        Assert.Equal( new[] { part }, World.Instance.InventoryParts );
        Assert.Equal( buyableBefore - 1, World.Instance.BuyableParts.Count );

        // Scrap it: the Sell list pays the selling price and offers the part for buying back.
        int sellPrice = part.CalculateCurrencyCost( true );
        screen = ClickPart( Player.ClickText( screen, "InventoryListType_Sell", 4, 6, "frames 3\nscreen" ), sellPrice );
        Assert.Equal( 5000 - price + sellPrice, World.Instance.Credits );
        Assert.Empty( World.Instance.InventoryParts );
        Assert.Equal( new[] { part }, World.Instance.BuybackableParts );

        // Buy it back.
        screen = ClickPart( Player.ClickText( screen, "InventoryListType_Buyback", 4, 6, "frames 3\nscreen" ), price );
        Assert.Equal( 5000 - price + sellPrice - price, World.Instance.Credits );
        Assert.Empty( World.Instance.BuybackableParts );
        Assert.Equal( new[] { part }, World.Instance.InventoryParts );

        // Equip it: the store's customization button, a slot of a system it fits, the part in the picker.
        screen = Player.ClickText( screen, "ReturnToCust", 4, 6, "frames 3\nscreen" );
        Assert.False( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.True( ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame );
        if ( screen.Contains( ": OptOutAndOKButton" ) )
            screen = Player.ClickText( screen, "OK", 4, 6, "frames 3\nscreen" );
        EntitySystem sys = exo.Systems.First( s => s != null && part.GetIsEligibleToGoIn( s ) && s.Modules.Contains( null ) );
        int slot = sys.Modules.IndexOf( null );
        screen = ClickControl( ExoCustomizationWindow.Instance, SlotButton( exo, sys, slot ) );
        Assert.True( SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.Contains( "EmptySlot", screen );
        // No language file: the part's name shows as its key.
        Player.ClickText( screen, part.GetDisplayName( false, "" ), 4, 6, "frames 5" );
        Assert.Same( part, sys.Modules[slot] );
        Assert.Empty( World.Instance.InventoryParts );

        Player.Run( "key Escape\nframes 3" );
        Assert.False( SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Player.Run( "key Escape\nframes 3" );
        Assert.False( ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }

    [Fact]
    public void APartCostingMoreThanTheCreditsIsNotBoughtByAClickNorByTheQueuedAbility()
    {
        Player.StartNewWorld();
        // Until the new world has loaded, the loading window holds back keys.
        Player.Run( "frames 30" );
        StoreWindow.Instance.Show();
        string screen = Player.Run( "frames 3\nscreen" );
        SystemModule part = World.Instance.BuyableParts.Where( m => World.Instance.BuyableParts.Count( o => o.CalculateCurrencyCost( false ) == m.CalculateCurrencyCost( false ) ) == 1 ).First();
        int price = part.CalculateCurrencyCost( false );
        World.Instance.Credits = price - 1;
        screen = ClickPart( screen, price );
        QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.BuyItem );
        use.IntMagnitude = part.PrimaryKeyID;
        Game.Instance.QueueAbilityUse( use );
        Player.Run( "frames 5" );
        Assert.Equal( price - 1, World.Instance.Credits );
        Assert.Contains( part, World.Instance.BuyableParts );
        Assert.Empty( World.Instance.InventoryParts );

        World.Instance.Credits = price;
        Game.Instance.QueueAbilityUse( use );
        Player.Run( "frames 5" );
        Assert.Equal( 0, World.Instance.Credits );
        Assert.Equal( new[] { part }, World.Instance.InventoryParts );

        Player.Run( "key Escape\nframes 3" );
        Assert.False( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }
}
