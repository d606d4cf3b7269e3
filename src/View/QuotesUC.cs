/*
 * Part of a quote-list user control that shows either a quote table or an embedded chart, colours
 * the table's cells, and wires the two board-navigation tab strips. The Esc and switch-key
 * handlers move between panelQuote and chartUC: ShowChartUC builds a new SuperChart for the
 * focused row's code and hides the quote panel, and ShowQuotesView hides the chart and gives focus
 * back to the table. The chart template comes from GetKChartRelationItem, which first tries the
 * board mapping of the current quotes type and then the code's own relation. Tab-strip selection
 * changes are passed on to the owning Quotes control, which is found lazily through the outermost
 * base control and cached.
 */
using DevExpress.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using tbnative;
using TBControls;
using TBControls.Common;
using TBControls.ExtendToolBar;
using TBControls.TableControl;
using TBControls.TableControl.Element;
using TBControls.TableControl.Model;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Quote;
using BriviVik.Common.Theme;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;
using BriviVik.Modules.Services.Option;
using TBPlus.Services.GoodsProperty;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel;

namespace DalnoTia.Modules.Quote.View
{
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        #region 业务对象

        /// <summary>
        /// Embedded chart shown in place of the quote panel; it stays null until the first switch
        /// to chart view, and each later switch releases it and creates a new one.
        /// </summary>
        private SuperChart chartUC;
        /// <summary>
        /// Cached owner; filled by the Quotes getter or by SetQuotes.
        /// </summary>
        private Group.Quotes quotes;
        /// <summary>
        /// Current scene; its setter also pushes it to the view model and updates toolbar
        /// visibility.
        /// </summary>
        private QuoteScene quoteScene;
        private TabStrip tabStripL1;
        private TabStrip tabStripL2;
        private TBToolBar menuToolBar;
        private LabelBarItem barIcon;
        private ButtonBarItem barBtnCustomQuotes;
        private ButtonBarItem barBtnCustomFieldSettings;
        private DropDownBarItem barBtnFontColor;
        private ToolStripMenuItem barBtnFontSize;
        private ToolStripMenuItem barBtnColor;
        private ButtonBarItem barBtnStockPicker;
        private ButtonBarItem barBtnMergeQuotesType;
        private ButtonBarItem barBtnTop;
        private ButtonBarItem barBtnResoreDefLayout;
        private ButtonBarItem barBtnShowPlaceOrder;
        private ButtonBarItem barBtnShowKline;
        private ButtonBarItem barBtnShowTimeSale;
        private ButtonBarItem barBtnUp;
        private ButtonBarItem barBtnDown;
        private ButtonBarItem barBtnExportCSVFile;
        private ButtonBarItem barBtnZoomWindow;
        private DropDownBarItem barBtnGroupID;
        private ButtonBarItem barBtnDatePeriod;
        private ButtonBarItem barBtnAddToBatchOrder;
        private LabelBarItem barItemProgress;
        private ButtonBarItem barButtonMax;
        private ButtonBarItem barBtnExLeft;
        private QuotesViewModel viewModel;

        public bool InGroupModule;

