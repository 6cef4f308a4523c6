/*
 * Static helpers that treat plain arrays as growable lists: each change builds a new array and
 * hands it back through an out parameter, so callers pass the same field as input and output to
 * replace it.
 */
using System;
using UnityEngine;

public class ArrayHelper : MonoBehaviour
{
	public static void AddObjectToArray<T>(T obj, T[] inArray, out T[] outArray)
	{
		T[] newArray = new T[inArray.Length + 1];

		for (int q = 0; q < inArray.Length; q++)
		{
			newArray[q] = inArray[q];
		}

		newArray[inArray.Length] = obj;

		outArray = newArray;
	}

	public static void RemoveIndexFromArray<T>(int index, T[] inArray, out T[] outArray)
	{
		// An out-of-range index returns the input array itself, unchanged, rather than a copy.
		if (index < 0 || index >= inArray.Length)
		{
			outArray = inArray;
			return;
		}

		T[] newArray = new T[inArray.Length - 1];
		
		// Elements before index keep their slot and those after shift down one, e.g. index 1 of
		// [a,b,c] gives [a,c].
		for (int q = 0; q < inArray.Length; q++)
		{
			if (q < index)
			{
				newArray[q] = inArray[q];
			}
			else if (q > index)
			{
				newArray[q-1] = inArray[q];
			}
		}
		
		outArray = newArray;
	}

	public static void RemoveObjectFromArray<T>(T obj, T[] inArray, out T[] outArray)
	{
		if (inArray == null)
		{
			outArray = new T[0];
			return;
		}

		for (int q = 0; q < inArray.Length; q++)
		{
			// Only the first match is removed; Equals is called on obj, so obj must not be null.
			if (obj.Equals(inArray[q]))
			{
				RemoveIndexFromArray(q, inArray, out outArray);
				
				return;
			}
		}
		
		outArray = inArray;
	}

	public static void ChangeArrayLength<T>(T[] inArray, int newLength, out T[] outArray)
	{
		if (newLength < 0)
		{
			outArray = inArray;
			return;
		}

		T[] newArray = new T[newLength];
		
		// Copies up to the shorter length, so shrinking truncates and growing leaves default
		// values at the end.
		for (int q = 0; q < newLength && q < inArray.Length; q++)
		{
			newArray[q] = inArray[q];
		}
		
		outArray = newArray;
	}

	public static bool ArrayContains<T>(T obj, T[] inArray)
	{
		for (int q = 0; q < inArray.Length; q++)
		{
			if (obj.Equals(inArray[q]))
			{
				return true;
			}
		}
		
		return false;
	}
}
