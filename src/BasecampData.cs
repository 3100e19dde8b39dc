/*
 * Static lookup tables that other code indexes by row; nothing here computes, so callers must keep
 * their indices within each table's own row count.
 */
using UnityEngine;

public class BasecampData {

	//
	// Camps info
	//
	public static int[][] campDir = new int[][]{
		new int[]{1, -1}, 
		new int[]{1,  0, -1},
		new int[]{1, -1, -1}, 
		new int[]{1,  0, -1, -1},
		new int[]{1,  0, -1, -1},
		new int[]{1,  0, -1, -1,-1},
		new int[]{1,  1, -1, -1},
		new int[]{1,  1, -1, -1},
		new int[]{1,  1, -1, -1},
		new int[]{1,  1, -1, -1}
	};


	/// <summary>
	/// Six rows; each begins with 0, followed by three 5s or seven 3s.
	/// </summary>
	public static int[][] campSize = new int[][] { 
		new int[]{0, 5, 5, 5}, 
		new int[]{0, 5, 5, 5}, 
		new int[]{0, 3, 3, 3, 3, 3, 3, 3}, 
		new int[]{0, 3, 3, 3, 3, 3, 3, 3}, 
		new int[]{0, 3, 3, 3, 3, 3, 3, 3}, 
		new int[]{0, 3, 3, 3, 3, 3, 3, 3}
	};
	/// <summary>
	/// Row n holds three values rising by two from n + 1, e.g. row 2 is 3, 5, 7; enermyLevel
	/// repeats the same values.
	/// </summary>
	public static byte[][] bastionLevel = new byte[][]{

		new byte[]{1,3,5},
		new byte[]{2,4,6},
		new byte[]{3,5,7},
		new byte[]{4,6,8},
		new byte[]{5,7,9},
		new byte[]{6,8,10}
	};

	public static byte[][] enermyLevel = new byte[][]{

		new byte[]{1,3,5},
		new byte[]{2,4,6},
		new byte[]{3,5,7},
		new byte[]{4,6,8},
		new byte[]{5,7,9},
		new byte[]{6,8,10}
	};

	/// <summary>
	/// Groups are separated by semicolons; each group is a number then comma-separated code:count
	/// pairs, e.g. "3,C2:1" pairs 3 with C2 count 1.
	/// </summary>
	public static string[] bastionNames = new string[]{
		"1,C2:2",
		
		"1,C2:2;2,C2:2;3,C2:1",
		
		"1,C2:2;3,C2:1",

		"1,C2:2;3,C2:2;4,C2:1",
		
		"1,C2:2;3,C2:2;4,C2:1",

		"1,C3:1,C2:1;3,C2:1,C3:1;4,C2:1,C3:1;5,C2:1",

		"1,C2:1,C3:1;3,C2:1,C3:1;4,C2:1,C3:1",

		"1,C2:1,C3:1;3,C2:1,C3:1;4,C2:1,C3:1",

		"1,C2:1,C3:1;3,C2:1,C3:1;4,C2:1,C3:1",

		"1,C2:1,C3:1;3,C2:1,C3:1;4,C2:1,C3:1"
		};
	
	
	/// <summary>
	/// Same group format as bastionNames; the third entry is an empty string.
	/// </summary>
	public static string[] enermyNames = new string[]{
		
		"2,E1:3,E2:2;4,E1:5",
		
		"1,T1:2;2,T2:2;3,T6:2;4,T6:2",
		
		"",
	};
	/// <summary>
	/// Automatic build interval for scrap car. in second
	/// </summary>
	public static int[] autoBuildInterval = new int[] { 10, 10, 10,   
		                                                 45, 45, 45, 
														 45, 54, 54, 
		                                                 45, 4 , 5,
		                                                 45, 45       };
	
	/// <summary>
	/// Ten values, each written as a multiple of 60, rising from 600 to 3300.
	/// </summary>
	public static int[] healthInLevel = new int[]
	{
		10 * 60,   11 * 60,   13*60,   16 * 60,   20 * 60, 
		25 * 60,   31 * 60,   38 * 60,   46 * 60, 55 * 60
	};


}
