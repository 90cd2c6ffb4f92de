/*
 * Fades CurrentColor toward each entry of ColorList in turn and wraps back to the first entry
 * after the last. Update must be called repeatedly. When CurrentColor exactly equals the target,
 * Update advances the index and recomputes a rate for each channel, so every channel covers its
 * distance in NumberOfStepsPerChange units of Game.Instance.GameDeltaTime. Each channel is clamped
 * onto its target, which is what lets the exact-equality check fire and start the next transition.
 */
using System;
using UnityEngine;

public class ColorCycle
{
    //list of all the colors that it will go through, possibly over and over
    public Color[] ColorList;
    public Color CurrentColor;
    /// <summary>
    /// This is the index of the color being approached. It starts at 0, which equals CurrentColor
    /// after construction, so the first Update moves straight on to index 1.
    /// </summary>
    public int CurrentColorIndex = 0;

    /// <summary>
    /// Each channel's distance is divided by this value. For example, r going from 0 to 1 with 2
    /// steps gives a rate of 0.5; with a delta time of 0.1 per frame, r arrives after 20 frames.
    /// </summary>
    public float NumberOfStepsPerChange = 1f;

    //this is how we track where we are going
    private float ChangeAmountForR = 0f;
    private float ChangeAmountForG = 0f;
    private float ChangeAmountForB = 0f;
    private float ChangeAmountForA = 0f;

    public ColorCycle( float NumberOfStepsPerChange, params Color[] ColorList )
    {
        this.NumberOfStepsPerChange = NumberOfStepsPerChange;
        this.ColorList = ColorList;
        // ColorList needs at least one entry, because an empty array throws here. With a single
        // entry the index wraps to itself and the color never changes.
        this.CurrentColor = ColorList[0];
    }

    public void Update()
    {
        Color charge = ColorList[CurrentColorIndex];

        //if we're at an exact match, we need to get the next entry transition amounts
        if ( this.CurrentColor.r == charge.r && this.CurrentColor.g == charge.g && this.CurrentColor.b == charge.b && this.CurrentColor.a == charge.a )
        {
            CurrentColorIndex++;
            if ( CurrentColorIndex >= ColorList.Length )
                CurrentColorIndex = 0;
            charge = ColorList[CurrentColorIndex];
            // For example, r at 0.2 heading to 0.8 with NumberOfStepsPerChange 4 gives a rate of
            // 0.15.
            ChangeAmountForR = Math.Abs(this.CurrentColor.r - charge.r) / this.NumberOfStepsPerChange;
            ChangeAmountForG = Math.Abs(this.CurrentColor.g - charge.g) / this.NumberOfStepsPerChange;
            ChangeAmountForB = Math.Abs(this.CurrentColor.b - charge.b) / this.NumberOfStepsPerChange;
            ChangeAmountForA = Math.Abs(this.CurrentColor.a - charge.a) / this.NumberOfStepsPerChange;
        }

        float r = this.CurrentColor.r;
        float g = this.CurrentColor.g;
        float b = this.CurrentColor.b;
        float a = this.CurrentColor.a;
        //shift our current color "one step" (i.e. some amount depending on the deltatime and the speed)
        float MovementThisTime = 0f;
        // A channel already on its target is left alone, so channels with shorter distances finish
        // together with the others rather than drifting.
        if ( r != charge.r )
        {
            MovementThisTime = this.ChangeAmountForR * Game.Instance.GameDeltaTime;
            if ( r > charge.r )
            {
                r -= MovementThisTime;
                // The clamp stops overshoot; without it, large delta times would skip past the
                // target and the exact match that triggers the next color would never occur.
                if ( r < charge.r )
                    r = charge.r;
            }
            else
            {
                r += MovementThisTime;
                if ( r > charge.r )
                    r = charge.r;
            }
        }
        if ( g != charge.g )
        {
            MovementThisTime = this.ChangeAmountForG * Game.Instance.GameDeltaTime;
            if ( g > charge.g )
            {
                g -= MovementThisTime;
                if ( g < charge.g )
                    g = charge.g;
            }
            else
            {
                g += MovementThisTime;
                if ( g > charge.g )
                    g = charge.g;
            }
        }
        if ( b != charge.b )
        {
            MovementThisTime = this.ChangeAmountForB * Game.Instance.GameDeltaTime;
            if ( b > charge.b )
            {
                b -= MovementThisTime;
                if ( b < charge.b )
                    b = charge.b;
            }
            else
            {
                b += MovementThisTime;
                if ( b > charge.b )
                    b = charge.b;
            }
        }
        if ( a != charge.a )
        {
            MovementThisTime = this.ChangeAmountForA * Game.Instance.GameDeltaTime;
            if ( a > charge.a )
            {
                a -= MovementThisTime;
                if ( a < charge.a )
                    a = charge.a;
            }
            else
            {
                a += MovementThisTime;
                if ( a > charge.a )
                    a = charge.a;
            }
        }

        // A new Color is assigned because the four channels were adjusted in locals.
        this.CurrentColor = new Color( r, g, b, a );
    }
}
