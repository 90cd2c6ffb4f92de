using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Lays out pooled text and icon labels by hand, top to bottom, with optional rows and vertical
/// groups inside a row. Labels are reused across frames, never recreated, so every use must start
/// from GetNext*Label after a reinitialize.
/// </summary>
public abstract class CustomPositioningWindow : AbstractZenmevelWindow {

    public enum CustomPositioning_Justification {
        Center,
        Left,
        Right,
        LeftJustifiedAgainstLastControlCenterVertically,
        LeftJustifiedAgainstLastControlAlignVertically,
        BottomJustifiedAgainstLastControl,
        TopJustifiedAgainstLastControl
    }


    readonly List<ZenmevelDoubleBufferedLabel>
        customPositioning_textLabels = new List<ZenmevelDoubleBufferedLabel>();
    /// <summary>
    /// Pool cursor: labels below this index are in use this frame, the rest stay hidden until
    /// handed out again.
    /// </summary>
    int customPositioning_nextTextLabelIndex = 0;
    /// <summary>
    /// Start of the current batch, so bounds and offsets can be applied to just the labels placed
    /// since the last PrepareForNewBatch.
    /// </summary>
    int customPositioning_currentBatchFirstTextLabelIndex = 0;

    readonly List<ZenmevelLabel>
        customPositioning_iconLabels = new List<ZenmevelLabel>();
    int customPositioning_nextIconLabelIndex = 0;
    int customPositioning_currentBatchFirstIconLabelIndex = 0;

    /// <summary>
    /// Y for the next control when not in a row; it only grows, to the largest yMax placed so far.
    /// </summary>
    int customPositioning_currentY = 0;

    bool customPositioning_inRow = false;
    //which is #2 in the diagram above CustomPositioning_BeginRow
    int customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
    //which is #1 in the diagram above CustomPositioning_BeginRow
    int customPositioning_xToPutNextControlAtDuringCurrentRow = 0;

    bool customPositioning_inVerticalGroupWithinRow = false;
    int customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
    int customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;

    //a Unity2DRect
    Rect customPositioning_lastPositionedControlBounds = ZenmevelRectangle.UnityRect_Empty;

    Color customPositioning_defaultColor = ColorMath.Brown;

	protected override void SubclassReinitializeForNewGame() {
		CustomPositioning_Reinitialize(true);
	}

    protected override void SubclassInit() {
        // Positions come from CustomPositioning_PositionControl, so the base auto layout must not
        // move the controls afterwards.
        this.autoLayoutEnabled = false;
    }
	
	protected override bool SubclassPreRender() {
        // Each frame hides and resets every pooled label but keeps them, so the subclass can hand
        // them out again in the same order.
        CustomPositioning_Reinitialize(false);

        return true;
    }

    /// <summary>
    /// True removes the labels from the window and the pools, which a new game needs; false only
    /// hides and resets them for reuse.
    /// </summary>
    void CustomPositioning_Reinitialize(bool RemoveControlsFromMemory) {
        int i;

        for ( i = 0; i < customPositioning_textLabels.Count; i++ ) {
            ZenmevelDoubleBufferedLabel textLabel = customPositioning_textLabels[i];

            if ( RemoveControlsFromMemory ) {
                controls.Remove( textLabel );
                // RemoveAt shifts the list down, so i is stepped back to avoid skipping the next
                // label.
                customPositioning_textLabels.RemoveAt( i );
                i--;
            }
            else {
                textLabel.IsVisible = false;
                textLabel.IsEnabled = false;
                textLabel.childBounds = ZenmevelRectangle.UnityRect_Empty;
                textLabel.SetFontType( BitmapFontType.SommetLight, 14f );
                textLabel.CustomBoxStyle = null;
                textLabel.Buffer.EnsureResetForNextUpdate();
                textLabel.SetMouseoverDelegate( null );

				// Brown is the default, so a custom colour is applied only once
				// SetDefaultLabelColor has changed it; otherwise the colour is left as it was.
				if ( customPositioning_defaultColor != ColorMath.Brown )
					textLabel.InnerColor = customPositioning_defaultColor;
            }
        }
        customPositioning_nextTextLabelIndex = 0;

        for ( i = 0; i < customPositioning_iconLabels.Count; i++ ) {
            ZenmevelLabel iconLabel = customPositioning_iconLabels[i];

            if ( RemoveControlsFromMemory ) {
                controls.Remove( iconLabel );
                customPositioning_iconLabels.RemoveAt( i );
                i--;
            }
            else {
                iconLabel.IsVisible = false;
                iconLabel.IsEnabled = false;
                iconLabel.childBounds = ZenmevelRectangle.UnityRect_Empty;
                iconLabel.InnerColor = ColorMath.White;
                iconLabel.SetMouseoverDelegate( null );
            }
        }
        customPositioning_nextIconLabelIndex = 0;

        CustomPositioning_PrepareForNewBatch();
    }



