/*
 * A serializable description of one puzzle stage: its area and stage index, its points, its lines,
 * and the hint point sequence. GetLineCount gives the number of strokes, with Twice lines counted
 * twice.
 */
namespace Main.Data
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class StageInfo
    {
        public int areaNumber;
        public int stageNumber;
        public List<PointInfo> points;
        public List<LineInfo> lines;
        public List<PointInfo> hint;

        public StageInfo()
        {
            this.areaNumber = 0;
            this.stageNumber = 0;
            this.points = new List<PointInfo>();
            this.lines = new List<LineInfo>();
            this.hint = new List<PointInfo>();
        }

        /// <summary>
        /// Stores the given list references as they are, so later changes to those lists show
        /// through this stage.
        /// </summary>
        public StageInfo(int areaNumber, int stageNumber, List<PointInfo> points, List<LineInfo> lines,
            List<PointInfo> hint)
        {
            this.areaNumber = areaNumber;
            this.stageNumber = stageNumber;
            this.points = points;
            this.lines = lines;
            this.hint = hint;
        }

        /// <summary>
        /// Counts a Twice line as 2 and any other line as 1, so two other lines plus one Twice line
        /// give 4.
        /// </summary>
        public int GetLineCount()
        {
            var length = 0;
            foreach (var line in this.lines)
            {
                if (line.type == LineInfo.Type.Twice)
                {
                    length += 2;
                }
                else
                {
                    length++;
                }
            }

            return length;
        }

        public override string ToString()
        {
            // The lists are formatted with List's own ToString, which prints the type name rather
            // than the elements.
            return string.Format("AreaNumber: {0}, StageNumber: {1}, Points: {2}, Lines: {3}, Hint: {4}", this.areaNumber, this.stageNumber, this.points, this.lines, this.hint);
        }
    }
}
