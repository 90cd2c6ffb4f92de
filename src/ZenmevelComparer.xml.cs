/*
 * Wraps a Comparison delegate as an IComparer, and SetComparison lets one reused comparer object
 * change its ordering.
 */
using System;
using System.Collections.Generic;

public class ZenmevelComparer<T> : IComparer<T>
{
    #region Fields

    private Comparison<T> Comparison = null;

    #endregion

    #region Methods

    public ZenmevelComparer(Comparison<T> Comparison)
    {
        this.Comparison = Comparison;
    }

    public void SetComparison(Comparison<T> Comparison)
    {
        this.Comparison = Comparison;
    }

    int IComparer<T>.Compare(T a, T b)
    {
        return this.Comparison(a, b);
    }
}
#endregion