        private bool isSubscribe;
        private bool isRefreshData;
        private bool isTopRowChanged;
        private int fitColumnsTimes;
        private bool isPressKey;
        private bool isSorting;
        /// <summary>
        /// Quote table; used for focus, the top-row index when relocating, and the horizontal
        /// scrollbar area that hosts panelBottom.
        /// </summary>
        private TableControl mainView;
        private IList<TickDeepLevelModel> dataSource;
        private bool isLoaded;
        private double lastTime;
        private int autoSortTimes;
        private int threeTimes;
        private TBPlus.Modules.Interfaces.TradeUnit.QuoteMarkSymbolInfo markSymbolInfo = new TBPlus.Modules.Interfaces.TradeUnit.QuoteMarkSymbolInfo();
        private DepthMarketDataHelper depthMarketDataHelper;
        private bool getDataForSort;
        private List<NativeCodeID> visibleCodeList;
        private List<NativeCodeID> othersCodeList;
        private string csvFileName;
        private IContainer components;
        private ToolStrip tsThirdBlocks;
        private ImageList imageList1;
        /// <summary>
        /// Bottom button panel, placed inside the table's horizontal scrollbar area by
        /// InitToolBarOnLoad.
        /// </summary>
        private Panel panelBottom;
        private Button buttonDropDownR;
        private Button buttonLeft;
        private Button buttonRight;
        private ToolTipController toolTipController;
        private Button buttonDropDownL;
        private Panel panelMain;
        /// <summary>
        /// Hosts the level-one tab strip; hidden when that strip has one tab or none, or by
        /// HideTabStripL1.
        /// </summary>
        private Panel panelBlock1;
        private Panel panelBlock2;
        private Panel panelTable;
        /// <summary>
        /// Its Visible flag alone defines IsShowQuote, so every view switch must toggle it.
        /// </summary>
        private Panel panelQuote;
        private double cacheHistorySnapshotProgress;
        private TableColumn mouseClickColumn;
        private HitTestInfo dgQuoteHitInfo;
        private BriviVik.Common.Interface.IModuleService moduleService_;
        private bool m_isCancelReportCrate;
        private int m_runningReportCount;
        private ToolStripMenuItem subItemMarkSort;
        private ToolStripMenuItem bbiClearMarkSort;
        private Dictionary<ECodeMarkID, ToolStripMenuItem> markMenuItmes;
        private QuoteThirdBlocks quoteThirdBlocks;
        private Popup categoryItemsPopup;
        private System.Windows.Forms.Timer timerThirdBlocks;
        private bool isMoveLeft;

        #endregion 业务对象

        #region 初始化

        /// <summary>
        /// Esc is handled in priority order. In quote view it restores the default sort. Otherwise,
        /// a maximized K-line or time-sharing chart is restored first. Only when neither applies
        /// and the event is still unhandled does the control go back to the quote view.
        /// </summary>
        private void HandleEscKey(KeyEventArgs e)
        {
            if (IsShowQuote)
            {
                ViewModel?.RestoreDefSortClickCmd.Execute(null);
                return;
            }
            // Past the quote-view branch the chart is the visible view, and IsKLineChart picks
            // which of its two chart instances is checked for the maximized state.
            if (chartUC.IsKLineChart && chartUC.KLineChartInstance.IsMaximize)
            {
                chartUC.KLineChartInstance.MaximizeOrRestore();
                return;
            }
            if (!chartUC.IsKLineChart && chartUC.TimeSharingChartInstance.IsMaximize)
            {
                chartUC.TimeSharingChartInstance.MaximizeOrRestore();
                return;
            }
            if (e.Handled)
            {
                return;
            }
            // If the chart has moved to a different code than the table's selection, the table is
            // relocated to the chart's code, keeping its current top row index, before the quote
            // panel is shown again.
            var currCodeID = ViewModel.SelectedCodeID;
            if (!currCodeID.Equals(chartUC.CurCodeID))
            {
                LocateToCode(chartUC.CurCodeID, mainView.TopRowIndex);
            }
            ShowQuotesView();
        }

        /// <summary>
        /// In quote view the key opens the embedded K-line chart for the focused row. In chart view
        /// the same key event is passed to the chart's own key handler.
        /// </summary>
        private void SwitchUI(KeyEventArgs e)
        {
            if (IsShowQuote)
            {
                ShowChartUC(true);
            }
            else
            {
                chartUC.SuperChart_KeyDown(chartUC, e);
            }
        }

        #endregion 初始化

        #region 公共接口方法/属性

        public bool IsShowQuote => panelQuote.Visible;

