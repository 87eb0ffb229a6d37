/*
 * Plain record of a position (x, y) with four side flags; Copy builds a new instance holding the
 * same six values.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;

internal class Blocked
{
	public float x;
	public float y;
	public bool left;
	public bool right;
	public bool top;
	public bool bottom;

	public static Blocked Copy(Blocked from)
	{
		Blocked to = new Blocked();
		to.x = from.x;
		to.y = from.y;
		to.left = from.left;
		to.right = from.right;
		to.top = from.top;
		to.bottom = from.bottom;
		return to;
	}
}
