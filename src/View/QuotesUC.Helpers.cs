/*
 * Supports a futures quotes grid control by painting price colours, change borders, a row flag
 * line and a main-contract "M" into grid cells during custom draw, and by keeping category
 * tool-strip items in step with overflow. Nested helpers carry state for event handlers.
 * SuperChartFactory builds a chart per row index from a per-workspace XML template.
 * PopupButtonRealTimeRefresher polls an index service on a UI-synchronised timer to keep a
 * start/stop menu item current. TableColumnCompare orders rows by choosing a value source from the
 * column's field-name prefix. The remaining small classes capture the owner and menu items so
 * click, close and data-source handlers can reach them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using tbnative;
using TBControls.TableControl.Element;
using TBControls.TableControl.Utils;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Theme;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Option;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Services.Model.GoodsProperty;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Properties;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View.Future;
using DalnoTia.Modules.Quote.ViewModel.SubItems;

namespace DalnoTia.Modules.Quote.View
{
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView
    {
        /// <summary>
        /// Takes the background from the tick's last price. When that background is transparent,
        /// the text colour follows the sign or size of colValue through DataToColor. Otherwise the
        /// theme's selected-text colour is used over the filled cell.
        /// </summary>
        private static void SetPriceCellColor(TickDeepLevelEntity tde, double colValue, CustomDrawCellEventArgs e)
        {
            e.Appearance.BackColor = CommonHelper.TickToBgColor(tde.Last, tde);
            if (e.Appearance.BackColor == Color.Transparent)
            {
                e.Appearance.ForeColor = CommonHelper.DataToColor(colValue, false);
                return;
            }
            e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.SelectedText);
        }

        private static void SetNormalTextColor(CustomDrawCellEventArgs e)
        {
            e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.NormalText);
        }

        /// <summary>
        /// Only Up and Down draw a border; any other status leaves the cell untouched. The shared
        /// pen's colour must be set before DrawCellBorder, because that method draws with the same
        /// pen.
        /// </summary>
        private void DrawPriceChangedBorder(TickDeepLevelEntity tde, CustomDrawCellEventArgs e)
        {
            switch (tde.LastPriceIsChanged)
            {
                case PriceChangeStatus.Up:
                    pen.Color = ThemeColors.GetElementColor(EElementColor.PriceUp);
                    DrawCellBorder(e);
                    return;
                case PriceChangeStatus.Down:
                    pen.Color = ThemeColors.GetElementColor(EElementColor.PriceDown);
                    DrawCellBorder(e);
                    return;
            }
        }

        /// <summary>
        /// Inflate(0, -2) trims 2 px from the top and the bottom and keeps the width. For example,
        /// bounds at Y=10 with height 20 become Y=12 with height 16.
        /// </summary>
        private void DrawCellBorder(CustomDrawCellEventArgs e)
        {
            var bounds = e.Bounds;
            bounds.Inflate(0, -2);
            if (!bounds.IsEmpty)
            {
                e.Graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// Draws a 1 px white separator only on the row whose handle equals rowFlagHandle. It goes
        /// on the bottom edge when isFrontToBack is set and on the top edge otherwise. The pen is
        /// created and disposed on each call.
        /// </summary>
        private void DrawRowFlagLine(CustomDrawCellEventArgs e)
        {
            if (e.RowHandle == rowFlagHandle)
            {
                using (var linePen = new Pen(Color.White, 1f))
                {
                    var y = isFrontToBack ? e.Bounds.Bottom : e.Bounds.Top;
                    e.Graphics.DrawLine(linePen, e.Bounds.Left, y, e.Bounds.Right, y);
                }
            }
        }

        /// <summary>
        /// For main contracts only, draws an "M" in a font 2 points smaller, placed just after the
        /// cell's text and overlapping the text's end by 1/2.5 of the mark's width. Math.Min keeps
        /// the mark from starting past the right edge. Example: left 100, text width 40, mark width
        /// 10 gives x = 100 + 40 - 4 = 136; with a right edge of 130, x becomes 130.
        /// </summary>
        private void DrawMainContractMark(TickDeepLevelEntity tde, CustomDrawCellEventArgs e)
        {
            if (CodeIDExtensions.IsMainCode(tde.CodeID))
            {
                var bounds = e.Bounds;
                bounds.Inflate(0, -2);
                if (!bounds.IsEmpty)
                {
                    using (var markFont = new Font(e.Appearance.Font.FontFamily, e.Appearance.Font.Size - 2f))
                    {
                        var mark = "M";
                        using (var brush = new SolidBrush(ThemeColors.GetElementColor(EElementColor.MainContractMark)))
                        {
                            var valueSize = e.Graphics.MeasureString(e.Value.ToString(), e.Appearance.Font);
                            var markSize = e.Graphics.MeasureString(mark, markFont);
                            var markRect = new RectangleF(Math.Min(bounds.Left + valueSize.Width - markSize.Width / 2.5f, bounds.Right), bounds.Top, markSize.Width, bounds.Height);
                            e.Graphics.DrawString(mark, markFont, brush, markRect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the module title to the document caption and to the hosting form's text. The form
        /// is updated only when it is not an MDI child, whose caption is left to its container. A
        /// null ModuleItemInfo sets both to null.
        /// </summary>
        private void InitData()
        {
            if (Document != null)
            {
                Document.Caption = ModuleItemInfo?.ModuleTitle;
            }
            if (Form != null && !Form.IsMdiChild)
            {
                Form.Text = ModuleItemInfo?.ModuleTitle;
            }
        }

        /// <summary>
        /// Matches a quotes type whose parent has the same TitleWithParent as the view model's
        /// current type and whose own title equals the selected category's text. With no selected
        /// category, x.Title is compared with null.
        /// </summary>
        private bool IsParent(QuotesType x)
        {
            return x.ParentID.TitleWithParent == ViewModel.QuotesType.TitleWithParent && x.Title == ViewModel.SelectedTypeCategory?.Text;
        }

        private void DoCleanup()
        {
            Cleanup();
        }

        private void DisableAutoSize()
        {
            ControlAppearance.ControlAutoSize(this, false, false, false, false);
        }

        /// <summary>
        /// Marks every category item visible first, so items that fit again after a resize become
        /// visible. Then it hides the items whose buttons the tool strip has moved to overflow.
        /// Only buttons tagged with a TypeItemEntity are affected.
        /// </summary>
        private void UpdateCategoryItemsVisibility()
        {
            ViewModel.CategoryItemList.ToList().ForEach(it => it.IsVisible = true);
            foreach (ToolStripButton item in tsThirdBlocks.Items)
            {
                if (item?.Tag is TypeItemEntity typeItem && item.IsOnOverflow)
                {
                    typeItem.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// The popup is sized to its content before showing. From the right-hand button it opens
        /// above and to the left, anchored at the button's left edge (x = 0). From any other
        /// control it opens above and to the right, from the control's right edge (x = ctrl.Width).
        /// </summary>
        private void ShowCategoryItemsPopup(Control ctrl)
        {
            var isRight = ctrl == buttonDropDownR;
            var direction = isRight ? ToolStripDropDownDirection.AboveLeft : ToolStripDropDownDirection.AboveRight;
            CategoryItemsPopup.Size = QuoteThirdBlocks.GetContentSize();
            CategoryItemsPopup.Show(ctrl, new Point(isRight ? 0 : ctrl.Width, 0), direction);
        }

        /// <summary>
        /// Creates one chart control per grid row on demand. It keeps the row models, quotes type
        /// and workspace name, which are passed to each chart and used to locate the template file.
        /// </summary>
        public sealed class SuperChartFactory : IControlFactory
        {
            private readonly TickDeepLevelModel[] modelList;
            private readonly QuotesType quotesType;
            private readonly string workspaceName;

            public SuperChartFactory(TickDeepLevelModel[] modelList, QuotesType quotesType, string workspaceName)
            {
                this.modelList = modelList;
                this.quotesType = quotesType;
                this.workspaceName = workspaceName;
            }

            /// <summary>
            /// An index outside 0..Length-1 yields null instead of throwing, so callers must handle
            /// a null control.
            /// </summary>
            public UserControl Create(int index)
            {
                if (index < 0 || index >= modelList.Length)
                {
                    return null;
                }
                var tickEntity = modelList[index].TickEntity;
                return CreateKLineControl(tickEntity);
            }

            private SuperChart CreateKLineControl(TickDeepLevelEntity tickEntity)
            {
                return new SuperChart(tickEntity.StrSymbolName, tickEntity.CodeID, quotesType, modelList, GetKLineTemplateModuleItem(tickEntity.CodeID));
            }

            /// <summary>
            /// Reads and deserialises the template file anew on every call; nothing is cached
            /// between charts.
            /// </summary>
            private ModuleItem GetKLineTemplateModuleItem(NativeCodeID code)
            {
                return Serializer.XmlDeserializerFromFile<ModuleItem>(GetKLineTemplateFile(code));
            }

            /// <summary>
            /// Builds "&lt;settings
            /// path&gt;\&lt;workspace&gt;&lt;KLine|TimeSharing&gt;&lt;category&gt;.XML". For
            /// example, workspace "Ws1" with isKLine true gives "&lt;settings path&gt;\Ws1KLine"
            /// followed by the category and ".XML". In this class it is only called with isKLine
            /// true.
            /// </summary>
            private string GetTemplateFile(bool isKLine, NativeCodeID code)
            {
                return string.Format("{0}\\{1}{2}{3}.XML", SystemConfig.TBUserSettingsFile, workspaceName, isKLine ? "KLine" : "TimeSharing", code.category);
            }

            private string GetKLineTemplateFile(NativeCodeID code)
            {
                return GetTemplateFile(true, code);
            }
        }

        /// <summary>
        /// Keeps a menu item's caption in step with whether the index calculation for one quotes
        /// type is running. A 100 ms timer starts in the constructor and runs until switched off or
        /// disposed. SynchronizingObject = owner makes System.Timers.Timer raise Elapsed on the
        /// owner's UI thread, so the item can be updated directly.
        /// </summary>
        private class PopupButtonRealTimeRefresher : IDisposable
        {
            private readonly QuotesType type;
            private readonly IndexCalcService worker;
            private ToolStripMenuItem button;
            private readonly System.Timers.Timer timer;
            /// <summary>
            /// Set once Dispose runs; SystemTimerSwitch checks it so a disposed timer is never
            /// enabled again.
            /// </summary>
            private bool disposedValue = false;

            public PopupButtonRealTimeRefresher(QuotesType type, IndexCalcService worker, QuotesUC owner)
            {
                this.type = type;
                this.worker = worker;
                timer = new System.Timers.Timer
                {
                    Interval = 100,
                    SynchronizingObject = owner
                };
                timer.Elapsed += Timer_Elapsed;
                timer.Start();
            }

            /// <summary>
            /// Creates the item lazily, and only once; later calls return the same instance. The
            /// caption and Tag are filled right away instead of waiting for the first tick, which
            /// ensures the Tag cast in the click handler has a value.
            /// </summary>
            public ToolStripMenuItem CreateButton()
            {
                if (button == null)
                {
                    button = new ToolStripMenuItem
                    {
                        Name = nameof(PopupButtonRealTimeRefresher)
                    };
                    button.Click += RefreshIndex_ItemClick;
                    ResetButtonCaption();
                }
                return button;
            }

            /// <summary>
            /// Tag holds the running flag from the last refresh: a running calculation is stopped,
            /// otherwise it is started. The caption reflects the change on the next timer tick.
            /// </summary>
            private void RefreshIndex_ItemClick(object sender, EventArgs e)
            {
                if (!button.Enabled)
                {
                    return;
                }
                if ((bool)button.Tag)
                {
                    worker.ManualStop(type);
                }
                else
                {
                    worker.ManualStart(type);
                }
            }

            private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                ResetButtonCaption();
            }

            private bool GetCurrentIndexRefresherRunning()
            {
                return worker.TestRunning(type);
            }

            /// <summary>开始或停止轮询（菜单关闭时停止）</summary>
            public void SystemTimerSwitch(bool isOn)
            {
                if (!disposedValue)
                {
                    timer.Enabled = isOn;
                }
            }

            /// <summary>
            /// A running calculation shows the stop caption and a stopped one shows the refresh
            /// caption. Tag mirrors the state for the click handler. When nothing is running and
            /// the layout has no tactic index for this type, the item is disabled and hidden.
            /// </summary>
            private void ResetButtonCaption()
            {
                if (button == null)
                {
                    return;
                }
                var running = GetCurrentIndexRefresherRunning();
                button.Text = running ? Resource.StopRefreshingString : Resource.RefreshNowString;
                button.Tag = running;

                if (!running
                    && !LayoutService.Instance.HaveTacticIndex(type))
                {
                    button.Enabled = button.Visible = false;
                }
            }
            /// <summary>
            /// Stops and disposes the timer on the first call only; any later call does nothing
            /// because disposedValue is already set.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        timer.Stop();
                        timer.Dispose();
                    }
                    disposedValue = true;
                }
            }
            public void Dispose()
            {
                Dispose(true);
            }
        }
        /// <summary>
        /// Orders grid rows for the given column. The field name's prefix picks the source:
        /// financial data, index calculation results, code marks, or contract and option
        /// properties. A null column or an unrecognised prefix makes every pair compare equal.
        /// </summary>
        public class TableColumnCompare : ITableColumnCompare<TickDeepLevelModel>
        {
            public QuotesType BoardId { get; set; }
            public QuotesTypeIndexCalcResultDictionary IndexCalcResultDic { get; set; }

            private TableColumn column;
            public TableColumn Column
            {
                get => column;
                private set => column = value;
            }
            public TableColumnCompare(TableColumn tableColumn, QuotesType quotesType, QuotesTypeIndexCalcResultDictionary indexCalcResultDic)
            {
                Column = tableColumn;
                BoardId = quotesType;
                IndexCalcResultDic = indexCalcResultDic;
            }
            public int Compare(TickDeepLevelModel RowObject1, TickDeepLevelModel RowObject2)  // Comparer delegate.
            {
                var result = 0;
                if (Column == null)
                {
                    return result;
                }
                var fieldName = Column.FieldName;
                if (fieldName.StartsWith("BasicData."))
                {
                    var value1 = QuotesCellText.GetStockFinancialValue(fieldName, RowObject1);
                    var value2 = QuotesCellText.GetStockFinancialValue(fieldName, RowObject2);
                    result = value1.CompareTo(value2);
                }
                else if (fieldName.StartsWith("IndexData."))
                {
                    // Index values are read from the calculation result dictionary for the board.
                    // A missing value sorts before any present value, whatever the column's sort
                    // order, and two missing values are equal.
                    var value1 = QuotesCellText.GetQuoteIndexStrategyData(fieldName, RowObject1, BoardId, IndexCalcResultDic);
                    var value2 = QuotesCellText.GetQuoteIndexStrategyData(fieldName, RowObject2, BoardId, IndexCalcResultDic);

                    if (value1 == null && value2 == null)
                    {
                        return 0;
                    }

                    if (value1 == null)
                    {
                        return -1;
                    }

                    if (value2 == null)
                    {
                        return 1;
                    }

                    return value1.CompareTo(value2);
                }
                else if (fieldName.StartsWith("Mark") || fieldName.StartsWith("Remark"))
                {
                    var value1 = QuotesCellText.GetCodeIDMark(fieldName, RowObject1);
                    var value2 = QuotesCellText.GetCodeIDMark(fieldName, RowObject2);

                    // An empty or null mark ends up after filled marks in ascending order (empty
                    // vs "A" gives 1). In descending order the sign flips, so the result depends
                    // on Column.SortOrder. Unlike the other branches, null and "" are not treated
                    // as equal here: null vs "" gives a non-zero result.
                    if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
                    {
                        if (value1 == value2)
                        {
                            result = 0;
                        }
                        else if (string.IsNullOrEmpty(value1))
                        {
                            result = Column.SortOrder == SortOrder.Ascending ? 1 : -1;
                        }
                        else if (string.IsNullOrEmpty(value2))
                        {
                            result = Column.SortOrder == SortOrder.Ascending ? -1 : 1;
                        }
                    }
                    else
                    {
                        result = value1.CompareTo(value2);
                    }
                }
                else if (fieldName.StartsWith("ExData."))
                {
                    var entity1 = RowObject1?.TickEntity;
                    var entity2 = RowObject2?.TickEntity;
                    // Entities may be null because of the ?. access. string.Compare treats null as
                    // smaller than any string, so contracts without an expiry date sort first.
                    if (fieldName == AllHeaderItemConstant.gcStrExpiredDate.FieldName)
                    {
                        var value1 = entity1?.GetContractProperty()?.StrExpiredDate;
                        var value2 = entity2?.GetContractProperty()?.StrExpiredDate;

                        result = string.Compare(value1, value2);
                    }
                    else if (fieldName == AllHeaderItemConstant.gcStrikePrice.FieldName)
                    {
                        var value1 = entity1.GetContractProperty()?.NativeCodeProperty?.optionProperty?.strikePrice;
                        var value2 = entity2.GetContractProperty()?.NativeCodeProperty?.optionProperty?.strikePrice;
                        // A row without a strike price sorts before any row that has one, and two
                        // missing values compare equal.
                        if (value1.HasValue && value2.HasValue)
                        {
                            result = value1.Value.CompareTo(value2.Value);
                        }
                        else
                        {
                            result = Nullable.Compare(value1, value2);
                        }
                    }
                    else if (fieldName == AllHeaderItemConstant.gcTargetPrice.FieldName)
                    {
                        // Compares the last price of each option's underlying tick.
                        // Nullable.Compare places a missing tick before any value, as with strike
                        // price.
                        var value1 = OptionHelper.GetOptionTargetTick(entity1)?.Last;
                        var value2 = OptionHelper.GetOptionTargetTick(entity2)?.Last;
                        if (value1.HasValue && value2.HasValue)
                        {
                            result = value1.Value.CompareTo(value2.Value);
                        }
                        else
                        {
                            result = Nullable.Compare(value1, value2);
                        }
                    }
                    else if (fieldName == AllHeaderItemConstant.gcTargetFluctuationCSpread.FieldName)
                    {
                        // Same null ordering as the underlying's last price, applied to its
                        // FluctuationCSpread value.
                        var value1 = OptionHelper.GetOptionTargetTick(entity1)?.FluctuationCSpread;
                        var value2 = OptionHelper.GetOptionTargetTick(entity2)?.FluctuationCSpread;
                        if (value1.HasValue && value2.HasValue)
                        {
                            result = value1.Value.CompareTo(value2.Value);
                        }
                        else
                        {
                            result = Nullable.Compare(value1, value2);
                        }
                    }
                    else if (fieldName == AllHeaderItemConstant.gcTargetName.FieldName)
                    {
                        // Underlying names and call/put values below are compared with their own
                        // CompareTo, without the null handling used for the numeric fields.
                        var value1 = QuotesCellText.GetTargetName(entity1);
                        var value2 = QuotesCellText.GetTargetName(entity2);
                        result = value1.CompareTo(value2);
                    }
                    else if (fieldName == AllHeaderItemConstant.gcOptionCallPut.FieldName)
                    {
                        var value1 = QuotesCellText.GetOptionCallPut(entity1);
                        var value2 = QuotesCellText.GetOptionCallPut(entity2);
                        result = value1.CompareTo(value2);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Holds the arrange-menu items and the owner so the click handlers can update both. The
        /// commodity and index handlers close the menu, run CheckCustomGroup(true) and then arrange
        /// by category. The toggle handlers flip a view-model flag and copy it back to the check
        /// mark, so the menu always shows the model's value.
        /// </summary>
        private sealed class ArrangeMenuHandlers
        {
            public ToolStripMenuItem bciArrange000;
            public ToolStripMenuItem bciArrange888;
            public ToolStripMenuItem bciArrangeMain;
            public ToolStripMenuItem bbiPutInOrder;
            public QuotesUC owner;

            internal void ArrangeCommodity_Click(object o, EventArgs e)
            {
                ClosePutInOrderMenu();
                owner.CheckCustomGroup(true);
                owner.ViewModel.OneClickArrange(NativeCategory.cmdtiy);
            }

            internal void ArrangeIndex_Click(object o, EventArgs e)
            {
                ClosePutInOrderMenu();
                owner.CheckCustomGroup(true);
                owner.ViewModel.OneClickArrange(NativeCategory.index);
            }

            internal void Arrange000_Click(object o, EventArgs e)
            {
                owner.ViewModel.IsAdd000 = !owner.ViewModel.IsAdd000;
                bciArrange000.Checked = owner.ViewModel.IsAdd000;
            }

            internal void Arrange888_Click(object o, EventArgs e)
            {
                owner.ViewModel.IsAdd888 = !owner.ViewModel.IsAdd888;
                bciArrange888.Checked = owner.ViewModel.IsAdd888;
            }

            internal void ArrangeMain_Click(object o, EventArgs e)
            {
                owner.ViewModel.IsAddMain = !owner.ViewModel.IsAddMain;
                bciArrangeMain.Checked = owner.ViewModel.IsAddMain;
            }

            /// <summary>
            /// AutoClose is set back to true before closing, so the drop-down can close and later
            /// closes normally.
            /// </summary>
            internal void ClosePutInOrderMenu()
            {
                bbiPutInOrder.DropDown.AutoClose = true;
                owner.popupMenu.Close();
            }
        }

        /// <summary>
        /// Predicate object holding the code to find; a type matches when its TitleWithParent
        /// equals curCode exactly.
        /// </summary>
        private sealed class QuotesTypeTitleMatcher
        {
            public string curCode;

            internal bool IsMatch(QuotesType it)
            {
                return it.TitleWithParent == curCode;
            }
        }

        private sealed class DataSourceApplier
        {
            public QuotesUC owner;
            public IList<TickDeepLevelModel> dataSource;
            public NativeCodeID locateCodeID;
            public int topIndex;

            /// <summary>
            /// Sort events are muted while the new data source and saved sort info are applied, so
            /// those changes do not fire sort handlers. Listening resumes only after the selection
            /// is restored and the subscription check has run. The data index is updated last.
            /// </summary>
            internal void Apply()
            {
                owner.StopListenSortEvents();
                owner.mainView.DataSource = dataSource;
                owner.RefreshSortInfo();
                LocateSelectedCode();
                CheckSubscribe();
                owner.ListenSortEvents();

                owner.UpdateDataIndex(true);
            }

            internal void CheckSubscribe()
            {
                // If ViewModel is null, the null-conditional makes the lifted comparison with 0
                // false, so no subscription happens.
                if (owner.ViewModel?.TickDeepLevelList.Count == 0)
                {
                    owner.CheckSubscribeVisibleCodes();
                }
            }

            /// <summary>
            /// For index quotes, selects the tick for locateCodeID, falling back to the grid's
            /// first row when that code is not in the model. The grid then scrolls to the code with
            /// the saved top index in every case.
            /// </summary>
            internal void LocateSelectedCode()
            {
                if (owner.ViewModel.IsIndexQuote)
                {
                    var model = owner.ViewModel.GetTickModel(locateCodeID);
                    if (model == null)
                    {
                        model = owner.mainView.GetRow(0) as TickDeepLevelModel;
                    }
                    owner.ViewModel.SelectTick(model, false);
                }
                owner.LocateToCode(locateCodeID, topIndex);
            }
        }

        private sealed class IndexMenuHandlers
        {
            public QuotesUC owner;
            public ContextMenuStrip pop;
            public PopupButtonRealTimeRefresher refreshButtoner;

            /// <summary>
            /// Does nothing when the current quotes type has no saved layout. The clicked column's
            /// field name, or an empty string, goes into the template's AfterFileName. The dialog
            /// edits a template holding the layout's groups. Only on OK are the groups replaced,
            /// the plot merged, the layout saved and the template reapplied, in that order, so the
            /// saved and applied settings include the merge.
            /// </summary>
            internal void IndexSetting_Click(object sender, EventArgs e)
            {
                var gridSetting = LayoutService.Instance.Get(owner.currentQuotesType);
                if (gridSetting == null)
                {
                    return;
                }
                var name = string.Empty;
                if (owner.mouseClickColumn != null)
                {
                    name = owner.mouseClickColumn.FieldName;
                }
                var template = new IndexTemplateItem();
                template.Setting.Groups.AddRange(gridSetting.IndexGroups);
                template.Setting.QuotesType = owner.currentQuotesType;
                template.Setting.AfterFileName = name;
                var r = new TemplateIndexSettingProvider(template).ShowIndexConfigDialog();
                if (r.IsOK)
                {
                    gridSetting.IndexGroups.Clear();
                    gridSetting.IndexGroups.AddRange(template.Setting.Groups);
                    LayoutService.Instance.MergerIndexPlot(owner.currentQuotesType, gridSetting, name);
                    LayoutService.Instance.Save(owner.currentQuotesType, gridSetting);
                    owner.ApplyQuoteTemplate(owner.currentQuotesType);
                }
            }

            /// <summary>
            /// Unsubscribes itself so it runs once per popup. It then disposes the refresher, which
            /// stops that refresher's polling timer.
            /// </summary>
            internal void Popup_Closed(object sender, EventArgs e)
            {
                pop.Closed -= Popup_Closed;
                refreshButtoner.Dispose();
            }
        }

        private sealed partial class ReportCreationContext
        {
            /// <summary>
            /// Bundles what report creation needs in one object: the creator view model, the
            /// selected goods keys, the owner control, newly created tactic settings and the module
            /// service.
            /// </summary>
            public ReportCreatorViewModel vm;
            public List<GoodsKey> codeIDs;
            public QuotesUC owner;
            public List<CTacticSetting> lsNewTactics;
            public IModuleService moduleService;
        }
    }
}
