/*
 * Implements the option T-quote view. Each grid row pairs a call and a put at one strike, mirrored
 * on either side of a central strike column, and a painted strip above the grid shows the
 * underlying's latest quote. An OptionQuotesViewModel owns the rows, the category/target/expiry
 * lists and the selection; the control hands it callbacks (tick updates, combo rebinding, target
 * selection, confirmation) and binds the combo boxes to its properties. Incoming ticks are
 * marshalled onto the UI thread, while a 500 ms timer repaints the strip when the model flags a
 * refresh and, every third tick, clears price flashes and runs a deferred re-sort and best fit.
 * Width and position changes on one side are copied to the mirrored column on the other, and in
 * custom-quote mode rows can be added, deleted, reordered, imported and exported, with their order
 * saved on cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraBars;

using tbnative;

using TBControls;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities.Option;
using TBUtils.Common;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Common.CustomQuote;
using TBPlus.Modules.Entities.Insert;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using BriviVik.Modules.Common.DevExpressEx;
using DevExpress.Utils.Drawing;
using DevExpress.Mvvm;
using BriviVik.Modules.Common.View.Common;
using Microsoft.Practices.ServiceLocation;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.ViewModel.Option;

namespace DalnoTia.Modules.Quote.View.Option
{
    /// <summary>
    /// 期权T型报价
    /// </summary>
    public class OptionQuotes : BaseUserControl
    {
        #region Theme

        /// <summary>
        /// Default dark-theme colors. SetThemeColors replaces all of these except the up/down
        /// strike colors, and the constructor applies the theme, so these starting values are
        /// overwritten before first paint.
        /// </summary>
        private Color ColumnBackColor = Color.Black;
        private Color ColumnBackColorSZ = Color.FromArgb(15, 30, 15);
        private Color SelectedRowColor = Color.FromArgb(32, 48, 64);
        private Color StrikePriceBackColor = Color.FromArgb(25, 55, 85);
        /// <summary>
        /// Strike-cell backgrounds for rows whose StrikePriceType is UpTActive or DownTActive; no
        /// theme branch changes them, so they are the same in light and dark themes.
        /// </summary>
        private Color StrikePriceBackColorUp = Color.FromArgb(220, 81, 74);
        private Color StrikePriceBackColorDown = Color.FromArgb(44, 186, 68);
        private Color TargetTickTitleColor = Color.Cyan;
        private Color TargetTickNameColor = Color.Yellow;
        private Color TargetTickColor = Color.White;

        /// <summary>
        /// DPI scale factors applied to every fixed coordinate in PanelTop_Paint, so a caption
        /// placed at 380 logical units lands at 570 pixels when ScaleX is 1.5.
        /// </summary>
        float scaleX = TBUtils.Common.Win32Helper.ScaleX;

        float scaleY = TBUtils.Common.Win32Helper.ScaleY;

        /// <summary>
        /// Shared GDI objects created once per control and disposed in Cleanup; PanelTop_Paint
        /// reuses the single brush by changing its Color before each group of strings instead of
        /// creating brushes on every paint.
        /// </summary>
        Font font12 = new Font(TBUtils.Common.NormalCommon.AppFontFamily, 9f, FontStyle.Regular, GraphicsUnit.Point);
        Font font14 = new Font(TBUtils.Common.NormalCommon.AppFontFamily, 10.5f, FontStyle.Regular, GraphicsUnit.Point);
        Font font14B = new Font(TBUtils.Common.NormalCommon.AppFontFamily, 10.5f, FontStyle.Bold, GraphicsUnit.Point);
        Font font15 = new Font(TBUtils.Common.NormalCommon.AppFontFamily, 11f, FontStyle.Regular, GraphicsUnit.Point);
        SolidBrush brush = new SolidBrush(Color.Black);
        StringFormat sfCenter = new StringFormat() { Alignment = StringAlignment.Center };
        StringFormat sfRight = new StringFormat() { Alignment = StringAlignment.Far };

        /// <summary>
        /// Created lazily on first access so the Tick handler is attached exactly once; OnLoad
        /// starts it, and Cleanup stops and disposes the backing field directly. At 500 ms, the
        /// every-third-tick work in Timer_Tick runs about every 1.5 seconds.
        /// </summary>
        protected System.Windows.Forms.Timer RefreshTimer
        {
            get
            {
                if (timer == null)
                {
                    timer = new System.Windows.Forms.Timer() { Interval = 500 };
                    timer.Tick += Timer_Tick;
                }
                return timer;
            }
        }
        /// <summary>
        /// Theme colors are set first, then the grid is skinned and restyled;
        /// InitGridViewAppearance reads ThemeColors directly, while RowCellStyle and the header
        /// painter read the fields SetThemeColors fills.
        /// </summary>
        public override void SetTheme(ThemeType themeType)
        {
            this.SetThemeColors(themeType);

            SetGridTheme();
        }

        /// <summary>
        /// Also handed to DevWfHelper.InitGridControl as a callback, so the same skin and
        /// appearance can be reapplied from there.
        /// </summary>
        private void SetGridTheme()
        {
            SkinManager.UseThemeSkin(gridControl);
            InitGridViewAppearance();
        }

        /// <summary>
        /// Writes panelTop's background, so it can only run after InitializeComponent has created
        /// the panel; the constructor's call order guarantees that.
        /// </summary>
        private void SetThemeColors(ThemeType themeType)
        {
            this.ColumnBackColor = ThemeColors.GetBackColor2(themeType);

            if (themeType == ThemeType.LightTheme)
            {
                this.ColumnBackColorSZ = Color.FromArgb(240, 225, 240);
                this.SelectedRowColor = Color.FromArgb(235, 210, 185);
                this.StrikePriceBackColor = Color.FromArgb(210, 180, 140);
                this.TargetTickTitleColor = Color.FromArgb(255, 0, 94, 191);
                this.TargetTickNameColor = Color.FromArgb(255, 51, 51, 51);
                this.TargetTickColor = Color.FromArgb(255, 0, 0, 0);

                this.panelTop.BackColor = Color.FromArgb(230, 230, 230);
            }
            else
            {
                this.ColumnBackColorSZ = Color.FromArgb(15, 30, 15);
                this.SelectedRowColor = Color.FromArgb(10, 30, 40);
                this.StrikePriceBackColor = Color.FromArgb(25, 55, 85);
                this.TargetTickTitleColor = Color.Cyan;
                this.TargetTickNameColor = Color.Yellow;
                this.TargetTickColor = Color.White;

                this.panelTop.BackColor = Color.Black;
            }
        }

        /// <summary>
        /// Grid lines are turned off, but line colors are still set so the one-pixel fixed-column
        /// separator uses the edging color. Selected, focused and focused-cell appearances all
        /// reuse the row fore color and the line-color background, and each Use flag must be true
        /// for the grid to apply these values over the skin.
        /// </summary>
        private void InitGridViewAppearance()
        {
            //隐藏横竖线
            this.mainView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            this.mainView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.mainView.Appearance.HorzLine.BackColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.Edging);

            //设置所有线条的颜色
            this.mainView.Appearance.FixedLine.BackColor = this.mainView.Appearance.HorzLine.BackColor;

            this.mainView.Appearance.VertLine.Options.UseBackColor = true;
            this.mainView.Appearance.FixedLine.Options.UseBackColor = true;
            //设置固定列分隔线宽度
            this.mainView.FixedLineWidth = 1;

            //设置行颜色
            this.mainView.Appearance.Row.BackColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.BackGround1);
            this.mainView.Appearance.Empty.BackColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.BackGround1);
            this.mainView.Appearance.Row.ForeColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.FrontSubColor);
            this.mainView.Appearance.SelectedRow.BackColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.LineColor);
            this.mainView.Appearance.SelectedRow.ForeColor = this.mainView.Appearance.Row.ForeColor;
            this.mainView.Appearance.FocusedRow.ForeColor = this.mainView.Appearance.Row.ForeColor;
            this.mainView.Appearance.FocusedRow.BackColor = this.mainView.Appearance.SelectedRow.BackColor;
            this.mainView.Appearance.FocusedCell.BackColor = this.mainView.Appearance.FocusedRow.BackColor;
            this.mainView.Appearance.FocusedCell.ForeColor = this.mainView.Appearance.Row.ForeColor;
            this.mainView.Appearance.HeaderPanel.Options.UseForeColor = true;
            this.mainView.Appearance.Row.Options.UseForeColor = true;
            this.mainView.Appearance.Row.Options.UseBackColor = true;
            this.mainView.Appearance.Empty.Options.UseBackColor = true;
            this.mainView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.mainView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.mainView.Appearance.SelectedRow.Options.UseBackColor = true;
            this.mainView.Appearance.SelectedRow.Options.UseForeColor = true;
            this.mainView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.mainView.Appearance.FocusedCell.Options.UseForeColor = true;

            //获得焦点无蓝色
            this.mainView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.mainView.OptionsSelection.EnableAppearanceFocusedCell = false;

            mainView.Appearance.Row.Options.UseFont = true;
        }

        #endregion

        /// <summary>
        /// ORs an extra extended window style bit into the base parameters; WinForms reads these
        /// when the control's handle is created, so the flag holds for the control's whole
        /// lifetime.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams ParentParms = base.CreateParams;
                ParentParms.ExStyle |= 0x02000000;
                return ParentParms;
            }
        }

        #region ViewModelProperty

        /// <summary>
        /// ViewModel对象
        /// </summary>
        public OptionQuotesViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            private set
            {
                viewModel = value;
            }
        }

        /// <summary>
        /// True when the focused column lies left of the strike column in the column collection,
        /// which includes the call-side Buy/Sell check columns and the target-name column. Keyboard
        /// actions, GetFocusedTick and AddToComposite use it to pick a row's call or put.
        /// </summary>
        public bool IsFocusCall => mainView.FocusedColumn.AbsoluteIndex < colStrikePrice.AbsoluteIndex;

        #endregion
        /// <summary>
        /// Latch for HandleException: only the first paint exception is logged, so a failure that
        /// repeats on every repaint does not flood the log.
        /// </summary>
        bool isHandleException = false;
        /// <summary>
        /// Guards OnLoad so data loading, event hookup and timer start happen once per instance;
        /// hooking the grid events twice would make every handler run twice.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Request flag for a deferred re-sort and column refit, set by sort ends, combo changes
        /// and font changes and consumed on the timer's next 1.5-second slot when no key is held.
        /// It starts true, so the first slot after load refits.
        /// </summary>
        private bool isBestFitColumns = true;

        /// <summary>
        /// Optional host hook: when set, AddToComposite passes the chosen contract codes here
        /// instead of opening the composition calculator form through the module service.
        /// </summary>
        public Action<List<NativeCodeID>> AddToCompositionCalc;

        /// <summary>
        /// InitializeComponent must run first because Init creates the view model and applies the
        /// theme, which writes to panelTop and mainView.
        /// </summary>
        public OptionQuotes()
        {
            InitializeComponent();
            Init();
            ControlAppearance.ControlAutoSize(this, false, false, false, true);
        }
        /// <summary>
        /// Order matters: the view model loads its data and show type before InitMainView hides
        /// mode-specific columns and builds the layout file name from that type; BindData then
        /// attaches the grid and combos, and only afterwards does the timer start polling the
        /// model.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            ViewModel.LoadInitData();
            InitMainView();
            BindData();
            RestoreFontSetting();
            RefreshTimer.Start();
        }
        /// <summary>
        /// The timer is stopped before the view model is cleaned up so no Tick runs against a
        /// cleaned model. In custom-quote mode the current displayed order is then saved by walking
        /// the grid rows, and finally the shared fonts, brush and string formats are released.
        /// </summary>
        public override void Cleanup()
        {
            timer?.Stop();
            timer?.Dispose();
            if (ViewModel != null)
            {
                ViewModel.Cleanup();

                if (ViewModel.OptionShowType == EOptionShowType.CustomQuote)
                {
                    SaveSortedCodeList();
                }
            }

            font12?.Dispose();
            font14?.Dispose();
            font14B?.Dispose();
            font15?.Dispose();
            brush?.Dispose();
            sfCenter?.Dispose();
            sfRight?.Dispose();

            base.Cleanup();
        }

        #region Init

        /// <summary>
        /// Counts timer ticks from 0 to 2; the third tick does the slower work and resets it to 0.
        /// </summary>
        private int timerTimes;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Gives the view model four callbacks into the view: tick batches go to UpdateTick, combo
        /// rebinding to ClearComboBoxData, reselecting combo items to SelectTargetItem, and a
        /// yes/cancel prompt to ShowConfirmDialog.
        /// </summary>
        private void Init()
        {
            this.Text = "期权T型报价";
            ModuleItemInfo = ModuleItemConstant.OptionQuotes;
            this.ViewModel = new OptionQuotesViewModel(this);

            this.ViewModel.UpdateTick = this.UpdateTick;
            this.ViewModel.ResetBindings = this.ClearComboBoxData;
            this.ViewModel.SelectTargetItem = SelectTargetItem;
            this.ViewModel.ShowConfirmDialog = this.ShowConfirmDialog;
            this.SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.SysThemeType);
        }

        /// <summary>
        /// The grid shows DisplayTickEntities directly, and MainView_CustomColumnDisplayText
        /// indexes that same list by list-source index, so both must refer to the same collection.
        /// In custom-quote mode the three filter combos are disabled.
        /// </summary>
        private void BindData()
        {
            // Grid绑定
            this.gridControl.DataSource = this.ViewModel.DisplayTickEntities;
            this.mainView.BestFitColumns();
            // 合约类别绑定
            this.BindCategoryList();
            this.BindTargetList();
            this.BindExpireDateList();


            if (this.ViewModel.OptionShowType == EOptionShowType.CustomQuote)
            {
                cmbCategories.Enabled = false;
                cmbTargets.Enabled = false;
                cmbExpiredDate.Enabled = false;
            }
        }

        /// <summary>
        /// One-way binding: when the view model raises a change for CategoryList, the combo's
        /// DataSource is replaced. WinForms rejects a second binding to the same control property,
        /// so these Bind methods may only run on combos whose bindings are empty or were cleared.
        /// </summary>
        private void BindCategoryList()
        {
            this.cmbCategories.DataBindings.Add("DataSource", this.ViewModel, "CategoryList", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Binds both the list and the combo's visibility, so the view model can hide the target
        /// combo by raising IsShowTargetList.
        /// </summary>
        private void BindTargetList()
        {
            this.cmbTargets.DataBindings.Add("DataSource", this.ViewModel, "TargetList", false, DataSourceUpdateMode.OnPropertyChanged);
            this.cmbTargets.DataBindings.Add("Visible", this.ViewModel, "IsShowTargetList", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// The top strip draws SelectedExpireDate, so it is repainted whenever the expiry list is
        /// rebound.
        /// </summary>
        private void BindExpireDateList()
        {
            this.cmbExpiredDate.DataBindings.Add("DataSource", this.ViewModel, "ExpireDateList", false, DataSourceUpdateMode.OnPropertyChanged);
            this.cmbExpiredDate.DataBindings.Add("Visible", this.ViewModel, "IsShowExpireDateList", false, DataSourceUpdateMode.OnPropertyChanged);
            this.RefreshData();
        }

        /// <summary>
        /// Drops the bindings and items of the target and expiry combos and makes both visible
        /// again, leaving them ready for a fresh BindTargetList and BindExpireDateList. The view
        /// model reaches it through its ResetBindings callback; the category handler calls it
        /// directly.
        /// </summary>
        private void ClearComboBoxData()
        {
            
            this.cmbTargets.DataBindings.Clear();
            this.cmbTargets.DataSource = null;
            this.cmbTargets.Visible = true;
          
            this.cmbExpiredDate.DataBindings.Clear();
            this.cmbExpiredDate.DataSource = null;
            this.cmbExpiredDate.Visible = true;        
        }

        private void InitMainView()
        {
            // SearchResult mode hides the four Buy/Sell check columns, and every mode except
            // CustomQuote hides the target-name and expiry-date columns, so those two appear only
            // for custom quotes.
            void InitColumns()
            {
                if (this.ViewModel?.OptionShowType == EOptionShowType.SearchResult)
                {
                    colBuy_C.Visible = false;
                    colSell_C.Visible = false;
                    colSell_P.Visible = false;
                    colBuy_P.Visible = false;
                }
                if (this.ViewModel?.OptionShowType != EOptionShowType.CustomQuote)
                {
                    colTargetName.Visible = false;
                    colStrExpiredDate.Visible = false;
                }

                InitCallPutCols();
            }

            // Splits columns around the checkbox block by collection index. Columns before
            // colBuy_C are each inserted at the front of callCols, so it runs from colLast_C
            // outward to colSettlePrice_C; columns after colBuy_P are appended, so putCols runs
            // from colLast_P outward to colSettlePrice_P. Index i in both lists is the mirrored
            // pair, e.g. callCols[1] is the call FluctuationC column and putCols[1] the put one.
            // The lists are built once and kept afterwards.
            void InitCallPutCols()
            {
                if (callCols == null || putCols == null)
                {
                    callCols = callCols ?? (callCols = new List<GridColumn>());
                    putCols = putCols ?? (putCols = new List<GridColumn>());
                    commCols = commCols ?? (commCols = new List<GridColumn> { colTargetName, colStrExpiredDate });

                    callCols.Clear();
                    putCols.Clear();
                    foreach (var gridColumn in mainView.Columns.OrderBy(it => it.AbsoluteIndex))
                    {
                        if (gridColumn.AbsoluteIndex < colBuy_C.AbsoluteIndex)
                        {
                            callCols.Insert(0, gridColumn);
                        }
                        else if (gridColumn.AbsoluteIndex > colBuy_P.AbsoluteIndex)
                        {
                            putCols.Add(gridColumn);
                        }
                    }
                }
            }

            InitColumns();

            // Loads the saved layout from a file name that includes the show type, so each mode
            // keeps its own layout; the bar manager and SetGridTheme are handed over as well.
            DevWfHelper.InitGridControl(gridControl, true, GetLayoutFileName(), string.Empty, false, false, this.barManager1, SetGridTheme);
            this.mainView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.mainView.OptionsView.ShowIndicator = false;
            // MultiSelect lets several rows be chosen for delete, add-to-custom and
            // add-to-composite; the view stays editable so the Buy/Sell check columns, which lack
            // AllowEdit = false, can be toggled.
            this.mainView.OptionsSelection.MultiSelect = true;
            this.mainView.OptionsView.ColumnAutoWidth = false;
            this.mainView.OptionsView.RowAutoHeight = false;
            this.mainView.OptionsView.ShowGroupPanel = false;
            this.mainView.OptionsBehavior.Editable = true;
            this.mainView.OptionsBehavior.ReadOnly = false;
            // With these two off, live updates neither keep the focused row in place nor
            // reposition rows as values change; RefreshSort re-applies the sort on the timer
            // instead.
            this.mainView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            this.mainView.OptionsBehavior.ImmediateUpdateRowPosition = false;
            this.mainView.OptionsFind.AllowFindPanel = false;
            // Header and rows share one height, converted from 26 through the DPI helper.
            this.mainView.ColumnPanelRowHeight 
                = this.mainView.RowHeight  
                = Win32Helper.GetDpiAwareY(26);
            // All event hookups live here, behind OnLoad's once-only guard and after the layout
            // has been loaded.
            this.mainView.PopupMenuShowing += MainView_PopupMenuShowing;
            this.mainView.CustomColumnDisplayText += MainView_CustomColumnDisplayText;
            this.mainView.RowCellStyle += MainView_RowCellStyle;
            this.mainView.CustomDrawCell += MainView_CustomDrawCell;
            this.mainView.CustomDrawColumnHeader += MainView_CustomDrawColumnHeader;
            this.mainView.ColumnPositionChanged += MainView_ColumnPositionChanged;
            this.mainView.ColumnWidthChanged += MainView_ColumnWidthChanged;
            this.mainView.EndSorting += MainView_EndSorting;
            this.mainView.CellValueChanging += MainView_CellValueChanging;
            this.gridControl.MouseDown += GridControl_MouseDown;
            this.gridControl.MouseDoubleClick += GridControl_MouseDoubleClick;
            this.gridControl.KeyDown += GridControl_KeyDown;
            this.gridControl.KeyUp += GridControl_KeyUp;
            this.cmbCategories.SelectionChangeCommitted += CmbCategories_SelectionChangeCommitted;
            this.cmbTargets.SelectionChangeCommitted += CmbTargets_SelectionChangeCommitted;
            this.cmbExpiredDate.SelectionChangeCommitted += CmbExpiredDate_SelectionChangeCommitted;
        }

        /// <summary>
        /// Replaces the grid's built-in menu. Hits on rows and the footer get no menu here, because
        /// GridControl_MouseDown opens this control's own context menu for rows. Elsewhere, such as
        /// on headers, a new popup lists only callCols for show/hide plus a best-fit-all item; it
        /// needs a BarManager taken from the grid control's Tag and gives up if none is there.
        /// </summary>
        private void MainView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            var gv = sender as GridView;
            if (e.Menu == null || gv == null)
            {
                return;
            }
            e.Menu.Items.Clear();

            if (e.HitInfo.InRow || e.HitInfo.HitTest == GridHitTest.Footer)
            {
                return;
            }

            GridControlTag tag;
            if ((tag = gv.GridControl.Tag as GridControlTag) == null)
            {
                return;
            }

            var barManager = tag.Tag as BarManager;
            if (barManager == null)
            {
                return;
            }

            var popupMenu = new PopupMenu() { Manager = barManager };
            DevWfHelper.AddGridViewPopupMenuShowColumns(callCols, popupMenu);

            DevWfHelper.AddGridViewPopupMenuBastFitAllColumn(gv.GridControl, popupMenu, true);

            popupMenu.ShowPopup(gv.GridControl.PointToScreen(e.Point));
        }

        /// <summary>
        /// Fires while a Buy/Sell check cell is being toggled, with the new value carried in the
        /// event; a null value counts as unchecked.
        /// </summary>
        private void MainView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            TShapeTickEntity tick = mainView.GetRow(e.RowHandle) as TShapeTickEntity;
            if (tick != null)
            {
                bool isCheck = e.Value != null ? (bool)e.Value : false;
                UpdateCOByBuySell(e.Column, tick, isCheck);
            }
        }

        /// <summary>
        /// Re-entrancy flag shared by the width and position handlers: setting a partner column's
        /// width or index raises the same events again, and this flag makes those nested calls
        /// return at once.
        /// </summary>
        bool isChanging;
        private List<DevExpress.XtraGrid.Columns.GridColumn> callCols;
        private List<DevExpress.XtraGrid.Columns.GridColumn> putCols;
        private List<DevExpress.XtraGrid.Columns.GridColumn> commCols;
        private OptionQuotesViewModel viewModel;
        // 对Call列/Put列就行同步宽度设置
        private void MainView_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            if (isChanging || putCols == null || callCols == null)
            {
                return;
            }

            // The changed side is decided by collection index relative to colBuy_C; then every
            // pair is copied from that side to the other, so widening the call last-price column
            // to 90 sets the put last-price column to 90.
            var isCallCol = e.Column.AbsoluteIndex < colBuy_C.AbsoluteIndex;

            // 此为标志位，当程序同步除当前列以此列的宽度后，同理会触发列宽发生变化的事件，造成循环调用。
            isChanging = true;
            for (int i = 0; i < putCols.Count; i++)
            {
                if (isCallCol)
                {
                    putCols[i].Width = callCols[i].Width;
                }
                else
                {
                    callCols[i].Width = putCols[i].Width;
                }
            }
            isChanging = false;
        }

        /// <summary>
        /// Result of the last mouse hit test, overwritten on each mouse-down and double-click.
        /// </summary>
        GridHitInfo gridHitInfo;
        /// <summary>
        /// A double-click on a row opens the K-line chart for the focused side; ShowKLineChart
        /// selects the focused tick before opening it.
        /// </summary>
        private void GridControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            gridHitInfo = gridControl.MainView.CalcHitInfo(new Point(e.X, e.Y)) as GridHitInfo;
            if (gridHitInfo.InRow)
            {
                ShowKLineChart(true);
            }
        }
        /// <summary>
        /// Only row hits and the empty area below the rows pass. A hit on a column selects that
        /// row's call or put in the view model, split at the strike column. The right button then
        /// opens the rebuilt context menu, and the invalidate redraws the focused-side highlight
        /// from CustomDrawCell.
        /// </summary>
        private void GridControl_MouseDown(object sender, MouseEventArgs e)
        {
            gridHitInfo = gridControl.MainView.CalcHitInfo(new Point(e.X, e.Y)) as GridHitInfo;
            if (!gridHitInfo.InRow && gridHitInfo.HitTest != GridHitTest.EmptyRow)
            {
                return;
            }

            if (gridHitInfo.Column != null)
            {
                bool isCallPart = gridHitInfo.Column.AbsoluteIndex < colStrikePrice.AbsoluteIndex;
                SelectTick(gridHitInfo.RowHandle, isCallPart);
            }

            if (e.Button == MouseButtons.Right)
            {
                this.ShowContextMenu(this.PointToScreen(e.Location));
            }

            mainView.Invalidate();
        }

        /// <summary>
        /// Hands the chosen side's tick to the view model. A handle that does not resolve to an
        /// entity is ignored; a null call or put is passed on as is.
        /// </summary>
        private void SelectTick(int rowHandle, bool isCall)
        {
            TShapeTickEntity tShapTick = mainView.GetRow(rowHandle) as TShapeTickEntity;
            if (tShapTick != null)
            {
                var tick = isCall ? tShapTick.Call : tShapTick.Put;
                this.ViewModel.SelectTick(tick, true);
            }
        }

        /// <summary>
        /// Maps the edited column to the row's matching checkable cell, marks it chosen or not, and
        /// asks the view model to add or update the combination order. Only colBuy_C, colSell_C and
        /// colBuy_P are tested, so any other edited column, in practice colSell_P, lands on the
        /// sell-put cell.
        /// </summary>
        private void UpdateCOByBuySell(GridColumn column, TShapeTickEntity tShapTick, bool isCheck)
        {
            CheckableWrappedTick commOrderCells;

            if (column == colBuy_C)
            {
                commOrderCells = tShapTick.CheckStautsBuyCall;
            }
            else if (column == colSell_C)
            {
                commOrderCells = tShapTick.CheckStautsSellCall;
            }
            else if (column == colBuy_P)
            {
                commOrderCells = tShapTick.CheckStautsBuyPut;
            }
            else
            {
                commOrderCells = tShapTick.CheckStautsSellPut;
            }

            commOrderCells.Choosed = isCheck;
            this.ViewModel.ActionAddOrUpdateCompositionOrder?.Invoke(commOrderCells);
        }

        /// <summary>
        /// True between KeyDown and KeyUp on the grid; Timer_Tick skips the deferred re-sort and
        /// best fit while it is set, so rows do not jump under a held key.
        /// </summary>
        bool isPressKey = false;
        /// <summary>
        /// Ctrl+Enter selects the focused tick without a chart, plain Enter opens the K-line, plain
        /// Up/Down reselect the focused row's tick on the focused side, Alt+Up/Down reorder custom
        /// rows and Alt+W refits columns. Up/Down with any other modifier do nothing; only keys
        /// outside these branches reach CommonPreviewKeyDown. Setting Handled stops the grid from
        /// also acting on the key.
        /// </summary>
        private void GridControl_KeyDown(object sender, KeyEventArgs e)
        {
            isPressKey = true;
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Return)
            {
                var tick = GetFocusedTick();
                this.ViewModel.SelectTick(tick, true);
                return;
            }
            else if (e.KeyCode == Keys.Return)
            {
                ShowKLineChart(true);
                e.Handled = true;
                return;
            }
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                if (e.Modifiers == Keys.None)
                {
                    SelectTick(mainView.FocusedRowHandle, IsFocusCall);
                    return;
                }
                else if (e.Modifiers == Keys.Alt)
                {
                    if (e.KeyCode == Keys.Up)
                    {
                        MoveUpCustomOptionQuote();
                        e.Handled = true;
                        return;
                    }
                    else if (e.KeyCode == Keys.Down)
                    {
                        MoveDownCustomOptionQuote();
                        e.Handled = true;
                        return;
                    }
                }
            }
            else if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.W)
            {
                this.mainView.BestFitColumns();
                e.Handled = true;
                return;
            }
            else
            {
                CommonPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Ctrl+Z returns false and does nothing. Delete removes the selected custom rows and
        /// reports handled; any other key goes to ClientHelper.ShowInsertGoodsTactic with the
        /// allowed search types and InsertGoodsService_Inserted as the callback, and its result is
        /// returned.
        /// </summary>
        private bool CommonPreviewKeyDown(KeyEventArgs e)
        {
            if (!e.Control || e.KeyCode != Keys.Z)
            {
                if (e.KeyCode == Keys.Delete)
                {
                    DeleteCustomOptionQuote();
                    return true;
                }
                else
                {
                    return ClientHelper.ShowInsertGoodsTactic(e, ESearchType.StkContract | ESearchType.PlexContract | ESearchType.SpecialShow, InsertGoodsService_Inserted, false, false, false);
                }
            }

            return false;
        }

        /// <summary>
        /// Converts each inserted item's code to a NativeCodeID and passes the whole batch to the
        /// view model in one call; a null or empty item list does nothing.
        /// </summary>
        private void InsertGoodsService_Inserted(object sender, TBPlus.Modules.Interfaces.Insert.InsertedEventArgs e)
        {
            if (e.InsertGoodsItems != null && e.InsertGoodsItems.Count > 0)
            {
                var dataIds = new List<NativeCodeID>();
                foreach (var item in e.InsertGoodsItems)
                {
                    var codeId = item.CodeID.nCodeID.GetCodeID();
                    dataIds.Add(codeId);
                }

                this.ViewModel?.InsertGoods(dataIds);
            }
        }

        private void GridControl_KeyUp(object sender, KeyEventArgs e)
        {
            isPressKey = false;
        }

        /// <summary>
        /// Formats every cell's text from the entity itself, found by list-source index, which
        /// indexes the bound list rather than the displayed order and so stays right under sorting.
        /// Out-of-range indexes and null entities keep the grid's own text.
        /// </summary>
        private void MainView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (ViewModel == null || this.ViewModel.DisplayTickEntities == null || e.ListSourceRowIndex < 0 || e.ListSourceRowIndex >= this.ViewModel.DisplayTickEntities.Count)
            {
                return;
            }

            TShapeTickEntity tShapeTick = this.ViewModel.DisplayTickEntities[e.ListSourceRowIndex];
            if (tShapeTick == null)
            {
                return;
            }
            string txt = GetFormatDisplayText(e.Column.FieldName, tShapeTick);
            e.DisplayText = txt;
        }

        /// <summary>
        /// After a sort, refits only the columns that are actually sorted, then flags a full refit
        /// for the next timer slot.
        /// </summary>
        private void MainView_EndSorting(object sender, EventArgs e)
        {
            var sortColumns = mainView.SortedColumns as IEnumerable<GridColumn>;
            foreach (var col in sortColumns)
            {
                if (col.SortOrder != DevExpress.Data.ColumnSortOrder.None)
                {
                    col.BestFit();
                }
            }
            gridControl.Invalidate();
            this.isBestFitColumns = true;
        }

        /// <summary>
        /// Mirrors a moved column to its partner: the partner gets the moved column's index counted
        /// from the right, so with 27 visible columns a call column at 9 sends its put partner to
        /// 27 - 9 - 1 = 17. A hidden column, whose index is negative, hides its partner. Layout
        /// handling is suspended while the indexes change.
        /// </summary>
        private void MainView_ColumnPositionChanged(object sender, EventArgs e)
        {
            if (isChanging)
            {
                return;
            }
            isChanging = true;
            this.gridControl.SetIsIgnoreLayout(true);
            if (sender is GridColumn col)
            {
                var isCallPart = col.AbsoluteIndex < colBuy_C.AbsoluteIndex;
                for (var i = 0; i < putCols.Count; i++)
                {
                    if (isCallPart)
                    {
                        if (callCols[i].VisibleIndex < 0)
                            putCols[i].VisibleIndex = callCols[i].VisibleIndex;
                        else
                        {
                            putCols[i].VisibleIndex = mainView.VisibleColumns.Count - callCols[i].VisibleIndex - 1;
                        }
                    }
                    else
                    {
                        if (putCols[i].VisibleIndex < 0) callCols[i].VisibleIndex = putCols[i].VisibleIndex;
                        else
                        {
                            callCols[i].VisibleIndex = mainView.VisibleColumns.Count - putCols[i].VisibleIndex - 1;
                        }
                    }
                }
            }

            // Band kept clear around the strike: 4 in custom mode, 1 for search results, 3
            // otherwise. A movable call column whose collection index is at least size before the
            // strike, but whose visible index has come within size of it, goes back to strike -
            // size; put columns go to strike + size + 1. With size 3 and the strike at visible 11,
            // a call column dragged to 10 returns to 8.
            var size = this.ViewModel?.OptionShowType == EOptionShowType.CustomQuote ? 4 : ((this.ViewModel?.OptionShowType == EOptionShowType.SearchResult) ? 1 : 3);

            foreach (GridColumn c in mainView.Columns)
            {
                if (c.VisibleIndex >= 0 && c.OptionsColumn.AllowMove)
                {
                    if ((c.AbsoluteIndex <= colStrikePrice.AbsoluteIndex - size)
                        && c.VisibleIndex > colStrikePrice.VisibleIndex - size)
                    {
                        c.VisibleIndex = colStrikePrice.VisibleIndex - size;
                    }
                    else if ((c.AbsoluteIndex >= colStrikePrice.AbsoluteIndex + size)
                        && c.VisibleIndex < colStrikePrice.VisibleIndex + size)
                    {
                        c.VisibleIndex = colStrikePrice.VisibleIndex + size + 1;
                    }
                }
            }
            isChanging = false;
            this.gridControl.SetIsIgnoreLayout(false);
        }
        /// <summary>
        /// 绘制列头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainView_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            // Colors headers by region: call columns before colBuy_C dark red, put columns after
            // colBuy_P dark green, the middle block of check, target, strike and expiry headers
            // the theme's strike color, and the header area without a column dark gray. A hot
            // header keeps the same RGB at alpha 160. The caption is drawn white 3 pixels below
            // its rectangle's top, inner elements are repainted white, and Handled stops the
            // default drawing.
            Color backColor;

            if (e.Column != null && e.Column.AbsoluteIndex < colBuy_C.AbsoluteIndex)
            {
                //看涨
                backColor = Color.FromArgb(100, 20, 10);
            }
            else if (e.Column != null && e.Column.AbsoluteIndex > colBuy_P.AbsoluteIndex)
            {
                //看跌
                backColor = Color.FromArgb(30, 100, 60);
            }
            else if (e.Column != null)
            {
                //交割价
                backColor = this.StrikePriceBackColor;
            }
            else
            {
                backColor = Color.FromArgb(20, 20, 20);
            }

            Color hoverColor = Color.FromArgb(160, backColor.R, backColor.G, backColor.B);
            backColor = e.Info.State == ObjectState.Hot ? hoverColor : backColor;

            e.Cache.FillRectangle(backColor, e.Bounds);
            e.Graphics.DrawString(
                e.Info.Caption,
                e.Appearance.Font,
                Brushes.White,
                e.Info.CaptionRect.X, e.Info.CaptionRect.Y + 3);

            foreach (DrawElementInfo elementInfo in e.Info.InnerElements)
            {
                if (elementInfo.Visible)
                {
                    elementInfo.ElementPainter.DefaultAppearance.ForeColor = Color.White;
                    ObjectPainter.DrawObject(e.Cache, elementInfo.ElementPainter, elementInfo.ElementInfo);
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// Sets cell backgrounds by region and row state. Strike cells take up/down-active colors
        /// from the row's StrikePriceType, except in custom-quote mode where they stay plain; the
        /// four check columns use the plain column color. Unselected call cells get
        /// ColumnBackColorSZ when the row is in the money and put cells when it is not, never in
        /// custom-quote mode; selected rows use SelectedRowColor. Last-price and signed-value
        /// columns then get their fore colors.
        /// </summary>
        private void MainView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            TShapeTickEntity tShapeTick = mainView.GetRow(e.RowHandle) as TShapeTickEntity;
            if (tShapeTick == null || e.Column == null)
            {
                return;
            }

            // True only in CustomQuote mode; there it switches off the in-the-money and
            // strike-direction shading.
            bool isResultMode = this.ViewModel?.OptionShowType == EOptionShowType.CustomQuote;

            int[] selectedRows = mainView.GetSelectedRows();

            if (e.Column == colStrikePrice)
            {
                if (isResultMode)
                {
                    e.Appearance.BackColor = this.StrikePriceBackColor;
                }
                else switch (tShapeTick.eStrikePriceType)
                    {
                        case StrikePriceType.UpTActive:
                            e.Appearance.BackColor = this.StrikePriceBackColorUp;
                            break;
                        case StrikePriceType.DownTActive:
                            e.Appearance.BackColor = this.StrikePriceBackColorDown;
                            break;
                        default:
                            e.Appearance.BackColor = this.StrikePriceBackColor;
                            break;
                    }
            }
            else if (e.Column == colBuy_C || e.Column == colSell_C || e.Column == colSell_P || e.Column == colBuy_P)
            {
                e.Appearance.BackColor = this.ColumnBackColor;
            }
            else
            {
                if (e.Column.AbsoluteIndex < colStrikePrice.AbsoluteIndex && (!selectedRows.Contains(e.RowHandle)))
                {
                    e.Appearance.BackColor = (!isResultMode && tShapeTick.InTheMoney) ? this.ColumnBackColorSZ : this.ColumnBackColor;
                }
                else if (e.Column.AbsoluteIndex > colStrikePrice.AbsoluteIndex && (!selectedRows.Contains(e.RowHandle)))
                {
                    e.Appearance.BackColor = (!isResultMode && (!tShapeTick.InTheMoney)) ? this.ColumnBackColorSZ : this.ColumnBackColor;
                }
                else if (selectedRows.Contains(e.RowHandle))
                {
                    e.Appearance.BackColor = this.SelectedRowColor;
                }
            }

            if (e.Column == colLast_C)
            {
                this.SetLastPriceColor(tShapeTick, tShapeTick.Call, e);
            }
            else if (e.Column == colLast_P)
            {
                this.SetLastPriceColor(tShapeTick, tShapeTick.Put, e);
            }
            else if (e.Column == this.gridColumn8
                || e.Column == this.gridColumn9
                || e.Column == this.gridColumn17
                || e.Column == this.gridColumn18
                || e.Column == this.colDelta_C
                || e.Column == this.colGamma_C
                || e.Column == this.colTheta_C
                || e.Column == this.colVega_C
                || e.Column == this.colRho_C
                || e.Column == this.colDelta_P
                || e.Column == this.colGamma_P
                || e.Column == this.colTheta_P
                || e.Column == this.colVega_P
                || e.Column == this.colRho_P)
            {
                // Change, change-percent and Greek cells are colored by the sign of their value
                // through DataToColor; a value that is not IComparable, such as null, leaves the
                // color as it is.
                if (e.CellValue is IComparable colValue)
                {
                    SetColumnForeColor(e, colValue);
                }
            }
        }


        /// <summary>
        /// Highlights only the half of the focused row that holds the focused column: call cells
        /// before colBuy_C or put cells after colBuy_P, leaving the check, strike and target cells
        /// unchanged.
        /// </summary>
        private void MainView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.RowHandle == mainView.FocusedRowHandle)
            {
                if (IsFocusCall)
                {
                    if (e.Column.AbsoluteIndex < colBuy_C.AbsoluteIndex)
                        e.Appearance.BackColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.LineColor);
                }
                else
                {
                    if (e.Column.AbsoluteIndex > colBuy_P.AbsoluteIndex)
                        e.Appearance.BackColor = ThemeColors.GetElementColor(BriviVik.Common.Theme.EElementColor.LineColor);
                }
            }
        }

        #endregion

        #region 工具栏下拉列表

        /// <summary>
        /// Both dependent combos are cleared before the category is written, then rebound so they
        /// show the target and expiry lists the view model now holds; rebinding without the clear
        /// would add a second binding to the same property.
        /// </summary>
        private void CmbCategories_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            this.ClearComboBoxData();
            this.ViewModel.SelectedCategory = this.cmbCategories.SelectedItem as ContractCategory;
            this.isBestFitColumns = true;
            this.BindTargetList();
            this.BindExpireDateList();
        }

        /// <summary>
        /// Only the expiry combo depends on the target, so only its bindings are cleared and
        /// re-added; the target combo keeps its binding.
        /// </summary>
        private void CmbTargets_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            this.cmbExpiredDate.DataBindings.Clear();
            this.cmbExpiredDate.DataSource = null;
            this.ViewModel.SelectedTarget = this.cmbTargets.SelectedItem as TargetInfo;
            this.isBestFitColumns = true;
            this.BindExpireDateList();
        }

        /// <summary>
        /// Expiry is the last filter, so no combo needs rebinding here; only a refit is requested.
        /// </summary>
        private void CmbExpiredDate_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            this.ViewModel.SelectedExpireDate = this.cmbExpiredDate.SelectedItem as ContractExpiredInfo;
            this.isBestFitColumns = true;
        }
        #endregion

        /// <summary>
        /// Reached through the view model's SelectTargetItem callback: rebinds the target and
        /// expiry combos, then pushes the view model's current category, target and expiry into the
        /// three combos.
        /// </summary>
        private void SelectTargetItem()
        {
            this.BindTargetList();
            this.BindExpireDateList();
            this.cmbCategories.SelectedItem = this.ViewModel.SelectedCategory;
            this.cmbTargets.SelectedItem = this.ViewModel.SelectedTarget;
            this.cmbExpiredDate.SelectedItem = this.ViewModel.SelectedExpireDate;
        }

        /// <summary>
        /// Runs on the UI thread every 500 ms. On every third tick it clears last-price flashes
        /// and, if a refit is pending and no key is down, re-sorts and refits once. On every tick
        /// it checks the view model's IsRefresh flag and, if set, clears it and repaints the top
        /// strip, so many updates between ticks cause one repaint.
        /// </summary>
        private void Timer_Tick(object sender, System.EventArgs e)
        {
            this.timerTimes++;

            if (this.timerTimes % 3 == 0)
            {
                this.ResetLastPriceColor();

                if (this.isBestFitColumns && !isPressKey)
                {
                    this.RefreshSort();
                    this.GridControlBestFitColumns();
                    this.isBestFitColumns = false;
                }

                this.timerTimes = 0;
            }

            if (!this.ViewModel.IsRefresh)
            {
                return;
            }
            this.ViewModel.IsRefresh = false;
            this.RefreshData();
        }

        /// <summary>
        /// Only repaints the top strip; the grid is not touched here.
        /// </summary>
        private void RefreshData()
        {
            if (this.ViewModel == null)
            {
                return;
            }
            this.panelTop.Refresh();
        }

        /// <summary>
        /// 面板顶部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelTop_Paint(object sender, PaintEventArgs e)
        {
            // Draws a two-row strip: captions at y 5 (the target label at 15) and the underlying's
            // values at y 25, each at a fixed x scaled by the DPI factors. Values appear only when
            // the view model has a TargetTick. Stock contracts show a dash for open interest, its
            // capital, its change and change rate.
            try
            {
                Graphics graphics = e.Graphics;
                brush.Color = this.TargetTickTitleColor;
                //标题
                graphics.DrawString("标的", font14, brush, 5 * this.scaleX, 15 * this.scaleY);
                graphics.DrawString("到期日", font14, brush, 280 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("最新价", font14, brush, 380 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("涨跌C", font14, brush, 450 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("涨幅C%", font14, brush, 520 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("现手", font14, brush, 590 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("成交量", font14, brush, 650 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("成交额", font14, brush, 730 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("持仓量", font14, brush, 800 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("持仓资金", font14, brush, 870 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("仓差", font14, brush, 950 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("仓差率", font14, brush, 1010 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("买价", font14, brush, 1080 * this.scaleX, 5 * this.scaleY);
                graphics.DrawString("买量", font14, brush, 1150 * this.scaleX, 5 * this.scaleY);
                //内容
                if (this.ViewModel?.TargetTick != null)
                {
                    brush.Color = this.TargetTickNameColor;
                    TickDeepLevelEntity tick = ViewModel.TargetTick;
                    bool isStock = CodeIDExtensions.IsStockContract(tick.CodeID);
                    graphics.DrawString(this.ViewModel?.SelectedExpireDate?.ExpiredDate, font14, brush, 280 * this.scaleX, 25 * this.scaleY);

                    //最新价
                    brush.Color = CommonHelper.TickToColor(tick.Last, tick, false, false, true);
                    graphics.DrawString(CommonHelper.FormatNumberString(tick.Last, tick.CodeID), font14, brush, 380 * this.scaleX, 25 * this.scaleY);

                    //涨跌colorChange
                    brush.Color = CommonHelper.DataToColor(tick.FluctuationC, false);
                    graphics.DrawString(CommonHelper.FormatNumberString(tick.FluctuationC, tick.CodeID, true), font14, brush, 450 * this.scaleX, 25 * this.scaleY);

                    //涨跌幅
                    graphics.DrawString(tick.FluctuationCSpread.ToString("P"), font14, brush, 520 * this.scaleX, 25 * this.scaleY);

                    brush.Color = this.TargetTickColor;
                    //现手
                    graphics.DrawString(CommonHelper.NumericToEmptyString(tick.TickVol, true).ToString(), font14, brush, 590 * this.scaleX, 25 * this.scaleY);

                    //成交量
                    graphics.DrawString(CommonHelper.TurnOverFormatString(tick.TotalVol, true), font14, brush, 650 * this.scaleX, 25 * this.scaleY);

                    //成交额
                    graphics.DrawString(CommonHelper.TurnOverFormatString(tick.TurnOver, true), font14, brush, 730 * this.scaleX, 25 * this.scaleY);

                    //持仓量
                    graphics.DrawString(isStock ? "-" : CommonHelper.NumericToEmptyString(tick.OpenInt, true).ToString(), font14, brush, 800 * this.scaleX, 25 * this.scaleY);

                    //持仓资金
                    graphics.DrawString(isStock ? "-" : CommonHelper.TurnOverFormatString(tick.OpenCapital, true), font14, brush, 870 * this.scaleX, 25 * this.scaleY);

                    //仓差
                    graphics.DrawString(isStock ? "-" : $"{tick.OpenIntChg}", font14, brush, 950 * this.scaleX, 25 * this.scaleY);

                    //仓差率
                    graphics.DrawString(isStock ? "-" : CommonHelper.OpenIntChgRangeToEmptyString(tick.OpenIntChgRange), font14, brush, 1010 * this.scaleX, 25 * this.scaleY);

                    //买一价
                    graphics.DrawString(CommonHelper.FormatNumberString(tick.Bid0, tick.CodeID), font14, brush, 1080 * this.scaleX, 25 * this.scaleY);

                    //买一量
                    graphics.DrawString($"{tick.BidVol0:F0}", font14, brush, 1150 * this.scaleX, 25 * this.scaleY);
                }
            }
            catch (Exception ex)
            {
                // Drawing errors are caught so painting does not throw out of the Paint event;
                // HandleException logs only the first one.
                HandleException(ex);
            }
        }

        private void HandleException(Exception ex)
        {
            if (isHandleException)
            {
                return;
            }
            isHandleException = true;
            TBUtils.Log.Logger.Info(ex.ToString());
        }

        #region Grid

        #region 更新自动列宽

        /// <summary>
        /// Posted with BeginInvoke so it runs after the current message has been handled, and
        /// skipped without a handle because BeginInvoke needs one. The best fit measures at most 50
        /// rows, bounding its cost on long option chains, and the limit is put back to -1
        /// afterwards.
        /// </summary>
        public void GridControlBestFitColumns(int bestFitMaxRowCount = -1)
        {
            if (IsDisposed || !this.IsHandleCreated)
            {
                return;
            }
            this.BeginInvoke(new Action(() =>
            {
                this.mainView.OptionsView.BestFitMaxRowCount = 50;
                this.mainView.BestFitColumnContentWidth();
                this.mainView.OptionsView.BestFitMaxRowCount = -1;
            }));
        }
        #endregion

        #endregion

        #region BackGround

        /// <summary>
        /// Receives tick batches through the view model callback, which may come from another
        /// thread, and posts them to the UI thread. The posted delegate checks again whether the
        /// model has been cleaned, because Cleanup can run between posting and running.
        /// </summary>
        private void UpdateTick(List<TickDeepLevelEntity> tickEntityList)
        {
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            this.BeginInvoke(new Action(() =>
            {
                if (this.ViewModel == null || ViewModel.IsCleaned)
                {
                    return;
                }

                this.ViewModel.UpdateTicks(tickEntityList);
            }));
        }

        #endregion

        #region Font

        /// <summary>
        /// Applies the shared quote font settings with the T suffix and flags a refit, since a new
        /// font changes the needed column widths.
        /// </summary>
        private void RestoreFontSetting()
        {
            // 行情页面统一使用 T 设置
            QuoteFontHelper.SetFontSize(mainView, SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeTypeT);
            QuoteFontHelper.SetFontBold(mainView, SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBoldT);
            this.isBestFitColumns = true;
        }

        /// <summary>
        /// Applies the new size to the grid, flags a refit and stores it in the global quote
        /// settings, which are saved at once, so RestoreFontSetting picks it up next time.
        /// </summary>
        private void ChangeFontSize(TBFontSize fsize)
        {
            QuoteFontHelper.SetFontSize(mainView, fsize);
            this.isBestFitColumns = true;

            SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeTypeT = fsize;
            SysGlobals.SaveSysQuoteSettings();
        }

        /// <summary>
        /// Same flow as ChangeFontSize, for the bold flag.
        /// </summary>
        private void ChangeFontBold(bool isFontBold)
        {
            QuoteFontHelper.SetFontBold(mainView, isFontBold);
            this.isBestFitColumns = true;

            SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBoldT = isFontBold;
            SysGlobals.SaveSysQuoteSettings();
        }

        #endregion

        #region 右键菜单

        /// <summary>
        /// Builds a cell's text from its bound field name; any field name not listed, such as the
        /// check columns, yields an empty string that becomes the cell text. Prices use the
        /// precision of the contract's own code ID, and volumes and open interest go through the
        /// shared turnover and numeric formatters.
        /// </summary>
        private string GetFormatDisplayText(string fieldName, TShapeTickEntity tShapeTick)
        {
            string result = string.Empty;
            var callId = tShapeTick.Call?.CodeID;
            var putId = tShapeTick.Put?.CodeID;
            switch (fieldName)
            {
                case "PairTickID.Price":
                    // The strike is formatted with the precision of the call contract's target
                    // code, not the option's own code.
                    result = CommonHelper.FormatNumberString(tShapeTick.PairTickID.Price, tShapeTick.Call?.GetContractProperty()?.GetTargetCodeID());
                    break;
                case "Call.TargetName":
                    // Target name and expiry fall back to the put when the call's value is null or
                    // empty, so a row that only has a put still shows them.
                    result = string.IsNullOrEmpty(tShapeTick.Call?.GetTargetName()) ? tShapeTick.Put?.GetTargetName() : tShapeTick.Call?.GetTargetName();
                    break;
                case "Call.StrExpiredDate":
                    result = string.IsNullOrEmpty(tShapeTick.Call?.StrExpiredDate) ? tShapeTick.Put?.StrExpiredDate : tShapeTick.Call?.StrExpiredDate;
                    break;

                case "Call.OpenInt":
                    result = CommonHelper.NumericToEmptyString(tShapeTick.Call?.OpenInt, true).ToString();
                    break;
                case "Put.OpenInt":
                    result = CommonHelper.NumericToEmptyString(tShapeTick.Put?.OpenInt, true).ToString();
                    break;

                case "Call.TotalVol":
                    result = CommonHelper.TurnOverFormatString(tShapeTick.Call?.TotalVol, true);
                    break;
                case "Put.TotalVol":
                    result = CommonHelper.TurnOverFormatString(tShapeTick.Put?.TotalVol, true);
                    break;

                case "Call.Ask0":
                    result = CommonHelper.FormatNumberString(tShapeTick.Call?.Ask0, callId);
                    break;
                case "Put.Ask0":
                    result = CommonHelper.FormatNumberString(tShapeTick.Put?.Ask0, putId);
                    break;

                case "Call.Bid0":
                    result = CommonHelper.FormatNumberString(tShapeTick.Call?.Bid0, callId);
                    break;
                case "Put.Bid0":
                    result = CommonHelper.FormatNumberString(tShapeTick.Put?.Bid0, putId);
                    break;

                case "Call.FluctuationCSpread":
                    result = tShapeTick.Call?.FluctuationCSpread.ToString("P");
                    break;
                case "Put.FluctuationCSpread":
                    result = tShapeTick.Put?.FluctuationCSpread.ToString("P");
                    break;

                case "Call.FluctuationC":
                    result = CommonHelper.FormatNumberString(tShapeTick.Call?.FluctuationC, callId);
                    break;
                case "Put.FluctuationC":
                    result = CommonHelper.FormatNumberString(tShapeTick.Put?.FluctuationC, putId);
                    break;

                case "Call.Last":
                    result = CommonHelper.FormatNumberString(tShapeTick.Call?.Last, callId);
                    break;
                case "Put.Last":
                    result = CommonHelper.FormatNumberString(tShapeTick.Put?.Last, putId);
                    break;
                case "Call.SettlePrice":
                    result = CommonHelper.FormatNumberString(tShapeTick.Call?.SettlePrice, callId);
                    break;
                case "Put.SettlePrice":
                    result = CommonHelper.FormatNumberString(tShapeTick.Put?.SettlePrice, putId);
                    break;
                case "ContractCall.InnerVol":
                    // Two decimals and a trailing percent sign, e.g. 23.456 gives 23.46%; a null
                    // contract prints only the percent sign. The Greeks below use four decimals,
                    // e.g. 0.52349 gives 0.5235.
                    result = $"{tShapeTick.ContractCall?.InnerVol:F2}%";
                    break;
                case "ContractPut.InnerVol":
                    result = $"{tShapeTick.ContractPut?.InnerVol:F2}%";
                    break;

                case "ContractCall.InnerValue":
                    result = CommonHelper.FormatNumberString(tShapeTick.ContractCall?.InnerValue, callId);
                    break;
                case "ContractPut.InnerValue":
                    result = CommonHelper.FormatNumberString(tShapeTick.ContractPut?.InnerValue, putId);
                    break;

                case "ContractCall.TimeValue":
                    result = CommonHelper.FormatNumberString(tShapeTick.ContractCall?.TimeValue, callId);
                    break;
                case "ContractPut.TimeValue":
                    result = CommonHelper.FormatNumberString(tShapeTick.ContractPut?.TimeValue, putId);
                    break;

                case "ContractCall.AbstractPrice":
                    result = CommonHelper.FormatNumberString(tShapeTick.ContractCall?.AbstractPrice, callId);
                    break;
                case "ContractPut.AbstractPrice":
                    result = CommonHelper.FormatNumberString(tShapeTick.ContractPut?.AbstractPrice, putId);
                    break;

                case "ContractCall.Rho":
                    result = $"{tShapeTick.ContractCall?.Rho:F4}";
                    break;
                case "ContractPut.Rho":
                    result = $"{tShapeTick.ContractPut?.Rho:F4}";
                    break;

                case "ContractCall.Vega":
                    result = $"{tShapeTick.ContractCall?.Vega:F4}";
                    break;
                case "ContractPut.Vega":
                    result = $"{tShapeTick.ContractPut?.Vega:F4}";
                    break;

                case "ContractCall.Theta":
                    result = $"{tShapeTick.ContractCall?.Theta:F4}";
                    break;
                case "ContractPut.Theta":
                    result = $"{tShapeTick.ContractPut?.Theta:F4}";
                    break;

                case "ContractCall.Gamma":
                    result = $"{tShapeTick.ContractCall?.Gamma:F4}";
                    break;
                case "ContractPut.Gamma":
                    result = $"{tShapeTick.ContractPut?.Gamma:F4}";
                    break;

                case "ContractCall.Delta":
                    result = $"{tShapeTick.ContractCall?.Delta:F4}";
                    break;
                case "ContractPut.Delta":
                    result = $"{tShapeTick.ContractPut?.Delta:F4}";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Overrides RowCellStyle for the last-price cells. The fore color comes from the price
        /// direction; a fresh increase flashes white on red and a decrease white on green. With no
        /// change the background is restored by side and in-the-money state, using SelectedRowColor
        /// for the focused row rather than for the selection.
        /// </summary>
        private void SetLastPriceColor(TShapeTickEntity tShapTick, TickDeepLevelEntity tick, RowCellStyleEventArgs e)
        {
            if (tick == null)
            {
                return;
            }
            var lastPriceLevel = tick.LastPriceIsChanged;
            bool isResultMode = this.ViewModel?.OptionShowType == EOptionShowType.CustomQuote;
            e.Appearance.ForeColor = CommonHelper.TickToColor(tick.Last, tick, true, false, true);
            switch (lastPriceLevel)
            {
                case PriceChangeStatus.Increase:
                    e.Appearance.BackColor = Color.FromArgb(255, 255, 0, 0);
                    e.Appearance.ForeColor = Color.FromArgb(255, 255, 255, 255);
                    break;
                case PriceChangeStatus.Decrease:
                    e.Appearance.BackColor = Color.FromArgb(255, 0, 128, 0);
                    e.Appearance.ForeColor = Color.FromArgb(255, 255, 255, 255);
                    break;
                case PriceChangeStatus.None:
                    var isSelected = e.RowHandle == mainView.FocusedRowHandle;
                    if (e.Column.AbsoluteIndex < colStrikePrice.AbsoluteIndex)
                    {
                        e.Appearance.BackColor = isSelected ? this.SelectedRowColor :
                            (
                                (false == isResultMode && tShapTick.InTheMoney) ? this.ColumnBackColorSZ : this.ColumnBackColor
                            );

                    }
                    else if (e.Column.AbsoluteIndex > colStrikePrice.AbsoluteIndex)
                    {
                        e.Appearance.BackColor = isSelected ? this.SelectedRowColor :
                            (
                                (false == isResultMode && !tShapTick.InTheMoney) ? this.ColumnBackColorSZ : this.ColumnBackColor
                            );
                    }
                    break;
            }
        }


        /// <summary>
        /// Clears the flash state of changed last prices on the timer's 1.5-second slot and
        /// repaints only that last-price cell. Because of the else, a row with both sides flashing
        /// has its call cleared first and its put on the next slot. Each cleared tick is assigned
        /// back to its property so the entity's setter runs again.
        /// </summary>
        private void ResetLastPriceColor()
        {
            for (int i = 0; i < this.ViewModel.DisplayTickEntities.Count; i++)
            {
                TShapeTickEntity tr = this.ViewModel.DisplayTickEntities[i];
                if (tr != null)
                {
                    if (tr.Call != null && tr.Call.LastPriceIsChanged != PriceChangeStatus.None)
                    {
                        tr.Call.ResetLastPriceIsChanged();
                        tr.Call = tr.Call;
                        mainView.InvalidateRowCell(i, colLast_C);
                    }
                    else if (tr.Put != null && tr.Put.LastPriceIsChanged != PriceChangeStatus.None)
                    {
                        tr.Put.ResetLastPriceIsChanged();
                        tr.Put = tr.Put;
                        mainView.InvalidateRowCell(i, colLast_P);
                    }
                }
            }
        }


        /// <summary>
        /// Converts the cell value to double and colors it by sign through DataToColor.
        /// </summary>
        private void SetColumnForeColor(RowCellStyleEventArgs e, IComparable colValue)
        {
            e.Appearance.ForeColor = CommonHelper.DataToColor(Convert.ToDouble(colValue), false);
        }

        /// <summary>
        /// Returns the focused row's call or put, chosen by IsFocusCall; null when the focused row
        /// is not an entity or that side is null.
        /// </summary>
        private TickDeepLevelEntity GetFocusedTick()
        {
            TickDeepLevelEntity tick = null;
            TShapeTickEntity tShapTick = mainView.GetRow(mainView.FocusedRowHandle) as TShapeTickEntity;
            if (tShapTick != null)
            {
                tick = IsFocusCall ? tShapTick.Call : tShapTick.Put;
            }
            return tick;
        }

        /// <summary>
        /// Builds a per-workspace, per-module, per-mode layout file under the user layout folder;
        /// workspace W, content C and mode CustomQuote give WCCustomQuote.xml.
        /// </summary>
        private string GetLayoutFileName()
        {
            string showType = this.ViewModel.OptionShowType.ToString();
            var name = $"{WorkspaceName}{GetModuleContentName()}{showType}";

            return $@"{SystemConfig.UserLayoutFilePath}\{name}.xml";
        }

        /// <summary>
        /// Selects the focused tick, then opens a SuperChart for it: isDefaultK true for the K-line
        /// view and false for the time-sharing view, matching the two Analysis menu items. Global
        /// ganged mode is switched on and all groups are cancelled before the form is shown;
        /// nothing opens when no tick ends up selected.
        /// </summary>
        private void ShowKLineChart(bool isDefaultK)
        {
            this.ViewModel?.SelectTick(GetFocusedTick(), true);

            if (this.ViewModel?.SelectedTickEntity == null)
            {
                return;
            }

            var form = new SuperChart(isDefaultK, this.ViewModel.SelectedTickEntity.CodeID, null)
            {
                WorkspaceName = WorkspaceName,
                IsUseWsSettings = true,
                IsQuote = true
            };
            form.SetIsGlobalGanged(true);
            form.ViewModel.CancelAllGroupCmd.Execute(null);
            FormHelper.ShowForm(form.ModuleItemInfo, form, Form, false, false, true, true, false, false, true);

        }

        /// <summary>
        /// Rebuilt on every right-click so items reflect the current mode and font settings: mode
        /// items first, then add-to-composite, restore-default-sort with a separator when items
        /// come before it, an Analysis submenu for K-line and time-sharing, and the font submenu.
        /// </summary>
        private void ResetContextMenu()
        {
            if (this.ViewModel == null)
            {
                return;
            }
            this.popupMenu.ItemLinks.Clear();

            LoadCustomQuoteMenu();

            var barBtnAddToComposite = new BarButtonItem { Caption = "添加到组合计算" };
            barBtnAddToComposite.ItemClick += (o, e) => { AddToComposite(); };
            this.popupMenu.ItemLinks.Add(barBtnAddToComposite, false);

            var barBtnRestoreDefSort = new BarButtonItem { Caption = "恢复默认排序" };
            barBtnRestoreDefSort.ItemClick += (o, e) => { RestoreDefaultSort(); };
            this.popupMenu.ItemLinks.Add(barBtnRestoreDefSort, this.popupMenu.ItemLinks.Count > 0);

            var barBtnAnalyse = new BarSubItem { Caption = "分析" };
            this.popupMenu.ItemLinks.Add(barBtnAnalyse);

            var barBtnKLineWindow = new BarButtonItem { Caption = "显示K线" };
            barBtnKLineWindow.ItemClick += (o, e) => { ShowKLineChart(true); };
            barBtnAnalyse.ItemLinks.Add(barBtnKLineWindow);

            var barBtnTimeSharingWindow = new BarButtonItem { Name = "bbiTimeSharingWindow", Caption = "显示分时" };
            barBtnTimeSharingWindow.ItemClick += (o, e) => { ShowKLineChart(false); };
            barBtnAnalyse.ItemLinks.Add(barBtnTimeSharingWindow);

            LoadFontSizeList();
        }

        /// <summary>
        /// Custom-quote mode gets save-order, add, delete, move up/down, import and export items
        /// with separators between groups, and the shortcut texts match the keys handled in
        /// GridControl_KeyDown. Other modes get one item that adds the selected rows to the custom
        /// quote.
        /// </summary>
        private void LoadCustomQuoteMenu()
        {
            if (this.ViewModel.OptionShowType == EOptionShowType.CustomQuote)
            {
                var miSaveSortAfterAdjust = new BarButtonItem { Caption = "按当前顺序保存" };
                miSaveSortAfterAdjust.ItemClick += (o, e) => { SaveSort(); };
                popupMenu.ItemLinks.Add(miSaveSortAfterAdjust);
                var barAdd = new BarButtonItem { Caption = "添加" };
                barAdd.ItemClick += (o, e) =>
                {
                    // Unlike the keyboard path, the Add item limits the search types to
                    // StkContract.
                    ClientHelper.ShowInsertGoodsTactic(ESearchType.StkContract, InsertGoodsService_Inserted, true, true, false);
                };
                popupMenu.ItemLinks.Add(barAdd, true);
                var barDelete = new BarButtonItem { Caption = "删除", ShortcutKeyDisplayString = "Delete" };
                barDelete.ItemClick += (o, e) => { DeleteCustomOptionQuote(); };
                popupMenu.ItemLinks.Add(barDelete);
                var barMoveUp = new BarButtonItem { Caption = "上移", ShortcutKeyDisplayString = "Alt + Up" };
                barMoveUp.ItemClick += (o, e) => { MoveUpCustomOptionQuote(); };
                popupMenu.ItemLinks.Add(barMoveUp, true);
                var barMoveDown = new BarButtonItem { Caption = "下移", ShortcutKeyDisplayString = "Alt + Down" };
                barMoveDown.ItemClick += (o, e) => { MoveDownCustomOptionQuote(); };
                popupMenu.ItemLinks.Add(barMoveDown);
                var barImport = new BarButtonItem { Caption = "批量导入" };
                barImport.ItemClick += (o, e) => { ImportCustomOptionQuote(); };
                popupMenu.ItemLinks.Add(barImport, true);
                var barExport = new BarButtonItem { Caption = "导出" };
                barExport.ItemClick += (o, e) => { SaveToCustomQuote(); };
                popupMenu.ItemLinks.Add(barExport);
            }
            else
            {
                var barAddToCustomQuote = new BarButtonItem { Caption = "添加到自定义行情" };
                barAddToCustomQuote.ItemClick += (o, e) => { AddToCustom(); };
                popupMenu.ItemLinks.Add(barAddToCustomQuote);
            }
        }

        /// <summary>
        /// The bold item starts from the saved flag and passes its Checked state on click. Each
        /// TBFontSize value becomes a check item in group 4, so only one size stays checked; the
        /// enum value rides in Tag and is read back on click. The first size item gets a separator
        /// to part it from the bold item.
        /// </summary>
        private void LoadFontSizeList()
        {
            var barBtnFontSize = new BarSubItem { Caption = "字体大小" };
            popupMenu.ItemLinks.Add(barBtnFontSize, true);

            var bciFontBold = new BarCheckItem
            {
                Checked = SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBoldT,
                Caption = "加粗"
            };
            bciFontBold.ItemClick += (o, e) => { ChangeFontBold(bciFontBold.Checked); };
            barBtnFontSize.ItemLinks.Add(bciFontBold);

            var fontSizes = Enum.GetValues(typeof(TBFontSize));
            int count = 0;
            foreach (TBFontSize tbFontSize in fontSizes)
            {
                var bci = new BarCheckItem
                {
                    Name = "bciFontSize" + tbFontSize,
                    Caption = CommonHelper.GetFontSizeText(tbFontSize),
                    Checked = SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeTypeT == tbFontSize,
                    Tag = tbFontSize,
                    GroupIndex = 4
                };
                bci.ItemClick += (o, e) =>
                {
                    if (e.Item is BarCheckItem item)
                        ChangeFontSize((TBFontSize)item.Tag);
                };
                if (count == 0) barBtnFontSize.ItemLinks.Add(bci, true);
                else barBtnFontSize.ItemLinks.Add(bci);
                count++;
            }
        }

        private void ShowContextMenu(Point pt)
        {
            this.ResetContextMenu();
            popupMenu.ShowPopup(pt);
        }
        #endregion

        #region Base Function

        /// <summary>
        /// Adds the selected rows by their call codes, the same codes SaveSortedCodeList stores for
        /// each custom row.
        /// </summary>
        private void AddToCustom()
        {
            var customCodes = GetSelectedRows().Select(it => it.Call.CodeID).ToList();
            this.ViewModel?.InsertGoods(customCodes);
        }

        /// <summary>
        /// Does nothing outside custom-quote mode; otherwise the view model gets every selected
        /// row.
        /// </summary>
        private void DeleteCustomOptionQuote()
        {
            if (ViewModel?.OptionShowType == EOptionShowType.CustomQuote)
            {
                ViewModel?.DeleteCustomOptionQuote(GetSelectedRows());
            }
        }

        /// <summary>
        /// Moves the focused selected row up one place in the custom list, then selects and focuses
        /// the index from PreviewMove minus one: focused at row 5, the row moves and row 4 becomes
        /// selected and focused. MoveDownCustomOptionQuote mirrors this with plus one.
        /// </summary>
        private void MoveUpCustomOptionQuote()
        {
            if (ViewModel?.OptionShowType != EOptionShowType.CustomQuote)
            {
                return;
            }
            var index = PreviewMove();
            var rows = GetSelectedRows(true);
            ViewModel.MoveUp(rows?.FirstOrDefault());
            mainView.SelectRow(--index);
            mainView.FocusedRowHandle = index;
        }

        private void MoveDownCustomOptionQuote()
        {
            if (ViewModel?.OptionShowType != EOptionShowType.CustomQuote)
            {
                return;
            }
            var index = PreviewMove();
            var rows = GetSelectedRows(true);
            ViewModel.MoveDown(rows?.FirstOrDefault());
            mainView.SelectRow(++index);
            mainView.FocusedRowHandle = index;
        }

        /// <summary>
        /// If any column is sorted, the displayed order is first saved as the custom order and the
        /// sort cleared, so the move acts on the order the user sees. IsResetFocusedTick is off
        /// while focus and selection are put back on the same row index. Returns the focused index
        /// taken before saving.
        /// </summary>
        private int PreviewMove()
        {
            var index = mainView.FocusedRowHandle;
            var cnt = mainView.SortedColumns.Where(it => it.SortOrder != DevExpress.Data.ColumnSortOrder.None).Count();
            if (cnt > 0)
            {
                //存在排序列 先保存 再清除排序列
                ViewModel.IsResetFocusedTick = false;
                SaveSort();
                mainView.FocusedRowHandle = index;
                mainView.ClearSelection();
                mainView.SelectRow(index);
                ViewModel.IsResetFocusedTick = true;
            }
            return index;
        }
        /// <summary>
        /// Opens a modal quote-type picker filtered by QuotesTypeHelper.OptionSecDataID and, on OK,
        /// inserts the codes of every tick in each checked type in one batch.
        /// </summary>
        private void ImportCustomOptionQuote()
        {
            if (ViewModel?.OptionShowType != EOptionShowType.CustomQuote)
            {
                return;
            }
            var quoteTypesView = new BriviVik.Modules.Common.View.Common.QuotesTypesView(true, true, null,
                BriviVik.Common.QuotesTypeHelper.OptionSecDataID, null, false, true, true);
            var commInterface = new BriviVik.Common.Interface.FormOptions(quoteTypesView.Text) { ShowDialog = true, ShowMaximizeBox = false, ShowMinimizeBox = false, FormSize = quoteTypesView.Size };
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(quoteTypesView, commInterface) == DialogResult.OK)
            {
                var dataIds = new List<NativeCodeID>();
                foreach (var qt in quoteTypesView.CheckedQuotesTypes)
                {
                    var ticks = QuotesTypeDatas.GetTicksByQuotesType(qt, null, null);
                    dataIds.AddRange(ticks.Select(it => it.CodeID));
                }

                this.ViewModel?.InsertGoods(dataIds);
            }
        }

        /// <summary>
        /// Exports every displayed row to a chosen custom quote group: all call codes first, then
        /// all put codes, so three rows give C1, C2, C3, P1, P2, P3. Cancelling or picking a type
        /// without a custom ID exports nothing.
        /// </summary>
        public void SaveToCustomQuote()
        {
            if (ViewModel?.OptionShowType != EOptionShowType.CustomQuote)
            {
                return;
            }
            var quoteTypesView = new BriviVik.Modules.Common.View.Common.QuotesTypesView(true, false, false, null, null, true, true, true);
            var commInterface = new BriviVik.Common.Interface.FormOptions(quoteTypesView.Text) { ShowDialog = true, ShowMaximizeBox = false, ShowMinimizeBox = false, FormSize = quoteTypesView.Size };
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(quoteTypesView, commInterface) == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(quoteTypesView.SelectedQuotesType?.CustomQuotesID))
                {
                    return;
                }
                var dataIds = this.ViewModel.DisplayTickEntities.Select(it => it.Call.CodeID).ToList();
                var putIds = this.ViewModel.DisplayTickEntities.Select(it => it.Put.CodeID).ToList();
                dataIds.AddRange(putIds);
                CustomQuoteHelper.AddToCustomQuoteGroupEx(quoteTypesView.SelectedQuotesType.CustomQuotesID, dataIds, true, false, default(NativeCodeID));
            }
        }

        /// <summary>
        /// Collects one contract code per selected row, from the call or the put according to the
        /// focused column's side; rows whose contract property is null are skipped.
        /// </summary>
        private void AddToComposite()
        {
            var rows = GetSelectedRows();
            List<NativeCodeID> textCells = new List<NativeCodeID>();
            foreach (var item in rows)
            {
                var contract = (IsFocusCall ? item.Call : item.Put).GetContractProperty();
                if (contract != null)
                    textCells.Add(contract.CodeID);
            }

            if (this.AddToCompositionCalc == null)
            {
                ServiceLocator.Current.GetInstance<IModuleService>().ShowCompositionCalcForm(this, textCells);
            }
            else
            {
                this.AddToCompositionCalc(textCells);
            }
        }

        public void SaveSort()
        {
            SaveSortedCodeList();
        }

        /// <summary>
        /// 还原行情默认排序
        /// </summary>
        private void RestoreDefaultSort()
        {
            // Custom quotes return to their stored order just by dropping the sort; other modes
            // restore the default grid layout and then sort by strike, highest first.
            if (this.ViewModel.IsCustomQuote)
            {
                mainView.SortInfo.Clear();
                mainView.RefreshData();
            }
            else
            {
                DevWfHelper.RestoreDefGridLayout(gridControl);
                // 排序设置在布局之后，否则恢复默认设置会重置自动排序到别的字段
                SortByColumn(colStrikePrice.FieldName);
            }
        }

        /// <summary>
        /// 刷新排序
        /// </summary>
        public void RefreshSort()
        {
            // Re-applies the current sort so rows move to their new places, since with
            // ImmediateUpdateRowPosition off updated values do not reorder rows by themselves.
            // Sort infos are captured, every column's order and the view's sort are cleared, and
            // the same infos are added back; the focused handle, a position rather than a row, is
            // set back. Calls from other threads are reposted; nothing happens after disposal or
            // cleanup.
            if (IsDisposed || !this.IsHandleCreated || IsCleared)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshSort));
                return;
            }
            var focusedRowHandle = mainView.FocusedRowHandle;
            var sortInfos = new List<GridColumnSortInfo>();
            foreach (GridColumn c in mainView.SortedColumns)
            {
                var sortInfo = new GridColumnSortInfo(c, c.SortOrder);
                sortInfos.Add(sortInfo);
            }
            foreach (GridColumn c in mainView.Columns)
            {
                c.SortOrder = DevExpress.Data.ColumnSortOrder.None;
            }
            mainView.SortInfo.Clear();
            mainView.ClearSorting();
            mainView.SortInfo.AddRange(sortInfos.ToArray());
            mainView.FocusedRowHandle = focusedRowHandle;
        }

        /// <summary>
        /// Replaces any sort with a descending sort on the given field; an unknown field name
        /// leaves the grid unchanged.
        /// </summary>
        private void SortByColumn(string fieldName)
        {
            var column = mainView.Columns.ColumnByFieldName(fieldName);
            if (column != null)
            {
                mainView.SortInfo.Clear();
                var sortInfo = new GridColumnSortInfo(column, DevExpress.Data.ColumnSortOrder.Descending);
                mainView.SortInfo.Add(sortInfo);
                mainView.RefreshData();
            }
        }

        /// <summary>
        /// Walks rows in displayed order, handles 0 to RowCount - 1, so an active sort decides the
        /// saved order, and records each row's call code. The grid layout is saved as well, the
        /// list goes to the view model, and sorting is cleared only after the order has been
        /// captured.
        /// </summary>
        private void SaveSortedCodeList()
        {
            List<NativeCodeID> customCodes = new List<NativeCodeID>();

            for (int i = 0; i < mainView.RowCount; i++)
            {
                var data = mainView.GetRow(i) as TShapeTickEntity;
                if (data != null)
                {
                    customCodes.Add(data.Call.CodeID);
                }
            }
            DevWfHelper.SaveGridControlLayout(gridControl);
            this.ViewModel?.SaveCustomOptionQuote(customCodes, true);
            mainView.ClearSorting();
        }

        /// <summary>
        /// With isFocusRow, returns at most one row: the focused row if it is selected, otherwise
        /// the first selected row, and an empty list when nothing is selected. Otherwise returns
        /// every selected row in the order GetSelectedRows gives; a row that is not an entity is
        /// added as null.
        /// </summary>
        public List<TShapeTickEntity> GetSelectedRows(bool isFocusRow = false)
        {
            List<TShapeTickEntity> rows = new List<TShapeTickEntity>();
            if (isFocusRow)
            {
                var selectRows = mainView.GetSelectedRows();
                if (selectRows.Count() <= 0)
                {
                    return rows;
                }
                var initialRowHandle = selectRows.FirstOrDefault();
                foreach (int rowHandle in selectRows)
                {
                    if (rowHandle == mainView.FocusedRowHandle)
                    {
                        initialRowHandle = rowHandle;
                        break;
                    }
                }
                TShapeTickEntity tr = mainView.GetRow(initialRowHandle) as TShapeTickEntity;
                if (tr != null)
                {
                    rows.Add(tr);
                }
            }
            else
            {
                int[] rowHandles = mainView.GetSelectedRows();
                foreach (int rowHandle in rowHandles)
                {
                    rows.Add(mainView.GetRow(rowHandle) as TShapeTickEntity);
                }
            }
            return rows;
        }

        /// <summary>
        /// Shows an OK/Cancel box whose text is the message followed by the display names that
        /// GetCodeStr builds from codeIdList, then a question mark. Returns true for OK and null
        /// otherwise, never false.
        /// </summary>
        private bool? ShowConfirmDialog(string msg, List<NativeCodeID> codeIdList = null)
        {
            bool? result = null;
            string strTargetCode = string.Empty, strShowName = string.Empty;
            CommonHelper.GetCodeStr(codeIdList, ref strShowName, ref strTargetCode);
            if (MessageBox.Show($"{msg}{strShowName}?",
                        BriviVik.Common.Resources.Confirm,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                result = true;
            }

            return result;
        }
        #endregion

        #region Designer

        /// <summary>
        /// Owns designer components such as barManager1 and popupMenu, which are created with it
        /// and disposed with it in Dispose.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panelTop;
        private ComboBox cmbCategories;
        /// <summary>
        /// Created hidden in InitializeComponent, with Key and Value as its members.
        /// </summary>
        private ComboBox cmbExch;
        private GridControl gridControl;
        private GridView mainView;
        private GridColumn colSettlePrice_C;
        private GridColumn colDelta_C;
        private GridColumn colGamma_C;
        private GridColumn colTheta_C;
        private GridColumn colVega_C;
        private GridColumn colRho_C;
        private GridColumn colAbstractPrice_C;
        private GridColumn colInnerVol_C;
        private GridColumn gridColumn2;
        private GridColumn gridColumn3;
        private GridColumn gridColumn4;
        private GridColumn gridColumn5;
        private GridColumn gridColumn6;
        private GridColumn gridColumn7;
        private GridColumn gridColumn8;
        private GridColumn gridColumn9;
        private GridColumn colLast_C;
        /// <summary>
        /// colBuy_C and colBuy_P bound the checkbox block; columns before colBuy_C form the call
        /// side and columns after colBuy_P the put side.
        /// </summary>
        private GridColumn colBuy_C;
        private GridColumn colSell_C;
        /// <summary>
        /// Pivot column: IsFocusCall, mouse hit tests, styling and the position band all compare
        /// collection indexes with it; it cannot be moved, focused or resized.
        /// </summary>
        private GridColumn colStrikePrice;
        private GridColumn colTargetName;
        private GridColumn colStrExpiredDate;
        private GridColumn colSell_P;
        private GridColumn colBuy_P;
        private GridColumn colLast_P;
        private GridColumn gridColumn17;
        private GridColumn gridColumn18;
        private GridColumn gridColumn19;
        private GridColumn gridColumn20;
        private GridColumn gridColumn21;
        private GridColumn gridColumn22;
        private GridColumn gridColumn23;
        private GridColumn gridColumn24;
        private GridColumn colInnerVol_P;
        private GridColumn colAbstractPrice_P;
        private GridColumn colRho_P;
        private GridColumn colVega_P;
        private GridColumn colTheta_P;
        private GridColumn colGamma_P;
        private GridColumn colDelta_P;
        private GridColumn colSettlePrice_P;
        private ComboBox cmbTargets;
        private ComboBox cmbExpiredDate;
        private BarManager barManager1;
        private PopupMenu popupMenu;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private Panel panelTopLeft;

        /// <summary>
        /// Disposes designer components only; fonts, brush, timer and string formats are released
        /// in Cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of Columns.AddRange fixes each column's collection index: 17 call columns at 0
        /// to 16, running from settle price in to last price, then the block colBuy_C, colSell_C,
        /// colTargetName, colStrikePrice, colStrExpiredDate, colSell_P, colBuy_P at 17 to 23, then
        /// 17 mirrored put columns at 24 to 40. Region tests and the callCols/putCols pairing rely
        /// on this order. The default visible indexes mirror around the strike at 13, and
        /// cmbTargets and cmbExpiredDate share one location, so their bound Visible values decide
        /// which one shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.gridControl = new GridControl();
            this.mainView = new GridViewEx();
            this.colSettlePrice_C = new GridColumn();
            this.colDelta_C = new GridColumn();
            this.colGamma_C = new GridColumn();
            this.colTheta_C = new GridColumn();
            this.colVega_C = new GridColumn();
            this.colRho_C = new GridColumn();
            this.colAbstractPrice_C = new GridColumn();
            this.colInnerVol_C = new GridColumn();
            this.gridColumn2 = new GridColumn();
            this.gridColumn3 = new GridColumn();
            this.gridColumn4 = new GridColumn();
            this.gridColumn5 = new GridColumn();
            this.gridColumn6 = new GridColumn();
            this.gridColumn7 = new GridColumn();
            this.gridColumn8 = new GridColumn();
            this.gridColumn9 = new GridColumn();
            this.colLast_C = new GridColumn();
            this.colBuy_C = new GridColumn();
            this.colSell_C = new GridColumn();
            this.colTargetName = new GridColumn();
            this.colStrikePrice = new GridColumn();
            this.colStrExpiredDate = new GridColumn();
            this.colSell_P = new GridColumn();
            this.colBuy_P = new GridColumn();
            this.colLast_P = new GridColumn();
            this.gridColumn17 = new GridColumn();
            this.gridColumn18 = new GridColumn();
            this.gridColumn19 = new GridColumn();
            this.gridColumn20 = new GridColumn();
            this.gridColumn21 = new GridColumn();
            this.gridColumn22 = new GridColumn();
            this.gridColumn23 = new GridColumn();
            this.gridColumn24 = new GridColumn();
            this.colInnerVol_P = new GridColumn();
            this.colAbstractPrice_P = new GridColumn();
            this.colRho_P = new GridColumn();
            this.colVega_P = new GridColumn();
            this.colTheta_P = new GridColumn();
            this.colGamma_P = new GridColumn();
            this.colDelta_P = new GridColumn();
            this.colSettlePrice_P = new GridColumn();
            this.panelTop = new PanelEx();
            this.cmbExpiredDate = new ComboBox();
            this.cmbTargets = new ComboBox();
            this.cmbCategories = new ComboBox();
            this.cmbExch = new ComboBox();
            this.barManager1 = new BarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.popupMenu = new PopupMenu(this.components);
            this.panelTopLeft = new PanelEx();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.gridControl)).BeginInit();
            ((ISupportInitialize)(this.mainView)).BeginInit();
            this.panelTop.SuspendLayout();
            ((ISupportInitialize)(this.barManager1)).BeginInit();
            ((ISupportInitialize)(this.popupMenu)).BeginInit();
            this.panelTopLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.gridControl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelTop, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(1452, 871);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // gridControl
            // 
            this.gridControl.Dock = DockStyle.Fill;
            this.gridControl.Location = new Point(0, 50);
            this.gridControl.MainView = this.mainView;
            this.gridControl.Margin = new Padding(0);
            this.gridControl.Name = "gridControl";
            this.gridControl.Size = new Size(1452, 821);
            this.gridControl.TabIndex = 2;
            this.gridControl.ViewCollection.AddRange(new BaseView[] {
            this.mainView});
            // 
            // mainView
            // 
            this.mainView.Columns.AddRange(new GridColumn[] {
            this.colSettlePrice_C,
            this.colDelta_C,
            this.colGamma_C,
            this.colTheta_C,
            this.colVega_C,
            this.colRho_C,
            this.colAbstractPrice_C,
            this.colInnerVol_C,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn5,
            this.gridColumn6,
            this.gridColumn7,
            this.gridColumn8,
            this.gridColumn9,
            this.colLast_C,
            this.colBuy_C,
            this.colSell_C,
            this.colTargetName,
            this.colStrikePrice,
            this.colStrExpiredDate,
            this.colSell_P,
            this.colBuy_P,
            this.colLast_P,
            this.gridColumn17,
            this.gridColumn18,
            this.gridColumn19,
            this.gridColumn20,
            this.gridColumn21,
            this.gridColumn22,
            this.gridColumn23,
            this.gridColumn24,
            this.colInnerVol_P,
            this.colAbstractPrice_P,
            this.colRho_P,
            this.colVega_P,
            this.colTheta_P,
            this.colGamma_P,
            this.colDelta_P,
            this.colSettlePrice_P});
            this.mainView.GridControl = this.gridControl;
            this.mainView.Name = "mainView";
            this.mainView.OptionsBehavior.AutoPopulateColumns = false;
            // 
            // colSettlePrice_C
            // 
            this.colSettlePrice_C.Caption = "今结";
            this.colSettlePrice_C.FieldName = "Call.SettlePrice";
            this.colSettlePrice_C.Name = "colSettlePrice_C";
            this.colSettlePrice_C.OptionsColumn.AllowEdit = false;
            this.colSettlePrice_C.OptionsColumn.ReadOnly = true;
            this.colSettlePrice_C.OptionsFilter.AllowFilter = false;
            // 
            // colDelta_C
            // 
            this.colDelta_C.Caption = "Delta";
            this.colDelta_C.FieldName = "ContractCall.Delta";
            this.colDelta_C.Name = "colDelta_C";
            this.colDelta_C.OptionsColumn.AllowEdit = false;
            this.colDelta_C.OptionsColumn.ReadOnly = true;
            this.colDelta_C.OptionsFilter.AllowFilter = false;
            // 
            // colGamma_C
            // 
            this.colGamma_C.Caption = "Gamma";
            this.colGamma_C.FieldName = "ContractCall.Gamma";
            this.colGamma_C.Name = "colGamma_C";
            this.colGamma_C.OptionsColumn.AllowEdit = false;
            this.colGamma_C.OptionsColumn.ReadOnly = true;
            this.colGamma_C.OptionsFilter.AllowFilter = false;
            // 
            // colTheta_C
            // 
            this.colTheta_C.Caption = "Theta";
            this.colTheta_C.FieldName = "ContractCall.Theta";
            this.colTheta_C.Name = "colTheta_C";
            this.colTheta_C.OptionsColumn.AllowEdit = false;
            this.colTheta_C.OptionsColumn.ReadOnly = true;
            this.colTheta_C.OptionsFilter.AllowFilter = false;
            // 
            // colVega_C
            // 
            this.colVega_C.Caption = "Vega";
            this.colVega_C.FieldName = "ContractCall.Vega";
            this.colVega_C.Name = "colVega_C";
            this.colVega_C.OptionsColumn.AllowEdit = false;
            this.colVega_C.OptionsColumn.ReadOnly = true;
            this.colVega_C.OptionsFilter.AllowFilter = false;
            // 
            // colRho_C
            // 
            this.colRho_C.Caption = "Rho";
            this.colRho_C.FieldName = "ContractCall.Rho";
            this.colRho_C.Name = "colRho_C";
            this.colRho_C.OptionsColumn.AllowEdit = false;
            this.colRho_C.OptionsColumn.ReadOnly = true;
            this.colRho_C.OptionsFilter.AllowFilter = false;
            // 
            // colAbstractPrice_C
            // 
            this.colAbstractPrice_C.Caption = "理论价";
            this.colAbstractPrice_C.FieldName = "ContractCall.AbstractPrice";
            this.colAbstractPrice_C.Name = "colAbstractPrice_C";
            this.colAbstractPrice_C.OptionsColumn.AllowEdit = false;
            this.colAbstractPrice_C.OptionsColumn.ReadOnly = true;
            this.colAbstractPrice_C.OptionsFilter.AllowFilter = false;
            // 
            // colInnerVol_C
            // 
            this.colInnerVol_C.Caption = "隐含波动率";
            this.colInnerVol_C.FieldName = "ContractCall.InnerVol";
            this.colInnerVol_C.Name = "colInnerVol_C";
            this.colInnerVol_C.OptionsColumn.AllowEdit = false;
            this.colInnerVol_C.OptionsColumn.ReadOnly = true;
            this.colInnerVol_C.OptionsFilter.AllowFilter = false;
            this.colInnerVol_C.Visible = true;
            this.colInnerVol_C.VisibleIndex = 0;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "内在价值";
            this.gridColumn2.FieldName = "ContractCall.InnerValue";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.AllowEdit = false;
            this.gridColumn2.OptionsColumn.ReadOnly = true;
            this.gridColumn2.OptionsFilter.AllowFilter = false;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            // 
            // gridColumn3
            // 
            this.gridColumn3.Caption = "时间价值";
            this.gridColumn3.FieldName = "ContractCall.TimeValue";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.AllowEdit = false;
            this.gridColumn3.OptionsColumn.ReadOnly = true;
            this.gridColumn3.OptionsFilter.AllowFilter = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            // 
            // gridColumn4
            // 
            this.gridColumn4.Caption = "持仓量";
            this.gridColumn4.FieldName = "Call.OpenInt";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.AllowEdit = false;
            this.gridColumn4.OptionsColumn.ReadOnly = true;
            this.gridColumn4.OptionsFilter.AllowFilter = false;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 3;
            // 
            // gridColumn5
            // 
            this.gridColumn5.Caption = "成交量";
            this.gridColumn5.FieldName = "Call.TotalVol";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.AllowEdit = false;
            this.gridColumn5.OptionsColumn.ReadOnly = true;
            this.gridColumn5.OptionsFilter.AllowFilter = false;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 4;
            // 
            // gridColumn6
            // 
            this.gridColumn6.Caption = "卖价";
            this.gridColumn6.FieldName = "Call.Ask0";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.OptionsColumn.AllowEdit = false;
            this.gridColumn6.OptionsColumn.ReadOnly = true;
            this.gridColumn6.OptionsFilter.AllowFilter = false;
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 5;
            // 
            // gridColumn7
            // 
            this.gridColumn7.Caption = "买价";
            this.gridColumn7.FieldName = "Call.Bid0";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.OptionsColumn.AllowEdit = false;
            this.gridColumn7.OptionsColumn.ReadOnly = true;
            this.gridColumn7.OptionsFilter.AllowFilter = false;
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 6;
            // 
            // gridColumn8
            // 
            this.gridColumn8.Caption = "涨幅%";
            this.gridColumn8.FieldName = "Call.FluctuationCSpread";
            this.gridColumn8.Name = "gridColumn8";
            this.gridColumn8.OptionsColumn.AllowEdit = false;
            this.gridColumn8.OptionsColumn.ReadOnly = true;
            this.gridColumn8.OptionsFilter.AllowFilter = false;
            this.gridColumn8.Visible = true;
            this.gridColumn8.VisibleIndex = 7;
            // 
            // gridColumn9
            // 
            this.gridColumn9.Caption = "涨跌";
            this.gridColumn9.FieldName = "Call.FluctuationC";
            this.gridColumn9.Name = "gridColumn9";
            this.gridColumn9.OptionsColumn.AllowEdit = false;
            this.gridColumn9.OptionsColumn.ReadOnly = true;
            this.gridColumn9.OptionsFilter.AllowFilter = false;
            this.gridColumn9.Visible = true;
            this.gridColumn9.VisibleIndex = 8;
            // 
            // colLast_C
            // 
            this.colLast_C.Caption = "最新价";
            this.colLast_C.FieldName = "Call.Last";
            this.colLast_C.Name = "colLast_C";
            this.colLast_C.OptionsColumn.AllowEdit = false;
            this.colLast_C.OptionsColumn.ReadOnly = true;
            this.colLast_C.OptionsFilter.AllowFilter = false;
            this.colLast_C.Visible = true;
            this.colLast_C.VisibleIndex = 9;
            // 
            // colBuy_C
            // 
            this.colBuy_C.AppearanceHeader.Options.UseTextOptions = true;
            this.colBuy_C.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colBuy_C.Caption = "买";
            this.colBuy_C.FieldName = "CheckStautsBuyCall.Choosed";
            this.colBuy_C.Name = "colBuy_C";
            this.colBuy_C.OptionsColumn.AllowMove = false;
            this.colBuy_C.OptionsColumn.AllowSize = false;
            this.colBuy_C.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colBuy_C.OptionsFilter.AllowFilter = false;
            this.colBuy_C.Visible = true;
            this.colBuy_C.VisibleIndex = 10;
            this.colBuy_C.Width = 30;
            // 
            // colSell_C
            // 
            this.colSell_C.AppearanceHeader.Options.UseTextOptions = true;
            this.colSell_C.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSell_C.Caption = "卖";
            this.colSell_C.FieldName = "CheckStautsSellCall.Choosed";
            this.colSell_C.Name = "colSell_C";
            this.colSell_C.OptionsColumn.AllowMove = false;
            this.colSell_C.OptionsColumn.AllowSize = false;
            this.colSell_C.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colSell_C.OptionsFilter.AllowFilter = false;
            this.colSell_C.Visible = true;
            this.colSell_C.VisibleIndex = 11;
            this.colSell_C.Width = 30;
            // 
            // colTargetName
            // 
            this.colTargetName.AppearanceCell.Options.UseTextOptions = true;
            this.colTargetName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colTargetName.AppearanceHeader.Options.UseTextOptions = true;
            this.colTargetName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colTargetName.Caption = "标的物";
            this.colTargetName.FieldName = "Call.TargetName";
            this.colTargetName.Name = "colTargetName";
            this.colTargetName.OptionsColumn.AllowEdit = false;
            this.colTargetName.OptionsColumn.AllowMove = false;
            this.colTargetName.OptionsFilter.AllowFilter = false;
            this.colTargetName.Visible = true;
            this.colTargetName.VisibleIndex = 12;
            // 
            // colStrikePrice
            // 
            this.colStrikePrice.AppearanceCell.Options.UseTextOptions = true;
            this.colStrikePrice.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colStrikePrice.AppearanceHeader.Options.UseTextOptions = true;
            this.colStrikePrice.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colStrikePrice.Caption = "购<行权价>沽";
            this.colStrikePrice.FieldName = "PairTickID.Price";
            this.colStrikePrice.Name = "colStrikePrice";
            this.colStrikePrice.OptionsColumn.AllowEdit = false;
            this.colStrikePrice.OptionsColumn.AllowFocus = false;
            this.colStrikePrice.OptionsColumn.AllowMove = false;
            this.colStrikePrice.OptionsColumn.AllowSize = false;
            this.colStrikePrice.OptionsFilter.AllowFilter = false;
            this.colStrikePrice.Visible = true;
            this.colStrikePrice.VisibleIndex = 13;
            this.colStrikePrice.Width = 120;
            // 
            // colStrExpiredDate
            // 
            this.colStrExpiredDate.AppearanceCell.Options.UseTextOptions = true;
            this.colStrExpiredDate.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colStrExpiredDate.AppearanceHeader.Options.UseTextOptions = true;
            this.colStrExpiredDate.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colStrExpiredDate.Caption = "到期日";
            this.colStrExpiredDate.FieldName = "Call.StrExpiredDate";
            this.colStrExpiredDate.Name = "colStrExpiredDate";
            this.colStrExpiredDate.OptionsColumn.AllowEdit = false;
            this.colStrExpiredDate.OptionsColumn.AllowMove = false;
            this.colStrExpiredDate.OptionsFilter.AllowFilter = false;
            this.colStrExpiredDate.Visible = true;
            this.colStrExpiredDate.VisibleIndex = 14;
            // 
            // colSell_P
            // 
            this.colSell_P.AppearanceHeader.Options.UseTextOptions = true;
            this.colSell_P.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSell_P.Caption = "卖";
            this.colSell_P.FieldName = "CheckStautsSellPut.Choosed";
            this.colSell_P.Name = "colSell_P";
            this.colSell_P.OptionsColumn.AllowMove = false;
            this.colSell_P.OptionsColumn.AllowSize = false;
            this.colSell_P.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colSell_P.OptionsFilter.AllowFilter = false;
            this.colSell_P.Visible = true;
            this.colSell_P.VisibleIndex = 15;
            this.colSell_P.Width = 30;
            // 
            // colBuy_P
            // 
            this.colBuy_P.AppearanceHeader.Options.UseTextOptions = true;
            this.colBuy_P.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colBuy_P.Caption = "买";
            this.colBuy_P.FieldName = "CheckStautsBuyPut.Choosed";
            this.colBuy_P.Name = "colBuy_P";
            this.colBuy_P.OptionsColumn.AllowMove = false;
            this.colBuy_P.OptionsColumn.AllowSize = false;
            this.colBuy_P.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colBuy_P.OptionsFilter.AllowFilter = false;
            this.colBuy_P.Visible = true;
            this.colBuy_P.VisibleIndex = 16;
            this.colBuy_P.Width = 30;
            // 
            // colLast_P
            // 
            this.colLast_P.Caption = "最新价";
            this.colLast_P.FieldName = "Put.Last";
            this.colLast_P.Name = "colLast_P";
            this.colLast_P.OptionsColumn.AllowEdit = false;
            this.colLast_P.OptionsColumn.ReadOnly = true;
            this.colLast_P.OptionsFilter.AllowFilter = false;
            this.colLast_P.Visible = true;
            this.colLast_P.VisibleIndex = 17;
            // 
            // gridColumn17
            // 
            this.gridColumn17.Caption = "涨跌";
            this.gridColumn17.FieldName = "Put.FluctuationC";
            this.gridColumn17.Name = "gridColumn17";
            this.gridColumn17.OptionsColumn.AllowEdit = false;
            this.gridColumn17.OptionsColumn.ReadOnly = true;
            this.gridColumn17.OptionsFilter.AllowFilter = false;
            this.gridColumn17.Visible = true;
            this.gridColumn17.VisibleIndex = 18;
            // 
            // gridColumn18
            // 
            this.gridColumn18.Caption = "涨幅%";
            this.gridColumn18.FieldName = "Put.FluctuationCSpread";
            this.gridColumn18.Name = "gridColumn18";
            this.gridColumn18.OptionsColumn.AllowEdit = false;
            this.gridColumn18.OptionsColumn.ReadOnly = true;
            this.gridColumn18.OptionsFilter.AllowFilter = false;
            this.gridColumn18.Visible = true;
            this.gridColumn18.VisibleIndex = 19;
            // 
            // gridColumn19
            // 
            this.gridColumn19.Caption = "买价";
            this.gridColumn19.FieldName = "Put.Bid0";
            this.gridColumn19.Name = "gridColumn19";
            this.gridColumn19.OptionsColumn.AllowEdit = false;
            this.gridColumn19.OptionsColumn.ReadOnly = true;
            this.gridColumn19.OptionsFilter.AllowFilter = false;
            this.gridColumn19.Visible = true;
            this.gridColumn19.VisibleIndex = 20;
            // 
            // gridColumn20
            // 
            this.gridColumn20.Caption = "卖价";
            this.gridColumn20.FieldName = "Put.Ask0";
            this.gridColumn20.Name = "gridColumn20";
            this.gridColumn20.OptionsColumn.AllowEdit = false;
            this.gridColumn20.OptionsColumn.ReadOnly = true;
            this.gridColumn20.OptionsFilter.AllowFilter = false;
            this.gridColumn20.Visible = true;
            this.gridColumn20.VisibleIndex = 21;
            // 
            // gridColumn21
            // 
            this.gridColumn21.Caption = "成交量";
            this.gridColumn21.FieldName = "Put.TotalVol";
            this.gridColumn21.Name = "gridColumn21";
            this.gridColumn21.OptionsColumn.AllowEdit = false;
            this.gridColumn21.OptionsColumn.ReadOnly = true;
            this.gridColumn21.OptionsFilter.AllowFilter = false;
            this.gridColumn21.Visible = true;
            this.gridColumn21.VisibleIndex = 22;
            // 
            // gridColumn22
            // 
            this.gridColumn22.Caption = "持仓量";
            this.gridColumn22.FieldName = "Put.OpenInt";
            this.gridColumn22.Name = "gridColumn22";
            this.gridColumn22.OptionsColumn.AllowEdit = false;
            this.gridColumn22.OptionsColumn.ReadOnly = true;
            this.gridColumn22.OptionsFilter.AllowFilter = false;
            this.gridColumn22.Visible = true;
            this.gridColumn22.VisibleIndex = 23;
            // 
            // gridColumn23
            // 
            this.gridColumn23.Caption = "时间价值";
            this.gridColumn23.FieldName = "ContractPut.TimeValue";
            this.gridColumn23.Name = "gridColumn23";
            this.gridColumn23.OptionsColumn.AllowEdit = false;
            this.gridColumn23.OptionsColumn.ReadOnly = true;
            this.gridColumn23.OptionsFilter.AllowFilter = false;
            this.gridColumn23.Visible = true;
            this.gridColumn23.VisibleIndex = 24;
            // 
            // gridColumn24
            // 
            this.gridColumn24.Caption = "内在价值";
            this.gridColumn24.FieldName = "ContractPut.InnerValue";
            this.gridColumn24.Name = "gridColumn24";
            this.gridColumn24.OptionsColumn.AllowEdit = false;
            this.gridColumn24.OptionsColumn.ReadOnly = true;
            this.gridColumn24.OptionsFilter.AllowFilter = false;
            this.gridColumn24.Visible = true;
            this.gridColumn24.VisibleIndex = 25;
            // 
            // colInnerVol_P
            // 
            this.colInnerVol_P.Caption = "隐含波动率";
            this.colInnerVol_P.FieldName = "ContractPut.InnerVol";
            this.colInnerVol_P.Name = "colInnerVol_P";
            this.colInnerVol_P.OptionsColumn.AllowEdit = false;
            this.colInnerVol_P.OptionsColumn.ReadOnly = true;
            this.colInnerVol_P.OptionsFilter.AllowFilter = false;
            this.colInnerVol_P.Visible = true;
            this.colInnerVol_P.VisibleIndex = 26;
            // 
            // colAbstractPrice_P
            // 
            this.colAbstractPrice_P.Caption = "理论价";
            this.colAbstractPrice_P.FieldName = "ContractPut.AbstractPrice";
            this.colAbstractPrice_P.Name = "colAbstractPrice_P";
            this.colAbstractPrice_P.OptionsColumn.AllowEdit = false;
            this.colAbstractPrice_P.OptionsColumn.ReadOnly = true;
            this.colAbstractPrice_P.OptionsFilter.AllowFilter = false;
            // 
            // colRho_P
            // 
            this.colRho_P.Caption = "Rho";
            this.colRho_P.FieldName = "ContractPut.Rho";
            this.colRho_P.Name = "colRho_P";
            this.colRho_P.OptionsColumn.AllowEdit = false;
            this.colRho_P.OptionsColumn.ReadOnly = true;
            this.colRho_P.OptionsFilter.AllowFilter = false;
            // 
            // colVega_P
            // 
            this.colVega_P.Caption = "Vega";
            this.colVega_P.FieldName = "ContractPut.Vega";
            this.colVega_P.Name = "colVega_P";
            this.colVega_P.OptionsColumn.AllowEdit = false;
            this.colVega_P.OptionsColumn.ReadOnly = true;
            this.colVega_P.OptionsFilter.AllowFilter = false;
            // 
            // colTheta_P
            // 
            this.colTheta_P.Caption = "Theta";
            this.colTheta_P.FieldName = "ContractPut.Theta";
            this.colTheta_P.Name = "colTheta_P";
            this.colTheta_P.OptionsColumn.AllowEdit = false;
            this.colTheta_P.OptionsColumn.ReadOnly = true;
            this.colTheta_P.OptionsFilter.AllowFilter = false;
            // 
            // colGamma_P
            // 
            this.colGamma_P.Caption = "Gamma";
            this.colGamma_P.FieldName = "ContractPut.Gamma";
            this.colGamma_P.Name = "colGamma_P";
            this.colGamma_P.OptionsColumn.AllowEdit = false;
            this.colGamma_P.OptionsColumn.ReadOnly = true;
            this.colGamma_P.OptionsFilter.AllowFilter = false;
            // 
            // colDelta_P
            // 
            this.colDelta_P.Caption = "Delta";
            this.colDelta_P.FieldName = "ContractPut.Delta";
            this.colDelta_P.Name = "colDelta_P";
            this.colDelta_P.OptionsColumn.AllowEdit = false;
            this.colDelta_P.OptionsColumn.ReadOnly = true;
            this.colDelta_P.OptionsFilter.AllowFilter = false;
            // 
            // colSettlePrice_P
            // 
            this.colSettlePrice_P.Caption = "今结";
            this.colSettlePrice_P.FieldName = "Put.SettlePrice";
            this.colSettlePrice_P.Name = "colSettlePrice_P";
            this.colSettlePrice_P.OptionsColumn.AllowEdit = false;
            this.colSettlePrice_P.OptionsColumn.ReadOnly = true;
            this.colSettlePrice_P.OptionsFilter.AllowFilter = false;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = Color.Black;
            this.panelTop.Controls.Add(this.panelTopLeft);
            this.panelTop.Dock = DockStyle.Fill;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Margin = new Padding(0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(1452, 50);
            this.panelTop.TabIndex = 1;
            this.panelTop.Paint += new PaintEventHandler(this.PanelTop_Paint);
            // 
            // cmbExpiredDate
            // 
            this.cmbExpiredDate.DisplayMember = "ExpiredType";
            this.cmbExpiredDate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbExpiredDate.FormattingEnabled = true;
            this.cmbExpiredDate.Location = new Point(160, 12);
            this.cmbExpiredDate.Name = "cmbExpiredDate";
            this.cmbExpiredDate.Size = new Size(110, 20);
            this.cmbExpiredDate.TabIndex = 0;
            // 
            // cmbTargets
            // 
            this.cmbTargets.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTargets.FormattingEnabled = true;
            this.cmbTargets.Location = new Point(160, 12);
            this.cmbTargets.Name = "cmbTargets";
            this.cmbTargets.Size = new Size(110, 20);
            this.cmbTargets.TabIndex = 0;
            // 
            // cmbCategories
            // 
            this.cmbCategories.DisplayMember = "Category";
            this.cmbCategories.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCategories.FormattingEnabled = true;
            this.cmbCategories.Location = new Point(42, 12);
            this.cmbCategories.Name = "cmbCategories";
            this.cmbCategories.Size = new Size(110, 20);
            this.cmbCategories.TabIndex = 0;
            // 
            // cmbExch
            // 
            this.cmbExch.DisplayMember = "Value";
            this.cmbExch.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbExch.FormattingEnabled = true;
            this.cmbExch.Location = new Point(42, 27);
            this.cmbExch.Name = "cmbExch";
            this.cmbExch.Size = new Size(110, 20);
            this.cmbExch.TabIndex = 0;
            this.cmbExch.ValueMember = "Key";
            this.cmbExch.Visible = false;
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.MaxItemId = 0;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new Size(1452, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new Point(0, 871);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new Size(1452, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new Size(0, 871);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new Point(1452, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new Size(0, 871);
            // 
            // popupMenu
            // 
            this.popupMenu.Manager = this.barManager1;
            this.popupMenu.Name = "popupMenu";
            // 
            // panelTopLeft
            // 
            this.panelTopLeft.Controls.Add(this.cmbCategories);
            this.panelTopLeft.Controls.Add(this.cmbExch);
            this.panelTopLeft.Controls.Add(this.cmbTargets);
            this.panelTopLeft.Controls.Add(this.cmbExpiredDate);
            this.panelTopLeft.Dock = DockStyle.Left;
            this.panelTopLeft.Location = new Point(0, 0);
            this.panelTopLeft.Name = "panelTopLeft";
            this.panelTopLeft.Size = new Size(280, 50);
            this.panelTopLeft.BackColor = Color.Transparent;
            this.panelTopLeft.TabIndex = 1;
            // 
            // OptionQuotes
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.FromArgb(77, 77, 77);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "OptionQuotes";
            this.Size = new Size(1452, 871);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.gridControl)).EndInit();
            ((ISupportInitialize)(this.mainView)).EndInit();
            this.panelTop.ResumeLayout(false);
            ((ISupportInitialize)(this.barManager1)).EndInit();
            ((ISupportInitialize)(this.popupMenu)).EndInit();
            this.panelTopLeft.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
