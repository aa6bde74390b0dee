// An area (level) of a world: its stages.
namespace Main.Data
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class AreaInfo
    {
        /// <summary>
        /// Empty, not null, for a newly built area.
        /// </summary>
        public List<StageInfo> stages;

        public AreaInfo()
        {
            this.stages = new List<StageInfo>();
        }
    }
}
