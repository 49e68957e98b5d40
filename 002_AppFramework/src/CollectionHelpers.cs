/*
 * Copies collections and dictionary value sets into new arrays, each sized from the source's Count
 * at the moment of the copy.
 */
using System.Collections;
using System.Collections.Generic;

[MarkerAttribute]
public static class CollectionHelpers
{
	[MarkerAttribute]
	public static T[] ToArraySynchronized<T>(ICollection collection)
	{
		// Holding SyncRoot while Count is read and CopyTo runs keeps the array size and the copied
		// items consistent with other code that locks the same SyncRoot.
		lock (collection.SyncRoot)
		{
			T[] array = new T[collection.Count];
			collection.CopyTo(array, 0);
			return array;
		}
	}

	[MarkerAttribute]
	public static U[] ValuesToArray<T, U>(Dictionary<T, U>.ValueCollection values)
	{
		U[] array = new U[values.Count];
		values.CopyTo(array, 0);
		return array;
	}

	[MarkerAttribute]
	public static string[] ValuesToStringArray(Dictionary<string, string>.ValueCollection values)
	{
		string[] array = new string[values.Count];
		values.CopyTo(array, 0);
		return array;
	}

	[MarkerAttribute]
	public static string[] ValuesAsStrings(Dictionary<string, object>.ValueCollection values)
	{
		// The object values land in a string array through array covariance, so every value must
		// be a string or null, or the store throws ArrayTypeMismatchException.
		string[] array = new string[values.Count];
		values.CopyTo(array, 0);
		return array;
	}
}
