/*
 * Static helpers over lists of PointInfo. They look up a point by position, filter points by the
 * parity or count of their lines, collect each distinct non-closed line, rebuild points from a
 * line list, and check or copy line sets. Lines match on exact begin and end positions in either
 * direction, and every search is a linear scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Main.Data;

namespace Main.Common
{
	/// <summary>
	/// チュートリアルなどで使う PointInfo を作成したり要素を取得することを簡単にするためのメソッド郡
	/// </summary>
	public class PointManager
	{
		/// <summary>
		/// 位置から PointInfo を取得する
		/// </summary>
		public static PointInfo GetPointFromPosition(List<PointInfo> points, Vector2 position)
		{
			foreach (var point in points)
			{
				if (point.position == position)
				{
					// Returns the first point at that position, or null when none matches.
					return point;
				}
			}
			return null;
		}

		/// <summary>
		/// 奇数の線しか繋がってないポイントを取得する
		/// </summary>
		public static List<PointInfo> GetOddPoints(List<PointInfo> points)
		{
			var pointList = new List<PointInfo>();
			foreach (var point in points)
			{
				if (point.GetLineCount() % 2 == 1)
				{
					pointList.Add(point);
				}
			}
			return pointList;
		}

		/// <summary>
		/// 偶数の線しか繋がってないポイントを取得する
		/// </summary>
		public static List<PointInfo> GetEvenPoints(List<PointInfo> points)
		{
			var pointList = new List<PointInfo>();
			foreach (var point in points)
			{
				// A point with no lines has a count of zero and lands in this list.
				if (point.GetLineCount() % 2 == 0)
				{
					pointList.Add(point);
				}
			}
			return pointList;
		}

		/// <summary>
		/// 1つの線しか繋がってないポイントを取得する
		/// </summary>
		public static List<PointInfo> GetOneLinePoints(List<PointInfo> points)
		{
			var pointList = new List<PointInfo>();
			foreach (var point in points)
			{
				if (point.GetLineCount() == 1)
				{
					pointList.Add(point);
				}
			}
			return pointList;
		}

		/// <summary>
		/// ゲームルートで解析した線の情報を取得する
		/// </summary>
		public static List<LineInfo> GetAllLines(List<PointInfo> allPoints)
		{
			var lines = new List<LineInfo>();
			foreach (var point in allPoints)
			{
				foreach (var line in point.lines)
				{
					// Closed entries are skipped, and a line met again from its other end is kept
					// only once.
					if (line.type == LineInfo.Type.Closed)
					{
						continue;
					}

					if (LineManager.ExistLine(lines, line))
					{
						continue;
					}

					lines.Add(line);
				}
			}
			return lines;
		}

		/// <summary>
		/// 線のリストから、点の List を作る
		/// </summary>
		public static List<PointInfo> CreatePointsFromLines(List<LineInfo> lines)
		{
			var points = new List<PointInfo>();

			// 位置が被ってないか確認しながら点を作成
			foreach (var line in lines)
			{
				// The first pass makes one point per distinct position; the second attaches each
				// line to both of its ends.
				AddPoint(points, line.beginPosition);
				AddPoint(points, line.endPosition);
			}

			foreach (var line in lines)
			{
				foreach (var point in points)
				{
					// 始点の位置だった場合
					if (point.position == line.beginPosition)
					{
						point.AddLine(line.type, line.endPosition);
					}

					// 終点の位置だった場合
					if (point.position == line.endPosition)
					{
						// 方向線だった場合、逆向き方向だった場合は閉じた線にする
						if (line.type == LineInfo.Type.OneWay)
						{
							// A one-way line keeps its type at its begin point but is stored as
							// Closed at its end, and Closed entries are skipped by GetAllLines and
							// by the point controller's line lookup.
							point.AddLine(LineInfo.Type.Closed, line.beginPosition);
						}
						else
						{
							point.AddLine(line.type, line.beginPosition);
						}
					}
				}
			}
			return points;
		}

		/// <summary>
		/// 点の位置が被ってないかを確認しながら点を追加する
		/// </summary>
		static void AddPoint(
			List<PointInfo> originalPoints,
			Vector2 position)
		{
			foreach (var point in originalPoints)
			{
				if (point.position == position)
				{
					return;
				}
			}

			var newPointInfo = new PointInfo(position);
			originalPoints.Add(newPointInfo);
		}

		/// <summary>
		/// 既に同じ座標で線が作られているかどうか
		/// </summary>
		public static bool ExistLine(
			List<List<PointInfo>> originalPointList,
			Vector2 beginPosition,
			Vector2 endPosition)
		{
			foreach (var originalPoints in originalPointList)
			{
				// Calls the single-list overload and stops at the first list that holds the line.
				if (PointManager.ExistLine(originalPoints, beginPosition, endPosition))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 既に同じ座標で線が作られているかどうか
		/// </summary>
		public static bool ExistLine(List<PointInfo> originalPoints, Vector2 beginPosition, Vector2 endPosition)
		{
			foreach (var point in originalPoints)
			{
				foreach (var line in point.lines)
				{
					//正順は一緒
					if (line.beginPosition == beginPosition &&
						line.endPosition == endPosition)
					{
						return true;
					}
					//逆順
					if (line.beginPosition == endPosition &&
						line.endPosition == beginPosition)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// PointInfo の一覧をコピーする
		/// </summary>
		public static List<PointInfo> CopyPoints(List<PointInfo> originalPoints)
		{
			var newPoints = new List<PointInfo>();

			foreach (var point in originalPoints)
			{
				// Builds new PointInfo and LineInfo objects with the same types and positions,
				// adding lines directly rather than through AddLine.
				var newPoint = new PointInfo(point.position);
				newPoints.Add(newPoint);

				foreach (var line in point.lines)
				{
					newPoint.lines.Add(new LineInfo(line.type, line.beginPosition, line.endPosition));
				}
			}

			return newPoints;
		}

		/// <summary>
		/// PointInfo の一覧をコピーして、引っ張った座標に新たな線を引く
		/// </summary>
		public static List<PointInfo> CopyPointsAddLine(List<PointInfo> originalPoints, Vector2 beginPosition, Vector2 endPosition)
		{
			var newPoints = new List<PointInfo>();

			// originalPoints の線を抜けなく重複しないようににコピー
			var breakFlag = false;
			foreach (var point in originalPoints)
			{
				var newPoint = new PointInfo(point.position);

				foreach (var line in point.lines)
				{
					// Every copied line becomes Normal and is rebuilt from this point toward the
					// line's endPosition.
					newPoint.AddLine(LineInfo.Type.Normal, line.endPosition);
				}

				// A point at either end of the new line gains it, pointing toward the other end.
				if (newPoint.position == beginPosition)
				{
					newPoint.AddLine(LineInfo.Type.Normal, endPosition);
				}
				else if (newPoint.position == endPosition)
				{
					newPoint.AddLine(LineInfo.Type.Normal, beginPosition);
				}

				if (newPoint.lines.Count != point.lines.Count)
				{
					breakFlag = true;
				}

				newPoints.Add(newPoint);
			}

			// Returns the copy only when some point's line count differs from its original, as
			// when the new line was added; otherwise returns null.
			return breakFlag ? newPoints : null;
		}
	}
}
