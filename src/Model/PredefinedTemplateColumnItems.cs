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
            "Code:代码", "StrSymbolName:名称", "Last:最新价", "FluctuationC:涨跌", "FluctuationCSpread:涨幅%", "Bid0:买价", "BidVol0:买量",
            "Ask0:卖价", "AskVol0:卖量", "TotalVol:成交量", "TickVol:现手", "OpenInt:持仓量", "OpenIntChg:日增仓", "OpenIntChgRange:增仓比%",
            "OpenCapital:沉淀资金", "TurnOver:成交额", "PreClosePrice:昨收", "Time:时间",
        };

        /// <summary>每次取都是新的列对象</summary>
        public static IEnumerable<TemplateColumnItem> Items
        {
            get
            {
                foreach (var entry in Fields)
                {
                    var parts = entry.Split(':');
                    yield return new TemplateColumnItem { FieldName = "TickEntity." + parts[0], Caption = parts[1], Source = ColumnSource.SystemTemplate };
                }
            }
        }
    }
}
