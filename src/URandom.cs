/*
 * Shuffles lists and arrays in place with one shared System.Random, and picks random elements
 * through UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

internal static class URandomExtensions
{
	/// <summary>
	/// Fisher-Yates: each pass picks k in [0, n), lowers n and swaps slot k with slot n. Length 3
	/// takes two swaps, and lengths 0 and 1 stay unchanged.
	/// </summary>
	public static void Shuffle<T>(this System.Random rng, T[] array)
	{
		int n = array.Length;
		while (n > 1)
		{
			int k = rng.Next(n--);
			T temp = array[n];
			array[n] = array[k];
			array[k] = temp;
		}
	}

	public static void Shuffle<T>(this System.Random rng, List<T> array)
	{
		int n = array.Count;
		while (n > 1)
		{
			int k = rng.Next(n--);
			T temp = array[n];
			array[n] = array[k];
			array[k] = temp;
		}
	}
}

public class URandom
{
	private static readonly System.Random sharedRng = new System.Random();
	public URandom()
	{
	}

	public static void shuffleArray<T>(List<T> arr)
	{
		System.Random rng = sharedRng;
		rng.Shuffle(arr);
	}

	public static void shuffleArray<T>(T[] arr)
	{
		System.Random rng = sharedRng;
		rng.Shuffle(arr);
	}

	public static T getArrayRandomElement<T>(List<T> arr)
	{
		// The integer Range excludes its max, so the index runs from 0 to Count-1. An empty list
		// gives index 0, and the access throws.
		int random = UnityEngine.Random.Range(0, arr.Count);
		return arr[random];
	}

	public static T getArrayRandomElement<T>(T[] arr)
	{
		int random = UnityEngine.Random.Range(0, arr.Length);
		return arr[random];
	}
}
