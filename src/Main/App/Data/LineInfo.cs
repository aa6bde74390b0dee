// A line of a stage (one-stroke figure): its kind and its two end points.
using UnityEngine;
using System;

namespace Main.Data
{
	[Serializable]
	public class LineInfo
	{
		public enum Type
		{
			Normal,
			OneWay,
			Twice,
			Closed
		}

		public Type type;
		public Vector2 beginPosition;
		public Vector2 endPosition;

		public LineInfo (Type _type, Vector2 _beginPosition, Vector2 _endPosition)
		{
			type = _type;
			beginPosition = _beginPosition;
			endPosition = _endPosition;
		}
	}
}
