/*
 * Makes an integer offset sweep back and forth between -MaxShakeOffset and +MaxShakeOffset, one
 * step per Update call, for ShakeCount calls.
 */
using UnityEngine;

public class Shaker {

    public int ShakeCount = 0;
    public int MaxShakeOffset = 0;
    public int ShakeOffset = 0;
    public bool ShakeLeft = false;

    public Shaker(int ShakeCount, int MaxShakeOffset)
    {
        this.ShakeCount = ShakeCount;
        this.MaxShakeOffset = MaxShakeOffset;
    }
    /// <summary>
    /// Reaching a bound spends a tick flipping direction, so with max 2 the offset goes
    /// 1,2,2,1,0,-1,-2,-2.
    /// </summary>
    public void Update()
    {
        // Once the count reaches zero, calls snap the offset back to 0.
        if (ShakeCount > 0)
        {
            ShakeCount--;
            if (ShakeLeft)
                if (ShakeOffset > -MaxShakeOffset)
                    ShakeOffset--;
                else
                    ShakeLeft = false;
            else
                if (ShakeOffset < MaxShakeOffset)
                    ShakeOffset++;
                else
                    ShakeLeft = true;
        }
        else
            ShakeOffset = 0;
    }
}
