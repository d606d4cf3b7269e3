// Stand-in for the terminal's TBPlus entities: the pattern (mode) items of the strategy creator.
namespace TBPlus.Modules.Entities.StrategyCreator
{
    public class CPatternItem
    {
        public string StrategyName { get; set; }

        public string StrategyDesc { get; set; }
    }
}
