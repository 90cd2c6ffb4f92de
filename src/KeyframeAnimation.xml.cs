/*
 * Parses a text script of animation keyframes into a dense per-frame array and steps through that
 * array on a timer. The constructor reads the FrameMS and GoToStartAtEnd settings, and reads
 * numbered lines of the form index:property:value into KeyFrameDictionary. It then fills every
 * frame index from 0 up to the largest one by linear interpolation between the surrounding
 * keyframes. FixedTimingUpdate advances CurrentFrame once TimeInMSBetweenFrames milliseconds have
 * passed, either looping or bouncing back and forth, and Reset restarts that cycle.
 * KeyframeAnimationFrame holds one frame's alpha, rotation, scale, offsets, anchors and flips.
 */
using System;
using System.Collections.Generic;

//A set of custom animation keyframes for an image
public class KeyframeAnimation
{
	/// <summary>
	/// A dense list indexed by frame number and built after parsing. It stays null when no keyframe
	/// index above 0 was given.
	/// </summary>
	public KeyframeAnimationFrame[] FullFramesList;
	public int TimeInMSBetweenFrames = 60;
	public bool GoToStartAtEnd = false;

	/// <summary>
	/// Holds only the frames the script sets explicitly, keyed by frame index. Several lines with
	/// the same index update the same frame.
	/// </summary>
	public Dictionary<int,KeyframeAnimationFrame> KeyFrameDictionary = new Dictionary<int, KeyframeAnimationFrame>();

    public int CurrentFrame = 0;
    public bool IsFrameCountingUp = true;

    /// <summary>
    /// Frame timing is measured against wall-clock DateTime.Now.
    /// </summary>
    public DateTime TimeOfLastFrameChange = DateTime.Now;

