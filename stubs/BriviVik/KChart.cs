// Stand-in for the terminal's K-line chart (BriviVik.Modules.KChart SuperChart): a plain chart that follows one contract's
// quotes from the quote source and draws its last prices as a line, with the names of the inserted indicators.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using DevExpress.Mvvm;
using TBPlus.Modules.Entities.Tactic;
using tbnative;

namespace BriviVik.Modules.KChart.Views.Chart
{
    public static class CodeIDExtensions
    {
        public static bool IsStockContract(NativeCodeID codeId) => codeId.IsStockContract();

        /// <summary>主力合约：代码以 888 结尾的连续合约</summary>
        public static bool IsMainCode(NativeCodeID codeId) => codeId.code != null && codeId.code.EndsWith("888");
    }

    public class SuperChartViewModel
    {
        public DelegateCommand<object> CancelAllGroupCmd { get; } = new DelegateCommand<object>(x => { });
    }

    /// <summary>K 线（或分时）图：按合约收集推送的最新价画线</summary>
    public partial class SuperChart : UserControl
    {
        /// <summary>指标库中的指标</summary>
        private static readonly string[] knownIndicators = { "ImpliedVolatility", "Volatility", "MA", "MACD", "VOL" };

        private readonly List<double> prices = new List<double>();
        private readonly List<string> indicators = new List<string>();
        private readonly bool isKLine;
        private NativeCodeID curCodeID;

        public SuperChart(bool isKLine, NativeCodeID codeID, object x3 = null)
        {
            this.isKLine = isKLine;
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            Dock = DockStyle.Fill;
            BackColor = Color.Black;
            CurCodeID = codeID;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged += OnTicks;
        }

        /// <summary>多图窗口的一张 K 线图</summary>
        public SuperChart(string title, NativeCodeID codeID, QuotesType quotesType, TickDeepLevelModel[] quotesList, ModuleItem templateItem)
            : this(true, codeID)
        {
            Text = title;
            QuotesType = quotesType;
        }

        /// <summary>图上上下翻的合约列表</summary>
        public void SetQuotesList(IList<TickDeepLevelModel> list)
        {
        }

        public SuperChartViewModel ViewModel { get; } = new SuperChartViewModel();

        public BriviVik.Modules.Model.ModuleItem ModuleItemInfo { get; } = ModuleItemConstant.SuperChart;

        public bool IgnoreTitle { get; set; }

        public bool IsQuote { get; set; }

        public bool IsUseWsSettings { get; set; }

        public string WorkspaceName { get; set; }

        public NativeCodeID CurCodeID
        {
            get => curCodeID;
            set
            {
                curCodeID = value;
                prices.Clear();
                var tick = value.id == 0 ? null : DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(value.id);
                if (tick != null)
                {
                    prices.Add(tick.Last);
                    NativeQuoteSource.Subscribe(new[] { value.id });
                }
                Invalidate();
            }
        }

        private void OnTicks(object sender, BriviVik.Modules.Services.DataDeepLevelDataArgs e)
        {
            var tick = e.TickEntitys.FirstOrDefault(t => t.CodeID.id == curCodeID.id && curCodeID.id != 0);
            if (tick != null && IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() =>
                {
                    prices.Add(tick.Last);
                    Invalidate();
                }));
            }
        }

        public void SetIsGlobalGanged(bool ganged)
        {
        }

        public CTacticSetting GetTacticSettingByCode(string code)
        {
            if (!knownIndicators.Contains(code))
            {
                return null;
            }
            var setting = new CTacticSetting(new BriviVik.Modules.Model.Quote.CFuncModel { Code = code }, true);
            setting.Parameters.Add(new TacticParameter { Name = "Show" });
            return setting;
        }

        public bool InsertStrategyesByCode(string code)
        {
            var setting = GetTacticSettingByCode(code);
            if (setting != null)
            {
                InsertStrategyes(new List<CTacticSetting> { setting });
            }
            return setting != null;
        }

        public void InsertStrategyes(List<CTacticSetting> settings)
        {
            indicators.AddRange(settings.Select(s => s.Master.NativeStrategyKey.Code));
            Invalidate();
        }

        public void ClearStrategyes()
        {
            indicators.Clear();
            Invalidate();
        }

        public void SaveWorkspaceSetting(string workspaceName)
        {
            WorkspaceName = workspaceName;
        }

        public void SetTheme(ThemeType themeType)
        {
            BackColor = themeType == ThemeType.Light || themeType == ThemeType.White ? Color.White : Color.Black;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var title = $"{(isKLine ? "K线" : "分时")} {curCodeID.code} {string.Join(" ", indicators)}";
            g.DrawString(title, Font, Brushes.Gray, 4, 4);
            if (prices.Count < 2)
            {
                return;
            }
            double min = prices.Min(), max = prices.Max();
            var range = Math.Max(max - min, 1e-9);
            var area = new Rectangle(4, 22, Math.Max(1, Width - 8), Math.Max(1, Height - 28));
            var pts = prices.Select((p, i) => new PointF(area.Left + (float)i / (prices.Count - 1) * area.Width, (float)(area.Bottom - (p - min) / range * area.Height))).ToArray();
            g.DrawLines(Pens.Yellow, pts);
        }

        protected override void Dispose(bool disposing)
        {
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -= OnTicks;
            base.Dispose(disposing);
        }
    }
}
