/*
 * Integer grid coordinate with component-wise addition, subtraction and equality.
 */
using UnityEngine;

namespace Main.Data
{
	[System.Serializable]
	public struct Position
	{
		public int x;
		public int y;
		public Position (int _x, int _y)
		{
			x = _x;
			y = _y;
		}
		public static Position operator + (Position lhs, Position rhs)
		{
			return new Position (lhs.x + rhs.x, lhs.y + rhs.y);
		}
		public static Position operator - (Position lhs, Position rhs)
		{
			return new Position (lhs.x - rhs.x, lhs.y - rhs.y);
		}
		public static bool operator == (Position lhs, Position rhs)
		{
			return lhs.x == rhs.x && lhs.y == rhs.y;
		}
		public static bool operator != (Position lhs, Position rhs)
		{
			return lhs.x != rhs.x || lhs.y != rhs.y;
		}
		public override bool Equals (object obj)
		{
			// Null or any object that is not a Position, a boxed int included, is unequal.
			if (obj == null || GetType () != obj.GetType ()) {
				return false;
			}
			return this == (Position)obj;
		}
		public override int GetHashCode ()
		{
			// Every value hashes to 0, which stays consistent with ==.
			return 0;
		}
	}
}
