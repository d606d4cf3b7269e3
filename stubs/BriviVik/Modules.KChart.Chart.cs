// Stand-in for the terminal's K-line and time-sharing chart (BriviVik.Modules.KChart.Views.Chart.SuperChart): a plain chart
// that draws the contract's prices as they arrive from the quote source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using DevExpress.Mvvm;
using tbnative;

namespace BriviVik.Modules.KChart.Views.Chart
{
    public class ChartInstance
    {
        public bool IsMaximize { get; private set; }

        public void MaximizeOrRestore() => IsMaximize = !IsMaximize;
    }

    public class SuperChartViewModel
    {
        public System.Windows.Input.ICommand CancelAllGroupCmd { get; } = new DelegateCommand(() => { });
    }

    /// <summary>K线（isKLine）或分时图：标题与最新价的折线</summary>
    public class SuperChart : UserControl
    {
        private readonly List<double> prices = new List<double>();
        private NativeCodeID curCodeID;

        public SuperChart(bool isKLine, NativeCodeID codeID, object relationItem)
        {
            IsKLineChart = isKLine;
            Dock = DockStyle.Fill;
            DoubleBuffered = true;
            BackColor = Color.Black;
            CurCodeID = codeID;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged += OnDataChanged;
        }

        public SuperChart(string title, NativeCodeID codeID, QuotesType quotesType, IEnumerable models, ModuleItem moduleItem)
            : this(true, codeID, null)
        {
            Text = title;
            QuotesType = quotesType;
        }

        public bool IsKLineChart { get; }

        public ChartInstance KLineChartInstance { get; } = new ChartInstance();

        public ChartInstance TimeSharingChartInstance { get; } = new ChartInstance();

        public SuperChartViewModel ViewModel { get; } = new SuperChartViewModel();

        public ModuleItem ModuleItemInfo { get; } = new ModuleItem { ModuleTitle = "K线图" };

        public string WorkspaceName { get; set; }

        public bool IsUseWsSettings { get; set; }

        public bool IsQuote { get; set; }

        public QuotesType QuotesType { get; set; }

        public NativeCodeID CurCodeID
        {
            get => curCodeID;
            set
            {
                curCodeID = value;
                prices.Clear();
                var tick = NativeQuoteSource.GetTick(value.id);
                if (tick != null)
                {
                    prices.Add(tick.last);
                }
                Invalidate();
            }
        }

        public void ChangeCodeAndRelationItem(NativeCodeID codeID, object relationItem) => CurCodeID = codeID;

        public void SetQuotesList(IEnumerable models)
        {
        }

        public void SetIsGlobalGanged(bool isGanged)
        {
        }

        public string GetWorkspaceSetting(string workspaceName) => $"<SuperChart Code=\"{CurCodeID}\" KLine=\"{IsKLineChart}\" />";

        /// <summary>上下键切换到列表中的前后合约之外的按键不处理</summary>
        public void SuperChart_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void ManualRelease()
        {
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -= OnDataChanged;
        }

        private void OnDataChanged(object sender, BriviVik.Modules.Services.DataDeepLevelDataArgs e)
        {
            var tick = e.TickEntitys.FirstOrDefault(x => x.CodeID.id == CurCodeID.id);
            if (tick == null || IsDisposed || !IsHandleCreated)
            {
                return;
            }
            BeginInvoke((Action)(() =>
            {
                prices.Add(tick.Last);
                Invalidate();
            }));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var p = NativeQuoteSource.GetProperty(CurCodeID.id);
            var title = $"{p?.symbolName} {CurCodeID} {(IsKLineChart ? "K线" : "分时")}  最新 {(prices.Count > 0 ? prices.Last() : 0)}";
            TextRenderer.DrawText(e.Graphics, title, Font, new Point(8, 8), Color.White);
            if (prices.Count < 2)
            {
                return;
            }
            var min = prices.Min();
            var max = Math.Max(prices.Max(), min + 1e-9);
            var area = new Rectangle(8, 32, Width - 16, Height - 40);
            var points = prices.Select((v, i) => new PointF(area.Left + area.Width * i / (float)(prices.Count - 1), area.Bottom - (float)((v - min) / (max - min)) * area.Height)).ToArray();
            using (var pen = new Pen(Color.Yellow))
            {
                e.Graphics.DrawLines(pen, points);
            }
        }
    }
}
