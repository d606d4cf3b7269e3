using BriviVik.Modules.Common.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBControls.TableControl.Element;

namespace BriviVik.Common
{
    /// <summary>
    /// 报价表的预置列：序号与期权扩展数据列
    /// </summary>
    public static class AllHeaderItemConstant
    {
        private static HeaderItemModel Item(string caption, string fieldName, HorzAlignment alignment = HorzAlignment.Far)
        {
            return new HeaderItemModel(caption, fieldName, ColumnSource.SystemTemplate, "gc" + fieldName, 0, alignment, EFixedStyle.None, true);
        }

        public static HeaderItemModel gcSortIndex { get; } = Item("序号", "SortIndex", HorzAlignment.Center);

        public static HeaderItemModel gcStrExpiredDate { get; } = Item("到期日", "ExData.StrExpiredDate", HorzAlignment.Center);

        public static HeaderItemModel gcStrikePrice { get; } = Item("行权价", "ExData.StrikePrice");

        public static HeaderItemModel gcTargetName { get; } = Item("标的名称", "ExData.TargetName", HorzAlignment.Near);

        public static HeaderItemModel gcTargetPrice { get; } = Item("标的价格", "ExData.TargetPrice");

        public static HeaderItemModel gcTargetFluctuationCSpread { get; } = Item("标的涨幅", "ExData.TargetFluctuationCSpread");

        public static HeaderItemModel gcOptionCallPut { get; } = Item("看涨看跌", "ExData.OptionCallPut", HorzAlignment.Center);
    }
}
