/*
 * Builds and runs the level-three quote list view: it creates the table, toolbar and right-click
 * menus, wires UI and service events, and tears all of them down again. The constructor makes the
 * view model before Init runs, because the group-ID control set up inside Init reads it. OnLoad
 * then checks privilege, attaches table events and starts a 500 ms timer. Service events only
 * raise an isRefreshData flag or show progress, and the timer tick consumes that flag. On every
 * third tick the timer also repaints the table, clears price-change highlights, re-sorts and
 * refits columns. Cleanup undoes the subscriptions and releases the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using Microsoft.Practices.ServiceLocation;
using tbnative;
using TBControls;
using TBControls.ExtendToolBar;
using TBControls.Core.Forms;
using TBControls.IntelliSense;
using TBControls.TableControl;
using TBControls.TableControl.Element;
using BriviVik.Common;
using BriviVik.Common.Collection;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.FunctionKeyAction;
using BriviVik.Common.Interface;
using BriviVik.Common.Order;
using BriviVik.Common.Quote;
using BriviVik.Common.UI;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.Model.Quote;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Interfaces.Quote;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.Model;
using BriviVik.Services.Quote;
using BriviVik.Services.Quote.MarketHour;
using BriviVik.Modules.Common.ViewModels.Common.Menu;
using BriviVik.Modules.TradeUnit.ViewModels;
using BriviVik.Base.Utility;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Common.View.Quote;
using BriviVik.Services;
using BriviVik.Modules.Common.Model.StrategyCreator;
using BriviVik.Modules.Common.Model.Doc;
using TBPlus.Modules.Interfaces.StrategyCreator;
using TBPlus.Modules.Entities.StrategyCreator;
using TBPlus.Services;
using DalnoTia.Modules.Quote.Report;
using DalnoTia.Modules.Quote.ViewModel;
using BriviVik.Modules.Smart;

namespace DalnoTia.Modules.Quote.View
{
    /// <summary>
    ///     三级行情
    /// </summary>
	public partial class QuotesUC : BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView
	{
		/// <summary>
		/// Black pen owned by this control; Cleanup disposes it.
		/// </summary>
		private Pen pen = new Pen(Color.Black);
		private Color itemBackColor = Color.FromArgb(240, 240, 240);
		private Color itemHoverBackColor = Color.FromArgb(208, 208, 208);
		private Color itemBorderColor = Color.FromArgb(160, 160, 160);

		/// <summary>
		/// Reused drop-down for the font/colour toolbar button; its items are rebuilt on each
		/// click.
		/// </summary>
		private ContextMenuStrip dropMenus = new ContextMenuStrip();
		private ContextMenuStrip popupMenu = new ContextMenuStrip();
		/// <summary>
		/// Drives TimerTick_Tick every 500 ms once OnLoad starts it; Cleanup stops it.
		/// </summary>
		private System.Windows.Forms.Timer timerTick = new System.Windows.Forms.Timer { Interval = 500 };

		private bool existsLayout = true;
		private bool isFrontToBack = true;
		private int rowFlagHandle = -1;

		private HeaderTemplateModel CurrHeaderTemplate { get; set; } = new HeaderTemplateModel { IsSystem = true, TemplateName = string.Empty };

		private bool existsBasicDataColumn = true;

		/// <summary>
		/// Theme colours for the combo, row-header, row-border and scrollbar drawing, kept as
		/// fields so they can be changed in one place.
		/// </summary>
		private Color ComItemCheckedForeColor = Color.FromArgb(234, 85, 4);
		private Color ComBackColor = Color.FromArgb(240, 240, 240);
		private Color RowHeaderBackColor = Color.FromArgb(240, 240, 240);
		private Color ComBorderColor = Color.FromArgb(160, 160, 160);
		private Color ComTabColor = Color.FromArgb(240, 240, 240);
		private Color ComForeColor = Color.FromArgb(0, 0, 0);
		private Color ComSelectedTextColor = Color.FromArgb(240, 240, 240);
		private Color ComHoverBackColor = Color.FromArgb(197, 197, 197);
		private Color ComHoverForeColor = Color.FromArgb(0, 0, 0);
		private Color ComFocusBackColor = Color.FromArgb(96, 96, 96);
		private Color RowHeaderCellFocusBackColor = Color.FromArgb(224, 255, 255);
		private Color RowBorderColor = Color.FromArgb(12, 113, 189);
		private Color ScrollThumbColor = Color.FromArgb(205, 205, 205);
		private Color ScrollThumHoverbColor = Color.FromArgb(130, 130, 130);

	    /// <summary>
	    ///     行情组别选择
	    /// </summary>
	    public QuotesUC()
		{
			// Sets both this control's typed ViewModel and the base class ModuleItemInfo, using a
			// clone of the shared Quotes module item so this instance can change its copy.
			void InitViewModel()
			{
				this.ViewModel = new QuotesViewModel(this);
				base.ModuleItemInfo = ModuleItemConstant.Quotes.Clone() as ModuleItem;
			}

			this.InitializeComponent();

			// The view model must exist before Init, because InitControls passes it to
			// ClientHelper.InitGroupIDControl.
			InitViewModel();
			this.Init();

		    // 注册事件
		    this.barItemProgress.ItemDoubleClick += BarItemProgress_ItemDoubleClick;

			// These are singleton services, so the handlers keep this control reachable until
			// Cleanup removes them.
			FinanceInfoService.Instance.BasicDataChanged        += this.Instance_BasicDataChanged;
			QuoteStrategyDataService.Instance.IndexDataChanged  += this.IndexData_Changed;
			QuoteStrategyDataService.Instance.ReportDataChanged += this.ReportData_Changed;
		}

		/// <summary>
		/// Runs the full parameterless setup first, then applies the requested quote type to the
		/// already-created view model.
		/// </summary>
		public QuotesUC(QuotesType quotesType)
			: this()
		{
			this.ViewModel.SetQuotesType(quotesType);
		}

		#region UI绑定定义

		/// <summary>
		///     绑定的类
		/// </summary>
		public QuotesViewModel ViewModel
		{
			get { return this.viewModel; }
			private set
			{
				// Mirrors the typed view model into the base class, so base logic and this class
				// always see the same object, including null after Cleanup.
				this.viewModel = value;
				base.ViewModel  = this.viewModel;
			}
		}

		#endregion

		#region 实现IFuturesQuotesView

		/// <summary>
		///     是否已保存快照
		/// </summary>
		public bool WorkspaceIsChanged { get; set; }

		#endregion

		#region 公布属性

		/// <summary>
		/// 当前选中行
		/// </summary>
		private TickDeepLevelModel FocusedTick
		{
			// Returns null when mainView is not created yet or the focused row is not a
			// TickDeepLevelModel.
			get { return this.mainView?.GetRow(this.mainView.FocusedRowHandle) as TickDeepLevelModel; }
		}

		/// <summary>
		/// 行情类型未就绪
		/// </summary>
		private bool NotReady
		{
			// True when there is no view model (for example after Cleanup) or no level-three quote
			// type has been chosen yet.
			get { return this.ViewModel?.ThirdQuotesType == null; }
		}

		#endregion

		#region UI初始化

		/// <summary>
		/// 是否禁止过滤行情类型
		/// </summary>
		public bool DisableFilterQuotesTypes { get; set; }

		/// <summary>
		/// 释放资源
		/// </summary>
		public override void Cleanup()
		{
			// Cleanup touches controls and timers, so a call from another thread is re-run
			// synchronously on the UI thread and the original call returns.
			if (this.InvokeRequired)
			{
				this.Invoke((System.Action)(() =>
				{
					this.Cleanup();
				}));

				return;
			}

			// IsCleared makes repeated Cleanup calls do nothing after the first full run.
			if (this.IsCleared)
				return;

			base.Cleanup();

			this.chartUC?.ManualRelease();
			this.depthMarketDataHelper?.Dispose();
			this.pen.Dispose();

			// The timer is stopped before the services and view model are released, so a late tick
			// cannot run against released objects.
			this.timerTick.Stop();
			this.timerTick.Enabled = false;

			this.IndexCalcService?.Dispose();

			// Every handler this control attached to timers, bar items and singleton services is
			// detached here, so those sources no longer call into a cleared control.
			SysGlobals.RefreshBaseDataTimer.Tick -= this.RefreshBaseDataTimer_Tick;

			this.barItemProgress.ItemDoubleClick -= BarItemProgress_ItemDoubleClick;

			FinanceInfoService.Instance.BasicDataChanged        -= this.Instance_BasicDataChanged;
			QuoteStrategyDataService.Instance.IndexDataChanged  -= this.IndexData_Changed;
			QuoteStrategyDataService.Instance.ReportDataChanged -= this.ReportData_Changed;

			this.UnSubscribeVisibleCodes();

			ClientHelper.CleanupGangedGroupUC(this.barBtnGroupID);

			// The view model is cleaned up and cleared last, since the unsubscribe and group
			// cleanup above may still use it.
			if (this.ViewModel != null)
			{
				this.ViewModel.Cleanup();
				this.ViewModel = null;
			}
		}

		/// <summary>
		/// 切换行情类型
		/// </summary>
		public void SwitchQuotesType(QuotesType quoteTypeL2)
		{
			// Clears the initial code ID before switching, so a code chosen for the previous type
			// is not carried into the new one.
			this.ViewModel.InitCodeID = default(NativeCodeID);
			this.ViewModel.SetQuotesType(quoteTypeL2);

			// Rebuilds the level-three block strip from the newly sorted categories, then drops
			// subscriptions for codes that were visible under the old type.
			this.LoadThirdQuotesTypeUI(this.ViewModel.SortedCategoryItemList);
			this.UnSubscribeVisibleCodes();
		}

		/// <summary>
		/// UserControl初始化
		/// </summary>
		/// <param name="e">事件</param>
		protected override void OnLoad(EventArgs e)
        {
            void InitTimer()
            {
                this.timerTick.Tick += this.TimerTick_Tick;
                this.timerTick.Start();
            }

            // OnLoad can fire more than once, for example when the control is re-parented, so
            // isLoaded keeps events and the timer from being attached twice.
            if (this.isLoaded)
                return;

            base.OnLoad(e);

            // Without privilege the method returns before events, toolbar and timer are set up, so
            // the control stays inert.
            if (!this.CheckPrivilege())
                return;

            this.AttachEvent();
            this.InitToolBarOnLoad();

			this.RestoreFontColorSetting();

			// The timer starts last, so its first tick finds events attached and settings
			// restored.
			InitTimer();

			this.isLoaded = true;
		}

		public override void OnActived(EventArgs e)
		{
			// Re-applies the header template of the current level-three type each time the control
			// becomes active.
			this.ApplyQuoteTemplate(this.ViewModel.ThirdQuotesType);
		}

		/// <summary>
		/// 订阅UI事件
		/// </summary>
		private void AttachEvent()
		{
			// These subscriptions run on the UI thread and finish before OnLoad returns.
			{
				// Display text for every cell is produced by GetFormatDisplayText instead of the
				// raw bound value.
				this.mainView.CellFormattingDisplayText += this.TableControl_CellFormattingDisplayText;

				this.mainView.RowCellStyle += TableControl_RowCellStyle;
				this.mainView.CustomDrawCell += TableControl_CustomDrawCell;
				this.mainView.TopRowChanged += this.TableControl_TopRowChanged;
				this.mainView.FocusedRowChanged += this.TableControl_FocusedRowChanged;
				this.mainView.SizeChanged += this.TableControl_SizeChanged;
				this.mainView.CustomSort += TableControl_CustomSort;
				this.mainView.EscSorting += this.MainView_EscSorting;
				this.mainView.EndSorting += this.TableControl_EndSorting;
				this.mainView.ManualColumnWidthChanged += this.MainView_ManualColumnWidthChanged;
				this.mainView.ManualColumnPositionChanged += this.MainView_ManualColumnPositionChanged;

				this.AttachMouseEvent();

				this.tsThirdBlocks.SizeChanged += this.ToolStripThirdBlocks_SizeChanged;
				this.IsMaximizeChanged += this.FuturesQuotes_IsMaximizeChanged;

				this.AttachEventForThirdBlocksCtrls();
			}
		}

		/// <summary>
		/// 初始化界面
		/// </summary>
		private void Init()
		{
			// mainView is created in code rather than the designer and fills panelTable;
			// DisableKeyDown turns off the table's own key handling.
			void InitMainView()
			{
				this.mainView = new TBControls.TableControl.TableControl { Dock = DockStyle.Fill };
				this.mainView.MultiSelect = true;
				this.mainView.DrawColumnHeaderLine = false;
				this.mainView.DisableKeyDown = true;
				this.mainView.ToolTipController.GetActiveObjectInfo += this.ToolTipController_GetActiveObjectInfo;

				this.panelTable.Controls.Add(this.mainView);
			}

			void InitControls()
			{
				this.InitMenuToolBar();

				this.tsThirdBlocks.Renderer = new ToolStripRender();
				this.tsThirdBlocks.OverflowButton.Enabled = false;

				// Removing the handler before adding it keeps the paint handler from being
				// attached twice if this setup runs again.
				this.buttonLeft.Paint -= this.ButtonDropL_Paint;
				this.buttonLeft.Paint += this.ButtonDropL_Paint;
				this.buttonRight.Paint -= this.ButtonDropR_Paint;
				this.buttonRight.Paint += this.ButtonDropR_Paint;

				this.toolTipController.SetToolTip(this.buttonLeft, "按住向左滚动");
				this.toolTipController.SetToolTip(this.buttonRight, "按住向右滚动");

				ClientHelper.InitGroupIDControl(this.barBtnGroupID, this.ViewModel);
			}

			this.InitSnapshotHelper();

			InitMainView();

			InitControls();

			// Data binding runs last, after the table and toolbar exist.
			BindDataSource();
		}

		private bool isBestFitColumns = true;
		private DateTime lastShowHistoryProgressTime = DateTime.Now;

		private void TimerTick_Tick(object sender, EventArgs e)
		{
			// Does nothing until a view model and level-three quote type exist.
			if (this.ViewModel?.ThirdQuotesType == null) return;

			if (!IsVisible)
			{
				// While hidden, the flag is set, the progress item is hidden and every refresh
				// step below is skipped.
				isSubscribe = true;

				if (this.barItemProgress.Visible)
				{
					this.barItemProgress.Visible = false;
				}
				return;
			}

			if (this.barBtnDatePeriod.Visible)
			{
				// The date-period caption and hint are refreshed on each visible tick, and the
				// history-progress callback is reassigned before the progress check runs.
				this.barBtnDatePeriod.Caption = this.ViewModel.DatePeriodSetting.GetQuoteDateInfo();
				this.barBtnDatePeriod.Hint = this.ViewModel.DatePeriodSetting.QuoteSubscribeTypeDesc;

				this.ViewModel.OnHistorySnapshotProgress = this.OnHistorySnapshotProgress;
				this.EnsureShowCacheHistorySnapshotProgress();
			}

			// Everything below runs on every third tick, about every 1.5 s at the 500 ms interval.
			this.threeTimes++;
			if (this.threeTimes < 3)
				return;
			this.threeTimes = 0;

			// isRefreshData is raised by the basic-data and index-data handlers and consumed here,
			// so bursts of events cause at most one refresh per pass.
			if (this.isRefreshData)
			{
				this.isRefreshData = false;
				this.mainView.Refresh();
			}

			//让价格变动背景色消失	
			foreach (var item in this.ViewModel.TickDeepLevelList)
			{
				// lastTime tracks the newest tick time seen across all rows.
				var tick = item.TickEntity;
				if (tick.Time > this.lastTime)
				{
					this.lastTime = tick.Time;
				}
				if (tick.LastPriceIsChanged != PriceChangeStatus.NoChanged)
				{
					// A highlighted price is reset when its tick is more than 1000 time units
					// behind lastTime, or when it has already been counted unchanged more than
					// once. A row at the latest time therefore keeps its highlight for two more
					// passes; the third resets it.
					if (tick.Time < this.lastTime - 1000 || tick.NoChangeTimes > 1)
					{
						tick.ResetLastPriceIsChanged();
					}
					else if (tick.Time == this.lastTime)
					{
						tick.NoChangeTimes++;
					}
				}
			}
			// Requests a repaint so the cleared highlights disappear.
			this.mainView.RequireInvalidate();

			this.ViewModel.CalcPositionSummary();

			//切换到自选模块时，需要选中正确的行并更新多周期信息
			if (this.isSorting)
			{
				this.isSorting = false;
				if (this.ViewModel.IsRealtimeQuote)
				{
					this.StartGetLastMarketDatas(true);
				}
			}

			// Auto-sorting is skipped while a key is held or when RefreshSortInterval is 0. With
			// an interval of 30 the threshold is 2: the sort runs when the counter reaches 3, and
			// because the counter is reset to 0 and then incremented, later sorts follow every
			// third pass.
			if (!this.isPressKey && SysGlobals.GlSysSettings.SysQuoteSettings.RefreshSortInterval != 0)
			{
				int topRow = this.ViewModel.TopRowIndex;
				// Selection and top row are captured before re-sorting and restored afterwards, so
				// the user's view does not jump.
				int[] rows = this.mainView.GetSelectedRows();
				if (this.autoSortTimes > SysGlobals.GlSysSettings.SysQuoteSettings.RefreshSortInterval / 15f)
				{
					this.RefreshSortInfo();
					this.mainView.SelectRows(rows);
					this.mainView.TopRowIndex = topRow;
					this.autoSortTimes = 0;
				}
				this.autoSortTimes++;
			}

            // Columns are fitted on the first pass, and afterwards only when the top row changed
            // and more than 6 passes have gone by, that is 7 passes or about 10.5 s after the last
            // fit.
            if (!isPressKey && (isBestFitColumns || isTopRowChanged && fitColumnsTimes > 6))
            {
                GridControlBestFitColumns();
                isBestFitColumns = false;
                isTopRowChanged = false;
                fitColumnsTimes = 0;
            }
            ++fitColumnsTimes;
        }

		private void RefreshBaseDataTimer_Tick(object sender, EventArgs e)
		{
			this.RefreshBaseData();
		}

		private void TableControl_CellFormattingDisplayText(object sender, CellFormattingDisplayTextEventArgs e)
		{
			// When no row is found for the source index, the table's default text is left as is.
			var row = this.GetRow(e.ListSourceIndex);
			if (row == null)
				return;

			e.DisplayText = this.GetFormatDisplayText(e.Column.FieldName, row);
		}

        #endregion

        #region UI右击弹出菜单

        private bool isCacheShowed = true;

		/// <summary>
		/// 装载自定义板块菜单
		/// </summary>
		private void LoadCustomQuoteMenu()
		{
            // The one-click arrange submenu appears only for custom quotes that are not index
            // quotes; each entry calls Arrange with its own category text.
            void AddOneClickArrangeMenuItem()
            {
                // 添加一键整理按钮
                if (this.ViewModel.IsCustomQuote && !this.ViewModel.IsIndexQuote)
                {
                    popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());

                    var bbiPutInOrder = ControlHelper.CreateSubMenuItem("期货一键整理");
                    //根据期货账户模式选择国内期货和外盘期货
                    var tsmiLeft = ControlHelper.CreateMenuItem("国内期货");
                    bbiPutInOrder.DropDownItems.Add(tsmiLeft);
                    tsmiLeft.Click += (s, e) => { Arrange("国内期货"); };
                    tsmiLeft = ControlHelper.CreateMenuItem("外盘期货");
                    bbiPutInOrder.DropDownItems.Add(tsmiLeft);
                    tsmiLeft.Click += (s, e) => { Arrange("外盘期货"); };

                    // The view model's IsAdd000, IsAdd888 and IsAddMain flags are passed into the
                    // creation of the matching entries.
                    var bciArrange000 = ControlHelper.CreateMenuItem("指数", null, null, this.ViewModel.IsAdd000);
                    bciArrange000.Click += (s, e) => { Arrange("指数"); };

                    bbiPutInOrder.DropDownItems.Add(ControlHelper.CreateSeparatorItem());
                    bbiPutInOrder.DropDownItems.Add(bciArrange000);

                    var bciArrange888 = ControlHelper.CreateMenuItem("连续", null, null, this.ViewModel.IsAdd888);
                    bciArrange888.Click += (s, e) => { Arrange("连续"); };
                    bbiPutInOrder.DropDownItems.Add(bciArrange888);

                    var bciArrangeMain = ControlHelper.CreateMenuItem("主力", null, null, this.ViewModel.IsAddMain);
                    bciArrangeMain.Click += (s, e) => { Arrange("主力"); };
                    bbiPutInOrder.DropDownItems.Add(bciArrangeMain);

                    popupMenu.Items.Add(bbiPutInOrder);
                }
            }

            AddOneClickArrangeMenuItem();

			//自定义板块删除
			if (this.ViewModel.IsCustomQuote)
			{
				var tsmiDelete = ControlHelper.CreateMenuItem("删除");
				tsmiDelete.Click += (o, e) => { this.ViewModel.MenuItemDeleteCmd.Execute(null); };
				popupMenu.Items.Add(tsmiDelete);
			}
		}

		/// <summary>
		/// 加载自定义板块列表菜单项
		/// </summary>
		private bool LoadCustomQuoteMenuItem()
		{
			// Returns false, adding nothing to popupMenu, when there is no view model or no target
			// group remains.
			if (this.ViewModel == null)
				return false;

			var ignoreIDs = new List<string>();

			// The custom quote being shown is excluded, so codes cannot be added back into the
			// list they came from.
			if (this.ViewModel.IsCustomQuote)
			{
				ignoreIDs = new List<string> {this.ViewModel.QuotesType.CustomQuotesID};
			}

			var allCustomQuoteGroupList = CustomQuoteHelper.GetMenuCustomQuoteGroupList(ignoreIDs);

			if (allCustomQuoteGroupList.Count <= 0)
			{
				return false;
			}

			var tsmiAddToCustomQuote = ControlHelper.CreateMenuItem("添加到自定义行情");

			foreach (var item in allCustomQuoteGroupList)
			{
				var tsmiCustomQuote = ControlHelper.CreateMenuItem(item.Name);
				foreach (var cq in item.CustomQuoteItems)
				{
					var tsmiCQ = ControlHelper.CreateMenuItem(cq.Title);
					// The foreach variable is a fresh variable on each iteration, so each item's
					// click runs the command with its own custom quote ID.
					tsmiCQ.Click += (o, e) => { this.ViewModel.MenuAddCQClickCmd.Execute(cq.ID); };
					tsmiCustomQuote.DropDownItems.Add(tsmiCQ);
				}

				tsmiAddToCustomQuote.DropDownItems.Add(tsmiCustomQuote);
			}

			popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());

			popupMenu.Items.Add(tsmiAddToCustomQuote);

			return true;
		}
        /// <summary>
        /// Adds a pattern-run submenu only when at least one code is selected and at least one
        /// pattern exists; otherwise it returns false and popupMenu is unchanged.
        /// </summary>
        bool LoadCustomPatternMenuItem()
        {
            if (this.ViewModel == null)
                return false;

            if(this.ViewModel.GetSelectCodeIDs().Count < 1)
            {
                return false;
            }

          
            var tsmiAddToCustomQuote = ControlHelper.CreateMenuItem("模式运行");
            List<CPatternItem> templates = ServiceLocator.Current.GetInstance<IPatternCreatorService>().GetPatternItems(false,true, NativeRuleVisualType.NB_AND_PB, NativeRuleStyleType.NB_RULE_ALL_TYPE, true, true);
            if(templates.Count < 1)
            {
                return false;
            }
            foreach (var item in templates)
            {
                var tsmiCustomQuote = ControlHelper.CreateMenuItem(item.StrategyName,null,item.StrategyDesc);
                // Each item captures its own pattern, which is passed to the place-order command.
                tsmiCustomQuote.Click += (o, e) => { this.ViewModel.ShowModePlaceOrderCmd.Execute(item); };
                tsmiAddToCustomQuote.DropDownItems.Add(tsmiCustomQuote);
            }

            popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());

            popupMenu.Items.Add(tsmiAddToCustomQuote);

            return true;
        }
        #endregion

        /// <summary>
        /// 导入自定义行情菜单
        /// </summary>
        private void ShowImportCustomQuotesDlg()
		{
			// An empty file name means the dialog was cancelled, and nothing else happens.
			string fileName = ClientHelper.GetFileDialogFileName("", "qst", "自定义板块文件|*.qst;*.qst|自定义板块文件|*.xml;*.XML", ExportType.ImportFile, "导入自定义板块");

			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}

			var uc = new ImportCustQuoteUC();
			uc.FileName = fileName;

			var form = new FormOptions("导入自定义板块", uc.Size)
			{ ShowMaximizeBox = true, NoResize = false };

			ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(uc, form);
			// Finished is read after the dialog call returns. Only then are custom quotes saved,
			// reloaded and the current template re-applied, so imported blocks appear in this
			// view.
			uc.CloseDocument();

			if (uc.ViewModel.Finished)
			{
				CustomQuoteHelper.ForceSaveCustomQuote();

				CustomQuoteHelper.RefreshCustomQuote();

				this.ApplyQuoteTemplate(this.ViewModel.ThirdQuotesType);
			}
		}

		/// <summary>
		/// Picks the first category whose Text equals typeText exactly; with no match, null is
		/// passed on to CheckTypeEntityItem.
		/// </summary>
		public void SelectTypeItem(string typeText, bool allowResetSort = true)
		{
			TypeItemEntity item = null;

			foreach (var cItem in this.ViewModel.CategoryItemList)
			{
				if (cItem.Text == typeText)
				{
					item = cItem;
					break;
				}
			}
			this.CheckTypeEntityItem(item, allowResetSort);
		}

		/// <summary>
		/// 设置行情组选中板块
		/// </summary>
		private void SetTitle()
		{
			// The title comes from the quote type plus the current custom quote ID, and the
			// toolbar icon caption shows the same text.
			this.Title = QuotesTypeHelper.GetQuotesTitle(this.ViewModel.QuotesType, this.ViewModel.CurCustomQuoteID);
			this.barIcon.Caption = this.Title;
		}

		/// <summary>
		/// Produces a short message and a full tooltip from code names. Null or empty input leaves
		/// both as empty strings. With 12 codes, msg holds the first 10 joined by commas followed
		/// by "...", and tooltip lists all 12.
		/// </summary>
		private void GetCodeStr(List<NativeCodeID> codeList, out string msg, out string tooltip)
		{
			msg = string.Empty;
			tooltip = string.Empty;
			if (codeList == null || codeList.Count <= 0)
			{
				return;
			}
			var codes = codeList.ToArray().Select(it => it.code);
			if (codeList.Count > 10)
			{
				var head10 = codes.Take(10);
				msg = string.Format("{0}...", string.Join(",", head10));
			}
			else
			{
				msg = string.Join(",", codes);
			}
			tooltip = string.Join(",", codes);
		}

		private void Instance_BasicDataChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Only raises the flag; the timer does the refresh on its next third tick.
			this.isRefreshData = true;
		}

		private void IndexData_Changed(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			this.isRefreshData = true;

			// ProgressPercentage is scaled to a fraction, so 45 becomes 0.45. UserState is passed
			// on only when it is a string, otherwise as null.
			this.ShowProgress(e.ProgressPercentage / 100D, e.UserState as string);
		}

		private void ReportData_Changed(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Unlike index data, report progress does not mark the table for refresh.
			this.ShowProgress(e.ProgressPercentage / 100D, e.UserState as string);
		}

		private void FuturesQuotes_IsMaximizeChanged(object sender, EventArgs e)
		{
			// Copies the maximized state from the sender and updates the maximize button; senders
			// that are not BaseUserControl are ignored.
			var uc = sender as BaseUserControl;
			if (uc != null)
			{
				base.IsMaximize = uc.IsMaximize;
				this.SetBarButtonMax();
			}
		}

		/// <summary>
		///     自定义行情
		/// </summary>
		private void barBtnCustomQuotes_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ViewModel.ShowCustomQuotesCmd.Execute(null);
		}

		/// <summary>
		///     自定义板块设置
		/// </summary>
		private void BarBtnCustomFieldSettings_ItemClick(object sender, BarItemClickEventArgs e)
		{
			ShowCustomFieldSettings();
		}

		/// <summary>
		///     字体颜色菜单“字体颜色”
		/// </summary>
		private void BarItemFontColor_ItemClick(object sender, BarItemClickEventArgs e)
		{
			// Both menus are cleared before they are refilled, so repeated clicks do not stack
			// duplicate items.
			this.dropMenus.Items.Clear();
			this.barBtnFontSize.DropDownItems.Clear();

			this.LoadFontSizeListCore(this.barBtnFontSize);

			this.dropMenus.Items.Add(this.barBtnFontSize);
			this.dropMenus.Items.Add(this.barBtnColor);
			this.dropMenus.Show(this.menuToolBar, e.Item.DropDownLocation);
		}

		/// <summary>
		///     颜色菜单“颜色”
		/// </summary>
		private void BarBtnColor_ItemClick(object sender, System.EventArgs e)
		{
			ShowColorFontSettings();
		}

		/// <summary>
		/// 公式选股
		/// </summary>
		private void BarBtnStockPicker_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.FormulaStockPicker();
		}

		/// <summary>
		/// 自定义
		/// </summary>
		private void BarBtnMergeQuotesType_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.MergeQuotesType();
		}

        /// <summary>
        /// 置顶
        /// </summary>
        private void BarBtnTop_ItemClick(object sender, BarItemClickEventArgs e)
        {
            this.TopItem();
        }

		private void barBtnResoreDefLayout_ItemClick(object sender, BarItemClickEventArgs e)
		{
			RestoreDefLayout();
		}

		private void barBtnShowCover_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ViewModel.ShowCoverPositionCmd.Execute(null);
		}

		private void barBtnShowPlaceOrder_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ShowPlaceOrder();
		}

		/// <summary>
		///     放大窗口
		/// </summary>
		private void BarBtnZoomWindow_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ViewModel.ZoomWindowCmd.Execute(null);
		}

		/// <summary>
		///     导出Csv文件
		/// </summary>
		private void BarBtnExportCSVFile_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ExportToCsvFile();
		}

		/// <summary>
		///     分时窗口
		/// </summary>
		private void barBtnShowTimeSale_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ViewModel.TimeSharingWindowCmd.Execute(null);
		}

		/// <summary>
		///     K线窗口
		/// </summary>
		private void barBtnShowKline_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ViewModel.KlineWindowCmd.Execute(null);
		}

		/// <summary>
		///     添加到批量下单
		/// </summary>
		private void barBtnAddToBatchOrder_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.ViewModel.AddToBatchOrderCmd.Execute(null);
		}

		private void barBtnDown_ItemClick(object sender, BarItemClickEventArgs e)
		{
			// Reuses the table's own key handling, so the button moves focus as the arrow key
			// would.
			this.mainView.ProcessTableKey(Keys.Down);
		}

		private void barBtnUp_ItemClick(object sender, BarItemClickEventArgs e)
		{
			this.mainView.ProcessTableKey(Keys.Up);
		}

        private void BarItemProgress_ItemDoubleClick(object sender, BarItemClickEventArgs e)
        {
            // Double-clicking a hidden progress item does nothing.
            if (!this.barItemProgress.Visible) return;

            QuotesType quotesType;
            // Running index calculation takes precedence: when it is active, only that task can be
            // stopped, and report tasks are not offered on the same double-click.
            if (this.IndexCalcService != null && this.IndexCalcService.CheckRunning(out quotesType))
            {
                if (MessageBox.Show("确定要停止当前指标计算任务？", "确定停止", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    this.IndexCalcService?.ManualStop(quotesType);
                }
                return;
            }

            // Report tasks are offered for stopping only when no index calculation is running and
            // at least one report is still counted as running.
            if (this.m_runningReportCount > 0)
            {
                if (MessageBox.Show("确定要停止所有策略报告任务？", "确定停止", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    StopReportCratorExec();
                }
                return;
            }
        }

        private void BarButtonMax_ItemClick(object sender, BarItemClickEventArgs e)
		{
			MaxOrRestore();
		}

		private void BarBtnExLeft_ItemClick(object sender, BarItemClickEventArgs e)
		{
		}
    }
}
