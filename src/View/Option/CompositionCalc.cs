/*
 * Shows an editable DevExpress grid of option positions that is bound to the view model's
 * CompositionCalcList, with a footer row of combination totals. When the user edits direction,
 * quantity, valuation date, underlying price or volatility, the cell-value-changing handler writes
 * the new value onto the row entity and then asks the view model to recalculate. Footer totals are
 * not added up from the rows; they are read from the view model's CompositionCalcSummary whenever
 * the view model invokes UpdateSummaries, which is marshalled to the UI thread. Contracts come in
 * through the option search dialog (button or key press) or the contract tree dialog, and all of
 * them are handed to ViewModel.AddCodeIDList. The constructor has to run InitializeComponent, then
 * create the view model, then run Init, because Init binds controls to that view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Microsoft.Practices.ServiceLocation;
using BriviVik.Common;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Services;
using BriviVik.Modules.Entities;
using TBUtils.Log;
using ZenleTec.Modules.Entities.Insert;
using ZenleTec.Modules.Interfaces.Insert;
using tbnative;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using TBUtils.Common;
using Direct = tbnative.FutureBiz.Direct;


namespace DalnoTia.Modules.Quote.View.Option
{
    /// <summary>
    /// 期权组合计算
    /// </summary>
    public class CompositionCalc : BaseUserControl
    {
        /// <summary>
        /// 是否已处理异常
        /// </summary>
        private bool isHandleException = false;

        private Font itemFont = new Font(NormalCommon.AppFontFamily, 10.5f, FontStyle.Regular, GraphicsUnit.Point);
        private SolidBrush brush = new SolidBrush(Color.Black);
        private Pen infoLinePen = new Pen(Color.FromArgb(200, 30, 30, 30), 1);
        /// <summary>
        /// Backing field for ViewModel; it is created once in the constructor and owns the list the
        /// grid is bound to.
        /// </summary>
        private DalnoTia.Modules.Quote.ViewModel.SubItems.CompositionCalcViewModel viewModel;

        /// <summary>
        /// 获取期权组合ViewModel类
        /// </summary>
        public DalnoTia.Modules.Quote.ViewModel.SubItems.CompositionCalcViewModel ViewModel
        {
            get { return viewModel; }
            private set { viewModel = value; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public CompositionCalc()
        {
            // Creates every grid column and repository item; the event wiring in Init depends on
            // these objects existing.
            InitializeComponent();

            // Must come before Init: InitData binds the grid to this instance's
            // CompositionCalcList and hooks its ActionUpdateSummaries callback.
            this.ViewModel = new DalnoTia.Modules.Quote.ViewModel.SubItems.CompositionCalcViewModel();
            Init();
            ControlAutoSize();
        }

        void ControlAutoSize()
        {
            ControlAppearance.ControlAutoSize(this, false, false);
        }

        #region 控件事件

        /// <summary>
        /// Runs the base cleanup first and then releases the view model, which is the object that
        /// calls back into UpdateSummaries.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            ViewModel.Cleanup();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 窗口初始化
        /// </summary>
        private void Init()
        {
            InitMainView();

            // The combo's items are raw Direct enum values, so this handler turns each dropdown
            // entry into buy/sell text; a null value keeps the default text.
            repositoryItemComboBox1.CustomItemDisplayText += (o, e) =>
            {
                if (e.Value == null)
                {
                    return;
                }

                Direct type = (Direct)e.Value;

                e.DisplayText = GetDirectText(type);
            };
            // Same mapping as above, but for the text shown in the closed cell editor; without it
            // the enum name would appear.
            repositoryItemComboBox1.CustomDisplayText += (o, e) =>
            {
                if (e.Value == null)
                {
                    return;
                }

                var type = (Direct)e.Value;
                e.DisplayText = GetDirectText(type);
            };
            // Blocks typing, so only the two Direct items added in InitData can be chosen and the
            // cast to Direct in the handlers holds.
            repositoryItemComboBox1.TextEditStyle = TextEditStyles.DisableTextEditor;

            btnRAdd.Click += btnRAdd_Click;
            btnRBatchAdd.Click += btnBatchAdd_Click;

            // Runs after the event wiring so the bound list is displayed with the custom text and
            // summary handlers already attached.
            InitData();

            SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.SysThemeType);
        }

        private void InitMainView()
        {
            DevWfHelper.InitGridControl(this.gridCompositionCalc, false, "", "", false, true);
            gvCompositionCalc.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            gvCompositionCalc.OptionsView.ShowIndicator = false;
            // Multi-select together with Editable and not ReadOnly: the editable columns accept
            // input, and computed columns are made read-only one by one in InitializeComponent.
            gvCompositionCalc.OptionsSelection.MultiSelect = true;
            gvCompositionCalc.OptionsView.ColumnAutoWidth = false;
            gvCompositionCalc.OptionsView.RowAutoHeight = false;
            gvCompositionCalc.OptionsView.ShowGroupPanel = false;
            gvCompositionCalc.OptionsBehavior.Editable = true;
            gvCompositionCalc.OptionsBehavior.ReadOnly = false;
            gvCompositionCalc.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            gvCompositionCalc.OptionsBehavior.ImmediateUpdateRowPosition = false;
            gvCompositionCalc.OptionsFind.AllowFindPanel = false;
            // The footer is where the custom total summaries built in
            // GvCompositionCalc_CustomSummaryCalculate are shown.
            gvCompositionCalc.OptionsView.ShowFooter = true;

            // Turns off filtering and column hiding on every designer column, so all computed
            // fields stay visible.
            foreach (GridColumn gridColumn in gvCompositionCalc.Columns)
            {
                gridColumn.OptionsFilter.AllowFilter = false;
                gridColumn.OptionsColumn.AllowShowHide = false;
            }

            gvCompositionCalc.CellValueChanged += GvCompositionCalc_CellValueChanged;
            gvCompositionCalc.RowCellStyle += GvCompositionCalc_RowCellStyle;
            gvCompositionCalc.CustomDrawColumnHeader += GvCompositionCalc_CustomDrawColumnHeader;
            gvCompositionCalc.CustomDrawCell += GvCompositionCalc_CustomDrawCell;
            gvCompositionCalc.CustomColumnDisplayText += GvCompositionCalc_CustomColumnDisplayText;
            gvCompositionCalc.CustomSummaryCalculate += GvCompositionCalc_CustomSummaryCalculate;
            gvCompositionCalc.MouseDown += GvCompositionCalc_MouseDown;
            gvCompositionCalc.ShownEditor += GvCompositionCalc_ShownEditor;
            gvCompositionCalc.CellValueChanging += GvCompositionCalc_CellValueChanging;
            gvCompositionCalc.KeyDown += GvCompositionCalc_KeyDown;
        }

        /// <summary>
        /// Fires while an edit is in progress, before the grid commits it, so the value is pushed
        /// onto the entity at once. The column is chosen from FocusedColumn rather than from the
        /// event's column. Only a valuation-date edit on row handle 0 sets isCalcComposition to
        /// true; for example, changing the date on the second row (handle 1) leaves it false.
        /// </summary>
        private void GvCompositionCalc_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            var row = gvCompositionCalc.GetRow(e.RowHandle) as CompositionCalcEntity;
            if (row == null) return;
            bool isCalcComposition = false;
            try
            {
                if (gvCompositionCalc.FocusedColumn == gcDirect)
                {
                    row.ChooseDirect = (Direct)e.Value;
                }
                else if (gvCompositionCalc.FocusedColumn == gcNumber)
                {
                    // Convert.ToInt32 throws on non-numeric or out-of-range input; the empty catch
                    // swallows that, and Number keeps its previous value.
                    int value = Convert.ToInt32(e.Value);

                    row.Number = value;
                }
                else if (gvCompositionCalc.FocusedColumn == gcValuationDate)
                {
                    DateTime value = Convert.ToDateTime(e.Value);

                    // The first row's date is treated differently: UpdateCompositionDate receives
                    // true only for row handle 0.
                    isCalcComposition = (e.RowHandle ==0);
                    this.ViewModel.UpdateCompositionDate(row, value, isCalcComposition);
                }
                else if (gvCompositionCalc.FocusedColumn == gcPrice)
                {
                    double value = Convert.ToDouble(e.Value);

                    row.Price = value;
                }
                else if (gvCompositionCalc.FocusedColumn == gcVolatility)
                {
                    double value = Convert.ToDouble(e.Value);
                    row.Volatility = value;
                }
            }
            catch
            {

            }
            finally
            {
                // Sits in finally, so the recalculation always runs, including after a failed
                // conversion, in which case the row is recalculated with its unchanged values.
                this.ViewModel.UpdateCompositionCalc(row ,isCalcComposition);
            }
        }
        
        /// <summary>
        /// Every key press is passed to the shared search helper with the option search type; any
        /// contracts that get picked come back through InsertGoodsService_Inserted.
        /// </summary>
        private void GvCompositionCalc_KeyDown(object sender, KeyEventArgs e)
        {
            ClientHelper.ShowInsertGoodsTactic(e.KeyCode, ESearchType.Option, InsertGoodsService_Inserted);
        }

        /// <summary>
        /// 添加合约
        /// </summary>
        /// <param name="codeIDList"></param>
        public void AddData(List<NativeCodeID> codeIDList)
        {
            // The null-conditional makes this a no-op if no view model exists.
            this.ViewModel?.AddCodeIDList(codeIDList);
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        public void ClearData()
        {
            // Clears the bound list in place, so the grid empties without a new DataSource being
            // assigned.
            this.ViewModel.CompositionCalcList.Clear();
        }

        /// <summary>
        /// 初始化支持的数据模型、绑定数据列表。
        /// </summary>
        private void InitData()
        {
            // Items are Direct values rather than strings, so the value the editor commits can be
            // cast straight back to Direct in GvCompositionCalc_CellValueChanging.
            this.repositoryItemComboBox1.Items.Clear();
            this.repositoryItemComboBox1.Items.Add(Direct.D_Buy);
            this.repositoryItemComboBox1.Items.Add(Direct.D_Sell);

            gridCompositionCalc.DataSource = this.ViewModel.CompositionCalcList;

            // The view model calls this delegate after it recalculates; it may do so from another
            // thread, which is why UpdateSummaries checks InvokeRequired.
            this.ViewModel.ActionUpdateSummaries = UpdateSummaries;
        }

        #endregion

        /// <summary>
        /// 设置列表自定义显示文本
        /// </summary>
        private void GvCompositionCalc_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // ListSourceRowIndex is an index into the data source, not a row handle, so the list
            // is indexed directly after a bounds check. Rows whose Tick is null keep the grid's
            // default text. Royalties are formatted through the row's contract code; the Greeks
            // use four decimals (0.5 becomes "0.5000"), volatility uses two (25.5 becomes
            // "25.50"), and the margin uses P2 (0.1234 becomes about "12.34%").
            try
            {
                if (this.ViewModel == null ||
                    this.ViewModel.CompositionCalcList == null ||
                    e.ListSourceRowIndex < 0 ||
                    e.ListSourceRowIndex >= this.ViewModel.CompositionCalcList.Count)
                {
                    return;
                }

                CompositionCalcEntity coe = this.ViewModel.CompositionCalcList[e.ListSourceRowIndex];
                if (coe == null || coe.Tick == null) return;

                ContractPropertyEntity ctrProp = coe.Tick.GetContractProperty();

                switch (e.Column.FieldName)
                {
                    case "Direct":
                        {
                            e.DisplayText = GetDirectStr(coe.Direct);
                            break;
                        }
                    case "Volatility":
                        { e.DisplayText = string.Format("{0:F2}", coe.Volatility); break; }
                    case "FutureRoyalty":
                        { e.DisplayText = CommonHelper.FormatNumberString(coe.FutureRoyalty, ctrProp.CodeID, false); break; }
                    case "CurrentRoyalty":
                        { e.DisplayText = CommonHelper.FormatNumberString(coe.CurrentRoyalty, ctrProp.CodeID, false); break; }
                    case "ProfitLossMargin":
                        {
                            e.DisplayText = string.Format("{0:P2}", coe.ProfitLossMargin);
                            break;
                        }
                    case "Delta":
                        { e.DisplayText = string.Format("{0:F4}", coe.Delta); break; }
                    case "Gamma":
                        { e.DisplayText = string.Format("{0:F4}", coe.Gamma); break; }
                    case "Vega":
                        { e.DisplayText = string.Format("{0:F4}", coe.Vega); break; }
                    case "Theta":
                        { e.DisplayText = string.Format("{0:F4}", coe.Theta); break; }
                    case "Rho":
                        { e.DisplayText = string.Format("{0:F4}", coe.Rho); break; }
                }
            }
            catch (Exception ex)
            {
                // Formatting errors are logged and the cell keeps its default text, so one bad row
                // does not break painting.
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Only the Finalize stage of a total summary is handled; the start and per-row calculation
        /// stages are ignored because each value is taken whole from the view model's precomputed
        /// CompositionCalcSummary.
        /// </summary>
        private void GvCompositionCalc_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
        {
            if (e.IsTotalSummary && e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                CompositionCalcEntity s = this.ViewModel == null ? null : this.ViewModel.CompositionCalcSummary;
                if (s == null) return;

                ContractPropertyEntity prop = null;
                // The royalty totals are formatted with the first row's contract code; when the
                // list is empty, "0.0" is shown instead.
                if (this.ViewModel.CompositionCalcList.Count > 0)
                {
                    prop = this.ViewModel.CompositionCalcList[0].Tick.GetContractProperty();
                }

                switch (((GridSummaryItem)e.Item).FieldName)
                {
                    case "FutureRoyalty":
                        {
                            // TotalValue gets a preformatted string here, while the Greek cases
                            // get raw numbers that the summary item's "{0:0.0000}" format renders.
                            // Summary fields without a case, such as Name or Number, get no total.
                            e.TotalValue = prop != null ? CommonHelper.FormatNumberString(s.FutureRoyalty, prop.CodeID, false) : "0.0";
                            break;
                        }
                    case "CurrentRoyalty":
                        {
                            e.TotalValue = prop != null ? CommonHelper.FormatNumberString(s.CurrentRoyalty, prop.CodeID, false) : "0.0";
                            break;
                        }
                    case "ProfitLossMargin":
                        {
                            e.TotalValue = s.ProfitLossMargin;
                            break;
                        }
                    case "Delta":
                        {
                            e.TotalValue = s.Delta;
                            break;
                        }
                    case "Gamma":
                        {
                            e.TotalValue = s.Gamma;
                            break;
                        }
                    case "Vega":
                        {
                            e.TotalValue = s.Vega;
                            break;
                        }
                    case "Theta":
                        {
                            e.TotalValue = s.Theta;
                            break;
                        }
                    case "Rho":
                        {
                            e.TotalValue = s.Rho;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Acts as the delete button. The hit must be inside a row or on the footer, and a negative
        /// row handle is rejected, so only a click on a data row's delete column removes that
        /// entity through the view model.
        /// </summary>
        private void GvCompositionCalc_MouseDown(object sender, MouseEventArgs e)
        {
            var gridHitInfo = gridCompositionCalc.MainView.CalcHitInfo(new Point(e.X, e.Y)) as GridHitInfo;
            if (!gridHitInfo.InRow && gridHitInfo.HitTest != GridHitTest.Footer)
            {
                return;
            }

            if (gridHitInfo.RowHandle < 0)
            {
                return;
            }

            var item = gvCompositionCalc.GetRow(gridHitInfo.RowHandle) as CompositionCalcEntity;
            if (item != null && gridHitInfo.Column == gridColumnDel)
            {
                this.ViewModel.DeleteCompositionCalcItem(item);
            }
        }

        #region Form表格方面

        /// <summary>
        /// When the valuation-date editor opens, its maximum is capped at the focused row's
        /// contract expiry. riValuationDate is shared by every row, so the cap is reset from
        /// whichever row is edited next.
        /// </summary>
        private void GvCompositionCalc_ShownEditor(object sender, EventArgs e)
        {
            CompositionCalcEntity coe = gvCompositionCalc.GetFocusedRow() as CompositionCalcEntity;
            if (coe == null) return;

            var view = (sender as GridView);
            DateEdit editor = view.ActiveEditor as DateEdit;

            if (editor != null && editor.Properties.Name == this.riValuationDate.Name)
            {
                if (coe.Tick.GetContractProperty() != null)
                {
                    this.riValuationDate.MaxValue = coe.Tick.GetContractProperty().ExpiredDate;
                }
            }

        }

        /// <summary>
        /// 异常处理函数
        /// </summary>
        /// <param name="ex"></param>
        private void HandleException(Exception ex)
        {
            if (this.isHandleException) return;
            this.isHandleException = true;
            Logger.Info(ex.ToString());
        }

        /// <summary>
        /// Closing the editor right after the value is committed ends the edit, for example
        /// straight after a direction is picked from the combo.
        /// </summary>
        private void GvCompositionCalc_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            gvCompositionCalc.CloseEditor();
        }

        private void SetColPriceEditState(CompositionOrderEntity coe)
        {
            repositoryItemSpinEdit1.Increment = (decimal)coe.GetCheckableWrappedTick().ExternWrappedTick.GetContractProperty().PriceTick;

            if (coe.PriceType == PlaceOrderPriceType.Limit)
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

        /// <summary>
        /// Maps buy and sell to their Chinese labels; any other Direct value gives an empty string.
        /// </summary>
        private string GetDirectText(Direct direct)
        {
            string sDirect = string.Empty;

            switch (direct)
            {
                case Direct.D_Buy:
                    {
                        sDirect = "买";
                        break;
                    }
                case Direct.D_Sell:
                    {
                        sDirect = "卖";
                        break;
                    }
            }

            return sDirect;
        }

        /// <summary>
        /// Colors only the direction cell's text by buy or sell. Rows that cannot be cast to
        /// CompositionOrderEntity return early and keep the theme color.
        /// </summary>
        private void GvCompositionCalc_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                var row = gvCompositionCalc.GetRow(e.RowHandle) as CompositionOrderEntity;
                if (row == null)
                {
                    return;
                }
                
                if (e.Column.FieldName == "Direct")
                {
                    e.Appearance.ForeColor = GetDirectColor(row.Direct);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Paints every header itself. The fill is a fixed dark blue, and while the mouse hovers
        /// the same RGB is used at alpha 160. The caption is drawn in white 3 px below the caption
        /// rectangle's top, and each visible inner element (such as a sort glyph) is forced to
        /// white. Handled is set to true so the default header painting does not overwrite this.
        /// </summary>
        private void GvCompositionCalc_CustomDrawColumnHeader(object sender, DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventArgs e)
        {
            Color color = Color.FromArgb(25, 55, 85);
            Color hotcolor = Color.FromArgb(160, color.R, color.G, color.B);
            color = (e.Info.State == ObjectState.Hot) ? hotcolor : color;

            e.Cache.FillRectangle(color, e.Bounds);
            e.Graphics.DrawString(e.Info.Caption, e.Appearance.Font, Brushes.White, e.Info.CaptionRect.X, e.Info.CaptionRect.Y + 3);

            foreach (DrawElementInfo item in e.Info.InnerElements)
            {
                if (!item.Visible) continue;

                item.ElementPainter.DefaultAppearance.ForeColor = Color.White;
                ObjectPainter.DrawObject(e.Cache, item.ElementPainter, item.ElementInfo);
            }

            e.Handled = true;
        }

        /// <summary>
        /// The delete column has no field, so its cell is filled red and given the "删" label here;
        /// the brush is disposed right after the fill because it is created on every paint.
        /// </summary>
        private void GvCompositionCalc_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column == gridColumnDel)
            {
                var brush = new SolidBrush(Color.FromArgb(187, 14, 42));
                e.Cache.Graphics.FillRectangle(brush, e.Bounds);
                brush.Dispose();

                e.DisplayText = "删";
            }
        }

        #endregion       

        private void btnRAdd_Click(object sender, EventArgs e)
        {
            // Opens the option search dialog; any contracts chosen arrive in
            // InsertGoodsService_Inserted.
            ClientHelper.ShowInsertGoodsTactic(ESearchType.Option, InsertGoodsService_Inserted, true);
        }

        private void InsertGoodsService_Inserted(object sender, InsertedEventArgs e)
        {
            // A null or empty selection does nothing; otherwise each inserted item's code ID is
            // converted to a NativeCodeID and the whole batch goes to the view model in one call.
            if (e.InsertGoodsItems != null && e.InsertGoodsItems.Count > 0)
            {
                List<NativeCodeID> nativeCodeIDs = new List<NativeCodeID>();

                foreach (var item in e.InsertGoodsItems)
                {
                    NativeCodeID temp = item.CodeID.nCodeID.GetCodeID();
                    nativeCodeIDs.Add(temp);
                }

                this.ViewModel.AddCodeIDList(nativeCodeIDs);
            }
        }

        private void btnBatchAdd_Click(object sender, EventArgs e)
        {
            List<NativeCodeID> codeIDList = new List<NativeCodeID>();
            // The contract tree dialog fills codeIDList through ref, and the list is passed on
            // only when the dialog returns OK.
            if (ServiceLocator.Current.GetInstance<BriviVik.Common.Interface.IModuleService>().ShowContractTree(this, ref codeIDList) == DialogResult.OK)
            {
                this.ViewModel?.AddCodeIDList(codeIDList);
            }
        }

        /// <summary>
        /// 获取买卖方向字符串
        /// </summary>
        /// <param name="buySellType"></param>
        /// <returns></returns>
        private string GetDirectStr(ChooseBuySellType buySellType)
        {
            // Opening and closing trades on the same side share one label: Buy and BuyToClose both
            // show the buy text. Any value not listed gives an empty string.
            string dirForCN = string.Empty;
            switch (buySellType)
            {
                case ChooseBuySellType.Buy:
                case ChooseBuySellType.BuyToClose:
                    {
                        dirForCN = CommonHelper.GetDirectText(Direct.D_Buy);
                        break;
                    }
                case ChooseBuySellType.Sell:
                case ChooseBuySellType.SellToClose:
                    {
                        dirForCN = CommonHelper.GetDirectText(Direct.D_Sell);
                        break;
                    }
            }

            return dirForCN;
        }

        /// <summary>
        /// 设置买卖方向颜色
        /// </summary>
        /// <param name="buySellType"></param>
        /// <returns></returns>
        private Color GetDirectColor(ChooseBuySellType buySellType)
        {
            // Starts from the buy color, so a value outside the four listed cases is painted like
            // a buy.
            var color = CommonHelper.DataToColor(Direct.D_Buy);

            switch (buySellType)
            {
                case ChooseBuySellType.Buy:
                case ChooseBuySellType.BuyToClose:
                    {
                        color = CommonHelper.DataToColor(Direct.D_Buy);
                        break;
                    }
                case ChooseBuySellType.Sell:
                case ChooseBuySellType.SellToClose:
                    {
                        color = CommonHelper.DataToColor(Direct.D_Sell);
                        break;
                    }
            }

            return color;
        }
        
        /// <summary>
        /// 跨线程请求更新汇总内容
        /// </summary>
        public void UpdateSummaries()
        {
            // Stops when the control is disposed, has no handle, or has been cleaned up; a late
            // callback from the view model would otherwise touch a dead window.
            if (IsDisposed || !IsHandleCreated || IsCleared)               //避免主窗口界面关闭以后，还调用该方法时卡死
                return;

            if(InvokeRequired)
            {
                // Posts the call to the UI thread without blocking the caller; the re-entered call
                // checks the guards again on that thread before it updates anything.
                BeginInvoke(new System.Action(() =>
                {
                    this.UpdateSummaries();
                }));
                return;
            }

            // Recomputing the totals raises CustomSummaryCalculate, which reads the view model's
            // current summary entity.
            this.gvCompositionCalc.UpdateTotalSummary();
        }

        #region 主题样式设置

        /// <summary>
        /// 设置主题
        /// </summary>
        /// <param name="themeType">主题类型</param>
        public override void SetTheme(ThemeType themeType)
        {
            // Applies the theme skin to the grid first, and then overrides the view's colors,
            // which the skin would otherwise set.
            SkinManager.UseThemeSkin(this.gridCompositionCalc);
            InitGridViewAppearance();
        }

        /// <summary>
        /// 主题改变时，修改 Gridview 中的背景色、前景色等
        /// </summary>
        private void InitGridViewAppearance()
        {
            // 网格横线
            this.gvCompositionCalc.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            // 网格竖线
            this.gvCompositionCalc.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // 设置网格线颜色
            this.gvCompositionCalc.Appearance.HorzLine.BackColor = ThemeColors.ColorDefaultLineQuote;
            // 设置表头分割线的颜色
            this.gvCompositionCalc.Appearance.FixedLine.BackColor = this.gvCompositionCalc.Appearance.HorzLine.BackColor;
            // UseBackColor 为 true 时 可以自定义分割线颜色， 且两个属性必须设置为 true，只设置其中一个 不会生效，如果想让分割线正常显示建议设置为 false
            this.gvCompositionCalc.Appearance.VertLine.Options.UseBackColor = true;
            // This setting is the pair to the VertLine option above; both must be set for the
            // custom fixed-line color to take effect.
            this.gvCompositionCalc.Appearance.FixedLine.Options.UseBackColor = true;

            // Draws the header and fixed-column separator 1 px wide in the line color set above.
            this.gvCompositionCalc.FixedLineWidth = 1;

            // 正常行背景色
            this.gvCompositionCalc.Appearance.Row.BackColor = ThemeColors.ColorDefaultBgQuote;
            // 空白行背景色
            this.gvCompositionCalc.Appearance.Empty.BackColor = ThemeColors.ColorDefaultBgQuote;
            // 行前景色
            this.gvCompositionCalc.Appearance.Row.ForeColor = ThemeColors.QuoteNormalTextColor;
            // 获取焦点的行前景色
            this.gvCompositionCalc.Appearance.FocusedRow.ForeColor = this.gvCompositionCalc.Appearance.Row.ForeColor;
            // 选中行背景色
            this.gvCompositionCalc.Appearance.SelectedRow.BackColor = ThemeColors.ColorSelectedRowQuote;
            // 选中行前景色
            this.gvCompositionCalc.Appearance.SelectedRow.ForeColor = ThemeColors.QuoteNormalTextColor;
            // 焦点行的背景色
            this.gvCompositionCalc.Appearance.FocusedRow.BackColor = this.gvCompositionCalc.Appearance.SelectedRow.BackColor;
            // 焦点单元格的背景色
            this.gvCompositionCalc.Appearance.FocusedCell.BackColor = this.gvCompositionCalc.Appearance.FocusedRow.BackColor;
            // 焦点单元格的前景色
            this.gvCompositionCalc.Appearance.FocusedCell.ForeColor = this.gvCompositionCalc.Appearance.Row.ForeColor;

            // 是否使用标题行的前景色
            this.gvCompositionCalc.Appearance.HeaderPanel.Options.UseForeColor = true;

            // 是否使用行的前景色、背景色
            this.gvCompositionCalc.Appearance.Row.Options.UseForeColor = true;
            // Each Use flag makes the grid honor the matching color set above; without it the
            // skin's own color wins.
            this.gvCompositionCalc.Appearance.Row.Options.UseBackColor = true;
            this.gvCompositionCalc.Appearance.Empty.Options.UseBackColor = true;
            this.gvCompositionCalc.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gvCompositionCalc.Appearance.SelectedRow.Options.UseBackColor = true;
            this.gvCompositionCalc.Appearance.SelectedRow.Options.UseForeColor = true;
            this.gvCompositionCalc.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gvCompositionCalc.Appearance.FocusedCell.Options.UseBackColor = true;
            this.gvCompositionCalc.Appearance.FocusedCell.Options.UseForeColor = true;

            // Keeps the selected-row colors when the grid loses focus instead of switching to a
            // hidden-selection look.
            this.gvCompositionCalc.OptionsSelection.EnableAppearanceHideSelection = false;

            // The focused cell gets no separate look and is painted like the rest of its row.
            this.gvCompositionCalc.OptionsSelection.EnableAppearanceFocusedCell = false;

            // Makes rows use the row appearance's font rather than the skin default.
            this.gvCompositionCalc.Appearance.Row.Options.UseFont = true;
        }

        #endregion

        #region 组件设计器生成的代码

        /// <summary>
        /// Designer container that Dispose releases. The grid, columns and editors below are built
        /// in InitializeComponent, and the handlers in this class refer to them directly, for
        /// example comparing FocusedColumn with gcDirect.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraGrid.GridControl gridCompositionCalc;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCompositionCalc;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDel;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn gcDirect;
        private DevExpress.XtraGrid.Columns.GridColumn gcName;
        private DevExpress.XtraGrid.Columns.GridColumn gcNumber;
        private DevExpress.XtraGrid.Columns.GridColumn gcPrice;
        private DevExpress.XtraGrid.Columns.GridColumn gcValuationDate;
        private DevExpress.XtraGrid.Columns.GridColumn gcVolatility;
        private DevExpress.XtraGrid.Columns.GridColumn gcDelta;
        private DevExpress.XtraGrid.Columns.GridColumn gcGamma;
        private DevExpress.XtraGrid.Columns.GridColumn gcVega;
        private DevExpress.XtraGrid.Columns.GridColumn gcTheta;
        private DevExpress.XtraGrid.Columns.GridColumn gcFutureRoyalty;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit2;
        private DevExpress.XtraGrid.Columns.GridColumn gcCurrentRoyalty;
        private DevExpress.XtraGrid.Columns.GridColumn gcProfitLossMargin;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit riValuationDate;
        private DevExpress.XtraGrid.Columns.GridColumn gcRho;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnRAdd;
        private System.Windows.Forms.Button btnRBatchAdd;
        private System.Windows.Forms.ImageList imageList1;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a two-row table whose top row (100%) holds the grid and whose fixed
        /// 40 px bottom row holds the two add buttons. Each column's FieldName must match an entity
        /// property and the names switched on in the display-text and summary handlers. Every
        /// column gets a Custom summary item, and that is what makes the footer raise
        /// CustomSummaryCalculate; the delete column's item carries only the "汇总:" label.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompositionCalc));
            this.gridCompositionCalc = new DevExpress.XtraGrid.GridControl();
            this.gvCompositionCalc = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnDel = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.gcName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcDirect = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.gcNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gcValuationDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.riValuationDate = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.gcPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gcVolatility = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gcFutureRoyalty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcCurrentRoyalty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcProfitLossMargin = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcDelta = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcGamma = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcVega = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcTheta = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcRho = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRAdd = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.btnRBatchAdd = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridCompositionCalc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompositionCalc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riValuationDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riValuationDate.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit3)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridCompositionCalc
            // 
            this.gridCompositionCalc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridCompositionCalc.Location = new System.Drawing.Point(0, 0);
            this.gridCompositionCalc.MainView = this.gvCompositionCalc;
            this.gridCompositionCalc.Margin = new System.Windows.Forms.Padding(0);
            this.gridCompositionCalc.Name = "gridCompositionCalc";
            this.gridCompositionCalc.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemButtonEdit1,
            this.repositoryItemSpinEdit1,
            this.repositoryItemSpinEdit2,
            this.riValuationDate,
            this.repositoryItemSpinEdit3,
            this.repositoryItemComboBox1});
            this.gridCompositionCalc.Size = new System.Drawing.Size(1200, 460);
            this.gridCompositionCalc.TabIndex = 0;
            this.gridCompositionCalc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCompositionCalc});
            // 
            // gvCompositionCalc
            // 
            this.gvCompositionCalc.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnDel,
            this.gcName,
            this.gcDirect,
            this.gcNumber,
            this.gcValuationDate,
            this.gcPrice,
            this.gcVolatility,
            this.gcFutureRoyalty,
            this.gcCurrentRoyalty,
            this.gcProfitLossMargin,
            this.gcDelta,
            this.gcGamma,
            this.gcVega,
            this.gcTheta,
            this.gcRho});
            this.gvCompositionCalc.GridControl = this.gridCompositionCalc;
            this.gvCompositionCalc.Name = "gvCompositionCalc";
            // 
            // gridColumnDel
            // 
            this.gridColumnDel.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnDel.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumnDel.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumnDel.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumnDel.Caption = "删";
            this.gridColumnDel.ColumnEdit = this.repositoryItemButtonEdit1;
            this.gridColumnDel.Name = "gridColumnDel";
            this.gridColumnDel.OptionsColumn.AllowEdit = false;
            this.gridColumnDel.OptionsColumn.AllowMove = false;
            this.gridColumnDel.OptionsColumn.AllowSize = false;
            this.gridColumnDel.OptionsColumn.ReadOnly = true;
            this.gridColumnDel.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "", "汇总:")});
            this.gridColumnDel.Visible = true;
            this.gridColumnDel.VisibleIndex = 0;
            this.gridColumnDel.Width = 40;
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            // 
            // gcName
            // 
            this.gcName.Caption = "期权标的";
            this.gcName.FieldName = "Name";
            this.gcName.Name = "gcName";
            this.gcName.OptionsColumn.AllowEdit = false;
            this.gcName.OptionsColumn.ReadOnly = true;
            this.gcName.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom)});
            this.gcName.Visible = true;
            this.gcName.VisibleIndex = 1;
            this.gcName.Width = 160;
            // 
            // gcDirect
            // 
            this.gcDirect.Caption = "买卖";
            this.gcDirect.ColumnEdit = this.repositoryItemComboBox1;
            this.gcDirect.FieldName = "ChooseDirect";
            this.gcDirect.Name = "gcDirect";
            this.gcDirect.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gcDirect.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom)});
            this.gcDirect.Visible = true;
            this.gcDirect.VisibleIndex = 2;
            this.gcDirect.Width = 50;
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // gcNumber
            // 
            this.gcNumber.Caption = "数量";
            this.gcNumber.ColumnEdit = this.repositoryItemSpinEdit2;
            this.gcNumber.FieldName = "Number";
            this.gcNumber.Name = "gcNumber";
            this.gcNumber.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gcNumber.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom)});
            this.gcNumber.Visible = true;
            this.gcNumber.VisibleIndex = 3;
            this.gcNumber.Width = 60;
            // 
            // repositoryItemSpinEdit2
            // 
            this.repositoryItemSpinEdit2.AutoHeight = false;
            this.repositoryItemSpinEdit2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit2.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
            // 
            // gcValuationDate
            // 
            this.gcValuationDate.Caption = "定价日";
            this.gcValuationDate.ColumnEdit = this.riValuationDate;
            this.gcValuationDate.FieldName = "ValuationDate";
            this.gcValuationDate.Name = "gcValuationDate";
            this.gcValuationDate.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gcValuationDate.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom)});
            this.gcValuationDate.Visible = true;
            this.gcValuationDate.VisibleIndex = 4;
            this.gcValuationDate.Width = 120;
            // 
            // riValuationDate
            // 
            this.riValuationDate.AutoHeight = false;
            this.riValuationDate.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riValuationDate.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riValuationDate.Name = "riValuationDate";
            // 
            // gcPrice
            // 
            this.gcPrice.Caption = "标的物价格";
            this.gcPrice.ColumnEdit = this.repositoryItemSpinEdit1;
            this.gcPrice.FieldName = "Price";
            this.gcPrice.Name = "gcPrice";
            this.gcPrice.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gcPrice.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom)});
            this.gcPrice.Visible = true;
            this.gcPrice.VisibleIndex = 5;
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // gcVolatility
            // 
            this.gcVolatility.Caption = "波动率%";
            this.gcVolatility.ColumnEdit = this.repositoryItemSpinEdit3;
            this.gcVolatility.FieldName = "Volatility";
            this.gcVolatility.Name = "gcVolatility";
            this.gcVolatility.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gcVolatility.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom)});
            this.gcVolatility.Visible = true;
            this.gcVolatility.VisibleIndex = 6;
            // 
            // repositoryItemSpinEdit3
            // 
            this.repositoryItemSpinEdit3.AutoHeight = false;
            this.repositoryItemSpinEdit3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit3.Mask.EditMask = "######0.00";
            this.repositoryItemSpinEdit3.Name = "repositoryItemSpinEdit3";
            // 
            // gcFutureRoyalty
            // 
            this.gcFutureRoyalty.Caption = "未来权利金";
            this.gcFutureRoyalty.FieldName = "FutureRoyalty";
            this.gcFutureRoyalty.Name = "gcFutureRoyalty";
            this.gcFutureRoyalty.OptionsColumn.AllowEdit = false;
            this.gcFutureRoyalty.OptionsColumn.ReadOnly = true;
            this.gcFutureRoyalty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "FutureRoyalty", "{0:0.##}")});
            this.gcFutureRoyalty.Visible = true;
            this.gcFutureRoyalty.VisibleIndex = 7;
            // 
            // gcCurrentRoyalty
            // 
            this.gcCurrentRoyalty.Caption = "当期权利金";
            this.gcCurrentRoyalty.FieldName = "CurrentRoyalty";
            this.gcCurrentRoyalty.Name = "gcCurrentRoyalty";
            this.gcCurrentRoyalty.OptionsColumn.AllowEdit = false;
            this.gcCurrentRoyalty.OptionsColumn.ReadOnly = true;
            this.gcCurrentRoyalty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "CurrentRoyalty", "{0:0.##}")});
            this.gcCurrentRoyalty.Visible = true;
            this.gcCurrentRoyalty.VisibleIndex = 8;
            // 
            // gcProfitLossMargin
            // 
            this.gcProfitLossMargin.Caption = "盈亏幅度";
            this.gcProfitLossMargin.DisplayFormat.FormatString = "P2";
            this.gcProfitLossMargin.FieldName = "ProfitLossMargin";
            this.gcProfitLossMargin.Name = "gcProfitLossMargin";
            this.gcProfitLossMargin.OptionsColumn.AllowEdit = false;
            this.gcProfitLossMargin.OptionsColumn.ReadOnly = true;
            this.gcProfitLossMargin.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ProfitLossMargin", "{0:P2}")});
            this.gcProfitLossMargin.Visible = true;
            this.gcProfitLossMargin.VisibleIndex = 9;
            // 
            // gcDelta
            // 
            this.gcDelta.Caption = "Delta";
            this.gcDelta.FieldName = "Delta";
            this.gcDelta.Name = "gcDelta";
            this.gcDelta.OptionsColumn.AllowEdit = false;
            this.gcDelta.OptionsColumn.ReadOnly = true;
            this.gcDelta.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Delta", "{0:0.0000}")});
            this.gcDelta.Visible = true;
            this.gcDelta.VisibleIndex = 10;
            // 
            // gcGamma
            // 
            this.gcGamma.Caption = "Gamma";
            this.gcGamma.FieldName = "Gamma";
            this.gcGamma.Name = "gcGamma";
            this.gcGamma.OptionsColumn.AllowEdit = false;
            this.gcGamma.OptionsColumn.ReadOnly = true;
            this.gcGamma.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Gamma", "{0:0.0000}")});
            this.gcGamma.Visible = true;
            this.gcGamma.VisibleIndex = 11;
            // 
            // gcVega
            // 
            this.gcVega.Caption = "Vega";
            this.gcVega.FieldName = "Vega";
            this.gcVega.Name = "gcVega";
            this.gcVega.OptionsColumn.AllowEdit = false;
            this.gcVega.OptionsColumn.ReadOnly = true;
            this.gcVega.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Vega", "{0:0.0000}")});
            this.gcVega.Visible = true;
            this.gcVega.VisibleIndex = 12;
            // 
            // gcTheta
            // 
            this.gcTheta.Caption = "Theta";
            this.gcTheta.FieldName = "Theta";
            this.gcTheta.Name = "gcTheta";
            this.gcTheta.OptionsColumn.AllowEdit = false;
            this.gcTheta.OptionsColumn.ReadOnly = true;
            this.gcTheta.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Theta", "{0:0.0000}")});
            this.gcTheta.Visible = true;
            this.gcTheta.VisibleIndex = 13;
            // 
            // gcRho
            // 
            this.gcRho.Caption = "Rho";
            this.gcRho.FieldName = "Rho";
            this.gcRho.Name = "gcRho";
            this.gcRho.OptionsColumn.AllowEdit = false;
            this.gcRho.OptionsColumn.ReadOnly = true;
            this.gcRho.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Rho", "{0:0.0000}")});
            this.gcRho.Visible = true;
            this.gcRho.VisibleIndex = 14;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.gridCompositionCalc, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1200, 500);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnRAdd);
            this.panel1.Controls.Add(this.btnRBatchAdd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 463);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1194, 34);
            this.panel1.TabIndex = 2;
            // 
            // btnRAdd
            // 
            this.btnRAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRAdd.ImageKey = "KeyBoard.png";
            this.btnRAdd.ImageList = this.imageList1;
            this.btnRAdd.Location = new System.Drawing.Point(1000, 6);
            this.btnRAdd.Name = "btnRAdd";
            this.btnRAdd.Size = new System.Drawing.Size(77, 25);
            this.btnRAdd.ForeColor = System.Drawing.Color.Black;
            this.btnRAdd.TabIndex = 8;
            this.btnRAdd.Text = "添加";
            this.btnRAdd.UseVisualStyleBackColor = true;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "KeyBoard.png");
            this.imageList1.Images.SetKeyName(1, "ShowInvokeInfo.png");
            this.imageList1.Images.SetKeyName(2, "txtAdd.png");
            // 
            // btnRBatchAdd
            // 
            this.btnRBatchAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRBatchAdd.ImageKey = "ShowInvokeInfo.png";
            this.btnRBatchAdd.ImageList = this.imageList1;
            this.btnRBatchAdd.Location = new System.Drawing.Point(1085, 6);
            this.btnRBatchAdd.Name = "btnRBatchAdd";
            this.btnRBatchAdd.Size = new System.Drawing.Size(77, 25);
            this.btnRBatchAdd.ForeColor = System.Drawing.Color.Black;
            this.btnRBatchAdd.TabIndex = 9;
            this.btnRBatchAdd.Text = "添加";
            this.btnRBatchAdd.UseVisualStyleBackColor = true;
            // 
            // CompositionCalc
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CompositionCalc";
            this.Size = new System.Drawing.Size(1200, 500);
            ((System.ComponentModel.ISupportInitialize)(this.gridCompositionCalc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompositionCalc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riValuationDate.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riValuationDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit3)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
