// Stand-in for the terminal's K-line chart (continued): what the quote board asks of it: K-line or time-sharing, the chart
// instances that maximize, the board it belongs to, retargeting and release.
using System.Collections;
using System.Windows.Forms;
using BriviVik.Modules.Model;
using tbnative;

namespace BriviVik.Modules.KChart.Views.Chart
{
    public class ChartInstance : Control
    {
        public bool IsMaximize { get; private set; }

        public void MaximizeOrRestore() => IsMaximize = !IsMaximize;
    }

    public partial class SuperChart
    {
        /// <summary>多K线窗口中的一格</summary>
        public SuperChart(string title, NativeCodeID codeID, QuotesType quotesType, IEnumerable models, ModuleItem moduleItem)
            : this(true, codeID, null)
        {
            Text = title;
            QuotesType = quotesType;
        }

        public bool IsKLineChart => isKLine;

        public ChartInstance KLineChartInstance { get; } = new ChartInstance();

        public ChartInstance TimeSharingChartInstance { get; } = new ChartInstance();

        public QuotesType QuotesType { get; set; }

        public void ChangeCodeAndRelationItem(NativeCodeID codeID, object relationItem) => CurCodeID = codeID;

        public void SetQuotesList(IEnumerable models)
        {
        }

        public string GetWorkspaceSetting(string workspaceName) => $"<SuperChart Code=\"{CurCodeID}\" KLine=\"{IsKLineChart}\" />";

        public void SuperChart_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void ManualRelease() => Dispose();
    }
}
