using UnityEngine;

/// <summary>
/// Singleton that holds the mouse state, fed from both Update and OnGUI. Its flags persist between
/// events until a later event or a consume call changes them.
/// </summary>
public class ZenmevelMouseInput {
  private Event OriginalEvent = null; //this contains the mouse speed and original mouse buttons info, that the ongoing preventing does not ruin
  public EventType OriginalEventType = EventType.Ignore;//don't ever change the type in this guy
  private Event extendedUseEvent = null;
  public ZenmevelPoint ScreenPoint = ZenmevelPoint.Create(0,0);
  public ZenmevelPoint WorldPoint = ZenmevelPoint.Create(0, 0);
  public bool InsideGUIWindow = false;
  public bool InsideGameWindow = false; //is the current mouse position within the Game.Instance.ActualWidth/ActualHeight
  public bool IsUnhandledLeftMouseDownFirstEvent = false;
  public bool IsUnhandledLeftMouseDownOngoingEvent = false;
  public bool IsUnhandledRightMouseDownFirstEvent = false;
  public bool IsUnhandledRightMouseDownOngoingEvent = false;
  public bool IsMouseUpEvent = false;
  public bool LeftBeingHeldDown = false;
  public bool RightBeingHeldDown = false;
  public bool MiddleBeingHeldDown = false;
  public static readonly ZenmevelMouseInput Instance = new ZenmevelMouseInput();
  private ZenmevelMouseInput() { }

  /// <summary>
  /// This returns the live Event.current, not the copy stored in extendedUseEvent. So it changes as
  /// Unity moves through the GUI events.
  /// </summary>
  public Event ExtendedUseEvent {
    get {
      return Event.current;
    }
  }

