/*
 * Holds an integer grid point or step as a value type, with component-wise arithmetic, exact
 * equality and a matching hash. It converts exactly to Vector2 and back by rounding, and the eight
 * unit steps give the neighbours of a cell.
 */
using UnityEngine;
using System;

/// <summary>
/// A grid coordinate or step. y points up: up is (0, 1), right is (1, 0).
/// </summary>
[Serializable]
public struct IntVector2
{
	public int x;
	public int y;

	public static readonly IntVector2 zero = new IntVector2(0, 0);
	public static readonly IntVector2 up = new IntVector2(0, 1);
	public static readonly IntVector2 down = new IntVector2(0, -1);
	public static readonly IntVector2 left = new IntVector2(-1, 0);
	public static readonly IntVector2 right = new IntVector2(1, 0);
	/// <summary>
	/// Each diagonal is the sum of two straight steps, e.g. upRight equals up + right, (1, 1).
	/// </summary>
	public static readonly IntVector2 upLeft = new IntVector2(-1, 1);
	public static readonly IntVector2 upRight = new IntVector2(1, 1);
	public static readonly IntVector2 downLeft = new IntVector2(-1, -1);
	public static readonly IntVector2 downRight = new IntVector2(1, -1);

	public IntVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static IntVector2 operator +(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x + b.x, a.y + b.y);
	}

	public static IntVector2 operator -(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x - b.x, a.y - b.y);
	}

	public static IntVector2 operator -(IntVector2 a)
	{
		return new IntVector2(-a.x, -a.y);
	}

	/// <summary>
	/// Only vector * int is defined, so v * 3 compiles but 3 * v does not; (2, -1) * 3 gives (6,
	/// -3).
	/// </summary>
	public static IntVector2 operator *(IntVector2 a, int b)
	{
		return new IntVector2(a.x * b, a.y * b);
	}

	public static bool operator ==(IntVector2 a, IntVector2 b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(IntVector2 a, IntVector2 b)
	{
		return a.x != b.x || a.y != b.y;
	}

	public static implicit operator Vector2(IntVector2 v)
	{
		return new Vector2(v.x, v.y);
	}

	/// <summary>
	/// Rounds each component, so a direction such as (0.9999, 0) becomes (1, 0).
	/// </summary>
	public static explicit operator IntVector2(Vector2 v)
	{
		// Mathf.RoundToInt sends a .5 to the even integer, so (0.5, 1.5) becomes (0, 2).
		return new IntVector2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
	}

	public override bool Equals(object obj)
	{
		return obj is IntVector2 && this == (IntVector2)obj;
	}

	public override int GetHashCode()
	{
		// The products wrap on overflow in the default unchecked context. Equal vectors always
		// hash alike: (1, 0) hashes to 73856093 and zero to 0.
		return x * 73856093 ^ y * 19349663;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