        /// <summary>
        /// Chooses cell colours by the column's field name for the row at e.ListSourceIndex. A row
        /// without a tick entity returns before e.Handled is set, so the grid's own styling stays.
        /// Every other row ends with e.Handled set to true.
        /// </summary>
        private void SetCellStyle(RowCellStyleEventArgs e) {
            void SetColumnForeColor(IComparable colValue) {
                e.Appearance.ForeColor = CommonHelper.DataToColor(Convert.ToDouble(colValue), false);
            }

            // Price columns get a fore colour from the tick with isByPreClosePrice true, and a
            // background from TickToBgColor for the same value.
            void SetColumnColor(TickDeepLevelEntity tde, double colValue) {
                e.Appearance.ForeColor = CommonHelper.TickToColor(colValue, tde, isFluctuationC: false, isSpread: false, isByPreClosePrice: true);
                e.Appearance.BackColor = CommonHelper.TickToBgColor(colValue, tde);
            }

            void SetColumnPositionBackColor() {
                e.Appearance.BackColor = ThemeColors.ColorDefaultfPositionBg;
            }

            // Spread columns take their background from the last price, not from their own value.
            // When that background is not transparent, the text uses the BackgroundPrice colour.
            // Otherwise the text is coloured by DataToColor of the spread value itself.
            void SetColumnColorByLastPrice(TickDeepLevelEntity tde, double colValue) {
                e.Appearance.BackColor = CommonHelper.TickToBgColor(tde.Last, tde);
                if (e.Appearance.BackColor != Color.Transparent) {
                    e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.BackgroundPrice);
                } else {
                    e.Appearance.ForeColor = CommonHelper.DataToColor(colValue, isFluctuationC: false);
                }
            }

