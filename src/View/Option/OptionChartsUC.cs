/*
 * Shows two charts on a tab control, one following the code of ViewModel.Tick and one following
 * the code of ViewModel.TargetTick. The constructor creates the view model and routes its tick
 * callbacks to ChangeCodeID and ChangeTargetCodeID. The first chart is built on the first load and
 * the second only when its tab is selected; both are rebuilt lazily through InitOptionChart and
 * InitTargetChart. When either chart moves to a new code, its strategies are cleared and one
 * indicator is inserted: ImpliedVolatility on the first chart and Volatility on the second.
 * Workspace saving and theme changes go to whichever charts exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using TB.ComponentModel;
using DevExpress.XtraGrid.Columns;
using BriviVik.Common;
using TB.Controls.TableControl;
using TBPlus.Common;
using DevExpress.XtraBars;
using BriviVik.Common.Controls;
using BriviVik.Modules.KChart.ViewModels.KChart;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.KChart.ViewModels.Chart;
using BriviVik.Modules.EntitiesEx.RelatedObj;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Smart.ViewModels.CommonEntityUC;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities.Enums;
using System.Diagnostics.CodeAnalysis;
using BriviVik.Common.Helpers;
using TBControls.Common;
using BriviVik.Modules.Interfaces;
using DalnoTia.Modules.Quote.ViewModel.Option;
using BriviVik.Modules.Model.Templates;
using TBPlus.Entities.Template;
using BriviVik.Modules.EntitiesEx.Templates;
using TBPlus.Entities.KChart;
using TBPlus.Modules.Entities.Tactic;
using tbnative;

namespace DalnoTia.Modules.Quote.View.Option
{
    public partial class OptionChartsUC : UserControl
    {
        /// <summary>
        /// Fixed at construction and passed unchanged to the constructor of each SuperChart this
        /// control creates.
        /// </summary>
        public bool IsKLineChart { get; private set; }

        /// <summary>
        /// Both charts stay null until their Init method runs, so every member that touches them
        /// checks for null first.
        /// </summary>
        SuperChart kLine;
        SuperChart targetKLine;

        /// <summary>
        /// Holds only the result of the latest insertion attempt; a call made while kLine is null
        /// leaves the previous value in place.
        /// </summary>
        public bool KLineIndicatorIsLoaded { get; private set; }

        public bool TargetKLineIndicatorIsLoaded { get; private set; }

        public OptionChartsViewModel ViewModel { get; private set; }

        public OptionChartsUC(bool isKline)
        {
            InitializeComponent();

            IsKLineChart = isKline;

            // Init runs after InitializeComponent because SetTheme inside it needs
            // tabControlCharts to exist.
            Init();
        }

        /// <summary>
        /// Ensures the OnLoad path builds the option chart only once; later calls to
        /// InitOptionChart come from switching tabs.
        /// </summary>
        bool isLoaded = false;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (isLoaded)
                return;

            isLoaded = true;
            InitOptionChart();
        }

        void Init()
        {
            // The callbacks are wired before either chart exists; they return early until a chart
            // is built, and the Init methods pick up the current tick later by comparing codes.
            ViewModel = new OptionChartsViewModel();
            ViewModel.ActionUpdateTick = ChangeCodeID;
            ViewModel.ActionUpdateTargetTick = ChangeTargetCodeID;

            SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.SysThemeType);
        }

        /// <summary>
        /// The first visit to a tab builds its chart, and each visit brings the chart's code back
        /// in line with the view model.
        /// </summary>
        void TabControlCharts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.tabControlCharts.SelectedTab == this.tabPageKLine)
            {
                InitOptionChart();
            }
            else if (this.tabControlCharts.SelectedTab == this.tabPageTargetK)
            {
                InitTargetChart();
            }
        }

        private void InitOptionChart()
        {
            // An empty tab page means the chart has not been built yet, which makes repeated calls
            // build it only once.
            if (this.tabPageKLine.Controls.Count <= 0)
            {
                // The chart starts with an empty NativeCodeID. The real code is applied
                // below once Tick is set.
                kLine = new SuperChart(IsKLineChart, new NativeCodeID(), null);
                kLine.IgnoreTitle = true;
                kLine.ViewModel.CancelAllGroupCmd.Execute(null);

                this.tabPageKLine.Text = "期权";
                this.tabPageKLine.Controls.Add(kLine);
            }

            if (ViewModel.Tick != null)
            {
                // Strategies are reset only when the code really changes, so switching back to a
                // tab whose chart already shows Tick.CodeID keeps its current indicators.
                if (!this.ViewModel.Tick.CodeID.Equals(kLine.CurCodeID))
                {
                    kLine.CurCodeID = this.ViewModel.Tick.CodeID;
                    ClearKlineStrategyes();

                    InsertKlineIndicator();//指标
                }
            }
        }

        private void InitTargetChart()
        {
            if (this.tabPageTargetK.Controls.Count <= 0)
            {
                targetKLine = new SuperChart(IsKLineChart, new NativeCodeID(), null);
                targetKLine.IgnoreTitle = true;
                targetKLine.ViewModel.CancelAllGroupCmd.Execute(null);

                this.tabPageTargetK.Text = "标的";
                this.tabPageTargetK.Controls.Add(targetKLine);
            }

            if (ViewModel.TargetTick != null)
            {
                if (!this.ViewModel.TargetTick.CodeID.Equals(targetKLine.CurCodeID))
                {
                    targetKLine.CurCodeID = this.ViewModel.TargetTick.CodeID;
                    ClearTargetKlineStrategyes();

                    InsertTargetKlineIndicator("Volatility");//指标
                }
            }
        }

        /// <summary>
        /// Changes only the chart's code; clearing and reinserting indicators happens only through
        /// InitOptionChart.
        /// </summary>
        void ChangeCodeID()
        {
            if (kLine == null || this.ViewModel.Tick == null)
                return;

            kLine.CurCodeID = this.ViewModel.Tick.CodeID;
        }

        /// <summary>
        /// Does nothing until the second tab has been opened, because targetKLine is created only
        /// then.
        /// </summary>
        void ChangeTargetCodeID()
        {
            if (this.ViewModel.TargetTick == null)
                return;
            if (targetKLine != null)
            {
                targetKLine.CurCodeID = this.ViewModel.TargetTick.CodeID;
            }
        }

        /// <summary>
        /// 插入单个指标
        /// </summary>
        public void InsertKlineIndicator(string code)
        {
            if (kLine != null)
            {
                KLineIndicatorIsLoaded = kLine.InsertStrategyesByCode(code);
            }
        }

        /// <summary>
        /// 插入主图隐含波动率指标
        /// </summary>
        public void InsertKlineIndicator()
        {
            if (kLine != null)
            {
                bool isSuccessed = false;
                string code = "ImpliedVolatility";
                // When the chart has no tactic for this code, nothing is inserted and
                // KLineIndicatorIsLoaded becomes false.
                var tactic = kLine.GetTacticSettingByCode(code);
                if (tactic != null)
                {
                    // Before insertion, the tactic's last parameter, if it has one, is set to
                    // bool.TrueString.
                    var param = tactic.Parameters.LastOrDefault();
                    if (param != null)
                        param.Value = bool.TrueString;

                    kLine.InsertStrategyes(new List<CTacticSetting>() { tactic });
                    isSuccessed = true;
                }
                KLineIndicatorIsLoaded = isSuccessed;
            }
        }

        /// <summary>
        /// 插入单个指标
        /// </summary>
        public void InsertTargetKlineIndicator(string code)
        {
            if (targetKLine != null)
            {
                TargetKLineIndicatorIsLoaded = targetKLine.InsertStrategyesByCode(code);
            }
        }

        public void ClearKlineStrategyes()
        {
            if (kLine != null)
            {
                kLine.ClearStrategyes();
            }
        }

        public void ClearTargetKlineStrategyes()
        {
            if (targetKLine != null)
            {
                targetKLine.ClearStrategyes();
            }
        }

        /// <summary>
        /// A chart that was never created, such as the second one when its tab was never opened, is
        /// skipped.
        /// </summary>
        public void SaveWorkspaceSetting(string workspaceName)
        {
            kLine?.SaveWorkspaceSetting(workspaceName);
            targetKLine?.SaveWorkspaceSetting(workspaceName);
        }

        /// <summary>
        /// Init calls this before either chart exists, so at that point only the tab control
        /// receives the theme.
        /// </summary>
        public void SetTheme(ThemeType themeType)
        {
            tabControlCharts.SetTheme(themeType);

            kLine?.SetTheme(themeType);
            targetKLine?.SetTheme(themeType);
        }
    }
}
