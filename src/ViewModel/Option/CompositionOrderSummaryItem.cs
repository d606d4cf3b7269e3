/*
 * Plain data holder for a combined order's totals; it has no logic, and its six values are set by
 * whichever code builds the summary.
 */
namespace DalnoTia.Modules.Quote.ViewModel.Option
{
    /// <summary>
    /// 组合下单的汇总：最大收益、最大亏损与各腿希腊值之和
    /// </summary>
    public class CompositionOrderSummaryItem
    {
        public double MaxProfit { get; set; }

        public double MaxLoss { get; set; }

        public double Delta { get; set; }

        public double Gamma { get; set; }

        public double Vega { get; set; }

        public double Theta { get; set; }
    }
}
