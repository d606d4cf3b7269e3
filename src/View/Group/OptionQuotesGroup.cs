/*
 * Hosts four option views in one left-tabbed control: quote browsing with K-line and time-sharing
 * charts, composition trading with an order list and profit chart, a custom view with its own
 * order list and chart, and a composition calculator. Most child controls are created on first use
 * through ChangeOptionType, and the quote and order controls call back into this group through
 * delegate properties, which routes selected ticks and orders to the charts and order lists.
 * currentOptionType records the active view and decides which charts receive tick changes. Panel
 * sizes are kept as fractions of the control's size in an XML setting, which OnLoad reads and
 * GetWorkspaceSetting rebuilds. Cleanup clears the quote delegates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TBControls;
using TBControls.Common;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Option;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.View.Option;

namespace DalnoTia.Modules.Quote.View.Group
{
    public partial class OptionQuotesGroup : BaseUserControl, IWorkspacePart
    {

        public bool WorkspaceIsChanged
        {
            get
            {
                // Reading this property has side effects: GetWorkspaceSetting rebuilds the layout
                // XML, stores it in ModuleItemInfo.SettingsXml and clears workspaceIsChanged. C#
                // evaluates arguments left to right, so the old SettingsXml is read before it is
                // replaced, and the comparison is between the previous XML and the current layout.
                // The result is kept in workspaceIsChanged, so a later read still reports a change
                // until the workspace is saved or loaded.
                return workspaceIsChanged = workspaceIsChanged ||
                    CommonHelper.CompareXmlString(ModuleItemInfo.SettingsXml, GetWorkspaceSetting(WorkspaceName));
            }
        }

        /// <summary>
        /// Starts true, so a new control reports a change until GetWorkspaceSetting or the public
        /// LoadWorkspaceSetting resets it.
        /// </summary>
        private bool workspaceIsChanged = true;
        /// <summary>
        /// Decides which charts ChangeTargetTick and ChangeTick update; Init sets it again through
        /// ChangeOptionType(Trade).
        /// </summary>
        private EOptionShowType currentOptionType = EOptionShowType.Trade;
        /// <summary>
        /// Makes the setting read and chart setup in OnLoad run once if OnLoad is raised again.
        /// </summary>
        private bool isLoaded = false;
        private OptionQuotes simpleQuote;
        private OptionQuotes compQuote;
        private OptionQuotes customTQuote;
        private OptionChartsUC chartsKlineUC;
        private OptionChartsUC chartsTsUC;
        private OptionChartsUC customChartsKlineUC;
        private CompositionOrder compOrder;
        private OptionProfitChart profitChart;
        private CompositionOrder customOrder;
        private CompositionCalc compCalc;

        /// <summary>
        /// Init runs after InitializeComponent because it uses the designer-made tabControlQuote
        /// and panelTab.
        /// </summary>
        public OptionQuotesGroup()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Clearing these delegates stops the quote view models from calling back into this group
        /// after cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            if (simpleQuote != null)
            {
                simpleQuote.ViewModel.ActionAddOrUpdateCompositionOrder = null;
                simpleQuote.ViewModel.ActionChangeTargetTick = null;
                simpleQuote.ViewModel.ActionChangeTick = null;
                simpleQuote.AddToCompositionCalc = null;
            }
            if (compQuote != null)
            {
                compQuote.ViewModel.ActionAddOrUpdateCompositionOrder = null;
                compQuote.ViewModel.ActionChangeTargetTick = null;
                compQuote.ViewModel.ActionChangeTick = null;
                compQuote.AddToCompositionCalc = null;
            }
            if (customTQuote != null)
            {
                customTQuote.ViewModel.ActionAddOrUpdateCompositionOrder = null;
                customTQuote.ViewModel.ActionChangeTargetTick = null;
                customTQuote.ViewModel.ActionChangeTick = null;
                customTQuote.AddToCompositionCalc = null;
            }
        }

        /// <summary>
        /// InitChartData reads simpleQuote.ViewModel, which exists because the constructor's Init
        /// already built the Trade view.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            optionQuotesUISetting = GetQuotesSetting(ModuleItemInfo.SettingsXml);
            // The private overload sets WorkspaceIsLoaded, so once this runs, later calls to the
            // public LoadWorkspaceSetting(string) return at once.
            if (!InPage)
            {
                LoadWorkspaceSetting(optionQuotesUISetting);
            }

            InitChartData();
            ChangeSizeByOptionType();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Panel sizes are fractions, so they are applied again on each resize; with Height 600
            // and SimpleBotomHeightPct 0.33, panelChart becomes 198 pixels high.
            ChangeSizeByOptionType();
        }

        #region 初始化

        private void Init()
        {
            ModuleItemInfo = ModuleItemConstant.OptionQuotesGroup;
            UseThemeChanged = true;
            UseExStyleComposited = true;
            IsHideMenuShortcutKey = true;
            ControlAppearance.ControlAutoSize(this, false, false, true, true);

            tabControlQuote.OffsetRect = TBUtils.Common.Win32Helper.DpiRect(-2, -4, 8, 8);
            tabControlQuote.ItemSize = TBUtils.Common.Win32Helper.DpiSize(0, 25);
            panelTab.TabControl = tabControlQuote;
            // The tab strip gets the tab item height plus three scaled pixels plus the offset;
            // with height 25, ScaleX 1 and OffsetRect.X of -2 this is 25 + 3 + 2 = 30.
            panelTab.Width = tabControlQuote.ItemSize.Height + (int)(3 * TBUtils.Common.Win32Helper.ScaleX) + Math.Abs(tabControlQuote.OffsetRect.X);
            IsGroupModule = true;
            // Builds simpleQuote and the Trade charts before OnLoad, which needs them.
            ChangeOptionType(EOptionShowType.Trade);
            // Children that exist at this point get the current theme; controls created later are
            // themed only by later SetTheme calls.
            SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.SysThemeType);
        }

        /// <summary>
        /// ChangeTargetTick and ChangeTick route by currentOptionType, so only the active view's
        /// charts take simpleQuote's ticks here.
        /// </summary>
        private void InitChartData()
        {
            ChangeTargetTick(simpleQuote.ViewModel.TargetTick);
            ChangeTick(simpleQuote.ViewModel.SelectedTickEntity);

            LoadIndicator(chartsKlineUC);
            // customChartsKlineUC is null unless the custom view was already built; LoadIndicator
            // skips it then.
            LoadIndicator(customChartsKlineUC);
        }

        private void LoadIndicator(OptionChartsUC optionChartsUC)
        {
            if (optionChartsUC == null)
            {
                return;
            }

            // Each indicator set is cleared and inserted only while its loaded flag is false, so
            // repeated calls do not add duplicates.
            if (!optionChartsUC.KLineIndicatorIsLoaded)
            {
                optionChartsUC.ClearKlineStrategyes();
                optionChartsUC.InsertKlineIndicator();
            }

            if (!optionChartsUC.TargetKLineIndicatorIsLoaded)
            {
                optionChartsUC.ClearTargetKlineStrategyes();
                optionChartsUC.InsertTargetKlineIndicator("Volatility");
            }
        }

        #endregion

        #region 改变期权显示类型

        private void ChangeOptionType(EOptionShowType optionType)
        {
            currentOptionType = optionType;
            // The enum value is used as the tab index here and cast back in
            // TabControlQuote_SelectedIndexChanged, so EOptionShowType must match the tab page
            // order 看盘, 组合交易, 自定义, 组合计算. Changing the index raises SelectedIndexChanged, which
            // re-enters with the same type; the Init methods then return early or reassign the
            // same delegates.
            tabControlQuote.SelectedIndex = (int)optionType;

            switch (optionType)
            {
                case EOptionShowType.Trade:
                    InitTabSimpleQuote();
                    InitSimpleTradeChart();
                    break;

                // InitTabCompQuote must run before InitCompOrder, which reads compQuote.ViewModel.
                case EOptionShowType.Composition:
                    InitTabCompQuote();
                    InitCompOrder();
                    InitProfitChart();
                    break;

                case EOptionShowType.Custom:
                    // InitTabCustomQuote must run before InitCustomOrder, which reads
                    // customTQuote.ViewModel.
                    InitCustomTradeChart();
                    InitTabCustomQuote();
                    InitCustomOrder();
                    break;

                case EOptionShowType.CompCalc:
                    InitCompCalc();
                    break;
            }

            // Redraws the side tab labels for the new selection.
            panelTab.Refresh();
        }

        private void ChangeSizeByOptionType()
        {
            // Can run from OnSizeChanged before OnLoad has read any setting, so defaults are used
            // then.
            if (optionQuotesUISetting == null)
            {
                optionQuotesUISetting = new OptionQuotesUISetting();
            }

            // 看盘
            panelChart.Height = (int)(Height * optionQuotesUISetting.SimpleBotomHeightPct);
            if (chartsTsUC != null)
            {
                // The time-sharing chart takes half the width, and the K-line chart fills the rest
                // beside the splitter.
                chartsTsUC.Width = (int)(this.panelChart.Width * 0.5);
            }

            // 组合交易
            panelBottom.Height = (int)(Height * optionQuotesUISetting.CompBotomHeightPct);
            panelProfit.Width = (int)(Width * optionQuotesUISetting.CompRightWidthPct);

            // 自定义
            panelBottmo3.Height = (int)(Height * optionQuotesUISetting.CustomBotomHeightPct);
            panelChart3.Width = (int)(Width * optionQuotesUISetting.CustomRightWidthPct);
        }

        private void InitProfitChart()
        {
            if (profitChart != null)
            {
                return;
            }

            profitChart = new OptionProfitChart();
            // Seeds the chart with compQuote's target tick when the composition quotes already
            // exist; later changes arrive through ChangeTargetTick.
            if (compQuote != null && compQuote.ViewModel != null)
            {
                profitChart.ViewModel.SetTargetTick(compQuote.ViewModel.TargetTick);
            }
            profitChart.Dock = DockStyle.Fill;
            panelProfit.Controls.Add(profitChart);
        }

        #region 初始化tab中控件数据及事件

        private void InitTabSimpleQuote()
        {
            if (simpleQuote == null)
            {
                simpleQuote = new OptionQuotes();
                simpleQuote.ViewModel.OptionShowType = EOptionShowType.Trade;
                panelSimpleQ.Controls.Add(simpleQuote);
            }

            // Trade-view orders go to the composition order list, not to a list of the Trade
            // view's own.
            simpleQuote.ViewModel.ActionAddOrUpdateCompositionOrder = this.AddOrUpdateCompositionOrder;
            simpleQuote.ViewModel.ActionChangeTargetTick = this.ChangeTargetTick;
            simpleQuote.ViewModel.ActionChangeTick = this.ChangeTick;
            simpleQuote.AddToCompositionCalc = this.OnAddToCompositionCalc;
        }

        private void InitSimpleTradeChart()
        {
            if (chartsKlineUC == null)
            {
                // Later-added controls are docked first, so chartsTsUC takes the right edge, the
                // splitter sits to its left, and chartsKlineUC fills what remains.
                chartsKlineUC = new OptionChartsUC(true);
                chartsKlineUC.Dock = DockStyle.Fill;
                panelChart.Controls.Add(chartsKlineUC);
                Splitter sp = new Splitter();
                sp.BackColor = System.Drawing.SystemColors.ControlDark;
                sp.Dock = System.Windows.Forms.DockStyle.Right;
                // Docking overrides this location and the height of this size.
                sp.Location = new System.Drawing.Point(397, 0);
                sp.Size = new System.Drawing.Size(3, 600);
                sp.TabIndex = 0;
                sp.TabStop = false;
                panelChart.Controls.Add(sp);

                chartsTsUC = new OptionChartsUC(false);
                chartsTsUC.Dock = DockStyle.Right;
                panelChart.Controls.Add(chartsTsUC);
            }

            LoadIndicator(chartsKlineUC);
        }

        private void InitCustomTradeChart()
        {
            if (customChartsKlineUC == null)
            {
                customChartsKlineUC = new OptionChartsUC(true);
                customChartsKlineUC.Dock = DockStyle.Fill;
                panelChart3.Controls.Add(customChartsKlineUC);
            }

            LoadIndicator(customChartsKlineUC);
        }

        private void InitTabCompQuote()
        {
            if (compQuote == null)
            {
                compQuote = new OptionQuotes();
                compQuote.ViewModel.OptionShowType = EOptionShowType.Composition;
                panelCompQ.Controls.Add(compQuote);
            }

            // ActionChangeTick is not set for compQuote.
            compQuote.ViewModel.ActionAddOrUpdateCompositionOrder = this.AddOrUpdateCompositionOrder;
            compQuote.ViewModel.ActionChangeTargetTick = this.ChangeTargetTick;
            compQuote.AddToCompositionCalc = this.OnAddToCompositionCalc;
        }

        private void InitCompOrder()
        {
            if (compOrder != null)
            {
                return;
            }

            compOrder = new CompositionOrder();
            panelCompOrder.Controls.Add(compOrder);
            // Removing a leg resets that tick's buy/sell marking in the quote view on the selected
            // tab.
            compOrder.ViewModel.ActionDelCompositionOrder = this.DelCompositionOrder;
            // compOrder rebuilds the profit chart through ResetProfitChart when its legs change.
            compOrder.ViewModel.ActionResetProfitChart = this.ResetProfitChart;
            // Assumes compQuote exists; every caller runs InitTabCompQuote first.
            if (compQuote.ViewModel.TargetTick != null)
            {
                compOrder.ViewModel.SetTargetTick(compQuote.ViewModel.TargetTick);
            }
        }

        private void InitCompCalc()
        {
            if (compCalc != null)
            {
                return;
            }

            compCalc = new CompositionCalc();
            panelCalc.Controls.Add(compCalc);
        }

        private void InitTabCustomQuote()
        {
            // Unlike the other two quote views, the delegates below are set only when the control
            // is created.
            if (customTQuote != null)
            {
                return;
            }

            customTQuote = new OptionQuotes();
            customTQuote.ViewModel.OptionShowType = EOptionShowType.Custom;
            // Custom-view orders go to customOrder rather than the composition list.
            customTQuote.ViewModel.ActionAddOrUpdateCompositionOrder = this.AddOrUpdateCustomOrder;
            customTQuote.ViewModel.ActionChangeTargetTick = this.ChangeTargetTick;
            customTQuote.ViewModel.ActionChangeTick = this.ChangeTick;
            customTQuote.AddToCompositionCalc = this.OnAddToCompositionCalc;
            panelCustomQ.Controls.Add(customTQuote);
        }

        private void InitCustomOrder()
        {
            if (customOrder != null)
            {
                return;
            }

            customOrder = new CompositionOrder();
            panelCustomOrder.Controls.Add(customOrder);
            customOrder.ViewModel.ActionDelCompositionOrder = this.DelCompositionOrder;
            // Tick changes from the custom order list also reach the charts, routed by
            // currentOptionType.
            customOrder.ViewModel.ActionChangeTargetTick = this.ChangeTargetTick;
            customOrder.ViewModel.ActionChangeTick = this.ChangeTick;
            // Assumes customTQuote exists; ChangeOptionType creates it before calling here.
            if (customTQuote.ViewModel.TargetTick != null)
            {
                customOrder.ViewModel.SetTargetTick(customTQuote.ViewModel.TargetTick);
            }
        }

        #endregion

        #region 控件回调事件

        private void AddOrUpdateCompositionOrder(CheckableWrappedTick checkableWrappedTick)
        {
            // 看盘 hands its ticks here too, before 组合交易 may have been shown.
            InitTabCompQuote();
            // The Init calls return early once their controls exist, so later adds only reach
            // compOrder.
            InitCompOrder();
            InitProfitChart();
            compOrder.ViewModel.AddOrUpdateCompositionOrder(checkableWrappedTick);
        }

        private void AddOrUpdateCustomOrder(CheckableWrappedTick checkableWrappedTick)
        {
            // Only customTQuote calls this, and ChangeOptionType(Custom) creates customOrder along
            // with it.
            customOrder.ViewModel.AddOrUpdateCompositionOrder(checkableWrappedTick);
        }

        private void ChangeTargetTick(TickDeepLevelEntity targetTick)
        {
            if (currentOptionType == EOptionShowType.Trade)
            {
                if (chartsKlineUC != null && chartsKlineUC.ViewModel != null)
                {
                    chartsKlineUC.ViewModel.SetTargetTick(targetTick);
                }

                if (chartsTsUC != null && chartsTsUC.ViewModel != null)
                {
                    chartsTsUC.ViewModel.SetTargetTick(targetTick);
                }
            }
            else if (currentOptionType == EOptionShowType.Composition)
            {
                // The order list takes compQuote's own target tick rather than the argument, while
                // the profit chart below takes the argument.
                if (compOrder != null && compQuote.ViewModel.TargetTick != null)
                {
                    compOrder.ViewModel.SetTargetTick(compQuote.ViewModel.TargetTick);
                }

                if (profitChart != null && profitChart.ViewModel != null)
                {
                    profitChart.ViewModel.SetTargetTick(targetTick);
                }
            }
            else
            {
                // Custom and CompCalc both end up here, so in the calculator view target changes
                // reach the custom K-line chart.
                if (customChartsKlineUC != null && customChartsKlineUC.ViewModel != null)
                {
                    customChartsKlineUC.ViewModel.SetTargetTick(targetTick);
                }
            }
        }

        private void ChangeTick(TickDeepLevelEntity tick)
        {
            // Only Trade has its own branch; Composition and CompCalc also update the custom
            // chart.
            if (currentOptionType == EOptionShowType.Trade)
            {
                if (chartsKlineUC != null && chartsKlineUC.ViewModel != null)
                {
                    chartsKlineUC.ViewModel.SetTick(tick);
                }

                if (chartsTsUC != null && chartsTsUC.ViewModel != null)
                {
                    chartsTsUC.ViewModel.SetTick(tick);
                }
            }
            else
            {
                if (customChartsKlineUC != null && customChartsKlineUC.ViewModel != null)
                {
                    customChartsKlineUC.ViewModel.SetTick(tick);
                }
            }
        }

        private void DelCompositionOrder(CheckableWrappedTick checkableWrappedTick)
        {
            // Chooses by the visible tab page rather than currentOptionType.
            if (tabControlQuote.SelectedTab == tabPageSimple)
            {
                simpleQuote?.ViewModel.UpdateBuySellStatus(checkableWrappedTick);
            }
            else if (tabControlQuote.SelectedTab == tabPageComp)
            {
                compQuote?.ViewModel.UpdateBuySellStatus(checkableWrappedTick);
            }
            else if (tabControlQuote.SelectedTab == tabPageCustom)
            {
                // Only the custom quote view is called without a null check here.
                customTQuote.ViewModel.UpdateBuySellStatus(checkableWrappedTick);
            }
        }

        private void ResetProfitChart(CreatePointsMultiProfitLoss cp)
        {
            if (profitChart != null && profitChart.ViewModel != null)
            {
                // The profit chart always reads compOrder's list, since only compOrder is wired to
                // this callback.
                profitChart.ViewModel.CompositionOrderList = compOrder.ViewModel.CompositionOrderList;
                profitChart.ViewModel.CP = cp;
                // The longest horizon offered is the shortest remaining validity among the legs,
                // and the custom days start there.
                profitChart.ViewModel.MaxValidDays = BriviVik.Modules.Services.Option.CalcProbability.CreateOptionGraph.FindMinValidDays(profitChart.ViewModel.CompositionOrderList);
                profitChart.ViewModel.CustomValidDays = profitChart.ViewModel.MaxValidDays;
                profitChart.ViewModel.CustomVolatility = BriviVik.Modules.Services.Option.CalcProbability.CreateOptionGraph.CalcVolatility(profitChart.ViewModel.CompositionOrderList);
            }
            // Runs even when the chart's view model is null, so the chart is rebuilt from cp in
            // either case.
            profitChart.CreateProfitChartData(cp);
        }

        private void TabControlQuote_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab clicks take the same path as programmatic switches.
            EOptionShowType optionType = (EOptionShowType)tabControlQuote.SelectedIndex;
            ChangeOptionType(optionType);
        }

        private void OnAddToCompositionCalc(List<tbnative.NativeCodeID> codeIDs)
        {
            // Switching first selects the calculator tab and creates compCalc, so the data reaches
            // a control that exists.
            ChangeOptionType(EOptionShowType.CompCalc);
            compCalc?.AddData(codeIDs);
        }

        #endregion

        private Splitter splitter1;
        private TabControlEx tabControlQuote;
        private TabPage tabPageSimple;
        private TabPage tabPageComp;
        private TabPage tabPageCustom;
        private Panel panelChart;
        private Splitter splitter2;
        private Panel panelBottom;
        private Panel panelProfit;
        private Splitter splitterProfit;
        private Panel panelCompOrder;
        private Panel panelSimpleQ;
        private Panel panelCompQ;
        private Panel panelCustomQ;
        private Splitter splitterH3;
        private Panel panelCustomOrder;
        private TabLabel panelTab;
        private Panel panelBottmo3;
        private Splitter splitterV3;
        private Panel panelChart3;
        private TabPage tabPageCalc;
        private Panel panelCalc;

        /// <summary>
        /// Holds the size fractions of the control's height and width; null until OnLoad or a
        /// workspace load, and then replaced by defaults in ChangeSizeByOptionType.
        /// </summary>
        private OptionQuotesUISetting optionQuotesUISetting;

        #endregion

        #region 实现IWorkspacePart接口

        private OptionQuotesUISetting GetQuotesSetting(String settingsXml)
        {
            // Any exception during deserialization yields default sizes; a null result is ignored
            // by LoadWorkspaceSetting and replaced by ChangeSizeByOptionType.
            try
            {
                return Serializer.XmlDeserializer<OptionQuotesUISetting>(settingsXml);
            }
            catch
            {
                return new OptionQuotesUISetting();
            }
        }

        /// <summary>
        /// 获取本模块的工作空间
        /// </summary>
        /// <param name="workspaceName">工作空间名称</param>
        public string GetWorkspaceSetting(string workspaceName)
        {
            OptionQuotesUISetting setting = new OptionQuotesUISetting
            {
                WorkspaceName = workspaceName,
                SimpleBotomHeightPct = panelChart.Height / Convert.ToDouble(Height),
                CompBotomHeightPct = panelBottom.Height / Convert.ToDouble(Height),
                CompRightWidthPct = panelProfit.Width / Convert.ToDouble(Width),
                CustomBotomHeightPct = panelBottmo3.Height / Convert.ToDouble(Height),
                CustomRightWidthPct = panelChart3.Width / Convert.ToDouble(Width)
            };
            // Every call writes the XML back to ModuleItemInfo and marks the layout unchanged; the
            // WorkspaceIsChanged getter then stores its own result.
            ModuleItemInfo.SettingsXml = Serializer.XmlSerializer(setting);
            workspaceIsChanged = false;

            return ModuleItemInfo.SettingsXml;
        }

        /// <summary>
        /// 加载工作空间
        /// </summary>
        /// <param name="settingsXml">工作空间</param>
        public void LoadWorkspaceSetting(string settingsXml)
        {
            // Only the first load applies; a load from OnLoad when not InPage also counts.
            if (WorkspaceIsLoaded)
            {
                return;
            }
            // Stored before parsing, so WorkspaceIsChanged compares later layouts against this
            // XML.
            ModuleItemInfo.SettingsXml = settingsXml;
            optionQuotesUISetting = GetQuotesSetting(settingsXml);
            LoadWorkspaceSetting(optionQuotesUISetting);
            workspaceIsChanged = false;
        }

        /// <summary>
        /// 加载工作空间
        /// </summary>
        /// <param name="setting"></param>
        private void LoadWorkspaceSetting(OptionQuotesUISetting setting)
        {
            // A null setting leaves WorkspaceIsLoaded false, so a later load can still apply.
            if (setting == null) return;

            WorkspaceIsLoaded = true;
            WorkspaceName = setting.WorkspaceName;

            // Applies the loaded fractions at once instead of waiting for the next resize.
            ChangeSizeByOptionType();
        }

        /// <summary>
        /// 保存工作空间
        /// </summary>
        /// <param name="workspaceName"></param>
        public void SaveWorkspaceSetting(string workspaceName)
        {
            // GetWorkspaceSetting has already stored the same XML in ModuleItemInfo, and it clears
            // the changed flag; each chart that exists then saves its own settings.
            ModuleItemInfo.SettingsXml = GetWorkspaceSetting(workspaceName);
            chartsKlineUC?.SaveWorkspaceSetting(workspaceName);
            chartsTsUC?.SaveWorkspaceSetting(workspaceName);
            customChartsKlineUC?.SaveWorkspaceSetting(workspaceName);
        }

        #endregion

        public override void SetTheme(BriviVik.Common.ThemeType themeType)
        {
            void SetSplitters()
            {
                // The blue theme gets dark grey splitters (80, 80, 80); every other theme gets
                // light grey (160, 160, 160).
                var isLight = themeType == BriviVik.Common.ThemeType.TDXBlueTheme;
                splitter1.BackColor = isLight ? Color.FromArgb(80, 80, 80) : Color.FromArgb(160, 160, 160);
                splitter2.BackColor = isLight ? Color.FromArgb(80, 80, 80) : Color.FromArgb(160, 160, 160);
                splitterProfit.BackColor = isLight ? Color.FromArgb(80, 80, 80) : Color.FromArgb(160, 160, 160);
                splitterH3.BackColor = isLight ? Color.FromArgb(80, 80, 80) : Color.FromArgb(160, 160, 160);
                splitterV3.BackColor = isLight ? Color.FromArgb(80, 80, 80) : Color.FromArgb(160, 160, 160);
            }

            SetSplitters();
            panelTab.SetTheme(themeType);
            tabControlQuote.SetTheme(themeType);
            // The null checks are needed because these children are created only when their view
            // is first shown.
            simpleQuote?.SetTheme(themeType);
            compQuote?.SetTheme(themeType);
            customTQuote?.SetTheme(themeType);
            compCalc?.SetTheme(themeType);
            chartsKlineUC?.SetTheme(themeType);
            chartsTsUC?.SetTheme(themeType);
            customChartsKlineUC?.SetTheme(themeType);
            compOrder?.SetTheme(themeType);
            customOrder?.SetTheme(themeType);
            profitChart?.SetTheme(themeType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code



        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.tabControlQuote = new TBControls.Common.TabControlEx(false);
            this.tabPageSimple = new System.Windows.Forms.TabPage();
            this.panelSimpleQ = new TBControls.PanelEx();
            this.panelChart = new TBControls.PanelEx();
            this.tabPageComp = new System.Windows.Forms.TabPage();
            this.panelCompQ = new TBControls.PanelEx();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panelBottom = new TBControls.PanelEx();
            this.panelCompOrder = new TBControls.PanelEx();
            this.splitterProfit = new System.Windows.Forms.Splitter();
            this.panelProfit = new TBControls.PanelEx();
            this.tabPageCustom = new System.Windows.Forms.TabPage();
            this.panelCustomQ = new TBControls.PanelEx();
            this.splitterH3 = new System.Windows.Forms.Splitter();
            this.panelCustomOrder = new TBControls.PanelEx();
            this.panelTab = new TBControls.TabLabel();
            this.panelBottmo3 = new TBControls.PanelEx();
            this.splitterV3 = new System.Windows.Forms.Splitter();
            this.panelChart3 = new TBControls.PanelEx();
            this.tabPageCalc = new System.Windows.Forms.TabPage();
            this.panelCalc = new System.Windows.Forms.Panel();
            this.tabControlQuote.SuspendLayout();
            this.tabPageSimple.SuspendLayout();
            this.tabPageComp.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.tabPageCustom.SuspendLayout();
            this.panelBottmo3.SuspendLayout();
            this.tabPageCalc.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 389);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(774, 3);
            this.splitter1.TabIndex = 0;
            this.splitter1.TabStop = false;
            // 
            // tabControlQuote
            // 
            this.tabControlQuote.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.tabControlQuote.Controls.Add(this.tabPageSimple);
            this.tabControlQuote.Controls.Add(this.tabPageComp);
            this.tabControlQuote.Controls.Add(this.tabPageCustom);
            this.tabControlQuote.Controls.Add(this.tabPageCalc);
            this.tabControlQuote.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlQuote.Location = new System.Drawing.Point(0, 0);
            this.tabControlQuote.Multiline = true;
            this.tabControlQuote.Name = "tabControlQuote";
            this.tabControlQuote.SelectedIndex = 0;
            this.tabControlQuote.Size = new System.Drawing.Size(800, 600);
            this.tabControlQuote.TabIndex = 1;
            this.tabControlQuote.SelectedIndexChanged += new System.EventHandler(this.TabControlQuote_SelectedIndexChanged);
            // 
            // tabPageSimple
            // 
            this.tabPageSimple.Controls.Add(this.panelSimpleQ);
            this.tabPageSimple.Controls.Add(this.splitter1);
            this.tabPageSimple.Controls.Add(this.panelChart);
            this.tabPageSimple.Location = new System.Drawing.Point(22, 4);
            this.tabPageSimple.Name = "tabPageSimple";
            this.tabPageSimple.Size = new System.Drawing.Size(774, 592);
            this.tabPageSimple.TabIndex = 0;
            this.tabPageSimple.Text = "看盘";
            this.tabPageSimple.UseVisualStyleBackColor = true;
            // 
            // panelSimpleQ
            // 
            this.panelSimpleQ.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSimpleQ.Location = new System.Drawing.Point(0, 0);
            this.panelSimpleQ.Name = "panelSimpleQ";
            this.panelSimpleQ.Size = new System.Drawing.Size(774, 389);
            this.panelSimpleQ.TabIndex = 0;
            // 
            // panelChart
            // 
            this.panelChart.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelChart.Location = new System.Drawing.Point(0, 392);
            this.panelChart.Name = "panelChart";
            this.panelChart.Size = new System.Drawing.Size(774, 200);
            this.panelChart.TabIndex = 0;
            // 
            // tabPageComp
            // 
            this.tabPageComp.Controls.Add(this.panelCompQ);
            this.tabPageComp.Controls.Add(this.splitter2);
            this.tabPageComp.Controls.Add(this.panelBottom);
            this.tabPageComp.Location = new System.Drawing.Point(22, 4);
            this.tabPageComp.Name = "tabPageComp";
            this.tabPageComp.Size = new System.Drawing.Size(774, 592);
            this.tabPageComp.TabIndex = 1;
            this.tabPageComp.Text = "组合交易";
            this.tabPageComp.UseVisualStyleBackColor = true;
            // 
            // panelCompQ
            // 
            this.panelCompQ.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCompQ.Location = new System.Drawing.Point(0, 0);
            this.panelCompQ.Name = "panelCompQ";
            this.panelCompQ.Size = new System.Drawing.Size(774, 389);
            this.panelCompQ.TabIndex = 0;
            // 
            // splitter2
            // 
            this.splitter2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 389);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(774, 3);
            this.splitter2.TabIndex = 3;
            this.splitter2.TabStop = false;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.panelCompOrder);
            this.panelBottom.Controls.Add(this.splitterProfit);
            this.panelBottom.Controls.Add(this.panelProfit);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 392);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(774, 200);
            this.panelBottom.TabIndex = 1;
            // 
            // panelCompOrder
            // 
            this.panelCompOrder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCompOrder.Location = new System.Drawing.Point(0, 0);
            this.panelCompOrder.Name = "panelCompOrder";
            this.panelCompOrder.Size = new System.Drawing.Size(171, 200);
            this.panelCompOrder.TabIndex = 1;
            // 
            // splitterProfit
            // 
            this.splitterProfit.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitterProfit.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitterProfit.Location = new System.Drawing.Point(171, 0);
            this.splitterProfit.Name = "splitterProfit";
            this.splitterProfit.Size = new System.Drawing.Size(3, 200);
            this.splitterProfit.TabIndex = 0;
            this.splitterProfit.TabStop = false;
            // 
            // panelProfit
            // 
            this.panelProfit.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelProfit.Location = new System.Drawing.Point(174, 0);
            this.panelProfit.Name = "panelProfit";
            this.panelProfit.Size = new System.Drawing.Size(600, 200);
            this.panelProfit.TabIndex = 0;
            // 
            // tabPageCustom
            // 
            this.tabPageCustom.Controls.Add(this.panelCustomQ);
            this.tabPageCustom.Controls.Add(this.splitterH3);
            this.tabPageCustom.Controls.Add(this.panelBottmo3);
            this.tabPageCustom.Location = new System.Drawing.Point(22, 4);
            this.tabPageCustom.Name = "tabPageCustom";
            this.tabPageCustom.Size = new System.Drawing.Size(774, 592);
            this.tabPageCustom.TabIndex = 2;
            this.tabPageCustom.Text = "自定义";
            this.tabPageCustom.UseVisualStyleBackColor = true;
            // 
            // panelCustomQ
            // 
            this.panelCustomQ.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCustomQ.Location = new System.Drawing.Point(0, 0);
            this.panelCustomQ.Name = "panelCustomQ";
            this.panelCustomQ.Size = new System.Drawing.Size(774, 389);
            this.panelCustomQ.TabIndex = 0;
            // 
            // splitterH3
            // 
            this.splitterH3.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitterH3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterH3.Location = new System.Drawing.Point(0, 389);
            this.splitterH3.Name = "splitterH3";
            this.splitterH3.Size = new System.Drawing.Size(774, 3);
            this.splitterH3.TabIndex = 2;
            this.splitterH3.TabStop = false;
            // 
            // panelBottmo3
            // 
            this.panelBottmo3.Controls.Add(this.panelCustomOrder);
            this.panelBottmo3.Controls.Add(this.splitterV3);
            this.panelBottmo3.Controls.Add(this.panelChart3);
            this.panelBottmo3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottmo3.Location = new System.Drawing.Point(0, 392);
            this.panelBottmo3.Name = "panelBottmo3";
            this.panelBottmo3.Size = new System.Drawing.Size(774, 200);
            this.panelBottmo3.TabIndex = 3;
            // 
            // panelCustomOrder
            // 
            this.panelCustomOrder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCustomOrder.Location = new System.Drawing.Point(0, 0);
            this.panelCustomOrder.Name = "panelCustomOrder";
            this.panelCustomOrder.Size = new System.Drawing.Size(171, 200);
            this.panelCustomOrder.TabIndex = 1;
            // 
            // splitterV3
            // 
            this.splitterV3.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitterV3.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitterV3.Location = new System.Drawing.Point(171, 0);
            this.splitterV3.Name = "splitterV3";
            this.splitterV3.Size = new System.Drawing.Size(3, 200);
            this.splitterV3.TabIndex = 0;
            this.splitterV3.TabStop = false;
            // 
            // panelChart3
            // 
            this.panelChart3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelChart3.Location = new System.Drawing.Point(174, 0);
            this.panelChart3.Name = "panelChart3";
            this.panelChart3.Size = new System.Drawing.Size(600, 200);
            this.panelChart3.TabIndex = 0;
            // 
            // panelTab
            // 
            this.panelTab.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTab.Location = new System.Drawing.Point(0, 0);
            this.panelTab.Margin = new System.Windows.Forms.Padding(0);
            this.panelTab.Name = "panelTab";
            this.panelTab.Size = new System.Drawing.Size(25, 600);
            this.panelTab.TabIndex = 0;
            // 
            // tabPageCalc
            // 
            this.tabPageCalc.Controls.Add(this.panelCalc);
            this.tabPageCalc.Location = new System.Drawing.Point(22, 4);
            this.tabPageCalc.Name = "tabPageCalc";
            this.tabPageCalc.Size = new System.Drawing.Size(774, 592);
            this.tabPageCalc.TabIndex = 3;
            this.tabPageCalc.Text = "组合计算";
            this.tabPageCalc.UseVisualStyleBackColor = true;
            // 
            // panelCalc
            // 
            this.panelCalc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCalc.Location = new System.Drawing.Point(0, 0);
            this.panelCalc.Name = "panelCalc";
            this.panelCalc.Size = new System.Drawing.Size(774, 592);
            this.panelCalc.TabIndex = 1;
            // 
            // OptionQuotesGroup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelTab);
            this.Controls.Add(this.tabControlQuote);
            this.Name = "OptionQuotesGroup";
            this.Size = new System.Drawing.Size(800, 600);
            this.tabControlQuote.ResumeLayout(false);
            this.tabPageSimple.ResumeLayout(false);
            this.tabPageComp.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.tabPageCustom.ResumeLayout(false);
            this.panelBottmo3.ResumeLayout(false);
            this.tabPageCalc.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
