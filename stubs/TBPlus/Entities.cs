// Stand-in for the terminal's TBPlus entities: the pattern (mode) items of the strategy creator, the insert-goods search
// types and results.
using System;
using System.Collections.Generic;

namespace TBPlus.Modules.Entities.StrategyCreator
{
    public class CPatternItem
    {
        public string StrategyName { get; set; }

        public string StrategyDesc { get; set; }
    }
}

namespace TBPlus.Modules.Entities.Insert
{
    [Flags]
    public enum ESearchType
    {
        StkContract = 1,
        PlexContract = 2,
        SpecialShow = 4,
    }
}

namespace TBPlus.Modules.Interfaces.Insert
{
    public class InsertedEventArgs : EventArgs
    {
        public List<BriviVik.Modules.Common.InsertGoodsItem> InsertGoodsItems { get; set; }
    }
}
