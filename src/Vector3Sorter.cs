/*
 * Ascending comparers: Vector3Sorter orders vectors by x alone, ignoring y and z, and
 * IntegerSorter orders ints by their difference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 升序排序
/// </summary>
 public class Vector3Sorter :IComparer<Vector3>
{
 	public int Compare(Vector3 a, Vector3 b)
	{
		if(a.x > b.x)
		{
			return 1;
		}
		else if(a.x < b.x)
		{
			return -1;
		}
		else
		{
			return 0;
		}
		
	}
}
public class IntegerSorter :IComparer<int>
{
 	public int Compare(int a, int b)
	{
			return a-b;
	}
}
