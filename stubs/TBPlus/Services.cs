// Stand-in for the terminal's TBPlus services: the quote-strategy data service with its progress events.
using System;
using System.ComponentModel;

namespace TBPlus.Services
{
    /// <summary>行情指标与策略报告的计算进度</summary>
    public class QuoteStrategyDataService
    {
        public static QuoteStrategyDataService Instance { get; } = new QuoteStrategyDataService();

        public event EventHandler<ProgressChangedEventArgs> IndexDataChanged;

        public event EventHandler<ProgressChangedEventArgs> ReportDataChanged;

        public void RefreshData(int progress, string note) => IndexDataChanged?.Invoke(this, new ProgressChangedEventArgs(progress, note));

        public void RefreshReportData(int progress, string note) => ReportDataChanged?.Invoke(this, new ProgressChangedEventArgs(progress, note));
    }
}
