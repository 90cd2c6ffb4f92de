using System;

public static class ZenmevelArrayMethods
{
	public const int SORT_PREFER_LEFT = -1;
	public const int SORT_PREFER_NEITHER = 0;
	public const int SORT_PREFER_RIGHT = 1;
	/// <summary>
	/// Resets every slot to the element type's default value; the array length is unchanged.
	/// </summary>
	public static void Clear<T>( T[] Array )
	{
		for ( int i = 0; i < Array.Length; i++ )
			Array[i] = default(T);
	}
	public static Boolean Contains<T>( T[] Array, T Item )
	{
		// A null array counts as not containing the item. Elements are compared with Equals; a
		// null element matches only a null item.
		if ( Array == null ) return false;
		for ( int i = 0; i < Array.Length; i++ )
			if ( object.Equals( Array[i], Item ) )
				return true;
		return false;
	}
}
