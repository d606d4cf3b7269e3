/*
 * Partial class of the futures quote grid control that opens its modal dialogs and runs its grid
 * operations. Most dialogs are shown through the IModuleService resolved from ServiceLocator. When
 * such a dialog returns OK, its result is applied and the workspace is saved. Programmatic sort
 * changes on mainView are wrapped in StopListenSortEvents and ListenSortEvents, so the sort
 * handlers do not react to the intermediate states. Several public entry points re-enter
 * themselves on the UI thread through BeginInvoke or Invoke. The part also handles header
 * templates, row selection and scrolling, and CSV export.
 */
using DevExpress.Data;
using DevExpress.Export;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPrinting;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using tbnative;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.View.Setting;
using DalnoTia.Modules.Quote.View.SubItems;
using TBUtils.Common;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.View.Future
{
    public partial class FuturesQuotes : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        /// <summary>
        /// Re-applies the current sort so the grid orders its rows again by the same columns, with
        /// sort events paused for the whole reset.
        /// </summary>
        private void RefreshSortInfo()
        {
            StopListenSortEvents();
            // The snapshot must be taken before clearing, because clearing empties SortedColumns
            // and the sort could not be rebuilt afterwards.
            var list = new List<GridColumnSortInfo>();
            this.mainView.SortedColumns.ToList().ForEach(x =>
            {
                list.Add(new GridColumnSortInfo(x, x.SortOrder));
            });
            // Each column's SortOrder is reset to None so no column keeps a stale order when the
            // snapshot is re-added.
            foreach (GridColumn col in this.mainView.Columns)
            {

                col.SortOrder = ColumnSortOrder.None;
            }
            this.mainView.SortInfo.Clear();
            this.mainView.ClearSorting();
            this.mainView.SortInfo.AddRange(list.ToArray());
            ListenSortEvents();
        }

        /// <summary>
        /// The msg argument is not read. The view is re-initialised and the font settings restored,
        /// then Invalidate repaints with the new colour style.
        /// </summary>
        public void OnColorStyleSetting(int msg)
        {
            InitMainView();
            RestoreFontSetting();
            Invalidate();
        }

        /// <summary>
        /// 自定义行情.
        /// </summary>
        public void ShowCustomQuotes()
        {
            var customQuotes = new CustomQuotes(true);

            var fo = new FormOptions("自定义板块")
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = false,
                ShowInTaskbar = false,
                NoResize = true,
                ShowDialog = true,
                FormSize = new Size((int)(1000*Win32Helper.ScaleX), (int)(480*Win32Helper.ScaleY)),
                StartPosition = FormStartPosition.CenterScreen
            };
            // When the view already shows a custom quote, the dialog opens with the current group
            // preselected by its name.
            if (ViewModel.IsCustomQuote)
            {
                var item = new CustomQuoteItem() { GroupName = ViewModel.QuotesType.CustomGroup };
                customQuotes.SelectedCustomQuote = item;
            }
            var moduleService = ServiceLocator.Current.GetInstance<IModuleService>();
            var frm = moduleService.ShowUserControl(customQuotes, fo);
            // Only an OK result triggers the follow-up. Passing false to CheckCustomGroup shows
            // the warning without calling ShowCustomQuotes again, so an empty group cannot reopen
            // this dialog in a loop.
            if (frm.DialogResult == DialogResult.OK)
            {
                CheckCustomGroup(false);
                moduleService.SaveWorkspace(Form, true);
            }

        }

        /// <summary>
        /// 检查自定义下有没有二级板块，如果没有，要提示生成 
        /// </summary>
        /// <param name="isShowCustom"></param>
        private void CheckCustomGroup(bool isShowCustom = true)
        {
            // All four conditions must hold: the control is visible, a view model exists, it is a
            // custom quote, and it has no categories. The null check comes before the member
            // accesses, so short-circuiting guards them.
            if(IsVisible && ViewModel != null&&ViewModel.IsCustomQuote && ViewModel.CategoryItemList.Count==0)
            {
                ClientMessage.ShowMessage("提示", ENotifyMsgType.ErrorMsg, ENotifyMsgLevel.Medium,
                    "当前自定义行情没有二级板块，请添加。");

                if(isShowCustom)
                {
                    ShowCustomQuotes();
                }
            }
        }

        /// <summary>
        /// 板块显示
        /// </summary>
        public void ShowQuotesType()
        {
            // Without Quotes there is no set of tabs to edit, so nothing is shown.
            if (Quotes == null)
            {
                return;
            }
            // 板块显示
            var block = new QuotesTypesView(false, true, null, null, null, false, true, false) { Text = "板块显示" };
            // The types currently shown are pre-checked, so the user edits the existing selection
            // instead of starting from empty.
            block.CheckQuotesType(Quotes.GetQuotesTypes()); //原来选中的
            var fo = new FormOptions(block.Text)
            {
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                FormSize = block.Size
            };
            var frm = ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(block, fo);
            if (frm.DialogResult == DialogResult.OK)
            {
                // The tab strip and the quote lists are both rebuilt from the checked set.
                Quotes.InitQuotesTypes(block.CheckedQuotesTypes);
                // When this control belongs to a group, the group's workspace is saved. Otherwise
                // Quotes saves its own workspace.
                if (QuotesGroup != null)
                {
                    QuotesGroup.SaveWorkspaceSetting(QuotesGroup.WorkspaceName);
                }
                else
                {
                    Quotes.SaveWorkspaceSetting(Quotes.WorkspaceName);
                }
            }
        }

        /// <summary>
        /// 相关板块
        /// </summary>
        private void ShowRelatedQuotesType()
        {
            // The row under the focused handle is read as a TickDeepLevelModel. The cast yields
            // null when there is no such row, and the method then returns without opening
            // anything.
            var m = (mainView.GetRow(mainView.FocusedRowHandle) as TickDeepLevelModel);
            if (ViewModel == null || m == null)
            {
                return;
            }
            ShowRelatedQuotesType(m.TickEntity.CodeID);
        }

        /// <summary>
        ///     显示相关板块的板块选取窗口
        /// </summary>
        /// <param name="codeID">合约数据</param>
        /// <param name="closeWhenNotFound">如果没有相关板块，是否自动关闭板块选取窗口，默认为 false</param>
         private void ShowRelatedQuotesType(NativeCodeID codeID, bool closeWhenNotFound = false)
        {
            // Only the raw id of the contract is passed on. The service opens the window and
            // applies closeWhenNotFound.
            var service = ServiceLocator.Current.GetInstance<IModuleService>();
            service.ShowRelatedQuotesType(codeID.id, closeWhenNotFound);
        }

        /// <summary>
        /// Opens the block analysis window for the code IDs of all selected rows, and opens nothing
        /// when no row is selected.
        /// </summary>
        private void ShowQuoteBlocksAnalysis()
        {
            var ls = GetSelectedRows();
            if (ls.Count == 0)
            {
                return;
            }
            var uc = new QuoteBlocksAnalysisUC(ls.Select(it => it.TickEntity.CodeID).ToList());
            var fo = new FormOptions(uc.Text)
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = true,
                ShowInTaskbar = false,
                ShowDialog = true,
                FormSize = uc.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            var service = ServiceLocator.Current.GetInstance<IModuleService>();
            var frm = service.ShowUserControl(uc, fo);
        }

        /// <summary>
        ///     合并板块
        /// </summary>
        private void MergeQuotesType()
        {
            // When ViewModel is null, the merge dialog receives null instead of a third-level
            // quote type.
            var frmMerge = new QuotesBlocksMerge(ViewModel?.ThirdQuotesType);
            var fo = new FormOptions(frmMerge.Text)
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = false,
                ShowInTaskbar = false,
                NoResize = true,
                ShowDialog = true,
                FormSize = frmMerge.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            var service = ServiceLocator.Current.GetInstance<IModuleService>();
            var frm = service.ShowUserControl(frmMerge, fo);
        }

        /// <summary>
        /// Collects the code IDs of every tick in the view model, not only the selected rows. An
        /// empty board shows an error and no picker is opened.
        /// </summary>
        private void FormulaStockPicker()
        {
            List<NativeCodeID> idList =
                ViewModel.TickDeepLevelList.Select(tick => tick.TickEntity.CodeID).ToList();
            if (idList.Count < 1)
            {
                ClientMessage.ShowMessage("提示", ENotifyMsgType.ErrorMsg, ENotifyMsgLevel.Medium,
                    "当前板块没有合约，不能执行公式选股");
                return;
            }
            var formulaStockView = new QuoteStockPicker();
            formulaStockView.ViewModel.Init(this.markSymbolInfo, idList, ViewModel.QuotesType, ViewModel.SelectedTypeCategory);
            // The markSymbolInfo field is reassigned from the picker model's QuoteMarkSymbolInfo
            // after Init and before the dialog is shown.
            markSymbolInfo = formulaStockView.ViewModel.QuoteMarkSymbolInfo;
            var fo = new FormOptions(formulaStockView.Text)
            {
                ShowMinimizeBox = false,
                ShowMaximizeBox = false,
                ShowInTaskbar = false,
                NoResize = true,
                ShowDialog = true,
                FormSize = formulaStockView.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            var service = ServiceLocator.Current.GetInstance<IModuleService>();

            service.ShowUserControl(formulaStockView, fo);
        }

        /// <summary>
        /// Opens the exchange position order view as a document rather than a modal dialog. It is
        /// initialised for the selected tick's contract with a start time one day before now.
        /// </summary>
        private void ExchangePositionOrder()
        {
            var service = ServiceLocator.Current.GetInstance<IModuleService>();

            var view = new ExchangPositionOrder();
            var viewModel = view.ControlModel;
            viewModel.Init(ViewModel.QuoteSelectedTick.CodeID,DateTime.Now.AddDays(-1));

            // The assembly-qualified type name serves as the content name passed to ShowDocument
            // together with the module item constant.
            var contentName = typeof(ExchangPositionOrder).AssemblyQualifiedName;
            service.ShowDocument(view,contentName ,viewModel, ModuleItemConstant.EnchangePositionOrderView);

        }

        /// <summary>
        /// Shows the custom field settings control in a form owned by this control's Form.
        /// </summary>
        private void ShowCustomFieldSettings()
        {
            var control = new QuotesCustomFieldSettings();
            FormHelper.ShowUserControlForm(control, Form, null, false, false, true);
        }
        
        private void ShowHeaderTemplateSettings()
        {
            // GUID-named template files are removed first. GetQuoteHeaderTemplate then copies the
            // defaults into the template directory before the templates are read.
            DelDyFiles();
            var uc = new HeaderTemplateSettings(GetQuoteHeaderTemplate(), (DefaultHeaderTemplate.Clone() as HeaderTemplateModel).HeaderItems);
            // The dialog is given the name of the applied template, or an empty string when no
            // template is applied.
            uc.InitGUI(CurrHeaderTemplate != null ? CurrHeaderTemplate.TemplateName : string.Empty, EHeaderTemplateType.Quote);
            var fo = new FormOptions("模板设置")
            {
                Owner = FindForm(),
                ShowDialog = true,
                ShowMaximizeBox = true,
                ShowMinimizeBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen,
                FormSize = uc.Size,
                NoResize = false,
                MininumSize = new Size((int)(630 * Win32Helper.ScaleX), (int)(430 * Win32Helper.ScaleY))
            };
            var frm = ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(uc, fo);
        }

        /// <summary>
        /// Deletes files in the quote header template directory whose name without extension parses
        /// as a GUID. For example, a file named as a GUID with any extension is deleted, while one
        /// named after its template is kept. An exception on one file skips only that file, and the
        /// loop goes on.
        /// </summary>
        void DelDyFiles()
        {
            // Path.GetFullPath resolves a relative configured path against the process's current
            // directory.
            var dir = new DirectoryInfo(Path.GetFullPath(SystemConfig.GetHeaderTemplateTypePath(EHeaderTemplateType.Quote)));

            foreach (var fileinfo in dir.GetFiles())
            {
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(fileinfo.FullName);

                    Guid guid = Guid.Empty;
                    if (Guid.TryParse(fileName, out guid))
                    {
                        File.Delete(fileinfo.FullName);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// CurrHeaderTemplate is set first because CreateColumnsByTemplate is passed that field.
        /// BeginUpdate and EndUpdate bracket the column rebuild and the font size change into one
        /// update. The layout is saved only after EndUpdate, and the workspace is flagged as
        /// changed.
        /// </summary>
        private void ApplyHeaderTemplate(HeaderTemplateModel template)
        {
            CurrHeaderTemplate = template;
            mainView.BeginUpdate();
            CreateColumnsByTemplate(CurrHeaderTemplate);
            ChangeFontSize(SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType);
            mainView.EndUpdate();
            SaveGridControlLayout();
            WorkspaceIsChanged = true;
        }

        /// <summary>
        /// 获取所有的行情列表头模板.
        /// </summary>
        /// <returns></returns>
        private List<HeaderTemplateModel> GetQuoteHeaderTemplate()
        {
            // The default template directory is copied into the user template directory before
            // reading, so the default templates are on disk when GetHeaderTemplates runs.
            var lsResult = new List<HeaderTemplateModel>();
            FileHelper.DirectoryCopy(SystemConfig.GetDefaultHeaderTemplatePath(EHeaderTemplateType.Quote), SystemConfig.GetHeaderTemplateTypePath(EHeaderTemplateType.Quote));
            var settingDefault = HeaderTemplateSettings.GetHeaderTemplates(EHeaderTemplateType.Quote);
            lsResult.AddRange(settingDefault);
            return lsResult;
        }

        /// <summary>
        ///     选中的商品打标记.
        /// </summary>
        public void ShowQuotesMarks()
        {
            // Passes the raw ids of all selected rows to the marks dialog, and does nothing when
            // no row is selected.
            var selectRows = GetSelectedRows();
            if (selectRows.Count == 0)
            {
                return;
            }
            var codeIds = selectRows.Select(it => it.TickEntity.CodeID.id).ToList();
            var service = ServiceLocator.Current.GetInstance<IModuleService>();
            service.ShowQuotesMarks(codeIds);
        }

        /// <summary>
        /// 自选股选择界面
        /// </summary>
        public void ShowContractTree()
        {
            // The window size of 480 by 500 is not multiplied by the screen scale, unlike the
            // other dialogs here. Escape does not close this window.
            var contractTree = new ContractTree(false);
            var fo = new FormOptions("商品选择")
            {
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                PressEscKeyToClose = false,
                FormSize = new Size(480, 500),
                ShowDialog = true,
            };
            var frmBase = ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(contractTree, fo);
            // This is set on the form returned by ShowUserControl, after the call has returned.
            frmBase.ShowInTaskbar = false;
            // The service has already shown the form modally; its result decides whether the
            // checked contracts are added.
            if (frmBase.DialogResult == DialogResult.OK)
            {
                // Contracts are added to the current quote type's custom group only on OK and only
                // when at least one contract is checked.
                if (contractTree.CheckedCodeIDList != null && contractTree.CheckedCodeIDList.Count > 0)
                {
                    CustomQuoteHelper.AddToCustomQuoteGroup(ViewModel.QuotesType.CustomQuotesID, contractTree.CheckedCodeIDList);
                }
            }
        }

        /// <summary>
        /// 显示头寸计算器
        /// </summary>
        public void ShowPositionCalculator(NativeCodeID codeId)
        {
            // Passes this control and the contract to the module service's calculator.
            ServiceLocator.Current.GetInstance<IModuleService>().ShowCalculator(this, codeId);
        }

        /// <summary>
        /// Returns true when the user presses OK and null otherwise, never false. The prompt is msg
        /// followed by the code text that GetCodeStr builds from codeIdList, then a question mark.
        /// </summary>
        public bool? ShowConfirmDialog(string msg, List<NativeCodeID> codeIdList = null)
        {
            bool? result = null;
            var separator = string.Empty;
            var codeStr = string.Empty;
            GetCodeStr(codeIdList, out codeStr, out separator);

            if (MessageBox.Show(string.Format("{0}{1}?", msg, codeStr), Resources.Confirm, MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 切换列的显示
        /// </summary>
        /// <param name="columnNames"></param>
        /// <param name="isSysShowPosition"></param>
        public void SwitchColumnsVisible(string[] columnNames,bool? isSysShowPosition = null)
        {
            // The position-changed handler is detached so the visibility changes below do not fire
            // it. It must be re-attached on both exits, including the early return.
            mainView.ColumnPositionChanged -= MainView_ColumnPositionChanged;
            // 要显示的列
            mainView.Columns.OrderBy(it => it.VisibleIndex);
            // Columns are matched by FieldName against the given names.
            var columns = mainView.Columns.Where(it => columnNames.Contains(it.FieldName));
            // Where never returns null, so the real test is Count() being zero, which means no
            // column matched.
            if (columns == null || columns.Count() <= 0)
            {
                mainView.ColumnPositionChanged += MainView_ColumnPositionChanged;
                return;
            }
            // With a value, every matched column is set to it. Without one, only the first match
            // is toggled. For example, names A and B with null flip only whichever of them comes
            // first in Columns.
            if (isSysShowPosition.HasValue)
            {
                foreach (var each in columns)
                {
                    each.Visible = isSysShowPosition.Value;
                }
            }
            else
            {
                var col = columns.FirstOrDefault();
                col.Visible = !col.Visible;
            }
            // The layout and the position sum settings are saved after the change, before the
            // handler is re-attached.
            SaveGridControlLayout();
            SaveShowPostionSumSettings();

            mainView.ColumnPositionChanged += MainView_ColumnPositionChanged;

        }

        /// <summary>
        /// 保存
        /// </summary>
        public void SaveSort()
        {
            // UpdateDataIndex runs first, so the list that SaveSortedCodeList saves is taken after
            // the indexes are refreshed. The default sort is re-applied afterwards.
            UpdateDataIndex(true);

            ViewModel?.SaveSortedCodeList();
            RestoreDefaultSort();
        }

        public void RestoreDefaultSort()
        {
            // Both BeginInvoke and the grid need a live window handle, so a disposed or handleless
            // control is skipped.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            // From a worker thread the sort is queued asynchronously on the UI thread, and the
            // call returns at once.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    ExcuteRestoreDefaultSort();
                }));
                return;
            }
            ExcuteRestoreDefaultSort();
        }

        private void ExcuteRestoreDefaultSort()
        {
            if (ViewModel == null)
            {
                return;
            }
            string sortByFieldName = String.Empty;
            // The three custom field quote types sort ascending by TickEntity.CustomField1. Every
            // other type sorts by SortIndex. For example, FrequencyCustomField orders rows by
            // their first custom field value.
            if (ViewModel.QuotesType.Type == EQuotesType.FrequencyCustomField || ViewModel.QuotesType.Type == EQuotesType.CustomCalculationField || ViewModel.QuotesType.Type == EQuotesType.CustomFieldWithoutHistory)
            {
                sortByFieldName = "TickEntity.CustomField1";
            }
            else
            {
                sortByFieldName = "SortIndex";
            }
            SortByColumn(sortByFieldName);
        }

        private void RestoreOriginalSort()
        {
            // For non-custom quotes the rows are first sorted by code, so UpdateDataIndex records
            // code order. Custom quotes keep their current order. The saved order is then
            // displayed through SortIndex.
            this.mainView.SortInfo.Clear();
            if (!ViewModel.IsCustomQuote)
            {
                SortByColumn("TickEntity.Code");
            }

            UpdateDataIndex(true);
            ViewModel.SaveSortedCodeList();
            SortByColumn("SortIndex");
        }

        /// <summary>
        /// Replaces any existing sort with a single ascending sort on the named column. If no
        /// column has that field name, the sort info is left unchanged. Sort events are paused and
        /// resumed in both cases.
        /// </summary>
        private void SortByColumn(string fieldName)
        {
            StopListenSortEvents();
            var col = mainView.Columns.ColumnByFieldName(fieldName);
            if (col != null)
            {
                mainView.SortInfo.Clear();
                var sortInfo = new GridColumnSortInfo(col, ColumnSortOrder.Ascending);
                mainView.SortInfo.Add(sortInfo);
                mainView.RefreshData();
            }
            ListenSortEvents();
        }

        /// <summary>
        /// Restores the grid's default layout through DevWfHelper, then ExcludeColVisible runs on
        /// the restored columns.
        /// </summary>
        public void RestoreDefaultLayout()
        {
            string defaultFile = CommonHelper.GetGridControlDefaultLayoutFileName(this.GetType().FullName);
            DevWfHelper.RestoreDefGridLayout(this.devDgQuote);
            ExcludeColVisible();
        }

        /// <summary>
        /// 置顶，卡片置顶
        /// </summary>
        private void TopItem()
        {
            var selectedRows = GetSelectedRows();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                // Selected rows are ordered by Index before moving, so they keep their relative
                // order when moved to the top.
                selectedRows = selectedRows.OrderBy(it => it.Index).ToList();
                TopMulItemToIndex(selectedRows);
            }
        }

        /// <summary>
        /// 强制定位到某合约
        /// </summary>
        /// <param name="codeID"></param>
        public void LocateToCode(NativeCodeID codeID,int topRowIndex)
        {
            // Visibility is also required here, so a hidden control does not locate rows. After
            // marshalling, all checks run again on the UI thread.
            if(IsDisposed|| !IsHandleCreated || !Visible)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    LocateToCode(codeID, topRowIndex);
                }));
                return;
            }

            // The row is found by comparing TickEntity.Code with the contract's code. The
            // resulting handle is focused with the requested top row.
            var numHandle = mainView.LocateByValue("TickEntity.Code", codeID.code);
            ScrollAndVisibleRow(numHandle, topRowIndex);
        }

        private void ScrollAndVisibleRow(int focusRowHandle,int topRowIndex)
        {
            if (IsDisposed || !IsHandleCreated || ViewModel == null)
            {
                return;
            }
            if(InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    ScrollAndVisibleRow(focusRowHandle, topRowIndex);
                }));
                return;
            }
            // The previous selection is cleared so only the target row stays selected. TopRowIndex
            // is set before MakeRowVisible, so the focused row is brought into view last.
            this.mainView.ClearSelection();
            this.mainView.SelectRow(focusRowHandle);
            this.mainView.FocusedRowHandle = focusRowHandle;
            this.mainView.TopRowIndex = topRowIndex;
            this.mainView.MakeRowVisible(focusRowHandle);
            // The view model's selected tick is kept in step with the newly focused row.
            ViewModel.SelectedTickModel = (mainView.GetRow(mainView.FocusedRowHandle) as TickDeepLevelModel);
        }

        /// <summary>
        /// 绑定数据.
        /// </summary>
        /// <param name="dataSource"></param>
        public void BingDataSource(IList<TickDeepLevelModel> dataSource)
        {
            // The field is assigned before the readiness check, so it holds the latest list even
            // when binding is skipped.
            this.dataSource = dataSource;
            if (IsDisposed ||Disposing || !IsHandleCreated)
            {
                return;
            }

            // Invoke blocks until the UI thread has bound the data. The exceptions thrown when the
            // control or its thread is going away are swallowed, and the call simply returns.
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action(() =>
                    {
                        BingDataSource(dataSource);
                    }));
                }
                catch (InvalidAsynchronousStateException) { }
                catch (ObjectDisposedException) {}
                return;
            }


            // Sort events stay paused while the data source is swapped and the first tick is
            // selected. When the view model's list is empty, CheckSubscribeVisibleCodes runs after
            // isSubscribe is set.
            StopListenSortEvents();
            this.devDgQuote.DataSource = dataSource;
            SelectFirstTick();
            isSubscribe = true;
            if(ViewModel?.TickDeepLevelList.Count == 0)
            {
                CheckSubscribeVisibleCodes();
            }
            ListenSortEvents();
        }

        /// <summary>
        /// With isFocusRow, at most one row is returned: the focused row if it is among the
        /// selected rows, otherwise the first selected row. For example, with selected handles 2, 5
        /// and 7, focus on 5 returns row 5 and focus on 9 returns row 2. Without the flag, all
        /// selected rows are returned in the order the grid reports them.
        /// </summary>
        public List<TickDeepLevelModel> GetSelectedRows(bool isFocusRow = false)
        {
            List<TickDeepLevelModel> ticklist = new List<TickDeepLevelModel>();

            if (isFocusRow)
            {
                int[] selectedRows = mainView.GetSelectedRows();

                if (selectedRows.Count() <= 0)
                {
                    return ticklist;
                }
                //取选中的第一行，如果有焦点行，则以焦点行为准
                int selectedRow = selectedRows.FirstOrDefault();

                foreach (int i in selectedRows)
                {
                    if (i == mainView.FocusedRowHandle)
                    {
                        selectedRow = i;
                        break;
                    }
                }

                var tick = (mainView.GetRow(selectedRow) as TickDeepLevelModel);
                if (tick != null)
                {
                    ticklist.Add(tick);
                }
            }
            else
            {
                foreach (int index in mainView.GetSelectedRows())
                {
                    ticklist.Add(mainView.GetRow(index) as TickDeepLevelModel);
                }
            }

            return ticklist;
        }

        public void SelectAndScrollToRow(int focusRowHandle,int topRowIndex)
        {
            // The handle is clamped to the last row. With 10 rows, handle 15 becomes 9. With no
            // rows it becomes -1. A handle at or below the last row, including a negative one,
            // passes unchanged.
            int targetHandle = -1;
            if (focusRowHandle <= mainView.RowCount - 1)
            {
                targetHandle = focusRowHandle;
            }
            else
            {
                targetHandle = mainView.RowCount - 1;
            }
            ScrollAndVisibleRow(targetHandle, topRowIndex);
        }

        /// <summary>
        /// 导出自定义列值.
        /// </summary>
        private void CsvEox_CustomizeCell(CustomizeCellEventArgs e)
        {
            // Only data cells are rewritten, each with the formatted display text for its column
            // and row. Header and other areas keep the standard export.
            if (e.AreaType == SheetAreaType.DataArea)
            {
                var tick = (mainView.GetRow(e.RowHandle) as TickDeepLevelModel);
                var text = GetFormatDisplayText(e.ColumnFieldName, tick);
                e.Value = text;       // Set a new cell value
                e.Handled = true;         // Mark the event as handled. Otherwise, the standard implementation generates a value.
            }
         
        }

        /// <summary>
        /// The msg argument is not read. For the three custom field columns, the "TickEntity."
        /// prefix is stripped and the rest is parsed as a QuoteCustomField. For example,
        /// TickEntity.CustomField2 gives CustomField2, and its caption comes from QuoteFieldName.
        /// If parsing fails, the caption is left unchanged.
        /// </summary>
        public void RefeshCustomFieldName(String msg)
        {
            QuoteCustomField quoteCustomField= QuoteCustomField.CustomField1;
            foreach (GridColumn column in this.mainView.Columns)
            {
                if (!string.IsNullOrEmpty(column.FieldName))
                {
                    switch (column.FieldName)
                    {
                        case "TickEntity.CustomField1":
                        case "TickEntity.CustomField2":
                        case "TickEntity.CustomField3":
                            if (Enum.TryParse(column.FieldName.Substring("TickEntity.".Length), out quoteCustomField))
                            {
                                column.Caption = QuoteFieldName.GetFieldName(quoteCustomField);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #region 导出Csv文件
        private void ExportToCsvFile()
        {
            string fileName = GetExportCsvFile();
            // ignoreSaveLayout is true only while the grid is exported. The CustomizeCell handler
            // makes the CSV hold display text instead of raw values.
            ignoreSaveLayout = true;

            CsvExportOptionsEx option = new CsvExportOptionsEx();
            option.CustomizeCell += this.CsvEox_CustomizeCell;
            DevWfHelper.ExportCSVFile(this.devDgQuote, option, fileName);
            ignoreSaveLayout = false;

            List<long> byteCodeIDs;
            List<long> ext2CodeIDs;
            // After the export, the two lists of subscribed code IDs are logged. Their counts come
            // first, then each list's contract codes between marker lines.
            DataManager.Instance.GetSubscribeCodeIDs(out byteCodeIDs, out ext2CodeIDs);
            Logger.Info($"==========BEGIN========== {byteCodeIDs.Count} {ext2CodeIDs.Count}");
            LogCodeIdList(byteCodeIDs);
            Logger.Info($"-----------------------");
            LogCodeIdList(ext2CodeIDs);
            Logger.Info($"==========END==========");
        }

        /// <summary>
        /// Logs the contract code of each id. Ids with no contract property entity are skipped
        /// silently.
        /// </summary>
        private void LogCodeIdList(List<long> codeIdList)
        {
            foreach (long codeId in codeIdList)
            {
                var contract = DataManager.Instance.DataCenter.ContractPropertyData.GetContractPropertyEntity(codeId);
                if (contract != null)
                {
                    Logger.Info($"{contract.Code}");
                }
            }
        }


        #endregion
    }
}
