/*
 * String helpers for debug output, and for reading the number after the first underscore as a cell
 * of a four-wide grid.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public static class StringUtils
{
	public static string ToDebugString(Dictionary<string, object> dictionary)
	{
		string t = string.Empty;
		
		foreach(string o in dictionary.Keys)
		{
			t += o.ToString() + " = " + dictionary[o].ToString() + "\n";
		}
		
		return t;
	}
	
	public static int SplitIntOnString(string text, int ind = 1)
	{
		// Convert.ToInt32 throws if that part isn't numeric.
		return Convert.ToInt32(text.Split('_')[ind]);
	}
		
	public static int GetPuzzleColumn(string puzzleName)
	{
		int index = StringUtils.SplitIntOnString(puzzleName);
		
		// Index modulo 4, for example "p_6" gives 6 - 4*1 = 2.
		return index - 4 * (index/4);
	}
	
	public static int GetPuzzleRow(string puzzleName)
	{
		int index = StringUtils.SplitIntOnString(puzzleName);
		
		// For example "p_6" gives row 6/4 = 1.
		return index/(4);
	}
}