	//CommandsToParse is a string that will be broken into a List<string>, one for each line.
	public KeyframeAnimation( string CommandsToParse, string NameToShowWithErrors )
	{
		// Removing every space lets a line like "3 : Alpha : 0.5" parse. Mapping \r to \n and then
		// collapsing doubled newlines turns \r\n line endings into single breaks, and any empty
		// lines left over are skipped below.
		CommandsToParse = CommandsToParse.Replace( " ", "" ).Replace( "\r", "\n" ).Replace( "\n\n", "\n" );

		string[] Lines = CommandsToParse.Split( new char[]{ '\n' } );

		// The name is used only as an error-message prefix, so "Walk" becomes "(Walk) ".
		if ( NameToShowWithErrors.Length > 0 )
			NameToShowWithErrors = "(" + NameToShowWithErrors + ") ";
		KeyframeAnimationFrame KeyFrame = null;
		// Tracks the highest frame index seen, so the dense list can be sized after parsing.
		int LargestFrameIndex = 0;
		string overallCommand = "";
		string singleCommand = "";
		string singleValue = "";
		int Index = 0;

		bool anyRotation = false;
		bool anyScaling = false;
		bool anyOffset = false;

		foreach ( string line in Lines )
		{
			if ( line.Length == 0 ) continue;
			string[] Commands = line.Split( new char[]{ ':' } );
			// The part before the first colon is either a setting name or a frame index.
			overallCommand = Commands[0];

			switch ( overallCommand )
			{
				case "FrameMS":
					try
					{
						// A FrameMS line with no value or a non-numeric value throws, and the
						// catch logs it. The earlier timing is then kept, because the assignment
						// never happens.
						this.TimeInMSBetweenFrames = Convert.ToInt32( Commands[1] );
					}
					catch
					{
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( NameToShowWithErrors + "Invalid FrameMS '" + this.TimeInMSBetweenFrames + "'", Verbosity.Displayed );
					}
					break;
				case "GoToStartAtEnd":
					// Any line that starts with this word turns on looping. Text after a colon is
					// ignored.
					this.GoToStartAtEnd = true;
					break;
				default:
					try
					{
						// A non-numeric first part is logged and the line is skipped. Negative
						// numbers still parse and create a dictionary entry, but they fall outside
						// the dense list, which starts at 0.
						Index = Convert.ToInt32( overallCommand );
					}
					catch
					{
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( NameToShowWithErrors + "Invalid Overall Command '" + overallCommand + "'", Verbosity.Displayed );
                        continue;
					}
                    // A repeated index reuses its frame, so "2:Alpha:0.5" and "2:ScaleX:2" build
                    // one frame with both changes.
                    if (KeyFrameDictionary.ContainsKey(Index)) KeyFrame = KeyFrameDictionary[Index];
                    else
                    {
                        KeyFrame = new KeyframeAnimationFrame(Index);
                        this.KeyFrameDictionary[Index] = KeyFrame;
                    }
				
					if ( Index > LargestFrameIndex )
						LargestFrameIndex = Index;

					// The command is read inside the try, so a numeric line with no ':' after the
					// index is logged instead of throwing out of the constructor.
					singleCommand = "";
					try
					{
						// A two-part line such as "4:FlipX" throws on Commands[2] before the flip
						// is set. It is logged, and the frame keeps its defaults.
						singleCommand = Commands[1];
						singleValue = Commands[2];
						switch ( singleCommand )
						{
							// Fractional values are parsed with the invariant culture, so "0.5"
							// reads the same under any locale. Property names the switch does not
							// know are ignored silently.
							case "Alpha":
								KeyFrame.Alpha = FInt.CreateFromDoubleNonSim( double.Parse( singleValue, System.Globalization.CultureInfo.InvariantCulture ) );
								break;
							case "Rotation":
								KeyFrame.RotationDegrees = Convert.ToInt32( singleValue );
								anyRotation = true;
								break;
							case "ScaleX":
								KeyFrame.ScaleX = FInt.CreateFromDoubleNonSim( double.Parse( singleValue, System.Globalization.CultureInfo.InvariantCulture ) );
								anyScaling = true;
								break;
							case "ScaleY":
								KeyFrame.ScaleY = FInt.CreateFromDoubleNonSim( double.Parse( singleValue, System.Globalization.CultureInfo.InvariantCulture ) );
								anyScaling = true;
								break;
							case "ScaleAnchor":
								// Enum.Parse is called here without ignoreCase, so anchor names
								// must match an AnchorLocation member exactly.
								KeyFrame.ScaleAnchor = ( AnchorLocation ) Enum.Parse( typeof( AnchorLocation ), singleValue );
								break;
							case "RotateAnchor":
								KeyFrame.RotateAnchor = ( AnchorLocation ) Enum.Parse( typeof( AnchorLocation ), singleValue );
								break;
							case "XOffset":
								KeyFrame.XOffset = Convert.ToInt32( singleValue );
								anyOffset = true;
								break;
							case "YOffset":
								KeyFrame.YOffset = Convert.ToInt32( singleValue );
								anyOffset = true;
								break;
							case "FlipX":
								KeyFrame.FlipX = true;
								break;
							case "FlipY":
								KeyFrame.FlipY = true;
								break;
						}
					}
					catch
					{
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( NameToShowWithErrors + "Invalid Value '" + singleValue + "' for property '" + singleCommand + "'", Verbosity.Displayed );
					}
					break;
			}


		}

		// When no numbered lines appear, or index 0 is the only one, FullFramesList stays null and
		// no Does flags are set.
		if ( LargestFrameIndex <= 0 )
		{
			//intentionally blank; no animation for this one
		}
		else
		{
			// For example, a largest index of 10 gives an 11-slot list covering frames 0 to 10.
			LargestFrameIndex++; //make sure we use a length, not an index
			this.FullFramesList = new KeyframeAnimationFrame[ LargestFrameIndex ];
            // Frame 0 always exists as the start point. If the script skipped it, a default frame
            // is made that copies its anchors from the first later keyframe.
            if (KeyFrameDictionary.ContainsKey(0)) this.FullFramesList[0] = KeyFrameDictionary[0];
            else
            {
                FullFramesList[0] = new KeyframeAnimationFrame(0);
                //first, copy the anchors of the future keyframe
                KeyframeAnimationFrame NextAdjustableFrame = FindNextKeyframe(1);
                if (NextAdjustableFrame != null)
                {
                    FullFramesList[0].RotateAnchor = NextAdjustableFrame.RotateAnchor;
                    FullFramesList[0].ScaleAnchor = NextAdjustableFrame.ScaleAnchor;
                }
            }
            KeyframeAnimationFrame LastAdjustableFrame = FullFramesList[0];
            KeyframeAnimationFrame NextAdjustableFrameForRelativeAdjustment = null;
            // Explicit keyframes are placed as they are and become the new start point. Every
            // frame between two keyframes is created here.
            for (Index = 1; Index < FullFramesList.Length; Index++)
            {
                if (KeyFrameDictionary.ContainsKey(Index))
                {
                    this.FullFramesList[Index] = KeyFrameDictionary[Index];
                    LastAdjustableFrame = FullFramesList[Index];
                    // Cleared so the next gap looks up its own end keyframe. Within one gap that
                    // lookup happens once and is reused.
                    NextAdjustableFrameForRelativeAdjustment = null;
                    continue;
                }

                if (NextAdjustableFrameForRelativeAdjustment == null)
                    NextAdjustableFrameForRelativeAdjustment = FindNextKeyframe(Index + 1);

                KeyFrame = new KeyframeAnimationFrame(Index);
                FullFramesList[Index] = KeyFrame;
                // The fraction of the way from the last keyframe to the next. Keyframes at 2 and 6
                // give frame 3 a value of 1/4 and frame 5 a value of 3/4. With no later keyframe
                // it is 0, and the values below are copied from the last keyframe.
                FInt PercentageOfWhereWeAreInTheTwoFrames = ( NextAdjustableFrameForRelativeAdjustment == null || NextAdjustableFrameForRelativeAdjustment.FrameIndex <= LastAdjustableFrame.FrameIndex ) ? Mat.Zero : ((FInt)(Index - LastAdjustableFrame.FrameIndex)) / ( (FInt)(NextAdjustableFrameForRelativeAdjustment.FrameIndex - LastAdjustableFrame.FrameIndex) );

                // Numeric values interpolate linearly, while both anchors take the next keyframe's
                // value for the whole gap.
                KeyFrame.Alpha = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.Alpha : GetAdjustedValue( LastAdjustableFrame.Alpha, NextAdjustableFrameForRelativeAdjustment.Alpha, PercentageOfWhereWeAreInTheTwoFrames );
                KeyFrame.RotationDegrees = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.RotationDegrees : GetAdjustedValue( LastAdjustableFrame.RotationDegrees, NextAdjustableFrameForRelativeAdjustment.RotationDegrees, PercentageOfWhereWeAreInTheTwoFrames );
                KeyFrame.RotateAnchor = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.RotateAnchor : NextAdjustableFrameForRelativeAdjustment.RotateAnchor;
                KeyFrame.ScaleX = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.ScaleX : GetAdjustedValue( LastAdjustableFrame.ScaleX, NextAdjustableFrameForRelativeAdjustment.ScaleX, PercentageOfWhereWeAreInTheTwoFrames );
                KeyFrame.ScaleY = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.ScaleY : GetAdjustedValue( LastAdjustableFrame.ScaleY, NextAdjustableFrameForRelativeAdjustment.ScaleY, PercentageOfWhereWeAreInTheTwoFrames );
                KeyFrame.ScaleAnchor = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.ScaleAnchor : NextAdjustableFrameForRelativeAdjustment.ScaleAnchor;
                KeyFrame.XOffset = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.XOffset : GetAdjustedValue( LastAdjustableFrame.XOffset, NextAdjustableFrameForRelativeAdjustment.XOffset, PercentageOfWhereWeAreInTheTwoFrames );
                KeyFrame.YOffset = ( NextAdjustableFrameForRelativeAdjustment == null ) ? LastAdjustableFrame.YOffset : GetAdjustedValue( LastAdjustableFrame.YOffset, NextAdjustableFrameForRelativeAdjustment.YOffset, PercentageOfWhereWeAreInTheTwoFrames );

                //flip can't be handled in a relative way, since there's no continuum. So just copy
                //it from whatever the most recent adjustable frame was
                KeyFrame.FlipX = LastAdjustableFrame.FlipX;
                KeyFrame.FlipY = LastAdjustableFrame.FlipY;

                continue;
            }
			
			// When any line set a property, that property's Does flag is set on every frame, not
			// just on the frames that change it.
			if ( anyRotation )
				foreach ( KeyframeAnimationFrame frame in this.FullFramesList )
					frame.DoesRotation = true;

			if ( anyScaling )
				foreach ( KeyframeAnimationFrame frame in this.FullFramesList )
					frame.DoesScaling = true;

			if ( anyOffset )
				foreach ( KeyframeAnimationFrame frame in this.FullFramesList )
					frame.DoesMovement = true;
		}
	}