  /// <summary>
  /// This reads the copied OriginalEvent, so it stays correct after Event.current has been marked
  /// Used. It throws if UpdateMouseLocationFromGUI has never run.
  /// </summary>
  public ClickType GetOriginalEventClickType() {
    if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.SwapLeftAndRightMouseButtons] != InputSource.None ) {
      switch ( OriginalEvent.button ) {
        case 0: return ClickType.Right;
        case 1: return ClickType.Left;
        case 2: return ClickType.Middle;
        default: return ClickType.Unrecognized;
      }
    }
    else {
      switch ( OriginalEvent.button ) {
        case 0: return ClickType.Left;
        case 1: return ClickType.Right;
        case 2: return ClickType.Middle;
        default: return ClickType.Unrecognized;
      }
    }
  }

  /// <summary>
  /// WARNING: this needs to be done in Update every frame - does not update itself.
  /// </summary>
  public void UpdateWorldPointFromScreenPoint() {
    WorldPoint = Game.Instance.PointFromCursor( ScreenPoint );
  }

  public void UpdateMouseLocationFromUpdate() {
    //note this uses the unity mouse stuff rather than the gui stuff. INTENTIONAL
    int intendedX = Mathf.RoundToInt( Input.mousePosition.x );
    // Input.mousePosition has its origin at the bottom-left. Flipping it gives top-down screen
    // coordinates; with an ActualHeight of 600, a raw y of 100 becomes 500.
    int intendedY = Game.Instance.ActualHeight - Mathf.RoundToInt( Input.mousePosition.y );

    switch ( Configuration.GetApplicationPlatform() ) {
      case RuntimePlatform.OSXEditor:
      case RuntimePlatform.OSXPlayer:
      case RuntimePlatform.OSXWebPlayer:
      case RuntimePlatform.OSXDashboardPlayer:
      if ( intendedX == 0 && intendedY == 0 ) {//this made the mouse jump to the corner on my Mac in full screen
        return;
      }
      break;
      default: break;
    }
    // A negative Y means the cursor is below the bottom edge after the flip. Keeping the old Y
    // holds it at the last in-window row.
    if ( intendedY < 0 )
      intendedY = ScreenPoint.Y;//this is so that the mouse stays in the window as it moves past it
    // World point and the window tests are recomputed only when the pixel position changes.
    // Unmoved frames keep their previous values.
    if ( ScreenPoint.X != intendedX || ScreenPoint.Y != intendedY ) {
      ScreenPoint.X = intendedX;
      ScreenPoint.Y = intendedY;
      WorldPoint = Game.Instance.PointFromCursor( ScreenPoint );
      InsideGUIWindow = false;
      if ( ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow( ScreenPoint ) )
        InsideGUIWindow = true;
      InsideGameWindow = true;
      // The comparisons use greater-than, so a position exactly at ActualWidth or ActualHeight
      // still counts as inside.
      if ( ScreenPoint.X < 0 || ScreenPoint.Y < 0 ||
        ScreenPoint.X > Game.Instance.ActualWidth || ScreenPoint.Y > Game.Instance.ActualHeight ) {
        InsideGameWindow = false;
      }
    }
  }

  public void UpdateMouseLocationFromGUI() {
    // Event.current is mutated when a widget consumes it, so the copy preserves the original type
    // and button.
    this.OriginalEvent = new Event( Event.current ); //we need to copy it
    this.OriginalEventType = OriginalEvent.type;
    this.extendedUseEvent = new Event( Event.current );//we need to copy it
    
    UpdateMouseLocationFromUpdate();

    // The first-event flags last for a single event only; the ongoing flags persist until a
    // mouse-up or a consume.
    IsUnhandledLeftMouseDownFirstEvent = false;
    IsUnhandledRightMouseDownFirstEvent = false;
    IsMouseUpEvent = false;
    switch ( OriginalEvent.type ) {
      case EventType.MouseDown:
        // The unhandled flags use raw button numbers, while the held flags below go through the
        // swap binding. With the buttons swapped, button 0 sets the left unhandled flags but
        // RightBeingHeldDown.
        if ( this.OriginalEvent.button == 0 ) {
          IsUnhandledLeftMouseDownFirstEvent = true;
          IsUnhandledLeftMouseDownOngoingEvent = true;
        }
        if ( this.OriginalEvent.button == 1 ) {
          IsUnhandledRightMouseDownFirstEvent = true;
          IsUnhandledRightMouseDownOngoingEvent = true;
        }

        //we want to do a raw check here because we want to only look at my event, not the potential for verboten versions of it
        switch ( this.ForGUI_GetClickType() ) {
          case ClickType.Left: this.LeftBeingHeldDown = true; break;
          case ClickType.Right: this.RightBeingHeldDown = true; break;
          case ClickType.Middle: this.MiddleBeingHeldDown = true; break;
        }
        break;
      case EventType.MouseUp:
        IsMouseUpEvent = true;
        if ( this.OriginalEvent.button == 0 )
          IsUnhandledLeftMouseDownOngoingEvent = false;
        if ( this.OriginalEvent.button == 1 )
          IsUnhandledRightMouseDownOngoingEvent = false;

        //we want to do a raw check here because we want to only look at my event, not the potential for verboten versions of it
        switch ( this.ForGUI_GetClickType() ) {
          case ClickType.Left: this.LeftBeingHeldDown = false; break;
          case ClickType.Right: this.RightBeingHeldDown = false; break;
          case ClickType.Middle: this.MiddleBeingHeldDown = false; break;
        }
        break;
      default: break;
    }//---end event type switch
  }

  public override string ToString() {
    return "ScreenPoint: " + ScreenPoint + "\nWorldPoint: " + WorldPoint;
  }

  /// <summary>
  /// Once this is consumed, unless you manually reset it, it will not be available again for other windows or widgets.
  /// The primary use case for this is if your widget has decided that it is capturing a mouse event, and does not want
  /// lower z-order widgets to also attempt to receive it.
  /// </summary>
  public void ConsumeMouseDownEvent() {
    this.ConsumeMouseDownEvent( true, true );
  }
  /// <summary>
  /// Once this is consumed, unless you manually reset it, it will not be available again for other windows or widgets.
  /// The primary use case for this is if your widget has decided that it is capturing a mouse event, and does not want
  /// lower z-order widgets to also attempt to receive it.
  /// </summary>
  public void ConsumeMouseDownEvent( bool SetIsInsideGUIWindow, bool ConsumeOngoing ) {
    //make it so that the mouse event is not passed through any further
    if ( Event.current.type == EventType.MouseDown )
      Event.current.type = EventType.Used;
    //if the ongoing version is also still there, change it to none
    if ( ZenmevelGUIManager.Instance.InitialEventType == EventType.MouseDown )
      ZenmevelGUIManager.Instance.InitialEventType = EventType.Used;
    if ( SetIsInsideGUIWindow )
      InsideGUIWindow = true; //if they click in the menu or overlay window, then it was consumed that way
    this.IsUnhandledLeftMouseDownFirstEvent = false;
    if ( ConsumeOngoing )
      this.IsUnhandledLeftMouseDownOngoingEvent = false;
    this.IsUnhandledRightMouseDownFirstEvent = false;
    if ( ConsumeOngoing )
      this.IsUnhandledRightMouseDownOngoingEvent = false;
  }

  /// <summary>
  /// CRITICAL: you must use this instead of the EventType when drawing your GUI, or you are not respecting the swap key binding, and will be sad
  /// </summary>
  public ClickType ForGUI_GetClickType() {
    if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.SwapLeftAndRightMouseButtons] != InputSource.None ) {
      switch ( Event.current.button ) {
        case 0: return ClickType.Right;
        case 1: return ClickType.Left;
        case 2: return ClickType.Middle;
        default: return ClickType.Unrecognized;
      }
    }
    else {
      switch ( Event.current.button ) {
        case 0: return ClickType.Left;
        case 1: return ClickType.Right;
        case 2: return ClickType.Middle;
        default: return ClickType.Unrecognized;
      }
    }
  }

}
