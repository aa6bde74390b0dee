/*
 * Gives a list of points value equality that ignores Closed lines and line order; a summed hash
 * screens out mismatches before a sorted tuple comparison.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Main.Data
{
	[Serializable]
	public class PointInfoList : IEquatable<PointInfoList>
	{
		public List<PointInfo> points;

		public PointInfoList ()
		{
			points = new List<PointInfo> ();
		}

		public PointInfoList (List<PointInfo> _points)
		{
			points = _points;
		}

		/// <summary>
		/// Counts LineInfo entries, Closed and Twice each as one, unlike PointInfo.GetLineCount.
		/// </summary>
		public int LineCount ()
		{
			int count = 0;
			foreach (PointInfo info in points) {
				count += info.lines.Count;
			}
			return count;
		}

		public override int GetHashCode ()
		{
			int hash = 0;
			foreach (PointInfo info in points) {
				foreach (LineInfo line in info.lines) {
					if (line.type == LineInfo.Type.Closed) {
						continue;
					}
					int value = 0;
					// For begin (1,2) and end (3,4): 10200 + 304000 + 22360 + 50000 = 386560, plus
					// the type's int value, doubled for Twice.
					value += (int)(line.beginPosition.x * 10000) + (int)(line.beginPosition.y * 100);
					value += (int)(line.endPosition.x * 100000) + (int)(line.endPosition.y * 1000);
					value += (int)((Vector2.zero - line.beginPosition).magnitude * 10000);
					value += (int)((Vector2.zero - line.endPosition).magnitude * 10000);
					value += (int)line.type;
					if (line.type == LineInfo.Type.Twice) {
						value *= 2;
					}
					hash += value;
				}
			}
			return hash;
		}

		/// <summary>
		/// Explicit, so it is reached through IEquatable&lt;PointInfoList&gt; or EqualityComparer,
		/// not through a plain a.Equals(b) call.
		/// </summary>
		bool IEquatable<PointInfoList>.Equals (PointInfoList other)
		{
			if (other == null) {
				return false;
			}
			if (other.GetHashCode () != GetHashCode ()) {
				return false;
			}
			Func<PointInfoList, IEnumerable<(LineInfo.Type, float, float, float, float)>> lines = list => list.points.SelectMany (info => info.lines)
				.Where (line => line.type != LineInfo.Type.Closed)
				.Select (line => (line.type, line.beginPosition.x, line.beginPosition.y, line.endPosition.x, line.endPosition.y))
				.OrderBy (key => key);
			return lines (this).SequenceEqual (lines (other));
		}
	}
}
