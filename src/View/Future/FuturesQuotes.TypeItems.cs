/*
 * Drives the periodic refresh of a quotes grid and manages its columns and category strip. A timer
 * tick updates the date-period caption on every visible tick, but only on every third tick does it
 * clear stale last-price highlights, recalculate position summaries, re-sort, refresh and fit
 * columns. Flags such as isSorting, isRefreshData, isUpdateSort, isBestFitColumns and isPressKey
 * decide which of those steps run. Setup builds a default header template for the quote kind and
 * then loads the current template from an XML file, falling back to the default. A strip of
 * category buttons can be rotated by press-and-hold or picked from a popup, and every selection
 * goes through CheckTypeEntityItem.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using BriviVik.Modules;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.Interfaces;
using BriviVik.Modules.Common.Model;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Model;
using BriviVik.Common.Quote;
using BriviVik.Common.Theme;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using DalnoTia.Modules.Quote.Controller;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel;
using TBUtils.Common;

#endregion

namespace DalnoTia.Modules.Quote.View.Future
{
    public partial class FuturesQuotes :
        BaseUserControl, IFuturesQuotesView
    {

        #region 定时器 (BestFitColumns, RefreshSortInfo)

        /// <summary>
        /// Main refresh tick. The ViewModel must exist before anything runs. While the control is
        /// hidden, the tick only raises isSubscribe and hides the progress item; the heavier steps
        /// below run on one tick in three.
        /// </summary>
        private void TimerTick_Tick(object sender, EventArgs e)
        {
            if (ViewModel == null) { return; }

            if (!Visible)//不可见时，停止订阅
            {
                // Only the flag is set here; the tick returns right after and leaves the rest of
                // the refresh undone while hidden.
                isSubscribe = true;
                HideProgress();
                return;
            }

            // Runs on every visible tick, before the three-tick gate, so the period caption and
            // hint stay current even on ticks that skip the refresh.
            SetDatePeriodInfo();

            // Throttle: starting from 0, ticks one and two only raise the counter to 1 and 2 and
            // return. Tick three reaches 3, resets the counter and falls through.
            if (++threeTimes < 3) { return; }
            threeTimes = 0;

            // Highlights are cleared first, so the positions, sort and column fit below all work
            // on the same pass's data.
            ResetLastPriceBgColor();

            ViewModel.CalcPositionSummary();

            TimingRefreshSort();

            RefreshBasicData();

            BestFitColumns();
        }

        /// <summary>
        /// Caption and hint are read from the shared date-period settings. The snapshot progress
        /// callback is assigned, not added, so repeating it every tick leaves exactly one handler,
        /// this control's.
        /// </summary>
        void SetDatePeriodInfo()
        {
            barBtnDatePeriod.Caption = DataManager.Instance.DataCenter.DatePeriodSetting.GetQuoteDateInfo();
            barBtnDatePeriod.Hint = DataManager.Instance.DataCenter.DatePeriodSetting.QuoteSubscribeTypeDesc;

            DataManager.Instance.OnHistorySnapshotProgress = OnHistorySnapshotProgress;
        }

        /// <summary>
        /// Only touches the bar item when it is currently shown, so repeated hidden ticks do not
        /// keep reassigning Visibility.
        /// </summary>
        void HideProgress()
        {
            if (barItemProgress.Visibility == BarItemVisibility.Always)
            {
                barItemProgress.Visibility = BarItemVisibility.Never;
            }
        }

        /// <summary>
        /// Clears last-price change marks that are no longer fresh. lastTime is a field that keeps
        /// the newest tick time ever seen, and it is raised inside this same loop, so rows earlier
        /// in the list are compared against a smaller lastTime than later rows.
        /// </summary>
        void ResetLastPriceBgColor()
        {
            foreach (var item in ViewModel.TickDeepLevelList)
            {
                var tick = item.TickEntity;
                if (tick.Time > lastTime)
                {
                    lastTime = tick.Time;
                }

                // Example with lastTime 10000: a changed tick at 8500 is older than 10000 - 1000
                // and is reset. A changed tick at exactly 10000 has NoChangeTimes raised to 1 on
                // one pass and 2 on the next. The pass after that sees NoChangeTimes > 1 and
                // resets it. A tick between 9000 and 9999 is left as is.
                if (tick.LastPriceIsChanged != PriceChangeStatus.NoChange)
                {
                    //最后价格变为平盘1000ms后还原, 防止前前一价和前一价相同的情况下点不亮.
                    if (tick.Time < lastTime - 1000 || tick.NoChangeTimes > 1)
                    {
                        tick.ResetLastPriceIsChanged();
                    }
                    else if (tick.Time == lastTime)
                    {
                        tick.NoChangeTimes++;
                    }
                }
            }
        }

        /// <summary>
        /// Consumes the one-shot isSorting flag, then runs the periodic auto-sort unless a key is
        /// held or the configured interval is 0, which turns auto-sort off.
        /// </summary>
        void TimingRefreshSort()
        {
            if (isSorting)
            {
                isSorting = false;

                if (IsRealtimeQuote)
                {
                    // A list snapshot of the rows is passed, so the helper does not hold the live
                    // collection.
                    var list = ViewModel.TickDeepLevelList.ToList();
                    depthMarketDataHelper.RefreshLastMarketDatas(list);
                }
            }
            if (isPressKey || SysGlobals.GlSysSettings.SysQuoteSettings.RefreshSortInterval == 0)
            { return; }

            // The top row is captured before sorting and written back to the grid afterwards, so a
            // re-sort does not scroll the user's view.
            int curTopRow = ViewModel.TopRowIndex;
            // Example with RefreshSortInterval 6: the threshold is 4. The counter runs 1, 2, 3, 4,
            // 5 and the sort fires when it is 5, is reset to 0, then raised to 1. The sort
            // therefore runs every fifth call, which is every fifteenth timer tick.
            if (autoSortTimes > SysGlobals.GlSysSettings.SysQuoteSettings.RefreshSortInterval / 1.5f)
            {
                RefreshSortInfo();
                mainView.TopRowIndex = curTopRow;
                autoSortTimes = 0;
            }
            autoSortTimes++;
        }

        /// <summary>
        /// isRefreshData is set by Instance_BasicDataChanged. However many of those events arrive
        /// between passes, they produce a single grid Refresh here.
        /// </summary>
        void RefreshBasicData()
        {
            if (isRefreshData)
            {
                isRefreshData = false;
                devDgQuote.Refresh();
            }
        }

        /// <summary>
        /// A pending sort update takes priority and is finished first; column fitting then waits
        /// for a later pass. Both are skipped while a key is held.
        /// </summary>
        void BestFitColumns()
        {
            if (isUpdateSort && !isPressKey)
            {
                EndSorting();
                isUpdateSort = false;
            }
            else if (!isPressKey)
            {
                // && binds tighter than ||. A fit runs when explicitly requested, or when the top
                // row changed and more than ten passes have gone by since the last fit.
                if (isBestFitColumns || isTopRowChanged && fitColumnsTimes > 10)
                {
                    GridControlBestFitColumns();
                    isBestFitColumns = false;
                    isTopRowChanged = false;
                    fitColumnsTimes = 0;
                }
            }
            // Raised on every pass, including passes where a key is held, so the ten-pass wait
            // keeps counting during key presses.
            fitColumnsTimes++;
        }

        /// <summary>
        /// Separate timer from the main tick; it only delegates to RefreshBaseData.
        /// </summary>
        private void RefreshBaseDataTimer_Tick(object sender, EventArgs e)
        {
            RefreshBaseData();
        }

        /// <summary>
        /// Initialisation order matters. The grid and its saved layout are set up first.
        /// AddGridColumn then fills DefaultHeaderTemplate, which SetDefaultHeaderTemplate needs as
        /// its fallback.
        /// </summary>
        private void InitWfComponent()
        {
            String viewName = GetDefaultLayoutFileName();
            DevWfHelper.InitGridControl(devDgQuote, false, GetLayoutFileName(), viewName, false, false, barManager);

            // The grid's tag carries a callback so that column show/hide actions can save the
            // position-summary settings.
            if(devDgQuote.Tag!=null)
            {
                (devDgQuote.Tag as GridControlTag).Extra = new ShowColumnDelegate(SaveShowPostionSumSettings);
            }           
            InitMainView();
            AddGridColumn();

            SetDefaultHeaderTemplate();
        }

        /// <summary>
        /// Builds the default header items in display order. Base price, volume, depth and mark
        /// columns apply to every quote kind, and kind-specific columns are appended after them.
        /// There is no index branch here, so an index quote not flagged as stock or option gets the
        /// futures template name.
        /// </summary>
        private void AddGridColumn()
        {
            if (ViewModel.IsStockQuote)
            {
                DefaultHeaderTemplate.TemplateName = SystemConfig.SysStockHeaderTemplate;
            }
            else if (ViewModel.IsOptionQuote)
            {
                DefaultHeaderTemplate.TemplateName = SystemConfig.SysOptionHeaderTemplate;
            }
            else
            {
                DefaultHeaderTemplate.TemplateName = SystemConfig.SysFuturesHeaderTemplate;
            }

            DefaultHeaderTemplate.IsDefault = true;
            DefaultHeaderTemplate.HeaderItems = new List<HeaderItemModel>();


            AddHItem(AllHeaderItemConstant.gcSortIndex);
            AddHItem(AllHeaderItemConstant.gcCode);
            AddHItem(AllHeaderItemConstant.gcStrSymbolName);
            AddHItem(AllHeaderItemConstant.gcCustomField1);

            AddHItem(AllHeaderItemConstant.gcLast);
            AddHItem(AllHeaderItemConstant.gcFluctuationC);
            AddHItem(AllHeaderItemConstant.gcFluctuationCSpread);
            AddHItem(AllHeaderItemConstant.gcTickVol);
            AddHItem(AllHeaderItemConstant.gcTotalVol);
            AddHItem(AllHeaderItemConstant.gcQuantityRange);
            AddHItem(AllHeaderItemConstant.gcTurnOver);
            AddHItem(AllHeaderItemConstant.gcOpenInt);
            AddHItem(AllHeaderItemConstant.gcOpenCapital);
            AddHItem(AllHeaderItemConstant.gcOpenIntChg);
            AddHItem(AllHeaderItemConstant.gcOpenIntChgRange);

            AddHItem(AllHeaderItemConstant.gcBid0);
            AddHItem(AllHeaderItemConstant.gcBidVol0);
            AddHItem(AllHeaderItemConstant.gcAsk0);
            AddHItem(AllHeaderItemConstant.gcAskVol0);

            AddHItem(AllHeaderItemConstant.gcAvgPrice);
            AddHItem(AllHeaderItemConstant.gcHigh);
            AddHItem(AllHeaderItemConstant.gcLow);
            AddHItem(AllHeaderItemConstant.gcOpen);
            AddHItem(AllHeaderItemConstant.gcPreClosePrice);

            AddHItem(AllHeaderItemConstant.gcCommitteeThan);
            AddHItem(AllHeaderItemConstant.gcStockAmplitude);

            AddHItem(AllHeaderItemConstant.gcUpperLimit);
            AddHItem(AllHeaderItemConstant.gcLowerLimit);

            AddHItem(AllHeaderItemConstant.gcTodayClose);
            AddHItem(AllHeaderItemConstant.gcSettlePrice);

            AddHItem(AllHeaderItemConstant.gcCustomField2);
            AddHItem(AllHeaderItemConstant.gcCustomField3);

            AddHItem(AllHeaderItemConstant.gcExch);
            AddHItem(AllHeaderItemConstant.gcTime);
            AddHItem(AllHeaderItemConstant.gcMark1);
            AddHItem(AllHeaderItemConstant.gcMark2);
            AddHItem(AllHeaderItemConstant.gcMark3);
            AddHItem(AllHeaderItemConstant.gcMark4);
            AddHItem(AllHeaderItemConstant.gcMark5);
            AddHItem(AllHeaderItemConstant.gcMark6);
            AddHItem(AllHeaderItemConstant.gcMark7);
            AddHItem(AllHeaderItemConstant.gcMark8);
            AddHItem(AllHeaderItemConstant.gcMark9);
            AddHItem(AllHeaderItemConstant.gcMark10);



            // The four position and profit columns are added only for custom quotes;
            // ExcludeColVisible hides the same four fields for every other kind.
            if (ViewModel.IsCustomQuote)
            {
                AddHItem(AllHeaderItemConstant.gcTodayProfit);
                AddHItem(AllHeaderItemConstant.gcNetLeverSort);
                AddHItem(AllHeaderItemConstant.gcNetMarketValue);
                AddHItem(AllHeaderItemConstant.gcNetPosition);
            }
            if (ViewModel.IsCustomQuote || ViewModel.IsFutureQuote)
            {
                AddHItem(AllHeaderItemConstant.gcFluctuation);
                AddHItem(AllHeaderItemConstant.gcFluctuationSpread);
            }
            if (ViewModel.IsCustomQuote || ViewModel.IsFutureQuote || ViewModel.IsOptionQuote)
            {
                AddHItem(AllHeaderItemConstant.gcPreSettlePrice);
            }
            if (ViewModel.IsOptionQuote)
            {
                AddHItem(AllHeaderItemConstant.gcStrExpiredDate);
                AddHItem(AllHeaderItemConstant.gcStrikePrice);
                AddHItem(AllHeaderItemConstant.gcTargetName);
                AddHItem(AllHeaderItemConstant.gcTargetPrice);
                AddHItem(AllHeaderItemConstant.gcTargetFluctuationCSpread);
                AddHItem(AllHeaderItemConstant.gcOptionCallPut);
                AddHItem(AllHeaderItemConstant.gcValidDays);
                AddHItem(AllHeaderItemConstant.gcInnerValue);
                AddHItem(AllHeaderItemConstant.gcTimeValue);
                AddHItem(AllHeaderItemConstant.gcInnerVol);
                AddHItem(AllHeaderItemConstant.gcDelta);
                AddHItem(AllHeaderItemConstant.gcGamma);
                AddHItem(AllHeaderItemConstant.gcTheta);
                AddHItem(AllHeaderItemConstant.gcVega);
                AddHItem(AllHeaderItemConstant.gcRho);
                AddHItem(AllHeaderItemConstant.gcAbstractPrice);
            }

            if (ViewModel.IsCustomQuote || ViewModel.IsStockQuote)
            {
                AddHItem(AllHeaderItemConstant.gcBaseDataField1);
                AddHItem(AllHeaderItemConstant.gcBaseDataField2);
                AddHItem(AllHeaderItemConstant.gcBaseDataField3);
                AddHItem(AllHeaderItemConstant.gcBaseDataField4);
                AddHItem(AllHeaderItemConstant.gcBaseDataField5);
                AddHItem(AllHeaderItemConstant.gcBaseDataField6);
                AddHItem(AllHeaderItemConstant.gcBaseDataField7);
                AddHItem(AllHeaderItemConstant.gcBaseDataField8);
                AddHItem(AllHeaderItemConstant.gcBaseDataField9);
                AddHItem(AllHeaderItemConstant.gcBaseDataField10);
                AddHItem(AllHeaderItemConstant.gcBaseDataField11);
                AddHItem(AllHeaderItemConstant.gcBaseDataField12);
                AddHItem(AllHeaderItemConstant.gcBaseDataField13);
                AddHItem(AllHeaderItemConstant.gcBaseDataField14);
                AddHItem(AllHeaderItemConstant.gcBaseDataField15);
                AddHItem(AllHeaderItemConstant.gcBaseDataField16);
                AddHItem(AllHeaderItemConstant.gcBaseDataField17);
                AddHItem(AllHeaderItemConstant.gcBaseDataField18);
                AddHItem(AllHeaderItemConstant.gcBaseDataField19);
                AddHItem(AllHeaderItemConstant.gcBaseDataField20);
                AddHItem(AllHeaderItemConstant.gcBaseDataField21);
                AddHItem(AllHeaderItemConstant.gcBaseDataField22);
                AddHItem(AllHeaderItemConstant.gcBaseDataField23);
                AddHItem(AllHeaderItemConstant.gcBaseDataField24);
                AddHItem(AllHeaderItemConstant.gcBaseDataField25);
                AddHItem(AllHeaderItemConstant.gcBaseDataField26);
                AddHItem(AllHeaderItemConstant.gcBaseDataField27);
                AddHItem(AllHeaderItemConstant.gcBaseDataField28);
                AddHItem(AllHeaderItemConstant.gcBaseDataField29);
                AddHItem(AllHeaderItemConstant.gcBaseDataField30);
                AddHItem(AllHeaderItemConstant.gcBaseDataField31);
                AddHItem(AllHeaderItemConstant.gcBaseDataField32);
            }

            // These flags are set after the items were added and are set on the
            // AllHeaderItemConstant members themselves, not on copies made here.
            if (ViewModel.IsFutureQuote)
            {
                AllHeaderItemConstant.gcCommitteeThan.IsVisible = false;
                AllHeaderItemConstant.gcStockAmplitude.IsVisible = false;
                AllHeaderItemConstant.gcPreClosePrice.IsVisible = false;
            }
        }

        /// <summary>
        /// The index check comes first, so an index quote uses the index template even if another
        /// kind flag is also set.
        /// </summary>
        void SetDefaultHeaderTemplate()
        {
            if (ViewModel.IsIndexQuote)
            {
                SetCurrentHeaderTemplate(SystemConfig.SysIndexHeaderTemplate);
            }
            else if (ViewModel.IsStockQuote)
            {
                SetCurrentHeaderTemplate(SystemConfig.SysStockHeaderTemplate);
            }
            else if (ViewModel.IsOptionQuote)
            {
                SetCurrentHeaderTemplate(SystemConfig.SysOptionHeaderTemplate);
            }
            else
            {
                SetCurrentHeaderTemplate(SystemConfig.SysFuturesHeaderTemplate);
            }

            // Used when nothing loaded or the loaded template has no items. A clone is taken so
            // edits to the current template never alter DefaultHeaderTemplate.
            if (CurrHeaderTemplate == null || CurrHeaderTemplate.HeaderItems.Count<=0)
            {
                CurrHeaderTemplate = DefaultHeaderTemplate.Clone() as HeaderTemplateModel;
            }
        }

        /// <summary>
        /// Each quote kind keeps its own template file. It is seeded from the default file on first
        /// use, then read back as XML.
        /// </summary>
        void SetCurrentHeaderTemplate(string sysFile)
        {
            string defaultFile = SystemConfig.GetDefaultHeaderTemplateFile(EHeaderTemplateType.Quote, sysFile);
            string filename = SystemConfig.GetHeaderTemplateTypeFile(EHeaderTemplateType.Quote, sysFile);

            if (!File.Exists(filename))
            {
                // The overwrite flag is true, but the copy is only reached when the target file is
                // absent.
                FileHelper.FileCopy(defaultFile, filename, true);
            }

            var template = Serializer.XmlDeserializerFromFile<HeaderTemplateModel>(filename);

            // A null result leaves CurrHeaderTemplate unchanged, possibly still null.
            // SetDefaultHeaderTemplate catches that case afterwards.
            if (template!=null)
            {
                CurrHeaderTemplate = template;
            }
        }

        /// <summary>
        /// Applies theme colours to the grid. Focused row, focused cell and selected row share one
        /// back colour, so focus is not shown apart from selection.
        /// </summary>
        void InitMainView()
        {
            mainView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            mainView.OptionsView.ShowIndicator = true;
            mainView.OptionsSelection.MultiSelect = true;
            mainView.OptionsView.ColumnAutoWidth = false;
            mainView.OptionsView.RowAutoHeight = false;
            mainView.OptionsView.ShowGroupPanel = false;
            mainView.Appearance.Preview.BackColor = ThemeColors.GetElementColor(EElementColor.gridRowColorOdd);
            mainView.Appearance.Preview.Options.UseBackColor = true;
            mainView.Appearance.FixedLine.BackColor = mainView.Appearance.HorzLine.BackColor;
            mainView.Appearance.VertLine.Options.UseBackColor = true;
            mainView.Appearance.HorzLine.Options.UseBackColor = true;
            mainView.Appearance.FixedLine.Options.UseBackColor = true;
            mainView.FixedLineWidth = 1;
            mainView.Appearance.Row.BackColor = ThemeColors.GetElementColor(EElementColor.gridRowColorOdd);
            mainView.Appearance.Empty.BackColor = ThemeColors.GetElementColor(EElementColor.gridRowColorOdd);
            mainView.Appearance.Row.ForeColor = ThemeColors.GetElementColor(EElementColor.gridRowForeColor);
            mainView.Appearance.HeaderPanel.ForeColor = ThemeColors.GetElementColor(EElementColor.gridHeaderColor);
            mainView.Appearance.HeaderPanel.BackColor = ThemeColors.GetElementColor(EElementColor.gridHeaderBackColor);
            mainView.Appearance.FocusedRow.ForeColor = mainView.Appearance.Row.ForeColor;
            mainView.Appearance.SelectedRow.BackColor = ThemeColors.GetElementColor(EElementColor.gridRowColorFocused);
            mainView.Appearance.FocusedRow.BackColor = mainView.Appearance.SelectedRow.BackColor;
            mainView.Appearance.FocusedCell.BackColor = mainView.Appearance.FocusedRow.BackColor;
            mainView.Appearance.FocusedCell.ForeColor = mainView.Appearance.Row.ForeColor;
            mainView.Appearance.HeaderPanel.Options.UseBackColor = true;
            mainView.Appearance.HeaderPanel.Options.UseForeColor = true;
            mainView.Appearance.Row.Options.UseForeColor = true;
            mainView.Appearance.Row.Options.UseBackColor = true;
            mainView.Appearance.Empty.Options.UseBackColor = true;
            mainView.Appearance.FocusedRow.Options.UseForeColor = true;
            mainView.Appearance.SelectedRow.Options.UseBackColor = true;
            mainView.Appearance.FocusedRow.Options.UseBackColor = true;
            mainView.Appearance.FocusedCell.Options.UseBackColor = true;
            mainView.Appearance.FocusedCell.Options.UseForeColor = true;

            mainView.OptionsSelection.EnableAppearanceHideSelection = false;
            mainView.OptionsSelection.EnableAppearanceFocusedCell = false;

            mainView.Appearance.Row.Options.UseFont = true;

            // Cells cannot be edited. The two update options stop the grid from moving the focused
            // row or re-positioning rows as quote values change; re-sorting is left to the timer.
            mainView.OptionsBehavior.Editable = false;
            mainView.OptionsBehavior.ReadOnly = false;
            mainView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            mainView.OptionsBehavior.ImmediateUpdateRowPosition = false;

            mainView.OptionsFind.AllowFindPanel = false;
            mainView.ColumnPanelRowHeight = 25;
            mainView.RowHeight = 28;

            // Rows can be dropped onto the grid only for custom quotes. A null ViewModel counts as
            // not allowed.
            devDgQuote.AllowDrop = this.ViewModel?.IsCustomQuote ?? false;
        }

        /// <summary>
        /// An empty or null colName becomes "gc" plus the field name; for example, fieldName "Last"
        /// gives "gcLast". Every column is read-only.
        /// </summary>
        private GridColumn CreateGridColumn(string caption, string fieldName, string colName, int visibleIndex = 0, HorzAlignment hAlignment= HorzAlignment.Default,
                                            FixedStyle fixedStyle=FixedStyle.None, bool visible = true, int maxWidth = 0, int width = 0, bool allowFilter = false)
        {
            colName = string.IsNullOrEmpty(colName) ? $"gc{fieldName}" : colName;
            var result = new GridColumn
            {
                Caption = caption,
                FieldName = fieldName,
                Name = colName,
                VisibleIndex = visibleIndex,      
                Fixed = fixedStyle
            };

            // Alignment is applied to both header and cells, and only when one other than Default
            // is requested.
            if (hAlignment != HorzAlignment.Default)
            {
                result.AppearanceHeader.Options.UseTextOptions = true;
                result.AppearanceHeader.TextOptions.HAlignment = hAlignment;
                result.AppearanceCell.Options.UseTextOptions = true;
                result.AppearanceCell.TextOptions.HAlignment = hAlignment;
            }

            if (allowFilter)
            {
                result.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
                result.OptionsFilter.FilterPopupMode = FilterPopupMode.CheckedList;
                result.OptionsFilter.AllowFilter = allowFilter;
            }

            result.Visible = visible;
            if (maxWidth > 0)
            {
                result.MaxWidth = maxWidth;
            }
            if (width > 0)
            {
                result.Width = width;
            }

            result.OptionsColumn.ReadOnly = true;
            result.AppearanceHeader.Options.UseFont = true;
            result.OptionsFilter.AllowFilter = false;
            // Columns whose field starts with one of the four data prefixes become unbound decimal
            // columns with custom sorting, so their values and sort order come from grid events,
            // not from a bound property.
            if (fieldName.StartsWith(AllHeaderItemConstant.BasicData_Prefix) || 
                fieldName.StartsWith(AllHeaderItemConstant.IndexData_Prefix) ||
                fieldName.StartsWith(AllHeaderItemConstant.ExtenedData_Prefix)|| 
                fieldName.StartsWith(AllHeaderItemConstant.Mark_Prefix))
            {
                result.SortMode = ColumnSortMode.Custom;
                result.UnboundType = UnboundColumnType.Decimal;
                if (fieldName.StartsWith(AllHeaderItemConstant.IndexData_Prefix))
                {
                    // The tooltip is the field name without its first ten characters.
                    result.ToolTip = fieldName.Substring(10);
                }
            }
            return result;
        }

        /// <summary>
        /// Supplies display text for every cell from the row's entity. Rows with no source index
        /// (int.MinValue), indexes past the end of the list, and null entries keep the grid's
        /// default text.
        /// </summary>
        private void MainView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (ViewModel?.TickDeepLevelList == null || e.ListSourceRowIndex == int.MinValue 
                || e.ListSourceRowIndex >= ViewModel.TickDeepLevelList.Count)
            {
                return;
            }

            var dataRowSource = ViewModel.TickDeepLevelList[e.ListSourceRowIndex];
            if (dataRowSource == null)
            {
                return;
            }

            e.DisplayText = GetFormatDisplayText(e.Column.FieldName, dataRowSource);
        }

        #endregion

        #region event method
        

        /// <summary>
        /// The new maximise state is copied from the control that raised the event, then the bar
        /// button is updated to match.
        /// </summary>
        private void FuturesQuotes_IsMaximizeChanged(object sender, EventArgs e)
        {
            if (sender is BaseUserControl con)
            {
                IsMaximize = con.IsMaximize;
                SetBarButtonMax();
            }
        }

        /// <summary>
        /// Only sets a flag. The grid refresh happens later in RefreshBasicData, and a control that
        /// is already disposed ignores the event.
        /// </summary>
        private void Instance_BasicDataChanged(object sender, EventArgs e)
        {
            if (IsDisposed) return;
            isRefreshData = true;
        }
        #endregion

        #region public method

        /// <summary>
        /// The first category whose Text equals typeText is selected. If none matches, nothing
        /// changes and no button state is touched.
        /// </summary>
        public void SelectTypeItem(string typeText)
        {
            TypeItemEntity selectedTie = null;
            foreach (var item in ViewModel.CategoryItemList)
            {
                if (item.Text == typeText)
                {
                    selectedTie = item; break;
                }
            }
            if (selectedTie != null)
            {
                CheckTypeEntityItem(selectedTie);
            }
        }

        /// <summary>
        /// Checks every strip button whose category ID matches and unchecks the rest. It then tells
        /// the view model and refreshes the title and index columns. Button state changes even when
        /// ViewModel is null; only the steps after that need it.
        /// </summary>
        void CheckTypeEntityItem(TypeItemEntity selectedTie)
        {
            ToolStripButton triggerButton = null;
            ToolStripButton overflowButton = null;
            foreach (var item1 in tsTypeItem.Items)
            {
                triggerButton = (ToolStripButton)item1;
                if (triggerButton != null)
                {
                    var tie = triggerButton.Tag as TypeItemEntity;
                    if (tie != null && tie.ID == selectedTie.ID)
                    {
                        triggerButton.Checked = true;
                        // If several buttons carry the same ID, the last one found is kept as the
                        // one to check for overflow.
                        overflowButton = triggerButton;
                    }
                    else
                    {
                        triggerButton.Checked = false;
                    }
                }
            }

            if (ViewModel == null) { return; }
            ViewModel.SelectedTypeItemCmdExecute(selectedTie);

            // When the chosen button sits in the strip's overflow and the overflow button is
            // showing, the strip is rebuilt from the view model's re-sorted category list.
            if (overflowButton != null && overflowButton.IsOnOverflow && tsTypeItem.OverflowButton.Visible)
            {
                ViewModel.ResetSortedCategoryItemList(true);
                LoadTypeMenuItem(ViewModel.SortedCategoryItemList.ToList());
            }
            SetTitle();

            ApplyQuoteIndexColumns();
        }

        #region 滚动TypeItem

        /// <summary>
        /// Created lazily and only once. The 200 ms tick reads the isMoveLeft field each time, so
        /// it follows the latest direction set by StartMoveTypeItem.
        /// </summary>
        void InitTypeItemTimer()
        {
            if (timerTypeItem == null)
            {
                timerTypeItem = new Timer { Interval = 200 };
                timerTypeItem.Tick += (o, e) => { MoveTypeItem(isMoveLeft); };
            }
        }

        private void ButtonLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            StartMoveTypeItem(true);
        }

        private void ButtonRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            StartMoveTypeItem(false);
        }

        /// <summary>
        /// The timer is created first so Stop is safe even when no press started it, such as a
        /// right-button press, which returns early.
        /// </summary>
        private void ButtonMoveType_MouseUp(object sender, MouseEventArgs e)
        {
            InitTypeItemTimer();
            timerTypeItem.Stop();
            timerTypeItem.Enabled = false;
        }

        /// <summary>
        /// Moves once at once so a single click has an effect, then repeats every 200 ms until
        /// mouse-up. Setting isMoveLeft after Start is enough, because a WinForms timer tick cannot
        /// run until this handler returns.
        /// </summary>
        void StartMoveTypeItem(bool isLeft)
        {
            MoveTypeItem(isLeft);
            InitTypeItemTimer();
            timerTypeItem.Enabled = true;
            timerTypeItem.Start();
            isMoveLeft = isLeft;
        }

        /// <summary>
        /// Rotates the strip by one button. With fewer than two buttons there is nothing to rotate.
        /// </summary>
        void MoveTypeItem(bool isLeft)
        {
            if (tsTypeItem.Items.Count < 2)
            {
                return;
            }

            var itemList = new List<ToolStripButton>();
            foreach (ToolStripButton sb in tsTypeItem.Items)
            {
                if (sb != null)
                {
                    itemList.Add(sb);
                }
            }

            var firstButton = itemList.FirstOrDefault();//取出第一个元素
            var lastButton = itemList.LastOrDefault();//取出最后一个元素

            if (firstButton == null || lastButton == null)
            {
                return;
            }

            // Example with [A, B, C]: left gives [C, A, B], right gives [B, C, A].
            if (isLeft)//左移  最后一个元素放到第一个
            {
                tsTypeItem.Items.Remove(lastButton);
                tsTypeItem.Items.Insert(0, lastButton);
            }
            else//右移  第一个放到最后一个
            {
                tsTypeItem.Items.Remove(firstButton);
                tsTypeItem.Items.Add(firstButton);
            }
        }

        #endregion

        #region 滚动TypeItem 右方按钮


        /// <summary>
        /// A pick in the popup goes through the same selection path as the strip buttons.
        /// </summary>
        private void QuoteThirdBlocks_SelectedItemChanged(object sender, EventArgs e)
        {
            CheckTypeEntityItem(QuoteThirdBlocks.SelectedTypeItem);
        }

        /// <summary>
        /// Fills the category popup and opens it beside the clicked button. The right-hand
        /// drop-down opens above-left, any other opens above-right. Nothing happens without a
        /// ViewModel or a Control sender.
        /// </summary>
        private void TypeItemsDropDownButton_Click(object sender, EventArgs e)
        {
            var control = sender as Control;
            if (ViewModel == null || control == null)
            {
                return;
            }

            var direction = control == buttonDropDownR
                                ? ToolStripDropDownDirection.AboveLeft
                                : ToolStripDropDownDirection.AboveRight;

            // All categories are reset to visible, then those whose buttons sit in the strip's
            // overflow are marked not visible, as on QuotesUC; the popup shows them in bold.
            ViewModel.CategoryItemList.ToList().ForEach(it => it.IsVisible = true);

            foreach (ToolStripButton item in tsTypeItem.Items)
            {
                if (item == null)
                {
                    continue;
                }
                if (!item.IsOnOverflow)
                {
                    continue;
                }

                TypeItemEntity tt;
                if ((tt = item.Tag as TypeItemEntity) != null)
                {
                    tt.IsVisible = false;
                }
            }

            // The popup's selection and list are set before its size is measured, since the
            // content size depends on the items.
            QuoteThirdBlocks.SelectedTypeItem = ViewModel.SelectedTypeCategory;
            QuoteThirdBlocks.TypeItemList = ViewModel.CategoryItemList.ToList();
            CategoryItemsPopup.Size = QuoteThirdBlocks.GetContentSize();
            CategoryItemsPopup.Show(control, new Point(control.Width, 0), direction);
            // The size is checked again after the first Show. If the width does not match
            // CorrectWidth, the popup is resized to the fresh content size and shown again.
            if (CategoryItemsPopup.Size.Width!= QuoteThirdBlocks.CorrectWidth)
            {
                CategoryItemsPopup.Size = QuoteThirdBlocks.GetContentSize();
                CategoryItemsPopup.Show(control, new Point(control.Width, 0), direction);
            }
        }

        #endregion

        #endregion

        #region 向下箭头


        /// <summary>
        /// Draws a filled triangle 8 pixels wide and 4 tall, with its base on y = 15 and its apex
        /// at (9, 11). The shared pen is set to black on each paint.
        /// </summary>
        private void ButtonDropDown_Paint(object sender, PaintEventArgs e)
        {
            var p = new Point[] { new Point(5, 15), new Point(13, 15), new Point(9, 11) };
            pen.Color = Color.Black;
            e.Graphics.FillPolygon(brush, p);
            e.Graphics.DrawPolygon(pen, p);
        }

        #endregion


        /// <summary>
        /// For all quote kinds except custom, hides the four position and profit columns by field
        /// name, matching the items AddGridColumn adds only for custom quotes.
        /// </summary>
        void ExcludeColVisible()
        {
            if (ViewModel.IsCustomQuote)
            {
                return;
            }

            for (int i = 0; i < mainView.Columns.Count; i++)
            {
                GridColumn column = mainView.Columns[i];
                string colFieldName = column.FieldName;
                if (colFieldName == "TickEntity.NetLeverSort" ||
                    colFieldName == "TickEntity.TodayProfit" ||
                    colFieldName == "TickEntity.NetMarketValue" ||
                    colFieldName == "TickEntity.NetPosition")
                {
                    column.Visible = false;
                }
            }
        }


    }
}
