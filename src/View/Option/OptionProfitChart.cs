/*
 * Draws a payoff view in two stacked panes: a probability curve above, and below it a profit line
 * together with a red line plotted from each point's DY. The constructor creates the view model,
 * links its callbacks to this control, and builds the chart and a parameter panel once.
 * CreateProfitChartData rebuilds every plotted value from a CreatePointsMultiProfitLoss. It plots
 * cumulative probability shares, draws the profit points, marks breakeven points on both shapes,
 * and gives each probability marker the share of probability mass since the previous marker.
 * Updates to the target price only move the LastPrice markers and repaint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TB.ComponentModel;
using TB.TradeChart.Common;
using TB.TradeChart.Drawing;
using TB.TradeChart.DefinedShape;
using BriviVik.Entities.Enums;
using TB.TradeChart.Enums;
using BriviVik.Common;
using DalnoTia.Modules.Quote.View.SubItems;
using TB.TradeChart;
using DalnoTia.Modules.Quote.ViewModel.Option;
using BriviVik.Modules.Services.Option.CalcProbability;
using BriviVik.Modules.Services.Option;
using TBUtils.Common;
using System.Windows.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.KChart.Modules.Common.Providers;

namespace DalnoTia.Modules.Quote.View.Option
{
    public partial class OptionProfitChart : BaseUserControl
    {
        /// <summary>
        /// These names are the keys used with tradeChart.SetValue, so each must match the name its
        /// shape was added under.
        /// </summary>
        private const string ProbabilityShapeName = "probabilityShape";
        private const string ProfitShapeName = "profitShape";
        private const string NoExpireProfitShapeName = "noExpireProfitShape";
        ProbabilityShape probabilityShape;
        ProfitShape profitShape;
        LineShape noExpireProfitShape;
        OptionProfitParams profitParams;
        TB.TradeChart.TradeChart tradeChart = null;
        ChartDiv probabilityDiv;
        ChartDiv profitDiv;

        OptionProfitChartViewModel viewModel;
        public OptionProfitChartViewModel ViewModel
        {
            get { return viewModel; }
            private set
            {
                viewModel = value;
            }
        }

        public OptionProfitChart()
        {
            InitializeComponent();

            this.ViewModel = new OptionProfitChartViewModel();

            Init();

            this.ControlAutoSize(false, false, false, true);
        }

        private void Init()
        {
            // The callback can come at any time, so it is passed to the UI thread with
            // BeginInvoke. BeginInvoke needs a created handle, which is why an undisposed control
            // with a handle is required first.
            ViewModel.UpdateTick = (tickEntityList) =>
            {
                if (!IsHandleCreated || IsDisposed)
                    return;

                BeginInvoke(new Action(() =>
                {
                    // Checked again inside the queued delegate because Cleanup may run between
                    // queueing and execution.
                    if (ViewModel == null || ViewModel.IsCleaned)
                        return;

                    ViewModel.SetTargetTick(tickEntityList);


                }));
            };
            ViewModel.ActionUpdateTargetTick = UpdateTargetTick;
            ViewModel.ActionParamsChanged = RestProfitParam;
            ViewModel.ActionNoExpireChanged = ShowNoExpire;

            InitCreateChart();

            SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.SysThemeType);
        }

        void UpdateTargetTick()
        {
            //更新标的价格
            if (ViewModel == null || ViewModel.TargetTick == null)
                return;

            // Only the markers move here; the plotted curves stay as they are until
            // CreateProfitChartData runs again.
            probabilityShape.LastPrice = ViewModel.TargetTick.Last;
            profitShape.LastPrice = ViewModel.TargetTick.Last;
            tradeChart.RefreshGraph();
        }

        /// <summary>
        /// Called once from Init. The chart and the parameter panel are docked Fill and Bottom, so
        /// the panel runs along the bottom edge and the chart takes the remaining space.
        /// </summary>
        private void InitCreateChart()
        {
            if (tradeChart == null)
            {
                tradeChart = new TB.TradeChart.TradeChart();
                tradeChart.Dock=System.Windows.Forms.DockStyle.Fill;
                this.Controls.Add(tradeChart);
            }
            if (profitParams == null)
            {
                profitParams = new OptionProfitParams(ViewModel);
                profitParams.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                profitParams.Dock = System.Windows.Forms.DockStyle.Bottom;
                this.Controls.Add(profitParams);
            }

            tradeChart.AllowZoom = false;
            tradeChart.AllowResample = false;
            tradeChart.IsShowAllDataRange = true;

            // The scale provider is attached now, but it gets its shapes only at the end of this
            // method, after they have been created.
            ProfitScaleProvider profitScaleProvider = new ProfitScaleProvider(tradeChart);
            tradeChart.ScaleProvider = profitScaleProvider;

            tradeChart.SpacePixel = 0;
            tradeChart.ShowHScrollBar = false;
            tradeChart.CanMoveShape = false;
            tradeChart.SetXScaleField("价格", XScaleType.TEXT);
            tradeChart.XScalePixel = 3;
            tradeChart.ChartType = TradeChartType.Line;
            tradeChart.LeftCoordinateType = ECoordinateType.Linear;

            // The probability pane is the main pane with its x scale hidden, so the price labels
            // appear only under the profit pane below it.
            probabilityDiv = tradeChart.AddChartDiv(0, false, 50);
            probabilityDiv.DivType = ChartDivType.Probability;
            probabilityDiv.IsMain = true;
            probabilityDiv.XScale.Visible = false;
            probabilityDiv.XScale.Format = "0.00";
            probabilityShape = tradeChart.AddProbabilityLine(ProbabilityShapeName, probabilityDiv.DivID);

            profitDiv = tradeChart.AddChartDiv(1, false, 50);
            profitDiv.DivType = ChartDivType.Profit;
            profitDiv.XScale.Format = "0.00";

            //不设置小数点位数
            profitDiv.Precision = 0;

            profitShape = tradeChart.AddProfitLine(ProfitShapeName, profitDiv.DivID);
            // This extra line shares the profit pane. ShowNoExpire and RestProfitParam switch its
            // visibility.
            noExpireProfitShape = tradeChart.AddLine(NoExpireProfitShapeName, profitDiv.DivID);
            noExpireProfitShape.Title = "";
            noExpireProfitShape.LineColor = System.Drawing.Color.Red;


            //设置
            profitScaleProvider.ProbabilityShape = probabilityShape;
            profitScaleProvider.ProfitShape = profitShape;
        }

        /// <summary>
        /// 自定义参数改变
        /// </summary>
        void RestProfitParam()
        {
            // With zero custom valid days, IsNoExpire is forced off and the extra line is hidden
            // before the data is rebuilt. The Updating flag is raised only while that change is
            // made.
            if (ViewModel.CustomValidDays == 0)
            {
                ViewModel.Updating = true;
                ViewModel.IsNoExpire = false;
                noExpireProfitShape.IsVisible = ViewModel.IsNoExpire;
                ViewModel.Updating = false;
            }

            CreateProfitChartData(ViewModel.CP);
        }

        /// <summary>
        /// 不同到期
        /// </summary>
        void ShowNoExpire()
        {
            noExpireProfitShape.IsVisible = ViewModel.IsNoExpire;
            CreateProfitChartData(ViewModel.CP);
        }

        /// <summary>
        /// A null cp leaves the chart untouched. When CreatePoints returns null, the chart has
        /// already been cleared and is not repainted.
        /// </summary>
        public void CreateProfitChartData(CreatePointsMultiProfitLoss cp)
        {
            if (cp == null)
                return;

            tradeChart.ClearGraph(false);

            probabilityShape.EquiPointDic.Clear();
            probabilityDiv.MaxValue.Clear();
            probabilityDiv.MinValue.Clear();

            profitShape.EquiPointDic.Clear();
            profitDiv.MinValue.Clear();
            profitDiv.MaxValue.Clear();
            // The breakeven dictionaries and pane bounds are emptied so that values from the
            // previous build do not carry over.
            profitDiv.LeftYScale.PercentBaseValue = 0;

            List<ProfitPoint> pointL1 = cp.CreatePoints();
            List<BreakevenPoint> breakPointList = cp.GetBreakevenPointList();

            if (pointL1 == null)
                return;

            //到期收益(去除盈亏平衡点后的点集合）
            List<ProfitPoint> pointL2 = new CreateOptionGraph(ViewModel.CompositionOrderList, cp.TargetPrice, ViewModel.CustomVolatility, ViewModel.CustomValidDays, pointL1, !ViewModel.IsNoExpire).NormalDistributionList();
            // totalP is the sum of all Y values in pointL2 and serves as the denominator for every
            // share below.
            double totalP = 0;
            double sigmaP = 0;
            if (pointL2 != null)
                totalP = pointL2.Sum((it) => { return it.Y; });

            // Percent is the running share of the total; for Y values 1, 2, 1 (total 4) it gives
            // 0.25, 0.75 and 1.0. If the total is zero the denominator becomes 1, so Percent holds
            // the raw running sum.
            int i = 0;
            foreach (ProfitPoint it in pointL2)
            {
                sigmaP += it.Y;

                double denominator = !ClientUtils.EqualsZero(totalP) ? totalP : 1;
                double zz = (sigmaP / denominator);
                EquiPoint ep = new EquiPoint() { Index = i, XVal = it.X, YVal = it.Y, Percent = zz };
                tradeChart.SetValue(ProbabilityShapeName, ep, it.X);

                //赋值线的绘点
                tradeChart.SetValue(NoExpireProfitShapeName, it.DY, it.X);
                i++;
            }

            // The profit line is plotted from pointL1, the full point set, rather than from
            // pointL2.
            foreach (ProfitPoint it in pointL1)
            {
                tradeChart.SetValue(ProfitShapeName, it.Y, it.X);
            }

            #region 盈亏平衡点
            //绘制盈亏平衡点Shape
            foreach (BreakevenPoint item in breakPointList)
            {
                // Each breakeven marker stores its record index minus one. When several points
                // share an X value, only the first is kept. Probability markers are always flagged
                // as equal points, while profit markers copy the item's flag.
                i = tradeChart.GetRecordByXValue(item.Point.X) - 1;
                if (!profitShape.EquiPointDic.ContainsKey(item.Point.X))
                {
                    profitShape.EquiPointDic.Add(item.Point.X, new EquiPoint { Index = i, XVal = item.Point.X, IsEquiPoint = item.IsEquiPoint, IsUP = item.IsUp });
                }

                if (!probabilityShape.EquiPointDic.ContainsKey(item.Point.X))
                {
                    probabilityShape.EquiPointDic.Add(item.Point.X, new EquiPoint { Index = i, XVal = item.Point.X, IsEquiPoint = true, IsUP = item.IsUp });
                }
            }
            #endregion
            ////等概率分割处理
            bool flag = true;
            // sigmaP is not reset after the first loop, so it starts here at totalP; subtracting 1
            // at the first marker removes that offset. Example: with Y values 1, 2, 1 and a marker
            // at the second X, sigmaP goes 4, 5, 7, and the marker gets 7/4 - 1 = 0.75. Each later
            // marker gets the share accumulated since the previous marker, and points after the
            // last marker are not assigned to any marker.
            foreach (ProfitPoint ep in pointL2)
            {
                sigmaP += ep.Y;
                if (breakPointList != null && probabilityShape.EquiPointDic.ContainsKey(ep.X))
                {
                    double denominator = !ClientUtils.EqualsZero(totalP) ? totalP : 1;
                    probabilityShape.EquiPointDic[ep.X].Percent = (sigmaP / denominator) - (flag ? 1 : 0);
                    sigmaP = 0;
                    flag = false;
                }


            }

            tradeChart.RefreshGraph();
        }

        /// <summary>
        /// The view model's order list and cp are dropped only when an order list is present. The
        /// parameter panel is always detached from the view model.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            if (ViewModel.CompositionOrderList != null)
            {
                ViewModel.CompositionOrderList = null;
                ViewModel.CP = null;
            }

            if (profitParams != null)
            {
                profitParams.SetOptionProfitChartViewModel(null);
            }
        }

        /// <summary>
        /// tradeChart already exists here, because Init calls this only after InitCreateChart.
        /// </summary>
        public override void SetTheme(BriviVik.Common.ThemeType themeType)
        {
            tradeChart.SetTheme(themeType);

            profitParams?.SetTheme(themeType);
        }
    }
}