            void SetTextWhite() {
                e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.Text01);
            }

            var row = GetRow(e.ListSourceIndex);
            var tde = row?.TickEntity;
            if (tde == null) {
                return;
            }

            // The comparisons below are exact, case-sensitive string matches checked in order, and
            // the first match wins.
            string fieldName = ((CustomRowCellEventArgs)e).Column.FieldName;
            if (fieldName == "TickEntity.Last") {
                e.Appearance.ForeColor = CommonHelper.TickToColor(tde.Last, tde);
            } else if (fieldName == "TickEntity.CustomField1") {
                e.Appearance.ForeColor = CommonHelper.CustomFieldForeColor(row.CustomFieldFlag1, false);
            } else if (fieldName == "TickEntity.CustomField2") {
                e.Appearance.ForeColor = CommonHelper.CustomFieldForeColor(row.CustomFieldFlag2, false);
            } else if (fieldName == "TickEntity.CustomField3") {
                e.Appearance.ForeColor = CommonHelper.CustomFieldForeColor(row.CustomFieldFlag3, false);
            } else if (fieldName == "TickEntity.FluctuationC") {
                SetColumnForeColor(tde.FluctuationC);
            } else if (fieldName == "TickEntity.Fluctuation") {
                SetColumnForeColor(tde.Fluctuation);
            } else if (fieldName == "TickEntity.FluctuationCSpread") {
                SetColumnColorByLastPrice(tde, tde.FluctuationC);
            } else if (fieldName == "TickEntity.FluctuationSpread") {
                SetColumnColorByLastPrice(tde, tde.Fluctuation);
            } else if (fieldName == "TickEntity.OpenIntChgRange") {
                SetColumnForeColor(tde.OpenIntChgRange);
            } else if (fieldName == "TickEntity.Bid0") {
                SetColumnColor(tde, tde.Bid0);
            } else if (fieldName == "TickEntity.Ask0") {
                SetColumnColor(tde, tde.Ask0);
            } else if (fieldName == "TickEntity.AvgPrice") {
                SetColumnColor(tde, tde.AvgPrice);
            } else if (fieldName == "TickEntity.High") {
                SetColumnColor(tde, tde.High);
            } else if (fieldName == "TickEntity.Low") {
                SetColumnColor(tde, tde.Low);
            } else if (fieldName == "TickEntity.NetLeverSort") {
                // The NetLeverSort column is coloured by tde.NetLever, not by a sort field, and
                // shares the position background.
                SetColumnForeColor(tde.NetLever);
                SetColumnPositionBackColor();
            } else if (fieldName == "TickEntity.NetPosition") {
                SetColumnForeColor(tde.NetPosition);
                SetColumnPositionBackColor();
            } else if (fieldName == "TickEntity.TodayProfit") {
                SetColumnForeColor(tde.TodayProfit);
                SetColumnPositionBackColor();
            } else if (fieldName == "TickEntity.PreClosePrice" || fieldName == "TickEntity.PreSettlePrice") {
                SetTextWhite();
            } else if (fieldName == "TickEntity.NetMarketValue") {
                SetColumnPositionBackColor();
            } else if (fieldName == AllHeaderItemConstant.gcTargetPrice.FieldName || fieldName == AllHeaderItemConstant.gcTargetFluctuationCSpread.FieldName) {
                // Option target columns are coloured by the underlying tick's FluctuationCSpread.
                // When no underlying tick is found, the colour is left as the grid supplied it,
                // but the event is still marked handled.
                var targetTde = OptionHelper.GetOptionTargetTick(tde);
                if (targetTde != null) {
                    SetColumnForeColor(targetTde.FluctuationCSpread);
                }
            } else if (fieldName == AllHeaderItemConstant.gcOptionCallPut.FieldName) {
                // Call/put is turned into a number so the value colouring can be reused: a call
                // gives 1, a put gives -1, and anything else gives 0, including a tick without
                // option properties.
                double colValue = 0;
                if (tde.GetContractProperty()?.NativeCodeProperty?.optionProperty != null) {
                    if (tde.GetContractProperty().NativeCodeProperty.optionProperty.opType == tbnative.NativeOptionType.callOption) {
                        colValue = 1;
                    } else if (tde.GetContractProperty().NativeCodeProperty.optionProperty.opType == tbnative.NativeOptionType.putOption) {
                        colValue = -1;
                    }
                }
                SetColumnForeColor(colValue);
            } else if (fieldName.StartsWith("Mark")) {
                e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.Text02);
            } else if (fieldName.StartsWith("Remark")) {
                e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.Text01);
            } else if (fieldName == "SortIndex") {
                // Cleared ticks show their sort index in the canceled text colour.
                e.Appearance.ForeColor = ThemeColors.GetElementColor(tde.Cleared ? EElementColor.TextCanceled : EElementColor.TextBase);
            } else {
                e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.TextBase);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Extra drawing is skipped entirely when IsCleared is set. Otherwise the Last column gets
        /// a price-changed border, the symbol-name column gets a main-contract mark, and every
        /// column gets the row flag line.
        /// </summary>
        private void CustomDrawCell(TickDeepLevelEntity tde, RowCellStyleEventArgs e) {
            if (IsCleared) {
                return;
            }
            switch (((CustomRowCellEventArgs)e).Column.FieldName) {
                case "TickEntity.Last":
                    DrawPriceChangedBorder(tde, (CustomDrawCellEventArgs)e);
                    break;
                case "TickEntity.StrSymbolName":
                    DrawMainContractMark(tde, (CustomDrawCellEventArgs)e);
                    break;
            }

            DrawRowFlagLine((CustomDrawCellEventArgs)e);
        }

        public bool ShowRightToolBar
        {
            get { return menuToolBar.RightItems.Visible; }
            set { menuToolBar.RightItems.Visible = value; }
        }

        public bool ShowExpandLeftButton
        {
            get { return barBtnExLeft.Visible; }
            // Turning the button on also turns the right toolbar on. Turning it off leaves
            // ShowRightToolBar as it was.
            set
            {
                if (value)
                {
                    ShowRightToolBar = value;
                }
                barBtnExLeft.Visible = value;
            }
        }

        /// <summary>
        /// Both public entry points open a separate chart form that is not maximized, rather than
        /// the embedded chart.
        /// </summary>
        public void ShowKLineChart()
        {
            ShowKLineChart(true, false);
        }

        public void ShowTimeSharingChart()
        {
            ShowKLineChart(false, false);
        }

        /// <summary>
        /// Does nothing before the view model exists or when no row is focused. Otherwise it builds
        /// a new chart for the focused row's code and shows it through FormHelper, parented to this
        /// control's form.
        /// </summary>
        private void ShowKLineChart(bool isKline, bool isMaximized)
        {
            var row = FocusedTick;
            if (ViewModel == null || row == null)
            {
                return;//未初始化
            }

            var chart = CreateChartUC(isKline, row.TickEntity.CodeID);

            FormHelper.ShowForm(chart.ModuleItemInfo, chart, Form, false, false, true, true, false, isMaximized, false);
        }

        /// <summary>
        /// Switches between views: from quote view it shows the chart for the focused row, and from
        /// chart view it goes back to the quotes. InitChartUC runs before the view check, so
        /// chartUC is replaced on both paths.
        /// </summary>
        private void ShowChartUC(bool isKline)
        {
            var row = this.FocusedTick;
            if (this.ViewModel == null || row == null)
            {
                return;//未初始化
            }

            this.InitChartUC(isKline, row.TickEntity.CodeID);

            if (IsShowQuote)
            {
                this.panelQuote.Visible = false;

                // A chart that is not yet a child is added between SuspendLayout and
                // ResumeLayout(false), so layout runs once, through PerformLayout, after the add.
                // A chart already in Controls is just made visible.
                if (this.Contains(this.chartUC))
                {
                    this.chartUC.Visible = true;
                }
                else
                {
                    SuspendLayout();
                    Controls.Add(chartUC);
                    ResumeLayout(false);
                    PerformLayout();
                }

                // Focus moves to the chart so that later keys reach it and not the hidden table.
                chartUC.Focus();
            }
            else
            {
                ShowQuotesView();
            }
        }

        /// <summary>
        /// Hides the chart if one exists, shows the quote panel, refreshes the third-level block
        /// UI, and returns focus to the table.
        /// </summary>
        private void ShowQuotesView()
        {
            if (chartUC != null)
            {
                chartUC.Visible = false;
            }
            panelQuote.Visible = true;
            RefreshThirdUI();
            mainView.Focus();
        }

        /// <summary>
        /// Releases the current chart, if any, and builds a new one for codeID, so no chart state
        /// carries over from one switch to the next.
        /// </summary>
        private void InitChartUC(bool isKline, NativeCodeID codeID)
        {
            chartUC?.ManualRelease();
            chartUC = null;

            if (chartUC == null)
            {
                this.chartUC = CreateChartUC(isKline, codeID);
            }
            else
            {
                var itemMap = GetKChartRelationItem(codeID);
                chartUC.ChangeCodeAndRelationItem(codeID, itemMap);
                chartUC.QuotesType = this.ViewModel.QuotesType;
            }
        }

        /// <summary>
        /// Builds a chart for codeID with the template from GetKChartRelationItem, this control's
        /// workspace name with workspace settings on, and the view model's quotes type. It also
        /// gives the chart the view model's tick list.
        /// </summary>
        private SuperChart CreateChartUC(bool isKline, NativeCodeID codeID) {
            var itemMap = GetKChartRelationItem(codeID);
            var chartUC = new SuperChart(isKline, codeID, itemMap) {
                WorkspaceName = WorkspaceName,
                IsUseWsSettings = true,
                QuotesType = ViewModel.QuotesType,
                IsQuote = true
            };
            chartUC.SetQuotesList(ViewModel.TickDeepLevelList);
            chartUC.SetIsGlobalGanged(true);
            chartUC.ViewModel.CancelAllGroupCmd.Execute(null);//只跟当前品种同步
            return chartUC;
        }

        /// <summary>
        /// Looks up the chart template in two stages. First it uses the board mapping of the
        /// third-level quotes type, or of the main type when there is no third-level one. If that
        /// gives no non-empty template id, it uses the relation for the code's category, exchange
        /// and classify id. It returns null when neither has a template.
        /// </summary>
        private KChartRelationItem GetKChartRelationItem(NativeCodeID codeID)
        {
            KChartRelationItem itemMap = null;

            var currentQuotesType = ViewModel.ThirdQuotesType ?? ViewModel.QuotesType;
            if (currentQuotesType != null)//左侧板块优先
            {
                MapRelationItem mapItem = SystemBoardMapService.Instance.SafeGetRelation(currentQuotesType, ESearchMapWithTemplateType.KChart);
                if (mapItem != null && mapItem.KChartTemplateId != Guid.Empty)
                {
                    // Only the template id is copied from the board mapping into a new relation
                    // item.
                    itemMap = new KChartRelationItem
                    {
                        KChartTemplateId = mapItem.KChartTemplateId
                    };
                }
            }

            if (itemMap == null)
            {
                var kchartRelationItem = KChartRelationService.Instance.SafeGetRelation(codeID.category, codeID.exch, GoodsPropertyService.Instance.GetCodeCategoryOrClassifyID(codeID), true);//获取Kchart与chart联动的关系map 用于切换合约界面时的 chart样式加载

                if (kchartRelationItem != null && kchartRelationItem.KChartTemplateId != Guid.Empty)
                {
                    itemMap = kchartRelationItem;
                }
            }

            return itemMap;
        }

        /// <summary>
        /// Lazily resolves the owner: either the outermost control itself, or the Quotes of an
        /// outermost QuotesGroup. A found owner is cached. A null result is not cached, so the
        /// lookup runs again on the next access.
        /// </summary>
        public Group.Quotes Quotes
        {
            get
            {
                if (this.quotes != null)
                {
                    return this.quotes;
                }

                this.quotes = this.OutermostBaseUC as Quote.View.Group.Quotes;

                if (this.quotes == null)
                {
                    if (this.OutermostBaseUC is QuotesGroup group)
                    {
                        this.quotes = group.Quotes;
                    }
                }

                return this.quotes;
            }
        }

        /// <summary>
        /// Sets the owner directly and skips the lookup; passing null makes the next Quotes access
        /// resolve it again.
        /// </summary>
        public void SetQuotes(Group.Quotes quotes)
        {
            this.quotes = quotes;
        }

        public QuoteScene QuoteScene
        {
            get => this.quoteScene;
            set
            {
                // The scene is stored before it is forwarded, so SetSceneUI below reads the new
                // value. Forwarding is skipped while there is no view model.
                this.quoteScene = value;

                if (this.ViewModel != null)
                {
                    this.ViewModel.QuoteScene = value;
                }

                this.SetSceneUI();
            }
        }

        #endregion 公共接口方法/属性

        #region ToolBar界面

        #region 最大化窗口初始化时，将浮动菜单缩小

        /// <summary>
        /// The table's horizontal scrollbar panel is fixed at a DPI-aware height of 24 and hosts
        /// panelBottom, so the bottom buttons share the scrollbar row. The right toolbar is shown
        /// only when the control is in a page.
        /// </summary>
        private void InitToolBarOnLoad()
        {
            mainView.HorizontalScrollBarPanel.Height = TBUtils.Common.Win32Helper.GetDpiAwareY(24);
            mainView.HorizontalScrollBarPanel.FixBarPanelHeight = TBUtils.Common.Win32Helper.GetDpiAwareY(24);
            mainView.HorizontalScrollBarPanel.SetContent(panelBottom);
            ShowRightToolBar = InPage;
            SetBarButtonMax();
        }

        /// <summary>
        /// Skips when the button was not created. Otherwise the hint and icon name the action a
        /// click would take: restore when maximized, maximize otherwise.
        /// </summary>
        private void SetBarButtonMax()
        {
            if (this.barButtonMax == null)
            {
                return;
            }
            barButtonMax.Hint = IsMaximize ? "还原" : "最大化";
            barButtonMax.Image = IsMaximize ? BriviVik.Common.Resources.restore_16 : BriviVik.Common.Resources.maximize_16;
        }

        #endregion 最大化窗口初始化时，将浮动菜单缩小

        /// <summary>
        /// Only the two index scenes change anything here; both hide custom quotes, field settings,
        /// merge and zoom. Nothing is made visible again for other scenes.
        /// </summary>
        private void SetSceneUI()
        {
            if (quoteScene == QuoteScene.IndexGroup || quoteScene == QuoteScene.IndexMember)
            {
                //指数相关调整菜单相关按钮不可见
                barBtnCustomQuotes.Visible = false;
                barBtnCustomFieldSettings.Visible = false;
                barBtnMergeQuotesType.Visible = false;
                barBtnZoomWindow.Visible = false;

                // Index groups also hide order placing and batch order, while index members hide
                // the font and colour menu instead.
                if (quoteScene == QuoteScene.IndexGroup)
                {
                    barBtnShowPlaceOrder.Visible = false;
                    barBtnAddToBatchOrder.Visible = false;
                }
                else if (quoteScene == QuoteScene.IndexMember)
                {
                    barBtnFontColor.Visible = false;
                }
            }
        }

        #endregion ToolBar界面

        #region 【板块导航条】事件

        /// <summary>
        /// 当前面板的TabStrip控件（合约品种TabStrip)
        /// </summary>
        public TabStrip TabStripL1
        {
            get { return this.tabStripL1; }
        }

        /// <summary>
        /// 当前TabStrip控件（板块TabStrip)
        /// </summary>
        public TabStrip TabStripL2
        {
            get { return this.tabStripL2; }
        }

        /// <summary>
        /// Each call creates new strips, hooks their selection events, and adds them to the two
        /// block panels.
        /// </summary>
        public void InitTabStrip()
        {
            InitTabStripLevel1();
            InitTabStripLevel2();
        }

        private void InitTabStripLevel1()
        {
            this.tabStripL1 = GetInitedTabStrip(true);
            this.tabStripL1.SelectedIndexChanged += new EventHandler(TabStripL1_SelectedIndexChanged);
            this.panelBlock1.Controls.Add(this.tabStripL1);
        }

        private void InitTabStripLevel2()
        {
            this.tabStripL2 = GetInitedTabStrip(false);
            this.tabStripL2.SelectedIndexChanged += new EventHandler(TabStripL2_SelectedIndexChanged);
            this.panelBlock2.Controls.Add(this.tabStripL2);
        }

        private TabStrip GetInitedTabStrip(bool isVertical)
        {
            TabStrip tabStrip = new TabStrip();
            // Level one uses the VS style at 10 pt and level two the rectangle style at 9 pt.
            tabStrip.TabStyle = isVertical ? TabStripStyle.VS : TabStripStyle.Rectangle;
            tabStrip.Font = new System.Drawing.Font(TBUtils.Common.NormalCommon.AppFontFamily, isVertical ? 10f : 9f, FontStyle.Regular, GraphicsUnit.Point);
            return tabStrip;
        }

        public void HideTabStripL1()
        {
            this.panelBlock1.Visible = false;
        }

        private void TabStripL1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The level-one panel is shown only when its strip has more than one tab; the event is
            // then forwarded to the owner, if there is one.
            ShowOrHideTabStrip();
            this.Quotes?.TabStripL1_SelectedIndexChanged(sender, e);

            void ShowOrHideTabStrip()
            {
                this.panelBlock1.Visible = this.tabStripL1.TabItems.Count > 1;
            }
        }

        /// <summary>
        /// The third-level type's parent selects the level-two tab, and its grandparent selects the
        /// level-one tab. Null links pass a null tag through the ?. chain.
        /// </summary>
        private void SelectTabStrip(QuotesType thirdQuoteType)
        {
            this.tabStripL1?.SelectTabByTag(thirdQuoteType?.ParentID?.ParentID);
            this.tabStripL2?.SelectTabByTag(thirdQuoteType?.ParentID);
        }

        public void SelectQuotesType(QuotesType thirdQuoteType, NativeCodeID codeID)
        {
            // Unlike SelectTabStrip, this needs a non-null thirdQuoteType because its Title is
            // read. The code id is stored as the view model's InitCodeID after the selection.
            SelectTabStrip(thirdQuoteType);
            SelectTypeItem(thirdQuoteType.Title, true);
            ViewModel.InitCodeID = codeID;
        }

        private void TabStripL2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Before the owner handles the change, the level-two panel visibility is updated and
            // the third-block popup's CorrectWidth is reset to 0.
            ShowOrHideTabStrip();
            ResetThirdBlocksPopupSize();
            this.Quotes?.TabStripL2_SelectedIndexChanged(sender, e);

            void ShowOrHideTabStrip()
            {
                this.panelBlock2.Visible = this.tabStripL2.TabItems.Count > 1;
            }

            void ResetThirdBlocksPopupSize()
            {
                QuoteThirdBlocks.CorrectWidth = 0;
            }
        }

        #endregion 【板块导航条】事件

        #region 恢复默认设置

        public void RestoreGridControlColumns()
        {
            // Reapplies the current header template to the grid, then shows the third block pane
            // unless the view model holds an index quote.
            SetCurrHeaderTemplate();
            RestoreGridControlByTemplate();
            ShowBlock3Pane(!ViewModel.IsIndexQuote);
        }

        #endregion 恢复默认设置

        #region 最大化/还原

        /// <summary>
        /// isFull is ignored. When the zoom form is a BaseForm, it is set so that pressing Esc does
        /// not close it.
        /// </summary>
        public override void ZoomWindow(bool isFull = false) {
            if (ShowZoomForm() is BaseForm form) {
                form.PressEscKeyToClose = false;
            }
        }

        /// <summary>
        /// Collects the outermost control when asked and present, then this control, then, when a
        /// chart exists, the chart plus whichever instance is active, K-line or time-sharing.
        /// </summary>
        private List<Control> GetSubModules(bool containsParent = true)
        {
            List<Control> modules = new List<Control>();
            if (containsParent && OutermostBaseUC != null)
            {
                modules.Add(OutermostBaseUC);
            }
            modules.Add(this);
            if (chartUC != null)
            {
                modules.Add(chartUC);
                if (chartUC.IsKLineChart)
                {
                    modules.Add(chartUC.KLineChartInstance);
                }
                else
                {
                    modules.Add(chartUC.TimeSharingChartInstance);
                }
            }
            return modules;
        }

        /// <summary>
        /// 报价UC的最大化逻辑
        /// </summary>
        private void MaxOrRestore()
        {
            // An owner that supplies MaximizeAction gets called with the opposite of its current
            // state. Otherwise the outermost control is maximized or restored directly.
            if (Quotes?.MaximizeAction != null)
            {
                Quotes?.MaximizeAction?.Invoke(!Quotes.IsMaximize);
            }
            else
            {
                MaximizeOrRestore(this.OutermostBaseUC);
            }
        }
        #endregion 最大化/还原

        #region 脱出

        public void GetWorkspaceSetting(string workspaceName)
        {
            // Stores the chart's workspace settings XML in its module info; without a chart
            // nothing is stored.
            if (chartUC != null)
            {
                chartUC.ModuleItemInfo.SettingsXml = chartUC.GetWorkspaceSetting(workspaceName);
            }
        }
        #endregion 脱出
    }
}
