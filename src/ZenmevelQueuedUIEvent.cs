using System;
using UnityEngine;

/// <summary>
/// So basically... Unity's GUI code occasionally does awful, awful things if you modify the underlying GUI structure outside of a proper redraw. Some things that makes more sense might crash, but this is far more insidious because it is less obvious, i.e., keeping the same control ID, but having a thing over it that has a different ID, and so using event 4 instead of event 8 (because ID changed). It seems to especially have a problem with Mac version for this. And since 0.183b is in fact so close to being released on mac, this extra bit of paranoia seems like it may actually help.
/// </summary>
public abstract class ZenmevelQueuedClickDelegate
{
	/// <summary>
	/// Runs the captured callback later, outside the GUI pass that saw the click, so the control
	/// tree is not changed mid-draw.
	/// </summary>
	public abstract void Execute();
}

/// <summary>
/// Captures a plain button click and whether it was a right click, replaying both on Execute.
/// </summary>
public class ZenmevelQueuedButtonClickDelegate : ZenmevelQueuedClickDelegate
{
	private ZenmevelButtonClickDelegate Delegate;
	private bool WasRightClick;

	public ZenmevelQueuedButtonClickDelegate( ZenmevelButtonClickDelegate Delegate, bool WasRightClick )
	{
		this.Delegate = Delegate;
		this.WasRightClick = WasRightClick;
	}

	public override void Execute()
	{
		Delegate( WasRightClick );
	}
}


/// <summary>
/// Captures a button-set item click with its item and the double-click and right-click flags as
/// they were at click time.
/// </summary>
public class ZenmevelQueuedButtonSetItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
	private ZenmevelButtonSetItemClicked<T> Delegate;
	private T Item;
	private bool IsDoubleClick;
	private bool IsRightClick;

	public ZenmevelQueuedButtonSetItemClickDelegate( ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick, bool IsRightClick )
	{
		this.Delegate = Delegate;
		this.Item = Item;
		this.IsDoubleClick = IsDoubleClick;
		this.IsRightClick = IsRightClick;
	}

	public override void Execute()
	{
		Delegate( Item, IsDoubleClick, IsRightClick );
	}
}

/// <summary>
/// Captures a single-select change with the item chosen, replayed later through Execute.
/// </summary>
public class ZenmevelQueuedSingleSelectItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
	private ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate;
	private T Item;

	public ZenmevelQueuedSingleSelectItemClickDelegate( ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item )
	{
		this.Delegate = Delegate;
		this.Item = Item;
	}

	public override void Execute()
	{
		Delegate( Item );
	}
}