    /// <summary>
    /// Moves the batch start to the current cursors and resets all layout state, so later placement
    /// starts again at y 0.
    /// </summary>
    void CustomPositioning_PrepareForNewBatch() {
        customPositioning_currentBatchFirstTextLabelIndex = customPositioning_nextTextLabelIndex;
        customPositioning_currentBatchFirstIconLabelIndex = customPositioning_nextIconLabelIndex;

        customPositioning_currentY = 0;
        customPositioning_inRow = false;
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
        customPositioning_inVerticalGroupWithinRow = false;
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;
        customPositioning_lastPositionedControlBounds = ZenmevelRectangle.UnityRect_Empty;
    }






    //The bounds and anchor become unimportant here, since we're putting it somewhere else. Because of this they're created with reasonable defaults.
    public ZenmevelDoubleBufferedLabel CustomPositioning_GetNextTextLabel() {
        // The pool grows by one only when every existing label is in use.
        if ( customPositioning_textLabels.Count == customPositioning_nextTextLabelIndex ) {
            ZenmevelDoubleBufferedLabel newTextLabel = AddDoubleBufferedLabel( 20, 20, BitmapFontType.SpaceExplorerBlackOutline, 13 );
            customPositioning_textLabels.Add( newTextLabel );
        }

        ZenmevelDoubleBufferedLabel result = customPositioning_textLabels[customPositioning_nextTextLabelIndex];
        result.IsVisible = true;
        result.IsEnabled = true;

        customPositioning_nextTextLabelIndex++;
        return result;
    }


    public ZenmevelSize CustomPositioning_SizeTextLabel( ZenmevelDoubleBufferedLabel TextLabel ) {
        return TextLabel.SizeTextLabel( Bounds );
    }
    public ZenmevelSize CustomPositioning_SizeTextLabel( ZenmevelDoubleBufferedLabel TextLabel, int MinWidth ) {
        return TextLabel.SizeTextLabel( Bounds, MinWidth );
    }
    public ZenmevelSize CustomPositioning_SizeTextLabel( ZenmevelDoubleBufferedLabel TextLabel, int MinWidth, int MaxWidth ) {
        return TextLabel.SizeTextLabel( MinWidth, MaxWidth );
    }
    public void CustomPositioning_SizeTextLabel( ZenmevelLabel TextLabel ) {
        TextLabel.SetSizeToText();
    }







    //The bounds and anchor become unimportant here, since we're putting it somewhere else. Because of this they're created with reasonable defaults.
    public ZenmevelLabel CustomPositioning_GetNextIconLabel() {

        if ( customPositioning_iconLabels.Count == customPositioning_nextIconLabelIndex ) {
            ZenmevelLabel newIconLabel = AddLabel( 20, 20, "" );
            customPositioning_iconLabels.Add( newIconLabel );

			//make sure that the icon labels appear behind all of the text labels
			//we place to indicate the quantities, so... move this ahead of the
			//first text label in the control list, if there happen to be text labels
			if (customPositioning_textLabels.Count > 0) {
				controls.Remove(newIconLabel);
				controls.Insert(controls.IndexOf(customPositioning_textLabels[0]), newIconLabel);
			}
        }

        ZenmevelLabel result = customPositioning_iconLabels[customPositioning_nextIconLabelIndex];
        result.SetText( "" );
        result.Image = null;
        result.IsVisible = true;
        result.IsEnabled = true;

        customPositioning_nextIconLabelIndex++;
        return result;
    }

    public ZenmevelSize CustomPositioning_SizeIconLabel( ZenmevelLabel IconLabel ) {
        return CustomPositioning_SizeIconLabel( IconLabel, -1, -1 );
    }

    public ZenmevelSize CustomPositioning_SizeIconLabel( ZenmevelLabel IconLabel, int MaxHeight ) {
        return CustomPositioning_SizeIconLabel( IconLabel, -1, MaxHeight );
    }

    /// <summary>
    /// A limit of zero or less means no limit. For example, a 64x64 sprite with MaxHeight 32
    /// becomes 64x32. Image must be set first.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeIconLabel( ZenmevelLabel IconLabel, int MaxWidth, int MaxHeight ) {
        ZenmevelSize Result;
        Result.Width = IconLabel.Image.SpriteWidth;
        Result.Height = IconLabel.Image.SpriteHeight;

