/*
 * Drives a futures quote grid: it builds the view's title and module descriptor from the view
 * model's quote type, names CSV exports, and handles maximizing, column best-fit, manual row
 * reordering and custom cell painting. Reordering rewrites each row model's Index, passes the rows
 * ordered by Index to the view model to renumber SortIndex and persist them, and then sorts the
 * grid on the SortIndex column alone. Cell styling and drawing look up the row's
 * TickDeepLevelModel and its TickEntity, and choose colors by the column's field name. Scrolling,
 * resizing and filtering set the shared isSubscribe flag rather than subscribing directly, while
 * cell painting calls CheckSubscribeVisibleCodes when no key or mouse button is held.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using tbnative;
using BriviVik.Common;
using BriviVik.Common.Theme;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Services.Model.Quote;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Module;
using DalnoTia.Modules.Quote.View.Group;
using Log = TBUtils.Log;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 期货行情列表
    /// </summary>
    public partial class FuturesQuotes : BaseUserControl, IFuturesQuotesView
    {
        #region Method

        private void SetModuleItemInfo(QuotesType quotesType)
        {
            // A copy of the constant, so the title and parameters set next stay with this view.
            ModuleItemInfo = ModuleItemConstant.QuoteCustom.Clone() as ModuleItem;
            // Title is read as it stands, so the descriptor carries whatever SetTitle last stored;
            // calling this before SetTitle leaves a stale or unset title.
            ModuleItemInfo.ModuleTitle = Title;
            // The quote type is the only parameter in the descriptor.
            ModuleItemInfo.Parameters = new object[] { quotesType };
        }

        /// <summary>
        /// 标题
        /// </summary>
        private void SetTitle()
        {
            // The same helper names the CSV export, so the window caption and the export file name
            // come from the same title.
            Title = QuotesTypeHelper.GetQuotesTitle(ViewModel.QuotesType, ViewModel.CurCustomQuoteID);
            barIcon.Caption = Title;
        }

        /// <summary>
        /// 获取导出csv的文件名
        /// </summary>
        private string GetExportCsvFile()
        {
            // For example, a title "Gold" gives "Gold_" followed by the yyyyMMdd date; no
            // extension is added here.
            string dateStr = DateTime.Now.ToString("yyyyMMdd");
            string quoteName = QuotesTypeHelper.GetQuotesTitle(ViewModel.QuotesType, ViewModel.CurCustomQuoteID);
            if (!string.IsNullOrEmpty(quoteName))
            {
                return $"{quoteName}_{dateStr}";
            }
            // A null or empty title falls back to the bare date string.
            return dateStr;
        }

        #endregion
        #region Event

        private void BarButtonMax_ItemClick(object sender, ItemClickEventArgs e)
        {
            var quote = this.Quotes;
            // A container that supplies MaximizeAction decides the layout and receives the
            // negation of its current IsMaximize; without one, the outermost control is maximized
            // or restored directly.
            if (quote?.MaximizeAction != null)
            {
                quote.MaximizeAction?.Invoke(!quote.IsMaximize);
            }
            else
            {
                MaximizeOrRestore(OutermostBaseUC);
            }
        }

        public void GridControlBestFitColumns()
        {
            // The public path never forces a plain best-fit; it always goes through the
            // width-adding helper.
            GridControlBestFitColumns(false);
        }
        /// <summary>
        /// 调整列宽
        /// </summary>
        private void GridControlBestFitColumns(bool isForce)
        {
            // BeginInvoke needs a live window handle, so a disposed control or one whose handle
            // has not been created is skipped quietly.
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }

            // The fit is posted to the UI thread's message queue, so it runs after the current
            // handler returns and on the thread that owns the grid.
            this.BeginInvoke(new Action(()=>
            {
                // Measuring only the first 50 rows caps the cost of best-fit on long quote lists.
                mainView.OptionsView.BestFitMaxRowCount = 50;
                if (isForce)
                {
                    mainView.BestFitColumns();
                }
                else
                {
                    DevWfHelper.BestFitColumnsAddWidth(mainView);
                }
                // -1 removes the row limit again, so best-fit calls made elsewhere measure all
                // rows.
                mainView.OptionsView.BestFitMaxRowCount = -1;
            }));
        }

        /// <summary>
        /// 按列排序重新排序列表并保存
        /// </summary>
        private void OrderByIndexAndSaveToFile()
        {
            var curView = devDgQuote.MainView as GridView;
            // Any column sort the user chose is cleared first, so SortIndex becomes the only sort
            // key.
            foreach (GridColumn col in curView.SortedColumns)
            {
                col.SortOrder = ColumnSortOrder.None;
            }

            // OrderBy is deferred, so each of the two calls below enumerates it again using the
            // Index values current at that moment.
            var items = ViewModel.TickDeepLevelList.OrderBy(it => it.Index);
            ViewModel.UpdateSortIndex(items, true);
            ViewModel.SaveSortedCodeList(items);

            // Sorting by value on SortIndex shows the rows in the order just saved.
            curView.Columns["SortIndex"].SortMode = ColumnSortMode.Value;
            curView.Columns["SortIndex"].SortOrder = ColumnSortOrder.Ascending; // 按SortIndex排序
        }

        /// <summary>
        /// 置顶功能: 从index行置顶 items 个
        /// </summary>
        private void TopMulItemToIndex(List<TickDeepLevelModel> items, int index = 0)
        {
            // A null or empty selection or a negative index leaves the order unchanged.
            if (items == null || items.Count <= 0 || index < 0)
            {
                return;
            }

            // Example with index 0 and two items: objIndex is 1 and i is 3, so every other row
            // from row 0 down gets 3, 4, 5 and so on, and the items get 1 and 2, moving them to
            // the top.
            int objIndex = index + 1;// 点击行要到当前下一行
            int i = objIndex + items.Count;
            // Only rows from index downward are renumbered; rows above it keep their Index. The
            // clicked row itself is numbered after the items, so the items end up just above it.
            for (int k = index; k < mainView.RowCount; k++)
            {
                var item = mainView.GetRow(k) as TickDeepLevelModel;
                if (item != null && !items.Contains(item))
                {
                    item.Index = i++;
                }
            }

            // Items are numbered in list order, not in their current grid order.
            items.ForEach(it => it.Index = objIndex++);

            OrderByIndexAndSaveToFile();
        }

        /// <summary>
        /// 下移功能: 下移 items 个移动到 index 行
        /// </summary>
        private void DownItemsToIndex(List<TickDeepLevelModel> items, int index = 0)
        {
            if (items == null || items.Count <= 0 || index < 0)
            {
                return;
            }

            // The first item's Index is used as a row handle, so this relies on Index matching the
            // grid position and on the list starting with the topmost item.
            int begin = items.First().Index;
            int end = index + 1;
            int count = items.Count;
            for (int k = begin; k < end; k++)
            {
                var item = mainView.GetRow(k) as TickDeepLevelModel;
                // Rows passed over close the gap by moving up by the number of moved items, and no
                // Index is allowed to become negative.
                if (item != null && !items.Contains(item) && item.Index - count >= 0)
                {
                    item.Index = item.Index - count;
                }
            }

            // Example: items at Index 2 and 3 moved to index 5: rows 4 and 5 become 2 and 3, step
            // is 5 - 2 - 2 + 2 = 3, and the items become 5 and 6. Max keeps a target above the
            // items from moving them upward.
            int step = Math.Max(0, index - begin - items.Count + 2);
            items.ForEach(it => it.Index += step);

            OrderByIndexAndSaveToFile();
        }

        /// <summary>
        /// 置顶提示
        /// </summary>
        private void GetCodeStr(List<NativeCodeID> codeList, out string msg, out string tooltip)
        {
            msg = string.Empty;
            tooltip = string.Empty;
            // Both outputs stay empty for a null or empty list.
            if (codeList == null || codeList.Count <= 0) { return; }

            // ToArray snapshots the list, so both joins below see the same codes.
            var codes = codeList.ToArray().Select(it => it.code);
            // With more than ten codes, for example twelve, the message shows the first ten
            // followed by "..."; exactly ten are shown in full. The tooltip always lists every
            // code.
            if (codeList.Count > 10)
            {
                var codes10 = codes.Take(10);
                msg = $"{string.Join(",", codes10)}...";
            }
            else
            {
                msg = string.Join(",", codes);
            }

            tooltip = string.Join(",", codes);
        }
        #region GridView
        /// <summary>
        /// 设置字体颜色
        /// Bid0买价 Ask0卖价 AvgPrice均价 High最高 Low最低
        /// </summary>
        private void MainView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            //设置字体颜色
            void SetColumnForeColor(IComparable colValue)
            {
                // The value is converted to double before mapping, so any numeric column type can
                // use this helper.
                e.Appearance.ForeColor = CommonHelper.DataToColor(Convert.ToDouble(colValue), false);
            }

            //设置字体+背景颜色
            void SetColumnColor(TickDeepLevelEntity tde, double colValue)
            {
                e.Appearance.ForeColor = CommonHelper.TickToColor(colValue, tde, false, false, true);
                e.Appearance.BackColor = CommonHelper.TickToBgColor(colValue, tde);
            }
            //设置持仓单元格背景颜色
            void SetColumnPositionBackColor()
            {
                e.Appearance.BackColor = ThemeColors.ColorDefaultfPositionBg;
            }
            // 最新价按照Last的背景色和字体颜色去设置
            void SetColumnColorByLastPrice(TickDeepLevelEntity tde, double colValue)
            {
                // The background follows the last price, not the spread value; the text is colored
                // by the value only when that background is transparent, and otherwise gets a
                // fixed element color so it stays readable on the shaded cell.
                e.Appearance.BackColor = CommonHelper.TickToBgColor(tde.Last, tde);
                if (e.Appearance.BackColor == Color.Transparent)
                {
                    e.Appearance.ForeColor = CommonHelper.DataToColor(colValue, false);
                }
                else
                {
                    e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.c15);
                }
            }
            //设置文字为白色
            void SetTextWhite()
            {
                e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.c10);
            }
            try
            {
                // Rows without a model or TickEntity keep the grid's default appearance.
                var mo = mainView.GetRow(e.RowHandle) as TickDeepLevelModel;
                var i = mo?.TickEntity;
                if (i == null) { return; }

                // Exact field names are matched in order and the first match wins; the mark-prefix
                // test comes after them, so a field equal to an earlier name never gets the mark
                // color.
                string fieldName = e.Column.FieldName;
                if (fieldName == "TickEntity.Last")
                {
                    e.Appearance.ForeColor = CommonHelper.TickToColor(i.Last, i, false, false, false);
                }
                else if (fieldName == "TickEntity.CustomField1")
                {
                    e.Appearance.ForeColor = CommonHelper.CustomFieldForeColor(mo.CustomFieldFlag1, false);
                }
                else if (fieldName == "TickEntity.CustomField2")
                {
                    e.Appearance.ForeColor = CommonHelper.CustomFieldForeColor(mo.CustomFieldFlag2, false);
                }
                else if (fieldName == "TickEntity.CustomField3")
                {
                    e.Appearance.ForeColor = CommonHelper.CustomFieldForeColor(mo.CustomFieldFlag3, false);
                }
                else if (fieldName == "TickEntity.FluctuationC") // 涨跌
                {
                    SetColumnForeColor(i.FluctuationC);
                }
                else if (fieldName == "TickEntity.Fluctuation") // 结算价涨跌
                {
                    SetColumnForeColor(i.Fluctuation);
                }
                else if (fieldName == "TickEntity.FluctuationCSpread")// 涨跌(预估价)
                {
                    SetColumnColorByLastPrice(i, (double)i.FluctuationCSpread);
                }
                else if (fieldName == "TickEntity.FluctuationSpread")// 结算价涨跌(预估价)
                {
                    SetColumnColorByLastPrice(i, (double)i.FluctuationSpread);
                }
                else if (fieldName == "TickEntity.OpenIntChgRange")// 增减
                {
                    SetColumnForeColor(i.OpenIntChgRange);
                }
                else if (fieldName == "TickEntity.Bid0")//买价
                {
                    SetColumnColor(i, i.Bid0);
                }
                else if (fieldName == "TickEntity.Ask0")//卖价
                {
                    SetColumnColor(i, i.Ask0);
                }
                else if (fieldName == "TickEntity.AvgPrice")//均价
                {
                    SetColumnColor(i, i.AvgPrice);
                }
                else if (fieldName == "TickEntity.High")//最高
                {
                    SetColumnColor(i, i.High);
                }
                else if (fieldName == "TickEntity.Low")//最低
                {
                    SetColumnColor(i, i.Low);
                }
                else if (fieldName == "TickEntity.NetLeverSort")//净仓
                {
                    // The NetLeverSort column is colored by NetLever, not by the sort field bound
                    // to the column.
                    SetColumnForeColor(i.NetLever);
                    SetColumnPositionBackColor();
                }
                else if (fieldName == "TickEntity.NetPosition")//净订仓
                {
                    SetColumnForeColor(i.NetPosition);
                    SetColumnPositionBackColor();
                }
                else if (fieldName == "TickEntity.TodayProfit")//今日盈亏(合约盈亏)
                {
                    SetColumnForeColor(i.TodayProfit);
                    SetColumnPositionBackColor();
                }
                else if (fieldName == "TickEntity.PreClosePrice" || fieldName == "TickEntity.PreSettlePrice")//昨收 昨结
                {
                    SetTextWhite();
                }
                else if (fieldName == "TickEntity.NetMarketValue")
                {
                    SetColumnPositionBackColor();
                }
                else if (fieldName == AllHeaderItemConstant.gcTargetPrice.FieldName || fieldName == AllHeaderItemConstant.gcTargetFluctuationCSpread.FieldName)
                {
                    // Target columns are colored only when an option target tick is found;
                    // otherwise the cell keeps its default foreground.
                    var ote = OptionHelper.GetOptionTargetTick(i);
                    if (ote != null)
                    {
                        SetColumnForeColor(ote.FluctuationCSpread);
                    }
                }
                else if (fieldName == AllHeaderItemConstant.gcOptionCallPut.FieldName) // 合约买卖
                {
                    // Calls map to 1, puts to -1, and anything else, including contracts without
                    // option properties, to 0, so the same value-to-color mapping gives call and
                    // put their colors.
                    double value = 0d;
                    if (i.GetContractProperty()?.NativeCodeProperty?.optionProperty != null)
                    {
                        if (i.GetContractProperty().NativeCodeProperty.optionProperty.opType == NativeOptionType.NATIVE_OPT_CALL)
                        {
                            value = 1d;
                        }
                        else if (i.GetContractProperty().NativeCodeProperty.optionProperty.opType == NativeOptionType.NATIVE_OPT_PUT)
                        {
                            value = -1d;
                        }
                    }
                    SetColumnForeColor(value);
                }
                else if (fieldName.StartsWith(AllHeaderItemConstant.Mark_Prefix))//标记列
                {
                    e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.c8);
                }
                else if (fieldName == nameof(mo.SortIndex))
                {
                    // Cleared contracts get a different text color in the sort-index column.
                    e.Appearance.ForeColor = ThemeColors.GetElementColor(i.Cleared ? EElementColor.c17 : EElementColor.c5);
                }
                else
                {
                    e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.c5);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that one bad row does not break painting of
                // the grid.
                Log.Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// CustomDrawRowIndicator 序号列添加背景颜色
        /// </summary>
        private void MainView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Only data rows get a drawn number; negative handles such as group or new-item rows
            // keep the default indicator.
            if (e.Info.IsRowIndicator && e.RowHandle >= 0)
            {
                // The focused row's indicator is highlighted, and the others use a fixed light
                // gray.
                e.Info.Appearance.BackColor = (e.RowHandle == mainView.FocusedRowHandle) ? Color.LightCyan : Color.FromArgb(240, 240, 240);

                e.Appearance.DrawBackground(e.Cache, e.Bounds);
                // The number shown is the row handle plus one, so it counts visible grid rows from
                // 1, not the SortIndex.
                e.Appearance.DrawString(e.Cache, (e.RowHandle + 1).ToString(), e.Bounds, brush, GDIResHelper.Instance.CenterFormat);

                // Marking the event handled stops the grid from drawing its own indicator over
                // this one.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 最新价变化的边框
        /// </summary>
        private void MainView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Visible-code subscription is checked on every cell paint, but not while a key or
            // mouse button is held.
            if (ModifierKeys == Keys.None && MouseButtons == MouseButtons.None)
            {
                CheckSubscribeVisibleCodes();
            }

            // The drag line is drawn before the early returns below, so it appears in every
            // column.
            DrawCellDragLine(e);

            //e.Column could be null if row indicator is custom drawn: https://www.devexpress.com/Support/Center/Question/Details/Q496675
            if (e.Column != null && e.Column.FieldName == "SortIndex")
            {
                // A zero minimum width lets the SortIndex column shrink away; nothing else is
                // drawn in it.
                e.Column.MinWidth = 0;
                return;
            }

            if (e.Column != null && e.Column.FieldName == "TickEntity.Last")
            {
                var mo = mainView.GetRow(e.RowHandle) as TickDeepLevelModel;
                if (mo == null) { return; }

                // The shared pen is recolored for each cell, and a border is drawn only on an up
                // or down change of the last price.
                switch (mo.TickEntity.LastPriceIsChanged)
                {
                    case PriceChangeStatus.Up:
                        pen.Color = ThemeColors.GetElementColor(EElementColor.c11);
                        e.Graphics.DrawRectangle(pen, e.Bounds);
                        break;
                    case PriceChangeStatus.Down:
                        pen.Color = ThemeColors.GetElementColor(EElementColor.c12);
                        e.Graphics.DrawRectangle(pen, e.Bounds);
                        break;
                    default:
                        break;
                }
            }
        }

        private void MainView_TopRowChanged(object sender, EventArgs e)
        {
            // The flag is set even when no view model is attached yet.
            isTopRowChanged = true;
            if (ViewModel == null) { return; }
            // The view model keeps the grid's top row index in step with scrolling.
            ViewModel.TopRowIndex = mainView.TopRowIndex;
            isSubscribe = true;
        }

        private void DevDgQuote_SizeChanged(object sender, EventArgs e)
        {
            isSubscribe = true;
        }

        private void MainView_ColumnFilterChanged(object sender, EventArgs e)
        {
            //点击筛选
            isBestFitColumns = true;
            GridControlBestFitColumns();
            isSubscribe = true;
        }
        #endregion

        private void BarBtnExLeft_ItemClick(object sender, ItemClickEventArgs e)
        {
        }
        #endregion
        
    }
}
