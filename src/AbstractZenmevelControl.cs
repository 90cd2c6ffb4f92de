using UnityEngine;
using System;

public abstract class AbstractZenmevelControl
{
    public AbstractZenmevelWindow LastDrawnInWindow = null;

    public Rect childBounds = new Rect(0, 0, 0, 0);

    public int RestrictExpandedDropdownToBeAboveThisY = -1;
    public Boolean IsDropdown = false;

    public Boolean IsVisible = true;
    public Boolean IsEnabled = true;

    /// <summary>
    /// If this mouse input can be received.
    /// Do not confuse with IsEnabled. That also blocks rendering and GUI callbacks from firing.
    /// This just stops mouse input.
    /// This should pretty much never be false! It's instead meant to be used by things like the console's labels, which are controls but half-controls
    /// for which mouse input or clicking on would be very bad.
    /// </summary>
    public Boolean CanReceiveMouseInput = true;

	private ZenmevelControlMouseoverDelegate mouseoverDelegate = null;

    protected AbstractZenmevelControl()
    {

    }

    public abstract void OnPreShow();

    public abstract void OnInput(Vector3 MousePositionFromTopLeft);

    public abstract void Render(Rect ParentZenmevelRectangle, Vector2 EffectiveScrollPosition,  Vector3 MousePositionFromTopLeft);

    public abstract void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft);

    public void  SetBounds (Rect NewBounds)
    {
        this.childBounds = NewBounds;
    }

    public void SetWidth(float NewWidth)
    {
        this.childBounds.width = NewWidth;
    }

    public void SetHeight(float NewHeight)
    {
        this.childBounds.height = NewHeight;
    }

    /// <summary>
    /// Converts the control's parent-relative bounds to absolute coordinates.
    /// </summary>
    protected Rect GetBounds(Rect ParentZenmevelRectangle)
    {
        return new Rect(ParentZenmevelRectangle.xMin + childBounds.xMin, ParentZenmevelRectangle.yMin + childBounds.yMin, childBounds.width, childBounds.height );
    }


	public void SetMouseoverDelegate(ZenmevelControlMouseoverDelegate NewMouseoverDelegate)
	{
		this.mouseoverDelegate = NewMouseoverDelegate;
	}

	protected Boolean TryMouseoverEvent(Rect AbsoluteControlBounds, Vector3 MousePositionFromTopLeft, bool CountAsClickableElement)
	{
		// Returns true whenever the mouse is over the control, whether or not a delegate is set.
		if (!AbsoluteControlBounds.Contains(MousePositionFromTopLeft))
			return false;

        // An open dropdown overlapping this control takes the mouse first, so controls underneath
        // get no mouseover while its list covers them.
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdown != this && ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains(MousePositionFromTopLeft))
        {
            //if a dropdown is open, and this is not the open dropdown, and we're over the dropdown window bounds...that means we are over the open dropdown, and so we just ignore this
            return false;
        }
        else
        {
            // Only controls flagged as clickable mark the cursor as being over a clickable
            // element.
            if(CountAsClickableElement)
                Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck = true;
            if (this.mouseoverDelegate == null)
                return true;
            mouseoverDelegate();
            return true;
        }
	}

}
