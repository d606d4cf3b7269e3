/*
 * Builds the default quote columns from a table of "field:caption" entries. It yields fresh
 * TemplateColumnItem objects in table order, all marked as coming from the system template.
 */
using System.Collections.Generic;
using DalnoTia.Modules.Quote.Services;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 报价模板可选的行情列
    /// </summary>
    public static class PredefinedTemplateColumnItems
    {
        private static readonly string[] Fields =
        {
            "SortIndex:序号", "Code:代码", "StrSymbolName:名称", "Last:最新价", "FluctuationC:涨跌", "FluctuationCSpread:涨幅%", "Bid0:买价", "BidVol0:买量",
            "Ask0:卖价", "AskVol0:卖量", "TotalVol:成交量", "TickVol:现手", "OpenInt:持仓量", "OpenIntChg:日增仓", "OpenIntChgRange:增仓比%",
            "OpenCapital:沉淀资金", "TurnOver:成交额", "PreClosePrice:昨收", "Time:时间",
            "Mark1:标记1", "Mark2:标记2", "Mark3:标记3", "Mark4:标记4", "Mark5:标记5", "Mark6:标记6", "Mark7:标记7", "Mark8:标记8", "Mark9:标记9", "Mark10:标记10",
        };

        /// <summary>每次取都是新的列对象</summary>
        public static IEnumerable<TemplateColumnItem> Items
        {
            get
            {
                foreach (var entry in Fields)
                {
                    // Part 0 is the field and part 1 the caption, so a colon inside a caption
                    // would cut it short.
                    var parts = entry.Split(':');
                    // 序号与标记列（标记排序用）不在行情字段下；标记列默认隐藏
                    var mark = parts[0].StartsWith(BriviVik.Common.AllHeaderItemConstant.Mark_Prefix);
                    // For example, "Last:最新价" becomes FieldName "TickEntity.Last" and is visible,
                    // while "SortIndex:序号" keeps the bare FieldName "SortIndex".
                    yield return new TemplateColumnItem { FieldName = (mark || parts[0] == "SortIndex" ? string.Empty : "TickEntity.") + parts[0], Caption = parts[1], Source = ColumnSource.SystemTemplate, IsVisible = !mark };
                }
            }
        }
    }
}
