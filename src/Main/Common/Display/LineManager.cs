/*
 * Static geometry helpers for lines between points. They place and stretch a UI line between two
 * positions, test whether two segments lie on one line and overlap, test whether a point lies
 * inside a segment, and check whether a segment already appears in a list in either direction.
 */
using System.Collections.Generic;
using UnityEngine;
using Main.Data;

namespace Main.Common
{
	/// <summary>
	/// 線のデータを整理しやすくするために、更に分割して線を作る
	/// </summary>
	public class LineManager
	{
		/// <summary>
		/// 線のオブジェクトの座標、スケール、回転を決める
		/// </summary>
		public static void SetLineTransform(
			RectTransform lineTransform,
			Vector3 beginPosition,
			Vector3 endPosition,
			float scale = 1.0f)
		{
			// 座標
			lineTransform.localPosition = (beginPosition + endPosition) / 2.0f;

			var sizeDelta = lineTransform.sizeDelta;
			// The width is the scaled distance plus 20: from (0, 0) to (100, 0) with scale 1, the
			// line sits at (50, 0), is 120 wide and points along x.
			sizeDelta.x = 20 + Vector3.Distance(beginPosition, endPosition) * scale;
			lineTransform.sizeDelta = sizeDelta;

			// 回転
			lineTransform.right = endPosition - beginPosition;
		}

		public static void SetLineTransform(RectTransform lineTransform, LineInfo lineInfo)
		{
			SetLineTransform(lineTransform, lineInfo.beginPosition, lineInfo.endPosition);
		}

		public static bool CanDrawLine(Vector2 v11, Vector2 v12, Vector2 v21, Vector2 v22)
		{
			// Directions count as parallel when the absolute dot product exceeds 0.999, about 2.6
			// degrees. Each check then asks whether an end of one segment lies between the ends of
			// the other, seen from both ends. (0,0)-(10,0) and (5,0)-(20,0) overlap and give
			// false. (0,0)-(10,0) and (10,0)-(20,0) only touch and give true, because a zero
			// vector normalizes to zero. Non-parallel segments always give true.
			var norm = 0.999f;

			//交差してるか
			if (Mathf.Abs(Vector3.Dot((v12 - v11).normalized, (v22 - v21).normalized)) > norm)
			{
				//共線しているか
				if (Vector3.Dot((v12 - v11).normalized, (v21 - v11).normalized) > norm)
				{
					if (Vector3.Dot((v11 - v12).normalized, (v21 - v12).normalized) > norm)
					{
						return false;
					}
				}
				if (Vector3.Dot((v12 - v11).normalized, (v22 - v11).normalized) > norm)
				{
					if (Vector3.Dot((v11 - v12).normalized, (v22 - v12).normalized) > norm)
					{
						return false;
					}
				}
				if (Vector3.Dot((v22 - v21).normalized, (v11 - v21).normalized) > norm)
				{
					if (Vector3.Dot((v21 - v22).normalized, (v11 - v22).normalized) > norm)
					{
						return false;
					}
				}
				if (Vector3.Dot((v22 - v21).normalized, (v12 - v21).normalized) > norm)
				{
					if (Vector3.Dot((v21 - v22).normalized, (v12 - v22).normalized) > norm)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// ある線が、2点の間にあるかどうかを判定する
		/// </summary>
		/// <param name="point">
		/// 中心線の中にあるかどうか
		/// </param>
		public static bool CanSplitLine(Vector2 v11, Vector2 v12, Vector2 point, float judgeValue = 0.99f)
		{
			// An endpoint never splits the line; any other point must lie within the tolerance
			// angle of the segment as seen from both ends.
			if (v11 == point)
			{
				return false;
			}

			if (v12 == point)
			{
				return false;
			}

			if (Vector3.Dot((v12 - v11).normalized, (point - v11).normalized) > judgeValue)
			{
				if (Vector3.Dot((v11 - v12).normalized, (point - v12).normalized) > judgeValue)
				{
					return true;
				}
			}

			return false;
		}

		//重なった線が本当に重なってるか判定する
		public static bool ExistLine(List<LineInfo> originalLines, LineInfo targetLine)
		{
			foreach (var line in originalLines)
			{
				//正順は一緒
				if (line.beginPosition == targetLine.beginPosition &&
				    line.endPosition == targetLine.endPosition)
				{
					return true;
				}
				//逆順
				if (line.beginPosition == targetLine.endPosition &&
				    line.endPosition == targetLine.beginPosition)
				{
					return true;
				}
			}
			return false;
		}
	}
}
