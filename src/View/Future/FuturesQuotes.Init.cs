/*
 * Builds and wires up the futures quote grid: the constructor creates the view model, sets up
 * toolbar icons and helpers, and registers for settings messages, and the first OnLoad attaches
 * grid, menu and service events, loads the workspace layout, binds the data source and starts the
 * refresh timers. Grid columns come either from a header template, with a default template as
 * fallback, or from a saved layout XML file whose name is built from the workspace and the current
 * category. The font menu items are rebuilt on demand from the view model's current font state.
 * Cleanup reverses the subscriptions, timers and disposable drawing objects on the UI thread and
 * releases the view model.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Mvvm;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.ComponentModel.Composition;

using TBControls;
using TBControls.Common;

using TB.TradeChart;
using TB.FSScriptEngine;

using BriviVik.Base;
using BriviVik.Common;
using BriviVik.Modules.Common.Interfaces;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Common.Interface;
using BriviVik.Common.Quote;
using BriviVik.Common.Search;
using BriviVik.Common.Win32Api;
using BriviVik.Modules.Common.Data;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.KChart;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Private.Security;

using DalnoTia.Modules.EasyOption.ViewModel;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.View.FFTransaction.View;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.View.TimeSales;
using DalnoTia.Modules.Quote.ViewModel.Future;

using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.BandedGrid;
using DalnoTia.Modules.Quote.Resx;
using DalnoTia.Modules.Quote.View.Warrant;

using BriviVik.Modules.Interfaces;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 期货行情
    /// </summary>
    public partial class FuturesQuotes : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        #region Internal OR Private Member

        #region 字段

        /// <summary>
        /// Drawing objects shared by this control's drawing code; both are disposed in Cleanup, so
        /// they must not be used after it runs.
        /// </summary>
        private Pen pen = new Pen(Color.Black);
        private SolidBrush brush = new SolidBrush(Color.Black);

        //位置相关字段
        private readonly string[] postionFieldNames = { "TickEntity.NetMarketValue", "TickEntity.NetLeverSort", "TickEntity.NetPosition", "TickEntity.TodayProfit" };

        /// <summary>
        /// Fallback template used by RestoreGridControlByTemplate when CurrHeaderTemplate is null
        /// or building from it throws.
        /// </summary>
        private BriviVik.Modules.Common.Model.HeaderTemplateModel DefaultHeaderTemplate = new BriviVik.Modules.Common.Model.HeaderTemplateModel();

        private int colFormulaIndex = -1;

        private bool isBestFitColumns = true;

        private bool bFirstQuote = true;

        /// <summary>
        /// Ticks every 500 ms on the UI thread; TimerTick_Tick is attached and the timer started in
        /// OnLoad, and Cleanup stops it.
        /// </summary>
        private System.Windows.Forms.Timer timerTick = new System.Windows.Forms.Timer() { Interval = 500 };

        private bool isUpdateSort = true;

        /// <summary>
        /// 前置的行情列
        /// </summary>
        string[] FixedCols = { "SortIndex", "TickEntity.Code", "TickEntity.StrSymbolName" };


        #endregion

        #region 属性

        /// <summary>
        /// ViewModel
        /// </summary>
        public FuturesQuotesViewModel ViewModel
        {
            get { return viewModel; }
            // Also assigns base.ViewModel, so the base control always holds the same instance;
            // setting null in Cleanup clears both.
            private set
            {
                viewModel = value;
                base.ViewModel = viewModel;
            }
        }

        /// <summary>
        /// 三级分类文件夹控件
        /// </summary>
        private QuoteThirdBlocks QuoteThirdBlocks
        {
            // Created on first access, and SelectedItemChanged is attached only at that moment, so
            // the handler is attached once per instance.
            get
            {
                if (quoteThirdBlocks == null)
                {
                    quoteThirdBlocks = new QuoteThirdBlocks();
                    quoteThirdBlocks.SelectedItemChanged += QuoteThirdBlocks_SelectedItemChanged;
                }
                return quoteThirdBlocks;
            }
        }

        /// <summary>
        /// Lazily wraps QuoteThirdBlocks, so the first access to the popup also creates the blocks
        /// control and attaches its handler.
        /// </summary>
        private Popup CategoryItemsPopup => categoryItemsPopup ?? (categoryItemsPopup = new Popup(QuoteThirdBlocks));
        public BriviVik.Modules.Common.Model.HeaderTemplateModel CurrHeaderTemplate { get; private set; }

        #endregion 属性

        #endregion Internal OR Private Member

        public bool WorkspaceIsChanged { get; set; }
        public bool DisableFilterQuotesTypes { get; set; }
        private int rowFlagHandle = -1;
        #region 构造函数
        /// <summary>
        /// 期货行情构造函数
        /// </summary>
        /// <param name="quotesType">行情类型信息</param>
        public FuturesQuotes(QuotesType quotesType)
        {

            // Order matters: designer controls must exist before Init touches them, and the view
            // model must exist before Init reads IsIndexQuote and passes it to InitGroupIDControl.
            InitializeComponent();//期货行情构造函数
            this.ViewModel = new FuturesQuotesViewModel(this, quotesType);
            Init();
            InitData(quotesType);

        }

        public override void Cleanup()
        {
            // Cleanup may be called from a worker thread; Invoke reruns it synchronously on the UI
            // thread and this call returns, so the teardown below only runs on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new Action(() => {
                    this.Cleanup();
                }));
                return;
            }
            // Once IsCleared reports true, further calls return here and nothing is disposed or
            // unregistered twice.
            if (this.IsCleared) return;

            base.Cleanup();
            depthMarketDataHelper.Dispose();
            RefreshWorker?.Dispose();
            pen.Dispose();
            brush.Dispose();
            timerTick.Stop();
            timerTick.Enabled = false;
            // Detached unconditionally, although OnLoad attaches it only for custom non-index
            // quotes; removing a handler that was never added leaves the event unchanged.
            SysGlobals.RefreshBaseDataTimer.Tick -= RefreshBaseDataTimer_Tick;
            Messenger.Default.Unregister<string>(this, TBUtils.Common.MessageIDs.RefreshSysSettings);
            TBPlus.Services.FinanceInfoService.Instance.BasicDataChanged -= Instance_BasicDataChanged;
            // Both service events share Instance_BasicDataChanged, matching the two subscriptions
            // made in AttachEvent.
            TBPlus.Services.QuoteStrategyDataService.Instance.IndexDataChanged-= Instance_BasicDataChanged;
            UnSubscribeVisibleCodes();
            ClientHelper.CleanupGangedGroupUC(barBtnGroupID);
            if (this.ViewModel != null)
            {
                this.ViewModel.Cleanup();
                this.ViewModel = null;
            }
        }
        #endregion

        #region  事件处理

        #region 页面事件 OnLoad
        protected override void OnLoad(EventArgs e)
        {
            // 字体设置还原
            this.RestoreFontSetting();
            // Font settings are restored before this check, so they are reapplied even when a
            // repeated load returns here without running the rest, including base.OnLoad.
            if (SysGlobals.GetControlLoadedFlag(this))
            {
                return;
            }

            base.OnLoad(e);
            // Without the privilege the method returns before any events, layout or data binding
            // are set up, leaving the grid unbound.
            if (!this.CheckPrivilege())
            {
                return;
            }

            
            InitWfComponent();

            

            //事件处理
            AttachEvent();


            //载入工作区自定义的布局
            LoadWorkspaceSetting(this.ModuleItemInfo.SettingsXml);
            // Created after the workspace settings are loaded and keyed by WorkspaceName; Cleanup
            // disposes it.
            RefreshWorker = new DalnoTia.Modules.Quote.ViewModel.SubItems.IndexAutoRefreshWorker(this.WorkspaceName);
            // Saved columns are restored only for a standalone control whose workspace has not
            // already supplied a layout.
            if ((!WorkspaceIsLoaded) && !InGroupModule)
            {
                RestoreGridControlColumns();
            }
            mainView.Focus();
            // Sort events are paused while the data source is bound and the category menu is
            // loaded, and resumed by ListenSortEvents near the end of this method, so binding does
            // not trigger sort handling.
            StopListenSortEvents();
            //对绑定列表进行排序
            devDgQuote.DataSource = dataSource;
            if (ViewModel != null)
            {
                LoadTypeMenuItem(ViewModel.SortedCategoryItemList.ToList());
            }

            timerTick.Tick += TimerTick_Tick;
            timerTick.Start();
            // The base-data refresh timer is only joined for custom quotes that are not custom
            // index quotes.
            if (ViewModel.IsCustomQuote && ! ViewModel.IsCustomIndexQuote)
            {
                SysGlobals.RefreshBaseDataTimer.Tick += RefreshBaseDataTimer_Tick;
            }
            this.ListenSortEvents();
            InitToolBarOnLoad();
        }

        #endregion

        #region 页面事件 控件初始化

        private void Init()
        {
            // Local helper that creates the depth snapshot helper and routes its progress to
            // OnSnapshotProgress; Cleanup disposes that helper.
            void InitSnapshotHelper()
            {
                depthMarketDataHelper = new BriviVik.Common.Quote.DepthMarketDataHelper();
                depthMarketDataHelper.ProgressChanged = OnSnapshotProgress;
            }

            base.UseFormKeyEvent = true;
            InitSnapshotHelper();
            tsTypeItem.Renderer = new ToolStripRender();
            // The type strip's overflow button is disabled; the left and right buttons, whose
            // tooltips describe hold-to-scroll, are given press and release handlers in
            // AttachEvent.
            tsTypeItem.OverflowButton.Enabled = false;

            //设置Bar的ICON
            barBtnCustomQuotes.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_custom_quotes_16;
            barBtnCustomFieldSettings.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_custom_fieldsetting_16;

            barBtnFontColor.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_fontcolor_16;
            barBtnStockPicker.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_stockpicker_16;
            barBtnMergeQuotesType.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_merge_quotes_type_16;
            barBtnTop.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_top_16;
            barBtnSaveDefLayout.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_save_deflayout_16;
            ///恢复默认布局
            barBtnResoreDefLayout.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_restore_deflayout_16;
            barBtnShowCover.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_kuai_su_16;
            barBtnShowPlaceOrder.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_zuhe_16;
            barBtnAddToBatchOrder.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_batch_order_16;
            barBtnShowKline.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_kline_16;
            barBtnShowTimeSale.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_time_sale_16;
            barIcon.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_fq_16;
            barBtnExportCSVFile.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_export_csvfile_16;
            barBtnZoomWindow.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_zoom_window_16;
            barBtnGroupID.ImageOptions.Image = BriviVik.Common.Resources.nav_icon_group_16;
            // Progress Bar
            barItemProgress.ItemAppearance.SetFont(new Font(barItemProgress.Font, FontStyle.Bold));
            // UseForeColor must be true for the ForeColor on the next line to take effect in the
            // DevExpress appearance.
            barItemProgress.ItemAppearance.Normal.Options.UseForeColor = true;
            barItemProgress.ItemAppearance.Normal.ForeColor = Color.Black;

            // Mouse Over Tip
            toolTipController.SetToolTip(buttonLeft,"按住向左滚动");
            toolTipController.SetToolTip(buttonRight, "按住向右滚动");
            // 初始化组
            ClientHelper.InitGroupIDControl(this.barBtnGroupID, ViewModel);

            // 初始化合约列表
            gw();
            // A null view model counts as not an index quote, so the custom-quotes button stays
            // visible.
            if (this.ViewModel?.IsIndexQuote ?? false)
            {
                barBtnCustomQuotes.Visibility = BarItemVisibility.Never;
            }
            // Batch ordering is offered only when AppHelper.IsTBSmart is true.
            if (!AppHelper.IsTBSmart)
            {
                barBtnAddToBatchOrder.Visibility = BarItemVisibility.Never;
            }
        }
        #endregion

        #region 初始化字体设置菜单项
        /// <summary>
        /// 初始化字体设置菜单项
        /// </summary>
        private void LoadFontSizeList()
        {
            // Builds a nested menu: the font color submenu holds the font size submenu, opened
            // with a group separator, followed by the color settings button.
            BarSubItem bbiMenuFontColor = DevWfHelper.CreateBarSubMenuItem("字体颜色");
            popupMenu.ItemLinks.Add(bbiMenuFontColor, true);
            BarSubItem bbiMenuFontSize = DevWfHelper.CreateBarSubMenuItem("字体大小");
            bbiMenuFontColor.ItemLinks.Add(bbiMenuFontSize, true);


            BarButtonItem barBtnColor = DevWfHelper.CreateBarButtonMenuItem("颜色设置", null, null);
            bbiMenuFontColor.ItemLinks.Add(barBtnColor);
            barBtnColor.ItemClick += (o, e) =>
            {
                this.ShowColorFontSettings();
            };
            LoadFontSizeListCore(bbiMenuFontSize);
        }

        private void LoadFontSizeListCore(BarSubItem bbiMenuFontSize)
        {
            // The bold item starts checked from ViewModel.IsFontBold, and shows unchecked when
            // there is no view model.
            BarCheckItem bciFontBold = DevWfHelper.CreateBarCheckMenuItem("加粗", this.ViewModel != null && this.ViewModel.IsFontBold);
            bciFontBold.ItemClick += (o, e) =>
            {
                ChangeFontBold(bciFontBold.Checked);
            };
            bbiMenuFontSize.ItemLinks.Add(bciFontBold);
            // Enum.GetValues returns the TBFontSize members ordered by their underlying values, so
            // the menu lists sizes in that order.
            Array fontSizeTypes = System.Enum.GetValues(typeof(TBFontSize));
            bool bFistItem = true;
            foreach (TBFontSize fontSizeType in fontSizeTypes)
            {
                // The item whose value equals ViewModel.SelectedsizeType starts checked; the size
                // value passed here is what the click handler reads back from Tag.
                BarCheckItem bciFontSizeType = DevWfHelper.CreateBarCheckMenuItem(BriviVik.Common.CommonHelper.GetFontSizeText(fontSizeType), this.ViewModel != null && this.ViewModel.SelectedsizeType == fontSizeType, fontSizeType, 4);
                bciFontSizeType.ItemClick += (o, e) =>
                {
                    if (e.Item is BarCheckItem bciSender)
                    {
                        // BeginUpdate and EndUpdate batch the grid repaint while ChangeFontSize
                        // changes the font.
                        this.mainView.BeginUpdate();
                        ChangeFontSize((TBFontSize)bciSender.Tag);
                        this.mainView.EndUpdate();
                    }
                };
                // Only the first size item begins a new group, which puts a separator between the
                // bold item and the size list.
                bbiMenuFontSize.ItemLinks.Add(bciFontSizeType, bFistItem);
                bFistItem = false;
            }

        }
        #endregion
        #region 初始化主视图（mainView）数据和事件

        private void InitColVisible()
        {
            // Custom quotes get one further pass: if the position columns shown do not match
            // IsShowPositionSum, all four are switched to the setting, for example shown when the
            // setting is true and they are hidden.
            ExcludeColVisible();
            if (this.ViewModel.IsCustomQuote)
            {
                // 如果显示持仓情况 是以列显示，则使用SwitchColumnsVisible 覆盖相应的列显示情况
                if (GetIsShowPositionSumByColumn() != SysGlobals.GlSysSettings.SysQuoteSettings.IsShowPositionSum)
                {
                    bool sum = SysGlobals.GlSysSettings.SysQuoteSettings.IsShowPositionSum;
                    //刷新列
                    SwitchColumnsVisible(postionFieldNames, sum);
                }
            }
        }

        private void CreateColumnsByTemplate(HeaderTemplateModel templateModel)
        {
            // A null template or a null item list leaves the existing columns untouched.
            if (templateModel == null || templateModel.HeaderItems == null)
                return;

            //对列进行排序
            List<BriviVik.Modules.Common.Model.HeaderItemModel> sortedHeaderItems =
                (from it in templateModel.HeaderItems orderby it.Index ascending select it).ToList();
            // Columns get their visible index from their position after sorting, not from the raw
            // Index; for indexes 5, 2 and 9 the columns are created in the order 2, 5, 9 with
            // positions 0, 1 and 2.
            int iColumnCount = sortedHeaderItems.Count();

            GridColumn[] tmpColumns = new GridColumn[iColumnCount];
            for (int i = 0; i < iColumnCount; i++)
            {
                BriviVik.Modules.Common.Model.HeaderItemModel headerItem = sortedHeaderItems[i];
                if (headerItem.FieldName == "SortIndex")
                {
                    // The template item itself is changed, so the sort-index column always takes
                    // its header alignment from the shared constant rather than from the stored
                    // value.
                    headerItem.HeaderHAlign = AllHeaderItemConstant.gcSortIndex.HeaderHAlign;
                }
                var column = CreateGridColumn(headerItem.HeaderCaption, headerItem.FieldName, headerItem.HeaderName,
                    i, DevWfHelper.ConvertHAligment(headerItem.HeaderHAlign), DevWfHelper.ConvertFixedStyle(headerItem.FixedStyle),
                    headerItem.IsVisible, headerItem.MaxWidth, headerItem.Width, headerItem.AllowFilter);
                tmpColumns[i] = column;
            }
            // All existing columns are replaced in one step with the newly built set.
            mainView.Columns.Clear();
            mainView.Columns.AddRange(tmpColumns);
        }

        bool isFrontToBack = true;

        /// <summary>
        /// 事件处理方法
        /// </summary>
        private void AttachEvent()
        {
            // The handlers are attached on the calling UI thread, so they are in place
            // when OnLoad continues past this call.
            {
                #region Grid control 、Grid view事件
                //绑定行   
                mainView.RowCellStyle += MainView_RowCellStyle;
                mainView.CustomDrawRowIndicator += MainView_CustomDrawRowIndicator;
                //重绘单元格
                mainView.CustomDrawCell += MainView_CustomDrawCell;
                mainView.CustomColumnDisplayText += MainView_CustomColumnDisplayText;

                //当前页面显示的第一行发生变化时触发
                mainView.TopRowChanged += MainView_TopRowChanged;

                mainView.ColumnFilterChanged += MainView_ColumnFilterChanged;
                mainView.ColumnPositionChanged += MainView_ColumnPositionChanged;

                mainView.DataSourceChanged += MainView_DataSourceChanged;
                mainView.CustomColumnSort += MainView_CustomColumnSort;

                #region 绑定菜单事件


                mainView.PopupMenuShowing += MainView_PopupMenuShowing;

                #endregion

                devDgQuote.SizeChanged += DevDgQuote_SizeChanged;
                AttachMouseEvent();//关联鼠标事件


                tsTypeItem.SizeChanged += tsTypeItem_SizeChanged;


                #endregion

                #region 绑定菜单

                barBtnCustomQuotes.ItemClick += barBtnCustomQuotes_ItemClick;
                barBtnCustomFieldSettings.ItemClick += BarBtnCustomFieldSettings_ItemClick;
                // GetItemData fires each time the submenu is about to open; the links are cleared
                // first so the items are rebuilt with the current bold and size state instead of
                // being appended again.
                barBtnFontSize.GetItemData += (o, e) =>
                {
                    barBtnFontSize.ItemLinks.Clear();
                    LoadFontSizeListCore(barBtnFontSize);
                };
                barBtnColor.ItemClick += BarBtnColor_ItemClick;                 //字体颜色
                barBtnStockPicker.ItemClick += BarBtnStockPicker_ItemClick;
                barBtnMergeQuotesType.ItemClick += BarBtnMergeQuotesType_ItemClick;
                barBtnTop.ItemClick += BarBtnTop_ItemClick;                                 //置顶
                barBtnSaveDefLayout.ItemClick += barBtnSaveDefLayout_ItemClick;             //保存用户布局
                barBtnResoreDefLayout.ItemClick += barBtnResoreDefLayout_ItemClick;
                barBtnShowCover.ItemClick += barBtnShowCover_ItemClick;
                barBtnShowPlaceOrder.ItemClick += barBtnShowPlaceOrder_ItemClick;
                barBtnAddToBatchOrder.ItemClick += barBtnAddToBatchOrder_ItemClick;
                barBtnShowKline.ItemClick += barBtnShowKline_ItemClick;
                barBtnShowTimeSale.ItemClick += barBtnShowTimeSale_ItemClick;
                barBtnDatePeriod.ItemClick += MenuItemPeriodSetting_ItemClick;
                barBtnExportCSVFile.ItemClick += BarBtnExportCSVFile_ItemClick;   //导出表格
                barBtnZoomWindow.ItemClick += BarBtnZoomWindow_ItemClick;         //窗口最大化
                barButtonMax.ItemClick += BarButtonMax_ItemClick;   //窗口最大化
                this.barBtnExLeft.ItemClick += BarBtnExLeft_ItemClick;

                //向左按钮
                buttonLeft.MouseDown += ButtonLeft_MouseDown;
                buttonLeft.MouseUp += ButtonMoveType_MouseUp;
                //向右按钮
                buttonRight.MouseDown += ButtonRight_MouseDown;
                buttonRight.MouseUp += ButtonMoveType_MouseUp;


                // Both drop-down buttons share one click handler and one paint handler.
                buttonDropDownL.Click += TypeItemsDropDownButton_Click;
                buttonDropDownL.Paint += ButtonDropDown_Paint;
                buttonDropDownR.Click += TypeItemsDropDownButton_Click;
                buttonDropDownR.Paint += ButtonDropDown_Paint;
                this.IsMaximizeChanged += FuturesQuotes_IsMaximizeChanged;
                #endregion
                TBPlus.Services.FinanceInfoService.Instance.BasicDataChanged += Instance_BasicDataChanged;             //ETF参考净值，IOPV
                TBPlus.Services.QuoteStrategyDataService.Instance.IndexDataChanged += Instance_BasicDataChanged;              //恒生期货指数

            }
        }


        #endregion

        #endregion

        #region MyWfHelper 功能

        #region 初始化一二三级列表

        private void InitData(QuotesType quotesType)
        {
            SetTitle();
            //设置模块Id参数
            SetModuleItemInfo(quotesType);


            // String messages sent under the RefreshSysSettings id reach RefreshIsShowPositionSum;
            // Cleanup unregisters this recipient.
            Messenger.Default.Register<string>(this, TBUtils.Common.MessageIDs.RefreshSysSettings,

                this.RefreshIsShowPositionSum);
        }

        #endregion

        #region 保存/恢复 行情列布局

        /// <summary>
        /// 生成布局文件
        /// </summary>
        /// <returns></returns>
        private string GetLayoutFileName()
        {
            // Uses the control title unless a third-level category exists; for example workspace
            // W1 and category full title X give UserLayoutFilePath\W1_X.xml.
            string tmpFileName = this.Title;
            if (this.ViewModel != null && this.ViewModel.ThirdQuotesType != null)
            {
                //用三级分类的全称作为列布局文件名
                tmpFileName = this.ViewModel.ThirdQuotesType.FullTitle;
            }
            tmpFileName = $"{base.WorkspaceName}_{tmpFileName}";
            return $@"{SystemConfig.UserLayoutFilePath}\{tmpFileName}.xml";
        }

        /// <summary>
        /// 生成默认布局文件 | 期货，期权等类型行情
        /// </summary>
        /// <returns></returns>
        private string GetDefaultLayoutFileName()
        {
            // Option and category quote types are mapped to the futures type so they share one
            // default layout file, while every other type keeps its own.
            var typeID = this.ViewModel.QuotesType.Type;
            switch (typeID)
            {
                case EQuotesType.EQuotesType_Option:
                //合约分类
                case EQuotesType.EQuotesType_CategoryNotStock:
                case EQuotesType.EQuotesType_CategoryStock:
                    typeID = EQuotesType.EQuotesType_Future;                   //以期货的列布局文件作为各种行情的默认布局文件
                    break;
            }
            // Concatenating the enum appends its member name to the helper's class-based file
            // name.
            return BriviVik.Common.CommonHelper.GetGridControlDefaultLayoutFileName(GetType().FullName) + typeID;
        }


        /// <summary>
        /// 重置GridControl TAG属性
        /// </summary>
        private void ResetGridControlTag()
        {
            // Only a GridControlTag is updated; any other Tag value leaves the layout file path as
            // it was.
            BriviVik.Modules.Common.GridControlTag tag = this.devDgQuote.Tag as BriviVik.Modules.Common.GridControlTag;
            //如果不为空则重置布局文件!
            if (tag != null)
            {
                tag.LayoutFile = this.GetLayoutFileName();
            }
        }
        /// <summary>
        /// 恢复列布局文件 
        /// </summary>
        public void RestoreGridControlLayout()
        {
            // Sort events are paused while the saved layout is applied, so the layout's sort
            // settings do not trigger sort handling.
            StopListenSortEvents();
            this.ResetGridControlTag();
            DevWfHelper.RestoreGridControlLayout(this.devDgQuote);
            //恢复列布局隐藏掉的序号列
            mainView.OptionsView.ShowIndicator = true;
            ListenSortEvents();
        }

        /// <summary>
        /// 恢复GridControl布局文件
        /// </summary>
        private void RestoreGridControlByTemplate()
        {
            this.mainView.BeginUpdate();
            try
            {
                // Building from the current template falls back to the default template when it is
                // null or when building throws.
                if (CurrHeaderTemplate != null)
                {
                    this.CreateColumnsByTemplate(CurrHeaderTemplate);
                }
                else
                {
                    this.CreateColumnsByTemplate(this.DefaultHeaderTemplate);
                }
            }
            catch
            {
                this.CreateColumnsByTemplate(this.DefaultHeaderTemplate);
            }
            // The stored quote font size is applied after the columns have been replaced, still
            // inside the update batch.
            SetFontSize(BriviVik.Common.SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType);
            this.mainView.EndUpdate();
        }


        /// <summary>
        /// 保存布局
        /// </summary>
        public void SaveGridControlLayout()
        {
            // When ignoreSaveLayout is set nothing is written.
            if (this.ignoreSaveLayout)
            {
                return;
            }
            BriviVik.Modules.Common.GridControlTag tag = this.devDgQuote.Tag as BriviVik.Modules.Common.GridControlTag;
            //如果不为空则重置布局文件!
            if (tag != null)
            {
                // The file name is recomputed before saving, so the layout is stored under the
                // current workspace and category name.
                tag.LayoutFile = this.GetLayoutFileName();
            }
            DevWfHelper.SaveGridControlLayout(this.devDgQuote);
        }

        #endregion

        #endregion

        #region 持仓情况相关方法
        /// <summary>
        /// 显示持仓情况
        /// </summary>
        /// <param name="fieldCode"></param>
        private void RefreshIsShowPositionSum(string fieldCode = "")
        {
            // --设置position列显示,多种刷新情况使用
            // 持仓情况修改刷新列时 调用此方法 
            if (!fieldCode.Equals(TBUtils.Common.MessageIDs.SettingIds.ShowPositionSum) || !ViewModel.IsCustomQuote)
            {
                // Ignores every setting id except the show-position-sum one, and does nothing for
                // quotes that are not custom.
                return;
            }
            // The four position columns are all switched to the current setting, shown when it is
            // true and hidden when it is false.
            bool sum = SysGlobals.GlSysSettings.SysQuoteSettings.IsShowPositionSum;
            //刷新列
            SwitchColumnsVisible(postionFieldNames, sum);
        }

        #endregion
    }
}
