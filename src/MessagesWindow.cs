/*
 * Builds and shows a small message log panel near the top-right corner that takes no mouse input.
 * Each frame, PerformPreGUILogic rebuilds the shared static messageTextLines list and then decides
 * whether the window draws. The list starts with cached status lines, followed by the GUI
 * manager's local messages filtered by EffectiveMessageLogScale. SubclassPreRender then sizes the
 * header and button set from that list, positions the window and hands the list over, so it
 * depends on the pre-GUI pass of the same frame having run. Extension methods on RingMenuItemType
 * map the five UseSystem entries to an entity's first five systems and lay them out on a ring
 * around its map tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessagesWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so no other instance can be made.
    /// </summary>
    public static MessagesWindow Instance = new MessagesWindow();
    
    private ZenmevelLabel header = null;
    private ZenmevelButtonTextlineSet buttonSet = null;

    /// <summary>
    /// Missing-image count that the cached missingImagesLine1 was formatted with; a different count
    /// triggers a rebuild so the shown number stays current.
    /// </summary>
    private static int lastNumberOfMissingImages = 0;

    /// <summary>
    /// Static list rebuilt from empty on every pre-GUI pass; the same list object is passed to the
    /// button set in SubclassPreRender, so its contents are exactly what gets drawn.
    /// </summary>
    private static readonly List<TextLine> messageTextLines = new List<TextLine>();

    /// <summary>
    /// Configures a passive overlay: it cannot be dragged, receives no mouse input, does not affect
    /// other windows, and still shows while an interrupt window is up.
    /// </summary>
    private MessagesWindow() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.IsTooltipStyleWindow = true;
        this.DoesNotImpactOtherWindows = true;
        this.CanReceiveMouseInput = false;
        this.ShowsEvenWhenHasInterruptWindow = true;
        this.CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextDarker;

        this.DrawLayer = DrawLayer.GUI_MessagesWindow;
        this.CanBeAutoClosed = false;
    }
    /// <summary>
    /// Only the per-frame list is cleared; the cached TextLine fields survive into the new game,
    /// and only the countdown, FPS and missing-images lines get new text when shown again.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        messageTextLines.Clear();
    }
    /// <summary>
    /// The header and button set are created once; SubclassPreRender replaces both widths and the
    /// button set's height every frame, so the sizes given here are only starting values.
    /// </summary>
    protected override void SubclassInit()
    {
        this.header = this.AddLabel(300, 12, "", BitmapFontType.SpaceExplorerBlackOutline, 11);
        this.header.CenterHorizontally = true;
        this.header.InnerColor = ColorMath.White;

        this.buttonSet = this.AddButtonTextlineSet(300, 115, null, null);
        this.buttonSet.CenterTextHorizontally = false;

        this.SetFromControls();
    }

    public void ResetScrollPosition()
    {
        if (buttonSet != null)
            buttonSet.ResetScrollPosition();
    }

    /// <summary>
    /// Full whenever the chat popup is set to draw next frame; otherwise the scale currently chosen
    /// in the GUI manager.
    /// </summary>
    public MessageLogScale EffectiveMessageLogScale
    {
        get
        {
            if (ChatPopup.Instance.ShouldBeDrawnNextGUIFrame)
                return MessageLogScale.Full;
            else
                return ZenmevelGUIManager.Instance.CurrentMessageLogScale;
        }
    }

    /// <summary>
    /// Sets ShouldBeDrawnNextGUIFrame for this frame: hidden when the final list is empty, and
    /// hidden early when the scale is Off and no status line was added. Status lines come first in
    /// the order of the blocks below, then local messages.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // Until the game has finished initializing, nothing is built and the previous draw flag is
        // left unchanged.
        if (!Game.Instance.HasFinishedInit)
            return;

        // Starting each frame from an empty list keeps lines from earlier frames from piling up.
        messageTextLines.Clear();

        if (Game.Instance.IsDeveloperMode && messageTextLines.Count == 0 && EffectiveMessageLogScale == MessageLogScale.Off)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        // A countdown is shown only in a running local-only game with a positive minute limit.
        if ((Game.Instance.ProcessMode == ProcessMode.LocalOnly) && Game.Instance.RunStatus == RunStatus.Running &&
            Game.Instance.GameSettings.NumberOfMinutesToAllowPlay > 0)
        {
            // Seconds left are StartedPlayingAt plus the allowed minutes minus now, rounded; a
            // 30-minute limit started 29 min 15 s ago gives 45.
            int secondsTilStop = Mathf.RoundToInt((float)((World.Instance.StartedPlayingAt.AddMinutes(Game.Instance.GameSettings.NumberOfMinutesToAllowPlay) - DateTime.Now)
            .TotalSeconds));
            // Past the limit the difference turns negative, so it is clamped to show zero.
            if (secondsTilStop < 0)
                secondsTilStop = 0;

            // The line object is created once; only its drawn text is reformatted each frame.
            if (remainingTimeToPlayLine == null)
                remainingTimeToPlayLine = new TextLine("", BitmapFontType.MirForParagraphs, 14f, ColorMath.White);
            remainingTimeToPlayLine.SetDrawnText((string.Format(
                    Language.Current.GetValue("RemainingTimeToPlay"),
                    Configuration.ToMinutesString( secondsTilStop )) ));
            messageTextLines.Add(remainingTimeToPlayLine);
        }

        // The trial notice is not shown once the run is shut down for its end.
        if ((Game.Instance.RunStatus != RunStatus.ShutdownForEndOfRun) 
            && World.Instance.HasTrialExpiredForThisGame)
        {
            if (trialExpiredLine == null)
                trialExpiredLine = new TextLine(Language.Current.GetValue("TrialExpired"), BitmapFontType.SpaceExplorerColoredBlackOutline, 14f, ColorMath.White);
            messageTextLines.Add(trialExpiredLine);
        }

        if (Game.Instance.HasLoggedUnhandledException)
        {
            if (errorLine == null)
                errorLine = new TextLine(Language.Current.GetValue("HasHadFatalError"), BitmapFontType.MirForParagraphs, 14f, ColorMath.LightRed);
            messageTextLines.Add(errorLine);
        }
        if (Game.Instance.HasLoggedServerUnhandledException)
        {
            if (serverErrorLine == null)
                serverErrorLine = new TextLine(Language.Current.GetValue("ServerHasHadAFatalError"), BitmapFontType.MirForParagraphs, 14f, ColorMath.LightRed);
            messageTextLines.Add(serverErrorLine);
        }
        if (GameImage.NumberOfMissingImages > 0)
        {
            // The count is baked into the formatted text when the line is built, so a changed
            // count needs a new TextLine rather than an update.
            if (missingImagesLine1 == null || lastNumberOfMissingImages != GameImage.NumberOfMissingImages)
            {
                lastNumberOfMissingImages = GameImage.NumberOfMissingImages;
                missingImagesLine1 = new TextLine(string.Format(
                    Language.Current.GetValue("MissingImages1"),
                    GameImage.NumberOfMissingImages),
                    BitmapFontType.MirForParagraphs, 14f, ColorMath.LightRed);
            }

            messageTextLines.Add(missingImagesLine1);

            // Which second-line text key is used depends on whether Steamworks is running, and it
            // is fixed when the line is first created.
            if (missingImagesLine2 == null)
                missingImagesLine2 = new TextLine(Language.Current.GetValue(
                    Steamworks.IsRunning ? "MissingImages2Steam" : "MissingImages2Normal"),
                    BitmapFontType.MirForParagraphs, 14f, ColorMath.LightRed);
            messageTextLines.Add(missingImagesLine2);
        }
        if (Game.Instance.GameSettings.SimulateLatency)
        {
            if (latencySimLine == null)
                latencySimLine = new TextLine("Network latency simulation is on!  If you're seeing this in a release build, the developers really messed up.", BitmapFontType.MirForParagraphs, 14f, ColorMath.LightRed);
            messageTextLines.Add(latencySimLine);
        }

        // The FPS line combines the average frame rate with DelayedRenderer counters, summed into
        // an indirect total and a direct total, and formats them through Language.FPS.
        if ((Game.Instance.GameSettings != null) && Game.Instance.GameSettings.ShowFPSInChatLog)
        {
            if (fpsDisplayLine == null)
                fpsDisplayLine = new TextLine("", BitmapFontType.SommetLight, 14f, ColorMath.White);
            fpsDisplayLine.SetDrawnText(string.Format( Language.FPS,
                    Game.AverageFramesPerSecond.ToString("0.0"),
                    DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount + DelayedRenderer.LastExtraDrawCallCount,
                    DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount,
                    DelayedRenderer.LastDirect_MaterialSetCount ));
            messageTextLines.Add(fpsDisplayLine);
        }

        // With the log Off and no status lines there is nothing to show, so the local-message
        // passes are skipped.
        if (messageTextLines.Count == 0 && EffectiveMessageLogScale == MessageLogScale.Off)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        // The first pass clears IsNew and gives each local message a display deadline ten seconds
        // after it is first processed here; later frames keep that deadline.
        if (EffectiveMessageLogScale != MessageLogScale.Off)
        {
            DateTime now = DateTime.Now;
            for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++ )
            {
                TextLine line = ZenmevelGUIManager.Instance.LocalMessages[i];
                if (line.IsNew)
                    line.IsNew = false;
                if (!line.IsDisplayUntilSet)
                {
                    line.DisplayUntil = DateTime.Now.AddSeconds(10.0d);
                    line.IsDisplayUntilSet = true;
                }
            }
            // The second pass drops an expired message while a blocking window shows or in
            // Disappears mode; in Full and Normal modes, with no blocking window, expired messages
            // stay listed.
            TextLine line2 = null;
            for( int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++ )
            {
                line2 = ZenmevelGUIManager.Instance.LocalMessages[i];
                if (line2.DisplayUntil < now && Game.Instance.IsBlockingWindowShowing )
                    continue;
                if ((line2.DisplayUntil < now && EffectiveMessageLogScale == MessageLogScale.Disappears))
                    continue;

                messageTextLines.Add( line2 );
            }
        }

        // This can still be empty when every local message was filtered out and no status line
        // applied.
        if (messageTextLines.Count == 0)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        this.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Runs after PerformPreGUILogic has filled messageTextLines; it sizes and positions the window
    /// and loads the button set from the list, always returning true.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        // Starts from the button set's LastMaxInnerY and caps it per scale: screen height minus 40
        // in Full, 115 in Normal and Disappears, and no cap in Off. Each header text names the key
        // bound to MarkAllLocalMessagesAsNew.
        float desiredHeight = this.buttonSet.LastMaxInnerY;
        switch (this.EffectiveMessageLogScale)
        {
            case MessageLogScale.Full:
                if (desiredHeight > Game.Instance.ActualHeight - 40)
                    desiredHeight = Game.Instance.ActualHeight - 40;
                this.header.SetText(string.Format(Language.Current.GetValue("FullMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Normal:
                if (desiredHeight > 115)
                    desiredHeight = 115;
                this.header.SetText(string.Format(Language.Current.GetValue("NormalMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Disappears:
                if (desiredHeight > 115)
                    desiredHeight = 115;
                this.header.SetText(string.Format(Language.Current.GetValue("DisappearsMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Off:
                this.header.SetText(string.Format(Language.Current.GetValue("OffMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
        }
        this.buttonSet.SetHeight(desiredHeight);

        // Width is the largest of 100, the header's measured text width and each line's text
        // width. It is then rounded to a multiple of 40 by Mat.RoundToMultiple, and both controls
        // get 31 extra pixels (26 + 5).
        int messageLogWidth = 100;
        int act = Game.Instance.renderer.MeasureSpriteText(header.GetText(), header.FontType, header.CharacterSize).Width;
        if (messageLogWidth < act)
            messageLogWidth = act;
        foreach (TextLine line in messageTextLines)
        {
            if (line.TextSize.Width > messageLogWidth)
                messageLogWidth = line.TextSize.Width;
        }
        messageLogWidth = Mat.RoundToMultiple(messageLogWidth, 40);
        this.buttonSet.SetWidth(messageLogWidth + 26 + 5);
        this.header.SetWidth(messageLogWidth + 26 + 5);

        // Bounds are recomputed from the resized controls first, so the window's right edge lands
        // 12 pixels from the screen's right side, at y 14.
        SetFromControls();
        SetPosition(Game.Instance.ActualWidth - this.Bounds.width - 12, 14f);

        // Items are handed over only after sizing and placement are done.
        buttonSet.SetItems(messageTextLines);


        return true;
    }

    private static TextLine errorLine;
    private static TextLine serverErrorLine;
    private static TextLine missingImagesLine1;
    private static TextLine missingImagesLine2;
    private static TextLine latencySimLine;
    private static TextLine fpsDisplayLine;
    private static TextLine remainingTimeToPlayLine;
    private static TextLine trialExpiredLine;
}

/// <summary>
/// Used in AbstractRingMenu.cs, in order to know what an application of Items mean in that context
/// </summary>
public static class RingMenuItemTypeExtensionMethods
{
    /// <summary>
    /// True only for the five UseSystem types, and only when the matching entity system exists and
    /// its type data reports a weapon; every other type gives false.
    /// </summary>
    public static bool GetIsApplicableTo(this RingMenuItemType Type, GameEntity Entity, bool IsForAI = false )
    {
        AIMutableGameEntityData MutableData = Entity.GetMutable( IsForAI );
        switch ( Type )
		{
        case RingMenuItemType.UseSystem1:
        case RingMenuItemType.UseSystem2:
        case RingMenuItemType.UseSystem3:
		case RingMenuItemType.UseSystem4:
        case RingMenuItemType.UseSystem5:
			EntitySystem systemInUse = GetSystemFrom(Type, Entity, IsForAI);
            if (systemInUse == null)
                return false;
			if (!systemInUse.TypeData.GetIsWeapon())
                return false;
            return true;
        default:
            return false;
		}
    }
    /// <summary>
    /// Maps UseSystem1 to UseSystem5 onto indices 0 to 4 of Entity.Systems. It returns null for any
    /// other type, or when the entity has too few systems, as with UseSystem3 on an entity with
    /// two.
    /// </summary>
    public static EntitySystem GetSystemFrom(this RingMenuItemType Type, GameEntity Entity, bool IsForAI = false )
	{
		int realValue;
        switch ( Type )
		{
		case RingMenuItemType.UseSystem1:
			realValue = 0;
			break;
        case RingMenuItemType.UseSystem2:
			realValue = 1;
			break;
        case RingMenuItemType.UseSystem3:
			realValue = 2;
			break;
		case RingMenuItemType.UseSystem4:
			realValue = 3;
			break;
        case RingMenuItemType.UseSystem5:
			realValue =  4;
			break;
        default:
            return null;
		}

        if (realValue >= Entity.Systems.Count)
            return null;
        return Entity.Systems[realValue];
	}
    /// <summary>
    /// Spreads the applicable items evenly around a circle. The loop counts how many UseSystem
    /// types apply and how many applicable ones come before Type, relying on the five values being
    /// consecutive in the enum. Example: if systems 1, 2 and 4 apply and Type is UseSystem4, index
    /// is 2 of 3 and the angle is 4π/3.
    /// </summary>
    public static ZenmevelPoint GetOffsetFor(this RingMenuItemType Type, GameEntity Entity)
	{
		// (0,0) means "no item" to GetRectangleFor; passing this check also puts Type among the
		// counted types, so howManyApplies is at least 1 below.
		if (!GetIsApplicableTo(Type, Entity, false))//never AI shooting
            return ZenmevelPoint.ZeroZeroPoint;

		int howManyApplies = 0;
		int index = 0;
        bool doneWithIndex = false;
        for (RingMenuItemType ringMenuType = RingMenuItemType.UseSystem1; ringMenuType <= RingMenuItemType.UseSystem5; ringMenuType++ )
		{
			// The flag is set before the applicability check, so Type itself is not counted into
			// index.
			if (ringMenuType == Type)
                doneWithIndex = true;

			if (!GetIsApplicableTo(ringMenuType, Entity, false))
                continue;

            if (!doneWithIndex)
			    index++;
			howManyApplies++;
		}

		//now let's figure out the angle and start to draw
        double angleStep = Math.PI * 2 / howManyApplies;
        double angle = (double)index * angleStep;
		int widthOfRing = 96;
        // When zoomed out, the ring shrinks by half the zoom-out amount: zoom 0.5 gives factor
        // 0.75, so the ring is 72 wide instead of 96.
        if (Game.Instance.Zoom < 1f)
        {
            float amountZoomedOut = 1f - Game.Instance.Zoom;
            float ringShrinkMagnitude = Game.Instance.Zoom + (amountZoomedOut / 2f);
            widthOfRing = Mathf.RoundToInt(widthOfRing * ringShrinkMagnitude);
        }
		// Continuing the example, 72·cos(4π/3) and 72·sin(4π/3) round to (-36, -62).
		double offsetX = (double)widthOfRing * Math.Cos(angle);
		double offsetY = (double)widthOfRing * Math.Sin(angle);
        return ZenmevelPoint.Create(Mathf.RoundToInt((float)offsetX), Mathf.RoundToInt((float)offsetY));
	}
	/// <summary>
	/// Builds a 64×64 screen rectangle centered at the ring offset from the on-screen center of the
	/// entity's current map tile. An all-zeros rectangle is returned when the type does not apply
	/// or the entity has no tile.
	/// </summary>
	public static ZenmevelRectangle GetRectangleFor(this RingMenuItemType Type, GameEntity Entity)
	{
		ZenmevelPoint offset = GetOffsetFor(Type, Entity);
		if (offset == ZenmevelPoint.ZeroZeroPoint)
            return ZenmevelRectangle.AllZerosInstance;

        WorldMapTile hexTile = Entity.GetMutable(false).CurrentMapTile;
        if (hexTile == null)
            return ZenmevelRectangle.AllZerosInstance;

        ZenmevelRectangle mapTileRect = hexTile.MapTileRectangleInWorldCoordinates;
        ZenmevelPoint worldPoint = mapTileRect.CalculateCenterPoint();
        ZenmevelPoint screenPoint = Game.Instance.PointToCursor(worldPoint);

        ZenmevelRectangle itemRect;
        itemRect.X = screenPoint.X + offset.X - 32;
        itemRect.Y = screenPoint.Y + offset.Y - 32;
        itemRect.Width = 64;
        itemRect.Height = 64;
        return itemRect;
	}
	/// <summary>
	/// Picks the system's icon by status; an unrecognized status falls through to the unselected
	/// icon.
	/// </summary>
	public static IGameImage GetImageFor(this RingMenuItemType Type, GameEntity Entity, RingMenuItemStatus Status )
	{
		if (!GetIsApplicableTo(Type, Entity, false))
            return null;
			
		EntitySystem sysInUse = GetSystemFrom(Type, Entity, false);
		if (sysInUse != null)
		{
			switch (Status)
			{
			case RingMenuItemStatus.Selected:
				return sysInUse.TypeData.Icon;
			case RingMenuItemStatus.Disabled:
				return sysInUse.TypeData.Icon_Disabled;
			default:
			case RingMenuItemStatus.Unselected:
				return sysInUse.TypeData.Icon_Unselected;
			}
		}
        return null;
	}

	public static RingMenuItemStatus GetRingMenuItemStatus(this RingMenuItemType Type, GameEntity Entity )
	{
		if (!GetIsApplicableTo(Type, Entity, false))
            return RingMenuItemStatus.Unselected;

		AIMutableGameEntityData data = Entity.GetMutable(false);
        switch ( Type )
		{
		case RingMenuItemType.UseSystem1:
        case RingMenuItemType.UseSystem2:
        case RingMenuItemType.UseSystem3:
        case RingMenuItemType.UseSystem4:
        case RingMenuItemType.UseSystem5:
			// The applicability check above means GetSystemFrom returns a system here. An item
			// with no ammo left or a non-zero IsDisabled shows as Disabled; otherwise it is
			// Selected only when it matches the entity's LastRingMenuItemType.
			EntitySystem sysInUse = GetSystemFrom(Type, Entity, false);
			AIMutableSystemData systemData = sysInUse.GetMutable(false);
			if (systemData.CalculateCurrentAmmo() <= 0 ||
				systemData.IsDisabled != 0)
				return RingMenuItemStatus.Disabled;

			if (Entity.LastRingMenuItemType != Type)
                return RingMenuItemStatus.Unselected;

            return RingMenuItemStatus.Selected;
		default:
            return RingMenuItemStatus.Selected;
		}
    }
}
