/*
 * Drives the quote grid of this control: it looks up row models, styles and custom-draws cells,
 * sorts by several columns through custom comparers, shows tooltips, and keeps the view model's
 * top row, focus and display order in step with the table. Data enters through BingDataSource,
 * which refills ViewModel.TickDeepLevelList on the UI thread, scrolls to a located row, then
 * writes the row codes to the base-data store and reads them back to decide whether the group must
 * be reloaded. Several handlers only set shared flags such as isSubscribe, isBestFitColumns,
 * isSorting and WorkspaceIsChanged. Sort events are detached around RefreshSort, so a re-sort
 * started from code does not pass through the StartSorting/EndSorting handlers. The remaining
 * methods open dialogs and order windows for the selected or focused rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TBControls.Core;
using TBControls.TableControl;
using TBControls.TableControl.Element;
using TBControls.TableControl.Model;
using TBControls.TableControl.Utils;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.Interface;
using BriviVik.Common.Quote;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Interface;
using TBPlus.Modules.Entities.StrategyCreator;
using BriviVik.Modules.Common.View.Common;
using DalnoTia.Modules.Quote.View.Setting;
using tbnative;
using TBUtils.Common;
using TBUtils.Log;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using DalnoTia.Modules.Quote.View.SubItems;

namespace DalnoTia.Modules.Quote.View
{
    /// <summary>
    /// 行情组合界面
    /// </summary>
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        #region Methods-Grid绘制显示
        /// <summary>
        /// Maps a list-source index, not a row handle, to its model in ViewModel.TickDeepLevelList.
        /// Returns null when there is no view model or list, or when the index is negative or past
        /// the end, so callers can pass the result of GetListSourceIndex without checking it first.
        /// </summary>
        private TickDeepLevelModel GetRow(int listSourceIndex)
        {
            if (ViewModel?.TickDeepLevelList == null || listSourceIndex < 0 || listSourceIndex >= ViewModel.TickDeepLevelList.Count)
            {
                return null;
            }

            return ViewModel.TickDeepLevelList[listSourceIndex];
        }
        private void TableControl_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            void Subscribe()
            {
                // The visible-code subscription check runs only while no modifier key and no mouse
                // button is held. While either is down, styling goes on but subscription is not
                // checked.
                if (ModifierKeys == Keys.None && MouseButtons == MouseButtons.None)
                {
                    CheckSubscribeVisibleCodes();
                }
            }

            // Exceptions are logged rather than rethrown, so a failure while styling one cell does
            // not escape the grid's styling event.
            try
            {
                Subscribe();
                SetCellStyle(e);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        ///<summary>
        ///图表根据各自数据，进行绘制图形
        ///</summary>
        private void TableControl_CustomDrawCell(object sender, RowCellStyleEventArgs e)
        {
            var rowItem = GetRow(e.ListSourceIndex);
            var tick = rowItem?.TickEntity;
            // Rows without a tick model are left to the grid's default drawing.
            if (tick == null)
            {
                return;
            }

            CustomDrawCell(tick, e);
            // Marking the event handled stops the default painting from drawing over the
            // custom-drawn cell.
            e.Handled = true;
        }
        #endregion

        #region Methods-主视图事件
        private void TableControl_TopRowChanged(object sender, RowChangedEventArgs e)
        {
            void SetRowHeaderWidth()
            {
                if (e.NewRowIndex >= 0)
                {
                    // Sizes the row header for the highest row number that can be on screen, with
                    // 10 as the floor. For example, top row 95 with 20 visible rows measures
                    // "115", while top row 0 with 5 visible rows still measures "10".
                    int maxRowNumber = Math.Max(e.NewRowIndex + mainView.DisplayRowCount, 10);
                    using (var graphics = CreateGraphics())
                    {
                        // The measured text width of that number in the header font, plus 4 pixels
                        // scaled for DPI, becomes the header width.
                        mainView.RowHeadersWidth = (int)graphics.MeasureString(maxRowNumber.ToString(), mainView.Appearances.RowHeaderCell.Font).Width + Win32Helper.DpiW(4d);
                    }
                }
            }

            // The flag is set before the view model check, so it is raised even when no view model
            // is attached.
            isTopRowChanged = true;
            SetRowHeaderWidth();

            if (ViewModel == null)
            {
                return;
            }

            // Mirrors the grid's top row into the view model so it can be restored or used later.
            ViewModel.TopRowIndex = mainView.TopRowIndex;
            if (ViewModel.IsRealtimeQuote)
            {
                isSubscribe = true;
            }
        }

        private void TableControl_FocusedRowChanged(object sender, RowChangedEventArgs e)
        {
            // While isPressKey is set, focus moves are not forwarded, so the view model's selected
            // tick is not updated.
            if (isPressKey)
            {
                return;
            }

            ViewModel?.SelectTick(FocusedTick, true);
        }

        private void TableControl_SizeChanged(object sender, EventArgs e)
        {
            // A resize can change which rows are visible, so real-time quotes set isSubscribe
            // again.
            if (ViewModel?.IsRealtimeQuote == true)
            {
                isSubscribe = true;
            }
        }
        #endregion

        #region Methods-主视图排序定制
        private void ListenSortEvents()
        {
            // Removing before adding keeps exactly one subscription even when this method is
            // called repeatedly, for example by RefreshSortInfo.
            mainView.StartSorting -= MainView_StartSorting;
            mainView.StartSorting += MainView_StartSorting;

            mainView.EndSorting -= TableControl_EndSorting;
            mainView.EndSorting += TableControl_EndSorting;
        }

        private void StopListenSortEvents()
        {
            mainView.StartSorting -= MainView_StartSorting;
            mainView.EndSorting -= TableControl_EndSorting;
        }

        private void MainView_StartSorting(object sender, EventArgs e)
        {
            isSorting = true;
        }

        private void TableControl_EndSorting(object sender, EventArgs e)
        {
            EndSorting();
        }

        private void MainView_EscSorting(object sender, EventArgs e)
        {
            SaveGridControlLayout();
        }

        /// <summary>
        /// Runs after each sort that reaches the EndSorting handler. It sets the subscription,
        /// best-fit and workspace-changed flags, stores the new display order in the view model
        /// without updating the sort index, saves the column layout and asks the grid to repaint.
        /// </summary>
        private void EndSorting()
        {
            isSubscribe = true;
            isBestFitColumns = true;
            WorkspaceIsChanged = true;

            UpdateDataIndex(false);
            SaveGridControlLayout();
            mainView.RequireInvalidate();
        }

        private void MainView_ManualColumnPositionChanged(object sender, EventArgs e)
        {
            SaveGridControlLayout();
        }

        private void MainView_ManualColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            SaveGridControlLayout();
        }
        #endregion

        #region Methods-界面交互
        private void ShowProgress(double progress, string note = null, bool onlyNote = false)
        {
            // Progress may be reported from any thread, so the bar item is only touched inside
            // TryBeginInvoke.
            this.TryBeginInvoke(() =>
            {
                // The bar is shown only for a progress strictly between 0 and 1, or in note-only
                // mode with a non-empty note. A value of 0 or 1 hides it, which ends the display.
                if ((progress > 0 && progress < 1) || (onlyNote && !string.IsNullOrEmpty(note)))
                {
                    barItemProgress.Visible = true;

                    // In normal mode the percentage is appended to the note. For example, note
                    // "Loading " with 0.25 gives "Loading " followed by 25.00 % in the "P" format
                    // of the current culture. In note-only mode the caption is the note alone.
                    barItemProgress.Caption = note + (onlyNote ? string.Empty : progress.ToString("P"));
                    barItemProgress.Hint = note;
                }
                else
                {
                    barItemProgress.Visible = false;
                }
            });
        }
        #endregion

        #region Methods-自定义排序
        private CustomColumnSortInfo<TickDeepLevelModel> GetSortInfo(TableColumn col)
        {
            var ci = new CustomColumnSortInfo<TickDeepLevelModel>();
            // Only columns in custom sort mode get a TableColumnCompare, built from the current
            // third-level quote type and the index calculation results. Other columns keep
            // whatever comparer CustomColumnSortInfo has by default.
            if (col.SortMode == ColumnSortMode.Custom)
            {
                ci.Comparer = new TableColumnCompare(col, ViewModel.ThirdQuotesType, IndexCalcService.IndexCalcResultDic);
            }

            ci.Column = col;
            return ci;
        }

        private void TableControl_CustomSort(object sender, CustomSortEventArgs e)
        {
            List<CustomColumnSortInfo<TickDeepLevelModel>> sortInfo = new List<CustomColumnSortInfo<TickDeepLevelModel>>();
            // Sort entries keep the order of mainView.SortedColumns, so the first sorted column is
            // the primary key and later ones break ties.
            foreach (TableColumn col in this.mainView.SortedColumns)
            {
                sortInfo.Add(this.GetSortInfo(col));
            }
            // The whole tick list is ordered with these entries, and the grid shows the sorted
            // sequence returned in SortedList.
            var sortedList = ViewModel.TickDeepLevelList.AsQueryable().OrderBy(sortInfo);
            e.SortedList = sortedList;
        }
        #endregion

        #region Methods-显示提示
        private void ToolTipController_GetActiveObjectInfo(object sender, GetActiveObjectInfoEventArgs e)
        {
            if (!ReferenceEquals(e.SelectedControl, mainView))
            {
                return;
            }

            ToolTipControlInfo toolTipControlInfo = null;
            var hitInfo = mainView.CalcHitInfo(e.ControlMousePosition);
            // Tooltips are built only over data cells that have a real row and column handle.
            // Headers and other areas keep the default info.
            if (hitInfo.Type == HitTestType.ScrollableCell && hitInfo.RowHandle >= 0 && hitInfo.ColHandle >= 0)
            {
                var col = mainView.Columns[hitInfo.ColHandle];
                if (col == null)
                {
                    return;
                }

                var isRemark = col.FieldName == "Remark";
                // Only the symbol-name column and the Remark column get a custom tooltip.
                if (col.FieldName == "TickEntity.StrSymbolName" || isRemark)
                {
                    var tick = mainView.GetRow(hitInfo.RowHandle) as TickDeepLevelModel;
                    if (tick == null)
                    {
                        return;
                    }

                    string tooltip = $"{tick.TickEntity.StrSymbolName}";
                    var codeComment = CodeCommentManager.GetCodeComment(tick.TickEntity.CodeID.id);
                    if (codeComment != null)
                    {
                        // For the name column the tooltip is the symbol name followed by the
                        // comment's mark details. For the Remark column it is the remark alone.
                        tooltip = isRemark ? codeComment.Remark : $"{tooltip} {codeComment.GetMarksDetails()}";
                    }

                    if (isRemark)
                    {
                        // An empty or missing remark shows no tooltip, rather than falling back to
                        // the symbol name.
                        if (string.IsNullOrEmpty(codeComment?.Remark))
                        {
                            return;
                        }
                    }

                    toolTipControlInfo = new ToolTipControlInfo(hitInfo.RowHandle, tooltip);
                }
            }

            if (toolTipControlInfo != null)
            {
                e.Info = toolTipControlInfo;
            }
        }
        #endregion

        /// <summary>
        /// 更新Index
        /// </summary>
        /// <param name="isUpdateSortIndex"></param>
        public void UpdateDataIndex(bool isUpdateSortIndex = true)
        {
            // Without a view model or grid there is no display order to record.
            if (ViewModel == null || mainView == null)
            {
                return;
            }

            List<TickDeepLevelModel> sourceIndexes = new List<TickDeepLevelModel>();
            // Walks the rows in display order and resolves each one back to its source model,
            // skipping any index GetRow rejects. The view model therefore receives the models in
            // the order the user currently sees them.
            for (int i = 0; i < mainView.RowCount; i++)
            {
                var row = GetRow(mainView.GetListSourceIndex(i));
                if (row != null)
                {
                    sourceIndexes.Add(row);
                }
            }

            ViewModel.UpdateSortIndex(sourceIndexes, isUpdateSortIndex);
        }

        private void GenerateBaseData()
        {
            if (NotReady)
            {
                return;
            }

            // The current category's TitleWithParent, or an empty string, is the key under which
            // the list's codes are written.
            string curCode = ViewModel?.ThirdQuotesType?.TitleWithParent??"";

            // Codes are written in list order. IsRequreReadBaseData later compares codes by
            // position, so order matters.
            List<NativeCodeID> list = this.ViewModel.TickDeepLevelList.Select(it=>it.TickEntity.CodeID).ToList();
            TBPlus.Services.FinanceInfoService.Instance.WriteUserIndustry(curCode, list);
        }

        private void ConfigBaseData()
        {
            // The dialog starts from the saved enable flag, the read rate and the per-quote-type
            // statuses.
            var content = new FrmBaseDataInputRate(
                SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData,
                SysGlobals.GlSysSettings.SysQuoteSettings.ReadBaseDataRate, 
                CommonHelper.LoadBaseDataStatus());

            using (var frm = FormHelper.CreateUserControlForm(content, FindForm(), true))
            {
                frm.Height = 500;
                frm.Width = 100;
                frm.Text = "定时读取基础数据设置";
                frm.ShowInTaskbar = false;

                // Nothing is changed or saved unless the dialog returns OK.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    SysGlobals.GlSysSettings.SysQuoteSettings.ReadBaseDataRate = content.Rate;
                    // The new rate is both stored in the settings and applied to the shared
                    // timer's interval.
                    SysGlobals.RefreshBaseDataTimer.Interval = content.Rate;

                    // A null selection is saved as an empty list.
                    CommonHelper.SaveBaseDataStatus(content.CheckedQuotesTypes ?? new List<QuotesType>());

                    // Start sets the enable flag and starts the timer. Stop clears the flag, which
                    // makes RefreshBaseData return early. Any other status leaves the flag as it
                    // was.
                    switch (content.Status)
                    {
                        case EStartStatus.Start:
                            SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData = true;
                            SysGlobals.RefreshBaseDataTimer.Start();
                            break;
                        case EStartStatus.Stop:
                            SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData = false;
                            break;
                    }

                    SysGlobals.SaveSysQuoteSettings();
                    // Applies the new settings to this view at once instead of waiting for the
                    // timer.
                    RefreshBaseData();
                }
            }

        }

        private void RefreshBaseData()
        {
            // Does nothing unless periodic base-data reading is enabled in the settings.
            if (ViewModel == null || !SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData)
            {
                return;
            }

            var list = CommonHelper.LoadBaseDataStatus();
            if (list == null)
            {
                return;
            }
            string curCode = ViewModel?.ThirdQuotesType?.TitleWithParent??"";
            // Only quote types whose TitleWithParent matches the current one in the saved status
            // list are read. For any other category the method ends here.
            var item = list.Find(it => it.TitleWithParent == curCode);


            if (item != null)
            {
                var data = TBPlus.Services.FinanceInfoService.Instance.ReadUserIndustry(item.TitleWithParent);

                // The group is rebuilt only when the stored codes differ from the current rows.
                // The list is cleared first, and the stored codes are then added to the current
                // custom quote group.
                if (IsRequreReadBaseData (data))
                {
                    this.ViewModel.TickDeepLevelList?.Clear();
                    CustomQuoteHelper.AddToCustomQuoteGroup(
                    this.ViewModel.CurCustomQuoteID,
                    data, true, false, true);
                }


            }
        }

        /// <summary>
        /// Returns true when a reload is needed: the stored list is null, its count differs, any
        /// row lacks a tick, or any position holds a different code. For example, current [A, B]
        /// against stored [B, A] returns true because the codes are compared by position.
        /// </summary>
        private bool IsRequreReadBaseData(List<NativeCodeID> list)
        {
            if (list==null )
            {
                return true;
            }
            int count1 = this.ViewModel.TickDeepLevelList.Count();
            int count2 = list.Count();
            if (count1 != count2)
            {
                return true;
            }

            for (int i = 0; i < count1; i++)
            {
                if (this.ViewModel.TickDeepLevelList[i].TickEntity == null)
                {
                    return true;
                }
                var item1 = this.ViewModel.TickDeepLevelList[i].TickEntity.CodeID;
                var item2 = list[i];

                if (!object.Equals(item1, item2))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 自定义板块
        /// </summary>
        public void ShowCustomQuotes()
        {
            // The workspace setting is fetched before the dialog opens and the template is applied
            // after it closes.
            void SaveCurrentStatus()
            {
                Quotes?.GetWorkspaceSetting(WorkspaceName);
            }

            void ShowCustomDialog()
            {
                CustomQuotes content = new CustomQuotes(true);
                FormOptions option = new FormOptions("自定义板块")
                {
                    ShowMinimizeBox = false,
                    ShowMaximizeBox = false,
                    ShowInTaskbar = false,
                    NoResize = true,
                    ShowDialog = true,
                    FormSize =Win32Helper.DpiSize(1000, 480),
                    StartPosition = FormStartPosition.CenterScreen
                };

                // For a custom quote the dialog opens with the current group preselected by its
                // title.
                if (ViewModel.IsCustomQuote)
                {
                    content.SelectedCustomQuote = new CustomQuoteItem { GroupName = ViewModel.QuotesType.Title };
                }

                if (moduleService.DialogUserControl(content, option) == DialogResult.OK)
                {
                    // Passing false stops CheckCustomGroup from reopening this dialog, which would
                    // otherwise recurse while the group stays empty.
                    CheckCustomGroup(false);
                    moduleService.SaveWorkspace(Form, true);
                }
            }

            SaveCurrentStatus();
            ShowCustomDialog();
            // The template is reapplied whether the dialog was confirmed or cancelled.
            ApplyQuoteTemplate(ViewModel.ThirdQuotesType);
        }

        private void CheckCustomGroup(bool isShowCustom = true)
        {
            // Warns only when the control is visible, shows a custom quote, and that quote has no
            // category items.
            if (!Visible || ViewModel == null || !ViewModel.IsCustomQuote || ViewModel.CategoryItemList.Count != 0)
            {
                return;
            }

            ClientMessage.ShowMessage("提示", ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, "当前自定义行情没有二级板块，请添加。");
            if (isShowCustom)
            {
                // The default path reopens the custom-quote dialog so the user can add a category
                // right away.
                ShowCustomQuotes();
            }
        }

        /// <summary>
        /// 板块分析
        /// </summary>
        private void ShowQuoteBlocksAnalysis()
        {
            var ticks = GetSelectedRows();
            if (ticks.Count == 0)
            {
                return;
            }

            // The analysis receives the codes of all selected rows.
            var content = new QuoteBlocksAnalysisUC(ticks.Select(it => it.TickEntity.CodeID).ToList());
            FormOptions options = new FormOptions(content.Text)
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = true,
                ShowInTaskbar = false,
                ShowDialog = true,
                FormSize = content.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            moduleService.DialogUserControl(content, options);
        }


        /// <summary>
        /// 板块合并
        /// </summary>
        private void MergeQuotesType()
        {
            // The null second argument means no second quote type is preselected for the merge.
            var content = new QuotesBlocksMerge(ViewModel?.ThirdQuotesType,null);
            FormOptions options = new FormOptions(content.Text)
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = false,
                ShowInTaskbar = false,
                NoResize = true,
                ShowDialog = true,
                FormSize = content.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            moduleService.DialogUserControl(content, options);
        }

        /// <summary>
        /// 打开公式选股窗口
        /// </summary>
        private void FormulaStockPicker()
        {
            var codeIDs = ViewModel.TickDeepLevelList.Select(tick => tick.TickEntity.CodeID).ToList();
            // An empty board cannot be screened, so a warning is shown and no picker opens.
            if (codeIDs.Count < 1)
            {
                ClientMessage.ShowMessage("提示", ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, "当前板块没有合约，不能执行公式选股");
                return;
            }

            QuoteStockPicker content = new QuoteStockPicker();
            // The picker is initialised with the symbol info kept from the previous run, the
            // board's codes and the current type and category.
            content.ViewModel.Init(markSymbolInfo, codeIDs, ViewModel.QuotesType,ViewModel.SelectedTypeCategory);
           
            FormOptions options = new FormOptions(content.Text)
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = false,
                ShowInTaskbar = false,
                NoResize = true,
                ShowDialog = true,
                FormSize = content.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            moduleService.DialogUserControl(content, options);

            //常用品种记录
            markSymbolInfo = content.ViewModel.QuoteMarkSymbolInfo;
        }
        /// <summary>
        /// 按成交量/持仓量/持仓量变化起来持仓排名
        /// </summary>
        private void ExchangePositionOrder()
        {
            ExchangPositionOrder content = new ExchangPositionOrder();
            ExchangPositionOrderViewModel cModel = content.ControlModel;
            // Initialised with the currently selected tick's code and a start time exactly one day
            // before now.
            cModel.Init(this.ViewModel.QuoteSelectedTick.CodeID, DateTime.Now.AddDays(-1));

            // The document title is the type's assembly-qualified name.
            string title = $"{typeof(ExchangPositionOrder).AssemblyQualifiedName}";

            this.moduleService.ShowDocument(content, title, cModel, ModuleItemConstant.EnchangePositionOrderView);
        }
        /// <summary>
        /// 自定义行情列字段
        /// </summary>
        private void ShowCustomFieldSettings()
        {
            FormHelper.DialogUserControl(new QuotesCustomFieldSettings(), this.Form);
        }
        /// <summary>
        /// 批量标记
        /// </summary>
        public void ShowQuotesMarks()
        {
            var ticks = GetSelectedRows();
            if (ticks.Count == 0)
            {
                return;
            }

            // Marks act on the raw numeric ids of the selected rows' codes, not on the code
            // objects.
            var id = ticks.Select(it => it.TickEntity.CodeID.id).ToList();
            moduleService.ShowQuotesMarks(id);
        }
        /// <summary>
        /// 批量标记清除
        /// </summary>
        public void ShowQuotesMarksClear()
        {
            var ticks = GetSelectedRows();
            if (ticks.Count == 0)
            {
                return;
            }

            var id = ticks.Select(it => it.TickEntity.CodeID.id).ToList();
            moduleService.ShowQuotesMarksClear(id);
        }
        /// <summary>
        /// 显示商品树
        /// </summary>
        public void ShowContractTree()
        {
            ContractTree content = new ContractTree(false);
            FormOptions option = new FormOptions("商品选择")
            {
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                PressEscKeyToClose = false,
                FormSize = new Size(480, 500),
                ShowDialog = true
            };

            // Returns when the dialog is cancelled or nothing is checked.
            if (this.moduleService.DialogUserControl(content, option) != DialogResult.OK || content.CheckedCodeIDList == null || content.CheckedCodeIDList.Count <= 0)
            {
                return;
            }

            // Checked codes are added to the current quote type's custom group.
            CustomQuoteHelper.AddToCustomQuoteGroup(ViewModel.QuotesType.CustomQuotesID, content.CheckedCodeIDList, false, false, true);
        }

        /// <summary>
        /// 显示头寸计算器
        /// </summary>
        public void ShowPositionCalculator(NativeCodeID codeId)
        {
            moduleService.ShowCalculator(this, codeId);
        }

        /// <summary>
        /// 调用界面显示确认框
        /// </summary>
        public bool? ShowConfirmDialog(string msg, List<NativeCodeID> codeIdList = null)
        {
            bool? res = null;

            string codeStr = string.Empty;
            string codeNameStr = string.Empty;
            GetCodeStr(codeIdList, out codeStr, out codeNameStr);
            // The code text from GetCodeStr is appended to the message before the question mark.
            if (MessageBox.Show($"{msg}{codeStr}?", BriviVik.Common.Resources.Confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                res = true;
            }

            // Returns true on OK and null otherwise. Callers get no false value for Cancel.
            return res;
        }

        /// <summary>
        /// 绑定数据源
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="locateCodeID"></param>
        /// <param name="topIndex"></param>
        public void BingDataSource(IList<TickDeepLevelModel> dataSource, NativeCodeID locateCodeID, int topIndex)
        {
            // The field is assigned on the calling thread, while the grid update below runs later
            // on the UI thread.
            this.dataSource = dataSource;
            try
            {
                this.TryBeginInvoke(() =>
                {
                    // Best-fit is turned off during the rebind.
                    isBestFitColumns = false;

                    viewModel.TickDeepLevelList.Clear();
                    viewModel.TickDeepLevelList.AddRange(dataSource);
                    // The row to locate is found by the code's string form, and the grid is then
                    // scrolled to it with the requested top row.
                    var index = mainView.GetDataRowIndex(locateCodeID.ToString());

                    ScrollAndVisibleRow(index, topIndex);
                    // Resets the initial sort after the list is refilled.
                    viewModel.ResetInitSort();

                    if (viewModel.IsRealtimeQuote)
                    {
                        isSubscribe = true;
                        // For real-time quotes the new display order is written back to the view
                        // model, including the sort index.
                        UpdateDataIndex();
                    }
                    // Order matters here: the current codes are written first, scales are loaded,
                    // and then RefreshBaseData compares the stored codes with the list and may
                    // rebuild it.
                    GenerateBaseData();
                    LoadScales();
                    RefreshBaseData();
                });
            }
            catch (InvalidAsynchronousStateException)
            {
                // ignored
            }
            catch (ObjectDisposedException)
            {
                // ignored 
            }
        }

        /// <summary>
        /// 获取选中的行
        /// </summary>
        /// <param name="isFocusRow">当前行是否是选中的</param>
        /// <returns></returns>
        public List<TickDeepLevelModel> GetSelectedRows(bool isFocusRow = false)
        {
            List<TickDeepLevelModel> ticks = new List<TickDeepLevelModel>();

            if (isFocusRow)
            {
                // With isFocusRow the result holds at most one row: the focused row if it is among
                // the selected rows, otherwise the first selected row. For example, selected [3,
                // 7, 9] with focus on 7 gives 7, and focus on 12 gives 3.
                var rows = mainView.GetSelectedRows();

                if (rows.Count() <= 0)
                {
                    return ticks;
                }

                int index = rows.FirstOrDefault();
                foreach (var rowHandle in rows)
                {
                    if (rowHandle != mainView.FocusedRowHandle)
                    {
                        continue;
                    }

                    index = rowHandle;
                    break;
                }

                var tick = mainView.GetRow(index) as TickDeepLevelModel;
                if (tick != null)
                {
                    ticks.Add(tick);
                }
            }
            else
            {
                // Without isFocusRow every selected row handle is converted and added in the order
                // GetSelectedRows returns.
                foreach (var rowHandle in mainView.GetSelectedRows())
                {
                    ticks.Add(mainView.GetRow(rowHandle) as TickDeepLevelModel);
                }
            }

            return ticks;
        }

        public void SelectAndScrollToRow(int focusRowHandle, int topRowIndex)
        {
            // The handle is converted to a data row index, and an index past the last row is
            // clamped to RowCount - 1. For example, index 8 with 5 rows becomes 4, and an empty
            // grid gives -1.
            focusRowHandle = mainView.GetDataRowIndex(focusRowHandle);
            int rowIndex = -1;
            if (focusRowHandle <= mainView.RowCount - 1)
            {
                rowIndex = focusRowHandle;
            }
            else
            {
                rowIndex = mainView.RowCount - 1;
            }
            ScrollAndVisibleRow(rowIndex, topRowIndex, false);
        }

        public void RefeshCustomFieldName(string msg)
        {
        }


        public void ShowPosition(List<NativeCodeID> codeIdList)
        {
            moduleService.ShowAccountPosition(codeIdList);
        }

        /// <summary>
        /// 普通下单
        /// </summary>
        public void ShowNormalPlaceOrder()
        {
            var ticks = GetSelectedRows(true);

            // Only the first entry is used, which with isFocusRow is the focused row if it is
            // selected.
            if (ticks != null && ticks.Count > 0)
            {
                moduleService.ShowNormalPlaceOrderWindow(AppHelper.MainForm, ticks.FirstOrDefault().TickEntity.CodeID);
            }
        }

        /// <summary>
        /// 调仓下单
        /// </summary>
        public void ShowAdjustPositionPlaceOrder()
        {
            var ticks = GetSelectedRows(true);

            if (ticks != null && ticks.Count > 0)
            {
                moduleService.ShowAdjustPositionPlaceOrderByCodeIDWindow(AppHelper.MainForm, ticks.FirstOrDefault().TickEntity.CodeID);
            }
        }

        public void ShowPlaceOrder()
        {
            var ticks = GetSelectedRows(true);

            if (ticks != null && ticks.Count > 0)
            {
                moduleService.ShowPlaceOrder(Form, ticks.FirstOrDefault().TickEntity.CodeID, false);
            }
        }

        /// <summary>
        /// 模式化下单
        /// </summary>
        /// <param name="item"></param>
        public void ShowModePlaceOrder(CPatternItem item)
        {
            // No accounts are passed, so the order window gets a null account list together with
            // the selected codes.
            List<NativeTradeAccountID> accounts = null;
            List<NativeCodeID> codes = viewModel.GetSelectCodeIDs();
            if (codes.Count < 1)
            {
                return;
            }

            moduleService.ShowModePlaceOrderWindow(this, codes, accounts, item, true);
        }

        /// <summary>
        /// 悬浮窗平仓
        /// </summary>
        public void ShowCoverPosition()
        {

        }

        /// <summary>
        /// 多合约下单
        /// </summary>
        /// <param name="codeIdList"></param>
        public void ShowBatchOrder(List<NativeCodeID> codeIdList)
        {
            moduleService.ShowBatchOrder(this, codeIdList);
        }

        /// <summary>
        /// 获取子应用ID, 解决弹窗统一调整大小
        /// </summary>
        /// <returns></returns>
        public override int GetPageCode()
        {
            // Pages are identified by their host form's hash code. A control not yet on a form
            // falls back to the global page code.
            var form = FindForm();
            if (form != null)
            {
                return form.GetHashCode();
            }
            else
            {
                return SysGlobals.CurrentPageCode;
            }
        }

        /// <summary>
        /// 刷新主视图暂停设置
        /// </summary>
        public void RefreshSort()
        {
            // Skipped once the control is disposed, has no handle or has been cleared, so
            // BeginInvoke is never called on a dead control.
            if (IsDisposed || !IsHandleCreated || IsCleared)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    RefreshSortInfo();
                }));
                return;
            }

            RefreshSortInfo();
        }

        private void RefreshSortInfo()
        {
            // Sort handlers are detached while the grid re-sorts, so StartSorting and EndSorting
            // raised by that re-sort neither set isSorting nor save the layout and mark the
            // workspace as changed. They are attached again afterwards.
            StopListenSortEvents();
            mainView.RefreshSort();
            ListenSortEvents();
        }

        /// <summary>
        /// 绘制左侧按钮
        /// </summary>
        private void ButtonDropL_Paint(object sender, PaintEventArgs e)
        {
            using (SolidBrush brush1 = new SolidBrush(buttonLeft.BackColor))
            {
                using (SolidBrush brush2 = new SolidBrush(buttonLeft.ForeColor))
                {
                    Size textSize = TextRenderer.MeasureText(buttonLeft.Text, buttonLeft.Font);
                    // Centres the text in the button and moves it 2 pixels up. For example, a
                    // width of 30 and a text width of 10 give X = 10. The point is then scaled for
                    // DPI.
                    Point textPoint = new Point()
                    {
                        X = buttonLeft.ClientRectangle.X + (buttonLeft.Width - textSize.Width) / 2,
                        Y = buttonLeft.ClientRectangle.Y + (buttonLeft.Height - textSize.Height) / 2 - 2
                    };

                    textPoint = Win32Helper.DpiPt(textPoint);

                    // The whole client area is filled with the back colour first, so the text is
                    // drawn on top of it.
                    e.Graphics.FillRectangle(brush1, buttonLeft.ClientRectangle);
                    e.Graphics.DrawString(buttonLeft.Text, buttonLeft.Font, brush2, textPoint);
                }
            }
        }

    }
}
