/*
 * A board point with its outgoing lines; every line starts at this point and is found by its end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Main.Data
{
	[Serializable]
	public class PointInfo
	{
		public int no;
		public Vector2 position;
		public List<LineInfo> lines;

		public PointInfo (Vector2 _position)
		{
			position = _position;
			lines = new List<LineInfo> ();
		}

		public void AddLine (LineInfo.Type type, Vector2 endPosition)
		{
			foreach (LineInfo info in lines) {
				// Unity's Vector2 == compares approximately, so near-equal ends count as one line;
				// a repeated end keeps the first line and its type.
				if (info.beginPosition == position && info.endPosition == endPosition) {
					return;
				}
			}
			LineInfo lineInfo = new LineInfo (type, position, endPosition);
			lines.Add (lineInfo);
		}

		public int GetLineCount ()
		{
			int lineCount = 0;
			foreach (LineInfo line in lines) {
				// Twice counts as two lines; Closed and other types count as one.
				if (line.type == LineInfo.Type.Twice) {
					lineCount += 2;
				} else {
					lineCount++;
				}
			}
			return lineCount;
		}

		public LineInfo GetLine (Vector2 endPosition)
		{
			foreach (LineInfo info in lines) {
				// Skips Closed lines and returns the first open line to that end, or null.
				if (info.type == LineInfo.Type.Closed) {
					continue;
				}
				if (info.endPosition == endPosition) {
					return info;
				}
			}
			return null;
		}

		public override string ToString ()
		{
			return string.Format ("No: {0}, Position: {1}", no, position);
		}
	}
}
