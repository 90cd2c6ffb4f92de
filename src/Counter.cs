/*
 * A per-frame counter that moves a float Count by Increment times the game's frame delta and
 * reports it as a rounded integer between MinIntCount and MaxIntCount - 1. Call Update, or its
 * speed-scaled overload, once per frame. When the count reaches MaxIntCount it either wraps back
 * to MinIntCount or, when CountsUpAndDown is set, turns around and counts down to MinIntCount
 * before rising again. Reset and SetToValue reposition it between runs.
 */
using UnityEngine;

public class Counter
{
    public float Increment = 0;
    public int MinIntCount = 0;
    public int MaxIntCount = 0;
    public float Count = 0;
    public int IntCount = 0;
    /// <summary>
    /// When true, reaching the top reverses direction instead of wrapping to MinIntCount.
    /// </summary>
    public bool CountsUpAndDown = false;
    public bool IsCountingUp = true;
    /// <summary>
    /// Set the first time the top is reached and cleared only by Reset, so callers can detect that
    /// one full pass has happened.
    /// </summary>
    public bool HasHitEnd = false;

    public Counter(float Increment, int MinIntCount, int MaxIntCount, bool CountsUpAndDown)
    {
        this.Increment = Increment;
        this.MinIntCount = MinIntCount;
        this.MaxIntCount = MaxIntCount;
        this.CountsUpAndDown = CountsUpAndDown;
        // Reset puts Count and IntCount at MinIntCount, sets counting up and clears HasHitEnd.
        Reset();
    }

    public void Reset()
    {
        IsCountingUp = true;
        Count = MinIntCount;
        IntCount = MinIntCount;
        HasHitEnd = false;
    }

    /// <summary>
    /// Only moves the position; direction and HasHitEnd are left unchanged.
    /// </summary>
    public void SetToValue(int Value)
    {
        Count = Value;
        IntCount = Value;
    }

    public int Update()
    {
        if (IsCountingUp)
        {
            Count += Increment * Game.Instance.GameDeltaTime;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount)
                IntCount = MinIntCount;
            // Example: Min 0, Max 4, Increment 2 and a 0.5 delta step Count through 1, 2, 3, 4; at
            // 4 HasHitEnd is set and IntCount becomes 3 heading down, or 0 when wrapping.
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;
                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else
        {
            Count -= Increment * Game.Instance.GameDeltaTime;
            IntCount = Mathf.RoundToInt(Count);
            // Rounding while moving down can land above the top of the range right after the turn,
            // so the value is capped at MaxIntCount - 1.
            if (IntCount > MaxIntCount - 1)
                IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }

        return IntCount;
    }

    /// <summary>
    /// Same as Update with the step scaled by SpeedPercent, so 1 is normal speed and 0.5 is half
    /// speed.
    /// </summary>
    public int Update(float SpeedPercent)
    {
        if (IsCountingUp)
        {
            Count += Increment * Game.Instance.GameDeltaTime * SpeedPercent;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount)
                IntCount = MinIntCount;
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;
                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else
        {
            Count -= Increment * Game.Instance.GameDeltaTime * SpeedPercent;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount > MaxIntCount - 1)
                IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }

        return IntCount;
    }
}
