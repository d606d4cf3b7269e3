/*
 * Provides a user control that lists the legs of a composition order in an editable grid, shows
 * their summed profit, loss and Greeks in a painted panel below it, and sends the whole set to be
 * placed through a button. The control holds no order logic of its own: the constructor creates a
 * CompositionOrderViewModel and hands it callbacks, so the view model refreshes the summary panel,
 * rebinds the trade-account list, reads the checked accounts and opens or closes the confirmation
 * dialog through this control. Grid edits flow the other way, since each committed cell change or
 * analysis tick calls back into ViewModel.AnalysisCompositionOrder. The view model must exist
 * before Init runs, because InitData binds the grid to ViewModel.CompositionOrderList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using TB.Controls;
using TBControls;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Theme;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Option;
using BriviVik.Modules.Smart.Common;
using DalnoTia.Modules.Quote.ViewModel.Option;
using Log = TBUtils.Log;
using TBUtils.Common;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TBControl;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using Microsoft.Practices.ServiceLocation;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using tbnative;
using BriviVik.Modules.Model.Smart;
using TBAssit;

namespace DalnoTia.Modules.Quote.View.Option
{
    public partial class CompositionOrder : BaseUserControl
    {
        /// <summary>
        /// Holds the dialog from the last ShowConfirmPlaceOrder call so HideConfirmPlaceOrder can
        /// close it; it stays null until the first call.
        /// </summary>
        private Form confirmPlaceOrderWin;
        /// <summary>
        /// Filled through the out parameter of IModuleService.ShowConfirmPlaceOrder at the same
        /// time as confirmPlaceOrderWin.
        /// </summary>
        private IConfirmPlaceOrder confirmOrderUc;

        #region 渲染颜色

        /// <summary>
        /// Background and text colours of the summary panel, dark by default; SetInfoTheme replaces
        /// them, and PanelInfo_Paint and the header painter read them on each draw.
        /// </summary>
        private Color InfoBackColor = Color.Black;
        private Color InfoForeColor = Color.White;

        #endregion

        #region
        /// <summary>
        /// Font, brush and pen are kept for the life of the control and reused by every
        /// PanelInfo_Paint call; Cleanup disposes them.
        /// </summary>
        private Font itemFont = new Font(NormalCommon.AppFontFamily, 10.5F, FontStyle.Regular, GraphicsUnit.Point);
        private SolidBrush brush = new SolidBrush(Color.Black);
        private Pen infoLinePen = new Pen(Color.FromArgb(200, 30, 30, 30), 1);
        /// <summary>
        /// Becomes true after the first exception reaches HandleException, after which further
        /// exceptions are not logged.
        /// </summary>
        private bool isHandleException;

        #endregion

        #region
        /// <summary>
        /// 主题
        /// </summary>
        /// <param name="themeType"></param>
        public override void SetTheme(ThemeType themeType)
        {
            // Skins are applied first so that InitGridViewAppearance can set its explicit colours
            // over the skin's defaults.
            SkinManager.UseThemeSkin(comboBoxTradeAccList);
            SkinManager.UseThemeSkin(gridCompositionOrder);

            InitGridViewAppearance();
            SetInfoTheme(themeType);
        }

        /// <summary>
        /// 更新下单信息面板的颜色主题
        /// </summary>
        private void SetInfoTheme(ThemeType themeType)
        {
            // Only ThemeType.Light gives a white panel with black text; every other theme value
            // falls to the dark colours.
            switch (themeType)
            {
                case ThemeType.Light:
                    this.InfoBackColor = Color.White;
                    this.InfoForeColor = Color.Black;
                    break;
                default:
                    this.InfoBackColor = Color.Black;
                    this.InfoForeColor = Color.White;
                    break;
            }
            // The panel background is set here, while the text colour only takes effect on the
            // next PanelInfo_Paint.
            panelInfo.BackColor = this.InfoBackColor;
        }

        /// <summary>
        /// 初始化表格颜色主题
        /// </summary>
        private void InitGridViewAppearance()
        {
            // 表格分割线
            gvCompositionOrder.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            gvCompositionOrder.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            // The fixed-line colour copies the horizontal-line colour, so both follow
            // ThemeColors.ColorDefaultLineQuote.
            gvCompositionOrder.Appearance.HorzLine.BackColor = ThemeColors.ColorDefaultLineQuote;
            gvCompositionOrder.Appearance.FixedLine.BackColor = gvCompositionOrder.Appearance.HorzLine.BackColor;
            gvCompositionOrder.Appearance.VertLine.Options.UseBackColor = true;
            gvCompositionOrder.Appearance.FixedLine.Options.UseBackColor = true;
            gvCompositionOrder.FixedLineWidth = 1;

            // 表格背景颜色
            gvCompositionOrder.Appearance.Row.BackColor = ThemeColors.ColorDefaultBgQuote;
            gvCompositionOrder.Appearance.Empty.BackColor = ThemeColors.ColorDefaultBgQuote;

            // 表格字体颜色
            gvCompositionOrder.Appearance.Row.ForeColor = ThemeColors.GetElementColor(EElementColor.rfTextPrice);
            // The focused row keeps the normal text colour, so focusing a row only changes its
            // background.
            gvCompositionOrder.Appearance.FocusedRow.ForeColor = gvCompositionOrder.Appearance.Row.ForeColor;

            // 表格选中行颜色
            gvCompositionOrder.Appearance.SelectedRow.BackColor = ThemeColors.ColorSelectedRowQuote;
            gvCompositionOrder.Appearance.FocusedRow.BackColor = gvCompositionOrder.Appearance.SelectedRow.BackColor;

            // 表格单元格选中颜色
            gvCompositionOrder.Appearance.FocusedCell.BackColor = gvCompositionOrder.Appearance.FocusedRow.BackColor;
            gvCompositionOrder.Appearance.FocusedCell.ForeColor = gvCompositionOrder.Appearance.Row.ForeColor;

            // Each Use* flag makes the grid apply the matching colour set above instead of the
            // skin's own; dropping one lets the skin colour show again for that element.
            gvCompositionOrder.Appearance.HeaderPanel.Options.UseForeColor = true;
            gvCompositionOrder.Appearance.Row.Options.UseForeColor = true;
            gvCompositionOrder.Appearance.Row.Options.UseBackColor = true;
            gvCompositionOrder.Appearance.Empty.Options.UseBackColor = true;
            gvCompositionOrder.Appearance.FocusedRow.Options.UseForeColor = true;
            gvCompositionOrder.Appearance.SelectedRow.Options.UseBackColor = true;
            gvCompositionOrder.Appearance.FocusedRow.Options.UseBackColor = true;
            gvCompositionOrder.Appearance.FocusedCell.Options.UseBackColor = true;
            gvCompositionOrder.Appearance.FocusedCell.Options.UseForeColor = true;

            // 失去焦点时不隐藏选择行背景
            gvCompositionOrder.OptionsSelection.EnableAppearanceHideSelection = false;
            // With focused-cell appearance off, the focused cell paints like the rest of the
            // selected row.
            gvCompositionOrder.OptionsSelection.EnableAppearanceFocusedCell = false;

            // 设置字体
            gvCompositionOrder.Appearance.Row.Options.UseFont = true;
        }

        #endregion

        #region ViewModel

        /// <summary>
        /// Created once in the constructor and never replaced; handlers still check it for null
        /// before use.
        /// </summary>
        public CompositionOrderViewModel ViewModel { get; private set; }

        /// <summary>
        /// The order matters: InitializeComponent creates the controls, InitViewModel must come
        /// before Init because Init binds the grid to the view model's list, and ControlAutoSize
        /// runs last to reposition what Init has already set up.
        /// </summary>
        public CompositionOrder()
        {
            InitializeComponent();

            InitViewModel();
            Init();
            ControlAutoSize();
        }

        /// <summary>
        /// After the general scaling, the account box and order button are placed again at their
        /// designer coordinates multiplied by the screen scale; at ScaleX 1.5 the button's x of 745
        /// becomes 1117.
        /// </summary>
        private void ControlAutoSize()
        {
            ControlAppearance.ControlAutoSize(this, false, false, true, true);
            comboBoxTradeAccList.Location = new Point((int) (580 * Win32Helper.ScaleX), (int) (6 * Win32Helper.ScaleY));
            btnOrder.Location = new Point((int)(745 * Win32Helper.ScaleX), (int)(6 * Win32Helper.ScaleY));
        }

        /// <summary>
        /// Each callback lets the view model drive this control without referencing it: summary
        /// repaints, account updates and binding, reading the checked accounts, and showing or
        /// hiding the confirmation dialog.
        /// </summary>
        private void InitViewModel()
        {
            this.ViewModel = new CompositionOrderViewModel();
            this.ViewModel.ActionRefreshSummary = RefreshSummary;
            this.ViewModel.ActionUpdateTradeAccountData = UpdateTradeAccountData;
            this.ViewModel.ActionBindTradeAccounts = BindTradeAccounts;
            this.ViewModel.FuncGetSelectedTradeAccount = GetSelectedTradeAccount;
            this.ViewModel.FuncShowConfirmPlaceOrder = ShowConfirmPlaceOrder;
            this.ViewModel.ActionHideConfirmPlaceOrder = HideConfirmPlaceOrder;
        }

        #endregion

        /// <summary>
        /// Releases the GDI objects used by the summary panel painter after the base cleanup has
        /// run.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            itemFont?.Dispose();
            brush?.Dispose();
            infoLinePen?.Dispose();
        }

        /// <summary>
        /// Data is loaded only once the control is loading, so its window handle exists for the
        /// BeginInvoke calls made by UpdateTradeAccountData and RefreshSummary.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ViewModel.LoadData();
        }

        /// <summary>
        /// Wires the grid, the account box, the price-type editor, the order button and the panel
        /// painter, then fills the price-type list, binds the data and applies the current system
        /// theme.
        /// </summary>
        private void Init()
        {
            InitMainView();
            comboBoxTradeAccList.CustomDisplayText += ComboBoxTradeAccList_CustomDisplayText;
            comboBoxTradeAccList.EditValueChanged += ComboBoxTradeAccList_EditValueChanged;

            panelInfo.BackColor = InfoBackColor;

            //CustomItemDisplayText和CustomDisplayText这两个事件有共存性，代码没有问题
            repositoryItemComboBox1.CustomItemDisplayText += (o, e) =>
            {
                // A null value, such as a row with no price type, keeps the default text rather
                // than failing the cast.
                if (e.Value == null) return;
                var priceType = (PlaceOrderPriceType)e.Value;
                e.DisplayText = GetPriceTypeText(priceType);
            };

            repositoryItemComboBox1.CustomDisplayText += (o, e) =>
            {
                if (e.Value == null) return;
                var priceType = (PlaceOrderPriceType)e.Value;
                e.DisplayText = GetPriceTypeText(priceType);
            };

            // Hiding the text editor makes the price-type cell pick-only, so its value is always
            // one of the enum items added in InitData.
            repositoryItemComboBox1.TextEditStyle = TextEditStyles.HideTextEditor;
            btnOrder.Click += BtnOrder_Click;
            panelInfo.Paint += PanelInfo_Paint;

            InitData();

            SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.SysThemeType);
        }

        /// <summary>
        /// Replaces the account box's default text with the summary string kept by the view model;
        /// with no view model the default text stays.
        /// </summary>
        private void ComboBoxTradeAccList_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            if (this.ViewModel != null)
            {
                e.DisplayText = this.ViewModel.SelectedTradeInfo;
            }
        }

        /// <summary>
        /// Any change of checked accounts asks the view model to recompute its selection.
        /// </summary>
        private void ComboBoxTradeAccList_EditValueChanged(object sender, EventArgs e)
        {
            this.ViewModel?.SetSelectedTradeAccount();
        }

        /// <summary>
        /// Rebuilds the account list in one BeginUpdate/EndUpdate batch; null input or a cleaned
        /// view model leaves the current list untouched.
        /// </summary>
        public void BindTradeAccounts(IList<TradeAccountEntity> tradeAccList)
        {
            if (this.ViewModel == null || this.ViewModel.IsCleaned || tradeAccList == null)
            {
                return;
            }
            comboBoxTradeAccList.Properties.Items.BeginUpdate();
            comboBoxTradeAccList.Properties.Items.Clear();
            foreach (var entity in tradeAccList)
            {
                // An account shows as checked only if it is both checked and enabled, and disabled
                // accounts are added but cannot be toggled.
                comboBoxTradeAccList.Properties.Items.Add(
                                                          entity,
                                                          entity.TradeId,
                                                          entity.IsChecked && entity.IsEnabled
                                                              ? CheckState.Checked
                                                              : CheckState.Unchecked,
                                                          entity.IsEnabled);
            }
            comboBoxTradeAccList.Properties.Items.EndUpdate();
        }

        /// <summary>
        /// With an empty account box the given list comes back unchanged; otherwise the result
        /// holds only items that are checked and enabled, each marked IsChecked, and an empty list
        /// if none qualify.
        /// </summary>
        public IList<TradeAccountEntity> GetSelectedTradeAccount(IList<TradeAccountEntity> tradeAccList)
        {
            if (comboBoxTradeAccList.Properties.Items.Count == 0)
            {
                return tradeAccList;
            }
            var selectedTradeAccList = new List<TradeAccountEntity>();
            foreach (var item in comboBoxTradeAccList.Properties.Items)
            {
                var checkedListBoxItem = item as CheckedListBoxItem;
                if (checkedListBoxItem != null && checkedListBoxItem.CheckState == CheckState.Checked && checkedListBoxItem.Enabled)
                {
                    var tradeAccInfo = checkedListBoxItem.Value as TradeAccountEntity;
                    tradeAccInfo.IsChecked = true;
                    selectedTradeAccList.Add(tradeAccInfo);
                }
            }
            return selectedTradeAccList;
        }

        /// <summary>
        /// <para>在窗体显示之前BeginInvoke的数据不会被执行</para>
        /// <para>在窗体刚加载时（以及窗体切换显示隐藏切换的时候），会经常利用到BeginInvoke和Invoke，可能会之后（主进程快速运算的情况下）导致在窗体未显示时向主进程BeginInvoke出大量数据，这样当窗体显示时主进程需要计算的数据太多导致性能降低 </para>
        /// <para>注意调用时机</para>
        /// </summary>
        /// <param name="tradeAccountEntity"></param>
        /// <param name="isRomove"></param>
        public void UpdateTradeAccountData(TradeAccountEntity tradeAccountEntity, bool isRomove)
        {
            // Updates arriving before the handle exists or after disposal are dropped, since
            // BeginInvoke needs a live handle.
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }
            this.BeginInvoke((Action) (() =>
            {
                // The view model is checked again inside the queued delegate because it may have
                // been cleaned between queuing and running.
                if (this.ViewModel == null || this.ViewModel.IsCleaned)
                {
                    return;
                }
                this.ViewModel.UpdateTradeAccountData(tradeAccountEntity, isRomove);
            }));
        }

        #region
        /// <summary>
        /// 初始化表格
        /// </summary>
        private void InitMainView()
        {
            // Column options are set per column inside a loop, so filtering and hiding stay off
            // for every designer column, including ones added later to the designer.
            DevWfHelper.InitGridControl(gridCompositionOrder, false);

            // 不显示行号
            gvCompositionOrder.BorderStyle = BorderStyles.NoBorder;
            gvCompositionOrder.OptionsView.ShowIndicator = false;
            gvCompositionOrder.OptionsSelection.MultiSelect = true;
            gvCompositionOrder.OptionsView.ColumnAutoWidth = false;
            gvCompositionOrder.OptionsView.RowAutoHeight = false;
            gvCompositionOrder.OptionsView.ShowGroupPanel = false;
            // The view is editable as a whole; which cells accept input is then decided per column
            // by AllowEdit, and SetColPriceEditState toggles it for the price column.
            gvCompositionOrder.OptionsBehavior.Editable =true;
            gvCompositionOrder.OptionsBehavior.ReadOnly = false;
            gvCompositionOrder.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            gvCompositionOrder.OptionsBehavior.ImmediateUpdateRowPosition = false;
            gvCompositionOrder.OptionsFind.AllowFindPanel = false;

            foreach (GridColumn col in gvCompositionOrder.Columns)
            {
                col.OptionsFilter.AllowFilter = false;
                col.OptionsColumn.AllowShowHide = false;
            }


            // CellValueChanging reacts to a price-type pick before the grid commits it, while
            // CellValueChanged re-runs the analysis after any committed edit.
            gvCompositionOrder.CellValueChanging += GvCompositionOrder_CellValueChanging;
            gvCompositionOrder.CellValueChanged += GvCompositionOrder_CellValueChanged;

            gvCompositionOrder.RowCellStyle += GvCompositionOrder_RowCellStyle;
            gvCompositionOrder.CustomDrawColumnHeader += GvCompositionOrder_CustomDrawColumnHeader;
            gvCompositionOrder.CustomDrawCell += GvCompositionOrder_CustomDrawCell;

            gvCompositionOrder.CustomColumnDisplayText += GvCompositionOrder_CustomColumnDisplayText;
            gvCompositionOrder.MouseDown += GvCompositionOrder_MouseDown;

            gvCompositionOrder.FocusedRowChanged += GvCompositionOrder_FocusedRowChanged;

            repositoryItemCheckEdit1.CheckedChanged += RepositoryItemCheckEdit_CheckedChanged;
        }

        private void InitData()
        {
            // The items are enum values, not strings, so the cell stores a PlaceOrderPriceType and
            // the display handlers in Init can cast it directly.
            repositoryItemComboBox1.Items.Clear();
            repositoryItemComboBox1.Items.Add(PlaceOrderPriceType.LastPrice);
            repositoryItemComboBox1.Items.Add(PlaceOrderPriceType.BidPrice);
            repositoryItemComboBox1.Items.Add(PlaceOrderPriceType.AskPrice);
            repositoryItemComboBox1.Items.Add(PlaceOrderPriceType.SpecifyPrice);

            // CustomColumnDisplayText indexes this same list by ListSourceRowIndex, so the grid
            // must stay bound to ViewModel.CompositionOrderList for the two to line up.
            gridCompositionOrder.DataSource = this.ViewModel.CompositionOrderList;
        }

        /// <summary>
        /// 刷新下单信息面板
        /// </summary>
        private void RefreshSummary()
        {
            // Skips the repaint once the control is disposed, has no handle or has been cleared.
            if (this.IsDisposed || !this.IsHandleCreated || this.IsCleared)
                return;

            // Calls from other threads are queued onto the UI thread and re-enter this method,
            // which then passes the guards again before invalidating.
            if (InvokeRequired)
            {
                this.BeginInvoke((Action)(delegate
                {
                    RefreshSummary();
                }));
                return;
            }

            // Invalidation only schedules a repaint; PanelInfo_Paint then reads the view model's
            // current summary.
            panelInfo.Invalidate();
        }

        /// <summary>
        /// 获取价格类型的文本
        /// </summary>
        /// <param name="priceType">The price type.</param>
        /// <returns>System.String.</returns>
        private string GetPriceTypeText(PlaceOrderPriceType priceType)
        {
            // Any value outside the four listed types yields an empty label.
            string result = string.Empty;
            switch (priceType)
            {
                case PlaceOrderPriceType.BidPrice:
                    result = "买价";
                    break;
                case PlaceOrderPriceType.AskPrice:
                    result = "卖价";
                    break;
                case PlaceOrderPriceType.LastPrice:
                    result = "最新价";
                    break;
                case PlaceOrderPriceType.SpecifyPrice:
                    result = "指定价";
                    break;
                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }

        /// <summary>
        /// 渲染行列文本
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void GvCompositionOrder_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            try
            {
                // Rows outside the bound list, or a missing list, keep the grid's default text.
                if (this.ViewModel == null || this.ViewModel.CompositionOrderList == null ||
                    e.ListSourceRowIndex < 0 ||
                    e.ListSourceRowIndex >= this.ViewModel.CompositionOrderList.Count)
                    return;

                var coe = this.ViewModel.CompositionOrderList[e.ListSourceRowIndex];

                if (coe == null)
                    return;

                // Columns not listed here, such as Name and OrderNumber, keep the default text.
                switch (e.Column.FieldName)
                {
                    case "Direct":
                        e.DisplayText = GetDirectStr(coe.Direct);
                        break;
                    case "Price":
                        // Prices are formatted by the contract's CodeID, so each row's precision
                        // follows its own instrument.
                        e.DisplayText = CommonHelper.FormatNumberString(coe.Price, coe.GetCheckableWrappedTick().ExternWrappedTick.CodeID);
                        break;
                    case "BuyPrice":
                        e.DisplayText = CommonHelper.FormatNumberString(coe.BuyPrice, coe.GetCheckableWrappedTick().ExternWrappedTick.CodeID);
                        break;
                    case "SellPrice":
                        e.DisplayText = CommonHelper.FormatNumberString(coe.SellPrice, coe.GetCheckableWrappedTick().ExternWrappedTick.CodeID);
                        break;
                    case "ImVolatility":
                        // The stored volatility is read as a percent number and divided by 100 for
                        // the P2 format; a value of 25.5 shows as about 25.50%.
                        e.DisplayText = string.Format("{0:P2}", coe.ImVolatility / 100d);
                        break;
                    case "Delta":
                        // The four Greeks use four decimals, so a Delta of 0.5 shows as 0.5000;
                        // UBigPoint below shows no decimals, so 10000 stays 10000.
                        e.DisplayText = string.Format("{0:F4}", coe.Delta);
                        break;
                    case "Gamma":
                        e.DisplayText = string.Format("{0:F4}", coe.Gamma);
                        break;
                    case "Vega":
                        e.DisplayText = string.Format("{0:F4}", coe.Vega);
                        break;
                    case "Theta":
                        e.DisplayText = string.Format("{0:F4}", coe.Theta);
                        break;
                    case "UBigPoint":
                        e.DisplayText = string.Format("{0:F0}", coe.UBigPoint);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed row is logged and left with its default text rather than stopping the
                // grid's painting.
                Log.Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GvCompositionOrder_MouseDown(object sender, MouseEventArgs e)
        {
            // The delete column is read-only, so a click there is caught from the mouse position
            // instead of through an editor.
            GridHitInfo ht = (GridHitInfo)gridCompositionOrder.MainView.CalcHitInfo(new Point(e.X, e.Y));
            // Clicks outside any row are ignored unless they hit the footer area.
            if (!ht.InRow && ht.HitTest != GridHitTest.Footer)//点击表格外空白处
                return;

            // Negative handles, such as group or special rows, carry no order entity and are
            // ignored.
            if (ht.RowHandle < 0)//点击表格页脚
                return;

            var coe = gvCompositionOrder.GetRow(ht.RowHandle) as CompositionOrderEntity;
            if (coe == null)
                return;

            // Only the delete column acts on a click; the row is removed through the view model.
            if (ht.Column == this.gridColumnDel)
            {
                this.ViewModel.DeleteCompositionOrder(coe);
                return;
            }
        }

        private void RepositoryItemCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            // Closing the editor commits the new check state to the row before the analysis reads
            // it.
            gvCompositionOrder.CloseEditor();
            this.ViewModel?.AnalysisCompositionOrder();
        }

        private void GvCompositionOrder_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Focus moving to no row, such as an empty grid, gives a null entity and nothing is
            // changed.
            var coe = gvCompositionOrder.GetRow(e.FocusedRowHandle) as CompositionOrderEntity;
            if (coe == null) return;
            // Price editing is a column-wide option, so it is recomputed for whichever row gains
            // focus.
            SetColPriceEditState(coe);
            if (this.ViewModel != null)
            {
                // The focused leg's tick and the tick OptionHelper.GetOptionTargetTick returns for
                // it are passed on through the view model's optional change actions.
                var currentTick = coe.GetCheckableWrappedTick().ExternWrappedTick;
                var targetTick = OptionHelper.GetOptionTargetTick(currentTick);
                this.ViewModel.ActionChangeTick?.Invoke(currentTick);
                this.ViewModel.ActionChangeTargetTick?.Invoke(targetTick);
            }
        }

        /// <summary>
        /// Placing the order is left entirely to the view model's command.
        /// </summary>
        private void BtnOrder_Click(object sender, EventArgs e)
        {
            if (this.ViewModel == null) return;
            this.ViewModel.PlaceOrderCmdExecute();
        }

        /// <summary>
        /// Draws a separator along the top of the clip area and then two lines of labels and
        /// values; all positions are design units multiplied by the screen scale, so at ScaleY 1.5
        /// the second line at 35 lands at 52.5.
        /// </summary>
        private void PanelInfo_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                int height = 10;
                var g = e.Graphics;

                RectangleF rect = e.Graphics.ClipBounds;
                g.DrawLine(infoLinePen, rect.X, rect.Y, rect.X + rect.Width, rect.Y);

                // The brush colour is reset on every paint so a theme change shows on the next
                // repaint.
                brush.Color = InfoForeColor;

                g.DrawString("最大收益:", itemFont, brush, 5 * Win32Helper.ScaleX, height * Win32Helper.ScaleY);
                g.DrawString("最大亏损:", itemFont, brush, 182 * Win32Helper.ScaleX, height * Win32Helper.ScaleY);

                g.DrawString("总Delta:", itemFont, brush, 10 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                g.DrawString("总Gamma:", itemFont, brush, 170 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                g.DrawString("总Vega:", itemFont, brush, 330 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                g.DrawString("总Theta:", itemFont, brush, 470 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);

                // Labels are always drawn, but values only when the view model has a summary;
                // without one the panel shows labels alone.
                if (this.ViewModel != null && this.ViewModel.COSummaryItem != null)
                {
                    CompositionOrderSummaryItem coSummaryItem = this.ViewModel.COSummaryItem;
                    // Profit and loss use N0, so 12345.6 shows as 12,346 with group separators
                    // from the current culture.
                    g.DrawString(string.Format("{0:N0}", coSummaryItem.MaxProfit), itemFont, brush, 70 * Win32Helper.ScaleX, height * Win32Helper.ScaleY);
                    g.DrawString(string.Format("{0:N0}", coSummaryItem.MaxLoss), itemFont, brush, 247 * Win32Helper.ScaleX, height * Win32Helper.ScaleY);

                    g.DrawString(string.Format("{0:F4}", coSummaryItem.Delta), itemFont, brush, 70 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                    g.DrawString(string.Format("{0:F4}", coSummaryItem.Gamma), itemFont, brush, 247 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                    g.DrawString(string.Format("{0:F4}", coSummaryItem.Vega), itemFont, brush, 389 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                    g.DrawString(string.Format("{0:F4}", coSummaryItem.Theta), itemFont, brush, 533 * Win32Helper.ScaleX, (height + 25) * Win32Helper.ScaleY);
                }

            }
            catch (Exception ex)
            {
                // Painting errors are routed to HandleException, which logs only the first one, so
                // a fault repeated on every repaint does not flood the log.
                this.HandleException(ex);
            }
        }

        /// <summary>
        /// Logs the first exception it receives at Info level and silently ignores all later ones
        /// for the life of the control.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (this.isHandleException)
                return;

            this.isHandleException = true;
            Log.Logger.Info(ex.ToString());
        }

        /// <summary>
        /// 修改买卖方向，合约和价格类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GvCompositionOrder_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Negative handles belong to non-data rows and have no entity to update.
            if (e.RowHandle < 0)
                return;

            var coe = gvCompositionOrder.GetRow(e.RowHandle) as CompositionOrderEntity;
            if (coe == null)
                return;

            BriviVik.Modules.Entities.Option.CheckableWrappedTick cht = coe.GetCheckableWrappedTick();
            if (cht == null)
                return;

            // On a new price type the entity is updated at once from e.Value and its price reset
            // from the live tick, then the price column's edit state is recomputed; picking
            // BidPrice, for example, sets Price to tick.Bid0.
            if (e.Column == this.gcPriceType)
            {
                var tick = cht.ExternWrappedTick;
                coe.PriceType = (PlaceOrderPriceType)e.Value;
                coe.Price = GetPrice(coe.PriceType, tick);
                SetColPriceEditState(coe);
            }
        }

        private void GvCompositionOrder_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Runs after any committed edit, such as lots or a specified price, so the summary
            // follows the grid.
            gvCompositionOrder.CloseEditor();
            this.ViewModel?.AnalysisCompositionOrder();
        }

        private void SetColPriceEditState(CompositionOrderEntity coe)
        {
            // The spin step follows the contract's price tick; with a tick of 0.2 each spin moves
            // the price by 0.2.
            repositoryItemSpinEdit1.Increment = (decimal)coe.GetCheckableWrappedTick().ExternWrappedTick.GetContractProperty().PriceTick;
            // Only SpecifyPrice lets the user type a price; the other types keep the price column
            // read-only because GetPrice fills it from the market.
            if (coe.PriceType == PlaceOrderPriceType.SpecifyPrice)
            {
                gcPrice.OptionsColumn.AllowEdit = true;
                gcPrice.OptionsColumn.ReadOnly = false;
            }
            else
            {
                gcPrice.OptionsColumn.AllowEdit = false;
                gcPrice.OptionsColumn.ReadOnly = true;
            }
        }

        private double GetPrice(PlaceOrderPriceType orderPriceType, TickDeepLevelEntity tick)
        {
            // An unlisted price type returns 0.
            double price = 0;
            switch (orderPriceType)
            {
                case PlaceOrderPriceType.BidPrice:
                    price = tick.Bid0;
                    break;
                case PlaceOrderPriceType.AskPrice:
                    price = tick.Ask0;
                    break;
                case PlaceOrderPriceType.LastPrice:
                // SpecifyPrice starts from the last price, which the user can then edit.
                case PlaceOrderPriceType.SpecifyPrice:
                    price = tick.Last;
                    break;
            }

            return price;
        }

        /// <summary>
        /// 渲染行单元格文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GvCompositionOrder_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                var coe = gvCompositionOrder.GetRow(e.RowHandle) as CompositionOrderEntity;
                if (coe == null)
                    return;

                // Only the direction column is recoloured, using the buy or sell colour for the
                // row's side.
                if (e.Column.FieldName =="Direct")
                {
                    e.Appearance.ForeColor = GetDirectColor(coe.Direct);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 渲染列头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GvCompositionOrder_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            // Headers are painted with a fixed dark blue, drawn at alpha 160 while the mouse is
            // over them.
            var backColor = Color.FromArgb(25, 55, 85);
            var transparentBackColor = Color.FromArgb(160, backColor.R, backColor.G, backColor.B);
            backColor = e.Info.State == ObjectState.Hot ? transparentBackColor : backColor;
            e.Cache.FillRectangle(backColor, e.Bounds);
            // The caption is drawn white and nudged 3 pixels down inside its caption area.
            e.Graphics.DrawString(e.Info.Caption, e.Appearance.Font, Brushes.White, e.Info.CaptionRect.X,
                                  e.Info.CaptionRect.Y + 3);

            // Inner elements such as sort or filter glyphs are still drawn by their own painters,
            // only recoloured with the panel's text colour.
            foreach (DrawElementInfo element in e.Info.InnerElements)
            {
                if (element.Visible)
                {
                    element.ElementPainter.DefaultAppearance.ForeColor = InfoForeColor;
                    ObjectPainter.DrawObject(e.Cache, element.ElementPainter, element.ElementInfo);
                }
            }
            // Marking the event handled stops the grid from painting the default header over this
            // one.
            e.Handled = true;
        }

        /// <summary>
        /// 自定义渲染表格单元格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GvCompositionOrder_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // The delete column gets a red background with its caption as text; Handled stays
            // false, so the grid's own cell painting still follows the fill.
            if (e.Column == this.gridColumnDel)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(187, 14, 42)))
                {
                    e.Cache.Graphics.FillRectangle(brush, e.Bounds);
                    e.DisplayText = "删";
                }
            }
        }

        /// <summary>
        /// 获取买卖方向的文本
        /// </summary>
        /// <param name="buySellType"></param>
        /// <returns></returns>
        private string GetDirectStr(ChooseBuySellType buySellType)
        {
            // Opening long and closing short count as buy, opening short and closing long as sell;
            // any other value gives an empty string.
            string directStr = string.Empty;
            switch (buySellType)
            {
                case ChooseBuySellType.OpenLongType:
                case ChooseBuySellType.CloseShortType:
                    directStr = CommonHelper.GetDirectText((tbnative.FutureBiz.Direct)DirectType.BUY);
                    break;
                case ChooseBuySellType.OpenShortType:
                case ChooseBuySellType.CloseLongType:
                    directStr = CommonHelper.GetDirectText((tbnative.FutureBiz.Direct)DirectType.SELL);
                    break;
            }

            return directStr;
        }

        /// <summary>
        /// 获取买卖方向的颜色
        /// </summary>
        /// <param name="buySellType"></param>
        /// <returns></returns>
        private Color GetDirectColor(ChooseBuySellType buySellType)
        {
            // Starts with the buy colour, so any value outside the four listed types is shown in
            // the buy colour.
            Color color = CommonHelper.DataToColor((tbnative.FutureBiz.Direct)DirectType.BUY);
            switch (buySellType)
            {
                case ChooseBuySellType.OpenLongType:
                case ChooseBuySellType.CloseShortType:
                    color = CommonHelper.DataToColor((tbnative.FutureBiz.Direct)DirectType.BUY);
                    break;
                case ChooseBuySellType.OpenShortType:
                case ChooseBuySellType.CloseLongType:
                    color = CommonHelper.DataToColor((tbnative.FutureBiz.Direct)DirectType.SELL);
                    break;
            }

            return color;
        }

        #endregion

        #region 组合下单

        /// <summary>
        /// 下单弹窗（返回DialogResult有误，暂时使用返回bool类型）
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="placeOrderPane"></param>
        /// <returns></returns>
        public bool? ShowConfirmPlaceOrder(CompositionOrderViewModel viewModel, PlaceOrderPane placeOrderPane)
        {
            // The dialog is built by the module service, which also hands back its confirmation
            // control; ShowDialog blocks until the dialog closes, and only an OK result returns
            // true.
            IModuleService moduleService = ServiceLocator.Current.GetInstance<IModuleService>();
            confirmPlaceOrderWin = moduleService.ShowConfirmPlaceOrder(viewModel, placeOrderPane, out confirmOrderUc);
            return confirmPlaceOrderWin.ShowDialog() == DialogResult.OK;
        }

        public void HideConfirmPlaceOrder()
        {
            // Setting DialogResult on the modal dialog closes it, so a pending
            // ShowConfirmPlaceOrder call returns true; before any dialog was shown this does
            // nothing.
            if (confirmPlaceOrderWin != null)
            {
                confirmPlaceOrderWin.DialogResult = DialogResult.OK;
            }
        }

        #endregion

    }
}