        if ( MaxWidth > 0 && Result.Width > MaxWidth ) Result.Width = MaxWidth;
        if ( MaxHeight > 0 && Result.Height > MaxHeight ) Result.Height = MaxHeight;

        IconLabel.childBounds.width = Result.Width;
        IconLabel.childBounds.height = Result.Height;

        IconLabel.TextureScale = 1f;
        IconLabel.UseTextureScale = false;

        return Result;
    }

    /// <summary>
    /// Keeps any larger size the label already has, so repeated calls never shrink it.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeIconLabelOnlyIfIncreasing( ZenmevelLabel IconLabel ) {
        ZenmevelSize Result;
        Result.Width = IconLabel.Image.SpriteWidth;
        Result.Height = IconLabel.Image.SpriteHeight;

        if ( IconLabel.childBounds.width > Result.Width ) Result.Width = Mathf.RoundToInt(IconLabel.childBounds.width);
        if ( IconLabel.childBounds.height > Result.Height ) Result.Height = Mathf.RoundToInt(IconLabel.childBounds.height);

        IconLabel.childBounds.width = Result.Width;
        IconLabel.childBounds.height = Result.Height;

        IconLabel.TextureScale = 1f;
        IconLabel.UseTextureScale = false;

        return Result;
    }

    public ZenmevelSize CustomPositioning_SizeScaledIconLabel( ZenmevelLabel IconLabel, float Scale ) {
        // A scale of 1 goes through the unscaled path, so texture scaling stays off.
        if ( Scale == 1f ) return CustomPositioning_SizeIconLabel( IconLabel );

        ZenmevelSize Result;
        Result.Width = IconLabel.Image.SpriteWidth;
        Result.Height = IconLabel.Image.SpriteHeight;

        // Truncates: a 25 px sprite at 0.5 gives 12.
        Result.Width = (int)( Result.Width * Scale );
        Result.Height = (int)( Result.Height * Scale );

        IconLabel.childBounds.width = Result.Width;
        IconLabel.childBounds.height = Result.Height;

        IconLabel.TextureScale = Scale;
        IconLabel.UseTextureScale = true;

        return Result;
    }




    /// <summary>
    /// After placing the control, grows the extent for the current mode (plain, row, or vertical
    /// group) using the control's far edges.
    /// </summary>
    public void CustomPositioning_PositionControl( AbstractZenmevelControl Control, CustomPositioning_Justification JustificationToUse ) {
        CustomPositioning_PositionControlJustifyHelper( Control, JustificationToUse, null );

        int newBoundsMaxY = (int)Control.childBounds.yMax;
        int newBoundsMaxX = (int)Control.childBounds.xMax;

        // Outside a row, the next control goes below the lowest edge placed so far.
        if ( !customPositioning_inRow ) {
            if ( customPositioning_currentY < newBoundsMaxY ) customPositioning_currentY = newBoundsMaxY;
        }
        else if ( !customPositioning_inVerticalGroupWithinRow ) {
            if ( customPositioning_yToPutNextControlAtAfterEndingCurrentRow < newBoundsMaxY ) customPositioning_yToPutNextControlAtAfterEndingCurrentRow = newBoundsMaxY;
            if ( customPositioning_xToPutNextControlAtDuringCurrentRow < newBoundsMaxX ) customPositioning_xToPutNextControlAtDuringCurrentRow = newBoundsMaxX;
        }
        else {
            if ( customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow < newBoundsMaxX ) customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = newBoundsMaxX;
            if ( customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow < newBoundsMaxY ) customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = newBoundsMaxY;
        }
    }

    /// <summary>
    /// Sets the control's x and y for the justification and records its bounds for the
    /// Against-LastControl cases.
    /// </summary>
    void CustomPositioning_PositionControlJustifyHelper( AbstractZenmevelControl Control, CustomPositioning_Justification JustificationToUse, AbstractZenmevelControl OtherControl ) {

        int xOffsetToUse = 0;
        if ( customPositioning_inRow ) xOffsetToUse = customPositioning_xToPutNextControlAtDuringCurrentRow;

        int yOffsetToUse = customPositioning_currentY;
        // Inside a vertical group, y comes from the group's running y instead of
        // customPositioning_currentY.
        if ( customPositioning_inVerticalGroupWithinRow ) yOffsetToUse = customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow;

        //By "using a 2DRect" it means we're using: http://docs.unity3d.com/ScriptReference/Rect.html
        //When we fiddle with the bounds in the below, we're fiddling with the bounds of a 2DRect
        switch ( JustificationToUse ) {
            case CustomPositioning_Justification.Center:
                // Centres within the space to the right of the row offset. For example, width 400,
                // offset 100 and control width 50 give 100 + 150 - 25 = 225.
                Control.childBounds.x = xOffsetToUse + ( Bounds.width - xOffsetToUse ) / 2f - Control.childBounds.width / 2f;
                Control.childBounds.y = yOffsetToUse;
                break;
            case CustomPositioning_Justification.Left:
                Control.childBounds.x = xOffsetToUse;
                Control.childBounds.y = yOffsetToUse;
                break;
            case CustomPositioning_Justification.Right:
                // Right justification ignores the row offset.
                Control.childBounds.x = Bounds.width - Control.childBounds.width;
                Control.childBounds.y = yOffsetToUse;
                break;
            case CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically:
                // The 4 pixels are the gap after the previous control.
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.xMax + 4;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMin;
                break;
            case CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.xMax + 4;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMin + customPositioning_lastPositionedControlBounds.height / 2f - Control.childBounds.height / 2f;
                break;
            case CustomPositioning_Justification.BottomJustifiedAgainstLastControl:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.x;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMax;
                break;
            case CustomPositioning_Justification.TopJustifiedAgainstLastControl:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.x;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.y - Control.childBounds.height;
                break;
        }

        customPositioning_lastPositionedControlBounds = Control.childBounds;
    }







    /*

    Begin/end row/vertical groups are a bit hairy so here's a diagram:

    Example #1: Consider an arbitrary area of space, such as:

************
************
************
************
************
************

    Now imagine we place a square like so:

         ++++
         ++++
************
************
************
************

    Then, there suddenly becomes the ability, if we did that first, to start a "row". Imagine that
    starting a row from where the ++++ control is, negatively, would be drawing a straight line across in this fashion:

         ++++--------------------------
         ++++--------------------------
************--------------------------
************--------------------------
************--------------------------
************--------------------------


    EndRow goes to the end (i.e. Getting out of the row creates this):

         ++++--------------------------
         ++++--------------------------
************--------------------------
************--------------
************--------------
************--------------

        ...and that's it: Dashes here are not just us showing part of a line, for instance "custom positioning x.y".
        The dashes ARE textures, and their combination of #1 (x) and #2 (y) is what's used as the MAX. In the above case, since x
        is greater than y, x is used all the way down.


    Example 2: x is less than y:

         ++++---
         ++++---
************
************
************
************
         ++++---
         ++++---


    y (#2, in these comments), the remembered next position y for the current row, is exercised further here because there's a strip of empty space below.





Example 3: Notably, vertical groups within rows, the rare thing that I bothered to implement. It's ONLY here because it was one of those "painful to get things to be straight" thing.
Recall:

         ++++---

    Now you create a vertical group. Now all further controls will be lined up vertically, until the end of the group:

         ++++---
         ++++---
         ******
         ******
         ******

    ...EndGroup.....   Same concept, that a given side will stay in effect until it's time to move on.

         ++++---   x1 = x on the ++++ box; y remains constant, looking back to the start of the group
         ++++---   x = max(x2,x on ++++ box)
         **********  y within group = computed max from y's in the group, x is just the left jusitification of the box being added
         **********  ^^^ y within group is used in any vertical justification within the group (left / center / right)
         **********    y after group = max(y on ++++ box,  max y computed from y's in the group)

    ...AND THEN after the end of the group, you can finish the row as normal or whatever you want:

         ++++---   x1 = x on the ++++ box; y remains constant, looking back to the start of the group
         ++++---   x = max(x2,x on ++++ box)
         **********  y within group = computed max from y's in the group, x is just the left jusitification of the box being added
         **********  ^^^ y within group is used in any vertical justification within the group (left / center / right)
         **********    y after group = max(y on ++++ box,  max y computed from y's in the group)


    ...and now:

         ++++---   x1 = x on the ++++ box; y remains constant, looking back to the start of the group
         ++++---   x = max(x2,x on ++++ box)
         **********  y within group = computed max from y's in the group, x is just the left jusitification of the box being added
         **********  ^^^ y within group is used in any vertical justification within the group (left / center / right)
         **********    y after group = max(y on ++++ box,  max y computed from y's in the group)
    *************q
    *************q
    *************q
    *************q
    *************q
    *************q


    (q is a bottom line that would be added separately)

     */


    public void CustomPositioning_BeginRow() {
        // The row starts at x 0 and its bottom begins at the current y, growing as controls are
        // placed.
        customPositioning_inRow = true;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = customPositioning_currentY;
    }

    public void CustomPositioning_EndRow() {
        customPositioning_inRow = false;
        // Ending the row moves y below its tallest control.
        customPositioning_currentY = customPositioning_yToPutNextControlAtAfterEndingCurrentRow;
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
    }





    public void CustomPositioning_BeginVerticalGroupWithinRow() {
        customPositioning_inVerticalGroupWithinRow = true;
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = customPositioning_currentY;
        // Keeps the row x at the group start, so the group's widest control decides where the row
        // continues.
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = customPositioning_xToPutNextControlAtDuringCurrentRow;
    }

    public void CustomPositioning_EndVerticalGroupWithinRow() {
        customPositioning_inVerticalGroupWithinRow = false;
        // The row continues to the right of the widest control in the group.
        customPositioning_xToPutNextControlAtDuringCurrentRow = customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow;
        if ( customPositioning_yToPutNextControlAtAfterEndingCurrentRow < customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow ) customPositioning_yToPutNextControlAtAfterEndingCurrentRow = customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow;
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;
    }

    public void CustomPositioning_SkipHeight( int AmountToSkip ) {
        // Outside a row this checks the group flag, but a vertical group is only meaningful inside
        // a row.
        if ( customPositioning_inRow ) throw new Exception( "SkipHeight not supported while in a row" );

        if ( customPositioning_inVerticalGroupWithinRow )
            customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow += AmountToSkip;
        else
            customPositioning_currentY += AmountToSkip;
    }

    public void CustomPositioning_SkipWidth( int AmountToSkip ) {
        if ( customPositioning_inRow )
            customPositioning_xToPutNextControlAtDuringCurrentRow += AmountToSkip;
        else if ( customPositioning_inVerticalGroupWithinRow )
            throw new Exception( "SkipHeight not supported while in a vertical group within a row" );
        else
            throw new Exception( "SkipHeight not supported while not in a row" );
    }







    /// <summary>
    /// Union of the batch's label bounds. An empty batch returns the all-zeros rectangle; the flag
    /// named isFirst actually means a first rectangle was found.
    /// </summary>
    public ZenmevelRectangle CustomPositioning_GetBoundsOfAllCustomPositioningTextAndIconLabelsInCurrentBatch() {
        ZenmevelRectangle Result = ZenmevelRectangle.AllZerosInstance;
        bool isFirst = false;

        AbstractZenmevelControl testControl;
        for ( int i = customPositioning_currentBatchFirstTextLabelIndex; i < customPositioning_nextTextLabelIndex; i++ ) {
            testControl = customPositioning_textLabels[i];
            if (isFirst) {
                Result = Result.GetUnionWith(ZenmevelRectangle.FromUnityRect(testControl.childBounds));
            }
            else {
                Result = ZenmevelRectangle.FromUnityRect(testControl.childBounds);
                isFirst = true;
            }
        }
        for ( int i = customPositioning_currentBatchFirstIconLabelIndex; i < customPositioning_nextIconLabelIndex; i++ ) {
            testControl = customPositioning_iconLabels[i];
            if (isFirst) {
                Result = Result.GetUnionWith(ZenmevelRectangle.FromUnityRect(testControl.childBounds));
            }
            else {
                Result = ZenmevelRectangle.FromUnityRect(testControl.childBounds);
                isFirst = true;
            }
        }

        return Result;
    }


    /// <summary>
    /// Shifts only this batch, for example to centre a block once its total bounds are known.
    /// </summary>
    public void CustomPositioning_MoveAllTextAndIconLabelsInCurrentBatchByOffset(ZenmevelPoint Offset) {
        AbstractZenmevelControl control;
        for ( int i = customPositioning_currentBatchFirstTextLabelIndex; i < customPositioning_nextTextLabelIndex; i++ ) {
            control = customPositioning_textLabels[i];
            control.childBounds.x += Offset.X;
            control.childBounds.y += Offset.Y;
        }
        for ( int i = customPositioning_currentBatchFirstIconLabelIndex; i < customPositioning_nextIconLabelIndex; i++ ) {
            control = customPositioning_iconLabels[i];
            control.childBounds.x += Offset.X;
            control.childBounds.y += Offset.Y;
        }

    }

    public void CustomPositioning_SetDefaultLabelColor( Color NewColor ) {
        customPositioning_defaultColor = NewColor;
    }


	public void CustomPositioning_BeginNewControlBatch() {
	    CustomPositioning_PrepareForNewBatch();
	}
}