	private FInt GetAdjustedValue( FInt Last, FInt Next, FInt Percentage )
	{
        // Equal raw values return Last directly. Otherwise Last 1, Next 0 and Percentage 0.25 give
        // 1 + (0 - 1) * 0.25 = 0.75.
        if (Next.RawValue == Last.RawValue) return Last;
		return Last + ( Next - Last ) * Percentage;
	}

	private KeyframeAnimationFrame FindNextKeyframe( int SearchFromIndex )
	{
		// Searches up to the end of FullFramesList, so it only works once that list is allocated.
		// Returns null when no later keyframe exists.
		for ( ; SearchFromIndex < this.FullFramesList.Length; SearchFromIndex++ )
		{
			if ( this.KeyFrameDictionary.ContainsKey( SearchFromIndex ) )
				return this.KeyFrameDictionary[ SearchFromIndex ];
		}
		return null;
	}

	public void Reset()
	{
		// Restarts at frame 0, counting up, with the timer measured from now.
		this.CurrentFrame = 0;
		this.IsFrameCountingUp = true;
		this.TimeOfLastFrameChange = DateTime.Now;
	}

	public void FixedTimingUpdate()
	{
		// Elapsed milliseconds since the last change, rounded. Each call steps at most one frame,
		// however late it is.
		int MS = (int)Math.Round( ( DateTime.Now - this.TimeOfLastFrameChange ).TotalMilliseconds );
		if ( MS < this.TimeInMSBetweenFrames )
			return;

		// The timer restarts from now rather than from when the step was due, so lateness is not
		// carried into the next frame.
		this.TimeOfLastFrameChange = DateTime.Now;

		if ( this.IsFrameCountingUp )
		{
			this.CurrentFrame++;
            if (this.CurrentFrame >= this.FullFramesList.Length)
            {
                if (this.GoToStartAtEnd)
                    this.CurrentFrame = 0;
                else
                {
                    // Bouncing: with frames 0 to 4, the frame after 4 is 3 and counting turns
                    // downward. Going below 0 jumps to 1 and counts up again, so neither end frame
                    // is shown twice in a row.
                    this.CurrentFrame = this.FullFramesList.Length - 2;
                    this.IsFrameCountingUp = false;
                }
            }
		}
		else //counting down now
		{
			this.CurrentFrame--;
            if (CurrentFrame < 0)
            {
                this.CurrentFrame = 1;
                this.IsFrameCountingUp = true;
            }
		}
	}
}

