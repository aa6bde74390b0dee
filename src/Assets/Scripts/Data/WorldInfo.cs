/*
 * A serializable stage catalogue for one world, split into areas, with ten empty areas created by
 * the constructor. The lookups flatten areas and stages in list order, so "first" means the
 * earliest area, then the earliest stage within it.
 */
namespace Main.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class WorldInfo
    {
        public List<AreaInfo> areas;

        public WorldInfo()
        {
            this.areas = new List<AreaInfo>();
            for (var i = 0; i < 10; i++)
            {
                this.areas.Add(new AreaInfo());
            }
        }

        public int GetStageCount()
        {
            var count = 0;
            foreach (var areaInfo in this.areas)
            {
                count += areaInfo.stages.Count;
            }

            return count;
        }

        /// <summary>
        /// Returns the first stage with any OneWay line, or null when no stage has one.
        /// </summary>
        public StageInfo FirstStageOfOneWay()
        {
            var firstStage = this.areas.SelectMany(areaInfo => areaInfo.stages)
                .FirstOrDefault(stageInfo => stageInfo.lines.Any(lineInfo => lineInfo.type == LineInfo.Type.OneWay));

            return firstStage;
        }

        /// <summary>
        /// Same search as FirstStageOfOneWay but for Twice lines; returns null if none exist.
        /// </summary>
        public StageInfo FirstStageOfMultiLine()
        {
            var firstStage =
                this.areas.SelectMany(areaInfo => areaInfo.stages)
                    .FirstOrDefault(stageInfo => stageInfo.lines.Any(lineInfo => lineInfo.type == LineInfo.Type.Twice));

            return firstStage;
        }
    }
}