/// <summary>
/// One frame's transform. The constructor defaults give full alpha, no rotation, unit scale, centre
/// anchors and no offset.
/// </summary>
public class KeyframeAnimationFrame
{
	public int FrameIndex = 0;

	//Set alpha to X.
	public FInt Alpha;

	//Angle of any rotation.
	public FInt RotationDegrees;

	//Anchor of rotation. The other end of it won't move.
	public AnchorLocation RotateAnchor;

	public FInt ScaleX;//Horizontal scaling.

	public FInt ScaleY;//Vertical scaling.

	public AnchorLocation ScaleAnchor;//The corner or side that never gets scaled around.

	public FInt XOffset;//Horizontal offset - can be negative.

	public FInt YOffset;//Vertical offset - can be negative.

	public bool FlipX = false;//Horizontal flip.

	public bool FlipY = false;//Vertical flip.

	public bool DoesRotation = false;//If false, art for this can be pre-rotated to 15, 30, and 45 degrees for major perf. boost.

	public bool DoesScaling = false;//If false, art for this can be pre-scaled to 80%, 90%, 110%, and 120 % for major perf.boost.

	public bool DoesMovement = false;//If false, art for this can be pre-pixel-offset to 1, 2, 3 pixels in each axis for major perf.boost.

	public KeyframeAnimationFrame( int FrameIndex )
	{
		this.FrameIndex = FrameIndex;
		this.Alpha = Mat.One;
		this.RotationDegrees = Mat.Zero;
		this.RotateAnchor = AnchorLocation.Center;
		this.ScaleX = Mat.One;
		this.ScaleY = Mat.One;
		this.ScaleAnchor = AnchorLocation.Center;
		this.XOffset = Mat.Zero;
		this.YOffset = Mat.Zero;
	}
	public override string ToString()
	{
		// Lists only the values that differ from the constructor defaults, for example "FI:3,
		// A:0.5, FlipX".
		return "FI:" + this.FrameIndex +
		( ( this.Alpha != Mat.One ) ? ", A:" + this.Alpha.ToDoubleNonSim() : "" ) +
		( ( this.RotationDegrees != Mat.Zero ) ? ", R:" + this.RotationDegrees.ToDoubleNonSim() : "" ) +
		( ( this.RotateAnchor != AnchorLocation.Center ) ? ", RA:" + this.RotateAnchor : "" ) +
		( ( this.ScaleX != Mat.One ) ? ", SX:" + this.ScaleX.ToDoubleNonSim() : "" ) +
		( ( this.ScaleY != Mat.One ) ? ", SY:" + this.ScaleY.ToDoubleNonSim() : "" ) +
		( ( this.ScaleAnchor != AnchorLocation.Center ) ? ", SA:" + this.ScaleAnchor : "" ) +
		( ( this.XOffset != Mat.Zero ) ? ", X:" + this.XOffset.ToDoubleNonSim() : "" ) +
		( ( this.YOffset != Mat.Zero ) ? ", Y:" + this.YOffset.ToDoubleNonSim() : "" ) +
		( ( this.FlipX ) ? ", FlipX" : "" ) +
		( ( this.FlipY ) ? ", FlipY" : "" );
	}
}
