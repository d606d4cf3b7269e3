/*
 * Backs a quote grid control. Its methods open order, position and chart windows for the focused
 * or selected contracts through the module service, and report which contracts are visible so they
 * can be subscribed. It also applies and saves font settings, rebuilds the type toolbar, merges
 * incoming ticks on the UI thread and restores columns from workspace settings. These methods
 * share mainView, ViewModel, CurrHeaderTemplate and the flags isBestFitColumns, isUpdateSort and
 * ignoreSaveLayout. Workspace loading must pick the header template before it builds columns and
 * restores the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTreeList;
using BriviVik.Common;
using BriviVik.Common.Enum;
using BriviVik.Common.Interface;
using BriviVik.Common.Model;
using BriviVik.Modules.Entities;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.TradeUnit.IUnitService;
using TBPlus.Modules.Entities.StrategyCreator;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.ViewModel.Future;
using tbnative;
using BriviVik.Modules.Common;
using Microsoft.Practices.ServiceLocation;
using System.Drawing;
using BriviVik.Modules.Smart.Views.Setting.QuoteSettings;
using DalnoTia.Modules.Quote.Model;
using BriviVik.Common.Interface.Settings;
using BriviVik.Modules.Entities.Command;
using BriviVik.Modules.Common.ViewModels;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 个股Quote
    /// </summary>
    public partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, IFuturesQuotesView, IUserControl
    {
        #region IFuturesQuotesView

        /// <summary>
        /// 持仓
        /// </summary>
        public void ShowPosition(List<NativeCodeID> codeIdList)
        {
            // The module service is looked up from the service locator on every call, and the code
            // ID list is passed through unchanged.
            ServiceLocator.Current.GetInstance<IModuleService>().ShowAccountPosition(codeIdList);
        }

        /// <summary>
        /// K线图
        /// </summary>
        public void ShowKLineChart()
        {
            // true makes the chart open on the K-line view.
            ShowKLineChart(true);
        }

        /// <summary>
        /// 分时图
        /// </summary>
        public void ShowTimeSharingChart()
        {
            // false makes the same chart window open on the time-sharing view.
            ShowKLineChart(false);
        }

        /// <summary>
        /// Works only on the focused row, so nothing opens when the view model is missing or the
        /// focused row is not a TickDeepLevelModel, for example when no data row has focus.
        /// </summary>
        void ShowKLineChart(bool isDefaultK)
        {
            var tickItem = mainView.GetRow(mainView.FocusedRowHandle) as TickDeepLevelModel;
            if (ViewModel == null || tickItem == null)
            {
                return;
            }
            SuperChart superChart = new SuperChart(isDefaultK, tickItem.TickEntity.CodeID)
            {
                WorkspaceName = this.WorkspaceName,
                IsUseWsSettings = true,
                QuotesType = ViewModel.QuotesType,
                IsQuote = true//as报价表的副图
            };
            // The chart gets the table's whole quote list as well as the focused code ID.
            superChart.SetQuotesList(ViewModel.TickDeepLevelList);
            superChart.SetIsGlobalGanged(true);
            //默认不联动
            superChart.ViewModel.CancelAllGroupCmd.Execute(null);
            // The chart is shown as a separate form owned by this control's form.
            FormHelper.ShowForm(superChart.ModuleItemInfo, superChart, this.Form, false, false, true, true, false);
        }

        /// <summary>
        /// 普通下单
        /// </summary>
        public void ShowNormalPlaceOrder()
        {
            // Only the first selected row is used, even when several rows are selected; the count
            // check keeps FirstOrDefault from returning null.
            List<TickDeepLevelModel> list = GetSelectedRows(true);
            if (list != null && list.Count > 0)
            {
                ServiceLocator.Current.GetInstance<IModuleService>().ShowNormalPlaceOrderWindow(AppHelper.MainForm, list.FirstOrDefault().TickEntity.CodeID);
            }
        }

        /// <summary>
        ///调仓下单
        /// </summary>
        public void ShowAdjustPositionPlaceOrder()
        {
            // Same selection rule as normal ordering: the first selected row's code ID goes to the
            // adjust-position window, which is owned by the main form.
            List<TickDeepLevelModel> list = GetSelectedRows(true);
            if (list != null && list.Count > 0)
            {
                ServiceLocator.Current.GetInstance<IModuleService>().ShowAdjustPositionPlaceOrderByCodeIDWindow(AppHelper.MainForm, list.FirstOrDefault().TickEntity.CodeID);
            }
        }

        /// <summary>
        /// 下单
        /// </summary>
        public void ShowPlaceOrder()
        {
            List<TickDeepLevelModel> list = GetSelectedRows(true);
            if (list != null && list.Count > 0)
            {
                // Unlike the two methods above, this window is owned by the control's own form,
                // not the main form.
                ServiceLocator.Current.GetInstance<IModuleService>().ShowPlaceOrder(Form, list.FirstOrDefault().TickEntity.CodeID);
            }
        }

        /// <summary>
        /// 模式下单
        /// </summary>
        /// <param name="item"></param>
        public void ShowModePlaceOrder(CPatternItem item)
        {
            // The code IDs come from the view model's selection, not from the grid rows, and the
            // window opens only when at least one ID is selected.
            List<NativeCodeID> list = viewModel.GetSelectCodeIDs();
            if (list.Count < 1)
            {
                return;
            }
            // No account list is passed, so the window receives only the codes and the pattern
            // item.
            ServiceLocator.Current.GetInstance<IModuleService>().ShowModePlaceOrderWindow(this, list: list, baccountList: null, item: item);
        }

        /// <summary>
        /// 平仓
        /// </summary>
        public void ShowCoverPosition()
        {
            // Covering uses the focused row rather than the selection, and nothing happens without
            // a focused data row.
            var tickItem = mainView.GetRow(mainView.FocusedRowHandle) as TickDeepLevelModel;
            if (tickItem == null)
            {
                return;
            }
            ServiceLocator.Current.GetInstance<IModuleService>().ShowCoverPosition(AppHelper.MainForm, tickItem.TickEntity.CodeID, null);
        }

        /// <summary>
        /// 批量下单
        /// </summary>
        /// <param name="codeIdList"></param>
        public void ShowBatchOrder(List<NativeCodeID> codeIdList)
        {
            ServiceLocator.Current.GetInstance<IModuleService>().ShowBatchOrder(this, codeIdList);
        }

        /// <summary>
        /// 获取订阅合约的CodeID
        /// </summary>
        public void GetSubscribeCodes(out List<NativeCodeID> visibleCodeList, out List<NativeCodeID> othersCodeList)
        {
            // Both output lists are always new, and they stay empty when the grid has no rows.
            visibleCodeList = new List<NativeCodeID>();
            othersCodeList = new List<NativeCodeID>();
            // Underlying codes are collected only for option quote tables or commodity option
            // quote types.
            var hasTargetCode = this.ViewModel.IsOptionQuote ||
                                                this.ViewModel.QuotesType.Type == EQuotesType.CommodityOptions;
            for (var i = 0; i < mainView.RowCount; i++)
            {
                var tickItem = mainView.GetRow(i) as TickDeepLevelModel;
                if (tickItem != null)
                {

                    // Rows the grid reports as Hidden go to the second list; partly or fully shown
                    // rows count as visible.
                    if (mainView.IsRowVisible(i) == RowVisibleState.Hidden)
                    {
                        othersCodeList.Add(tickItem.TickEntity.CodeID);
                    }
                    else
                    {
                        visibleCodeList.Add(tickItem.TickEntity.CodeID);
                        // A visible option row adds its own code and its underlying target code,
                        // so one row can add two IDs, and several options on the same underlying
                        // add that target once each.
                        if (hasTargetCode &&
                            tickItem.TickEntity.CodeID.category == NativeCategory.OPTIONS)
                        {
                            // A missing contract property or target code skips only the
                            // underlying; the option's own code was already added.
                            var targetCodeID = tickItem.TickEntity.GetContractProperty()?.GetTargetCodeID();
                            if (targetCodeID != null)
                            {
                                visibleCodeList.Add(targetCodeID.Value);
                            }

                        }
                    }

                }


            }
        }

        /// <summary>
        /// The shared helper sets the size first; the local function then reads the resulting row
        /// font, so the order of these two calls matters.
        /// </summary>
        private void SetFontSize(TBFontSize fsize)
        {
            void SetCustomFieldFont()
            {
                var rowFont = mainView.Appearance.Row.Font;
                // Headers get a copy of the row font, so every header follows the row size.
                var headerFont = new Font(rowFont.FontFamily, rowFont.Size, rowFont.Style, rowFont.Unit);
                // Cells in marked or custom-field columns are 3 points smaller, scaled by the
                // screen's X scale: a 12 pt row font at scale 1.5 gives 12 − 4.5 = 7.5 pt.
                var contenFont = new Font(rowFont.FontFamily, rowFont.Size - 3F * TBUtils.Common.Win32Helper.ScaleX, rowFont.Style, rowFont.Unit);
                for (var i = 0; i < mainView.Columns.Count; i++)
                {
                    var col = mainView.Columns[i];
                    col.AppearanceHeader.Font = headerFont;
                    // Only columns whose field name has the mark prefix or contains "CustomField"
                    // get the smaller cell font; all other cells keep the helper's font.
                    if (mainView.Columns[i].FieldName.StartsWith(AllHeaderItemConstant.Mark_Prefix) ||
                        mainView.Columns[i].FieldName.Contains("CustomField"))
                    {
                        col.AppearanceCell.Font = contenFont;
                    }
                }
            }

            QuoteFontHelper.SetFontSize(mainView, fsize);
            SetCustomFieldFont();
            //141798 行情字体大小变化了相应列未进行适应
            isBestFitColumns = true;

        }

        /// <summary>
        /// Reapplies the globally saved bold flag and size without saving them again, then copies
        /// the bold flag into the view model.
        /// </summary>
        void RestoreFontSetting()
        {
            if (ViewModel == null)
            {
                return;
            }
            // BeginUpdate and EndUpdate wrap both font changes so the grid applies them as one
            // update.
            mainView.BeginUpdate();
            QuoteFontHelper.SetFontBold(
                mainView, SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBold);

            SetFontSize(SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType);
            mainView.EndUpdate();
            ViewModel.IsFontBold = SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBold;

        }

        /// <summary>
        /// Changes the font and saves it straight into the global quote settings, so the choice
        /// reaches every quote grid that later restores from those settings.
        /// </summary>
        public void ChangeFontBold(bool isFontBold)
        {
            QuoteFontHelper.SetFontBold(mainView, isFontBold);

            //141798 行情字体大小变化了相应列未进行适应
            isBestFitColumns = true;

            SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBold = isFontBold;
            SysGlobals.SaveSysQuoteSettings();
            this.ViewModel.IsFontBold = isFontBold;
        }

        /// <summary>
        /// The view model is updated only when it exists, but the global setting is always written
        /// and saved.
        /// </summary>
        public void ChangeFontSize(TBFontSize fsize)
        {
            SetFontSize(fsize);
            if (this.ViewModel != null)
            {
                this.ViewModel.SelectedsizeType = fsize;
            }
            SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType = fsize;
            SysGlobals.SaveSysQuoteSettings();
        }
        #endregion

        /// <summary>
        /// Opens the color and font settings as a modal dialog, centered on screen and sized to the
        /// settings control.
        /// </summary>
        private void ShowColorFontSettings()
        {
            var ctrl = new ColorFontSettingsUC();
            FormOptions options = new FormOptions(ctrl.Text)
            {
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                StartPosition = FormStartPosition.CenterScreen,
                FormSize = ctrl.Size,
            };
            ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(ctrl, options);
        }

        /// <summary>
        /// Returns when the control is disposed or has no handle; called off the UI thread, it
        /// posts itself back with BeginInvoke and returns at once.
        /// </summary>
        public void LoadTypeMenuItem(List<TypeItemEntity> list)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    LoadTypeMenuItem(list);
                }));
                return;
            }
            List<ToolStripItem> btnList = new List<ToolStripItem>();
            foreach (var tie in list)
            {
                ToolStripButton btn = new ToolStripButton()
                {
                    Margin = new Padding(1)
                };

                btn.Text = tie.Text;
                btn.Tag = tie;
                // Each button's click handler keeps its own TypeItemEntity, so clicking selects
                // that type.
                btn.Click += (o, e) =>
                {
                    // ignoreSaveLayout is true only while CheckTypeEntityItem runs, so switching
                    // types skips the layout save.
                    ignoreSaveLayout = true;
                    //选择类型时需要保存上次选择类型设置的列布局
                    //这里会导致连续选择不同类型，不会保存列布局
                    //但也没有办法
                    CheckTypeEntityItem(tie);
                    ignoreSaveLayout = false;
                };

                // With a selected category the matching ID is checked; without one, the item whose
                // ID is empty is checked instead.
                if (this.ViewModel != null && this.ViewModel.SelectedTypeCategory != null)
                {
                    if (tie.ID == ViewModel.SelectedTypeCategory.ID)
                    {
                        btn.Checked = true;
                    }
                }
                else
                {
                    if (tie.ID == string.Empty)
                    {
                        btn.Checked = true;
                    }
                }

                btnList.Add(btn);
            }

            // The old buttons are cleared before the new set is added, so a repeat call replaces
            // the toolbar instead of adding to it.
            tsTypeItem.Items.Clear();
            tsTypeItem.Items.AddRange(btnList.ToArray());

            //只有全屏按钮的时候，需要隐藏工具条
            tsTypeItem.Visible = !list.All(it => string.IsNullOrEmpty(it.ID));
            // The left and right scroll buttons appear only when the toolbar shows its overflow
            // button.
            buttonLeft.Visible = buttonRight.Visible = tsTypeItem.OverflowButton.Visible;

            //141798 最底部的按钮可以相互切换只能有上两个都有按钮时才显示这个，否则隐藏这个
            this.panelBottom.Visible =
                   list.Where(it => !string.IsNullOrEmpty(it.ID)).Count() > 1;


            // Custom index quotes always hide the bottom panel, whatever the item count.
            if (ViewModel.IsCustomIndexQuote || ViewModel.IsUserCustomIndexQuote)
            {
                this.panelBottom.Visible = false;

            }

        }

        /// <summary>
        /// 140298 个股页面最大化最小化后 快捷入口未显示
        /// 按钮大小改变时，需要计算左右显示按钮是否展示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsTypeItem_SizeChanged(object sender, EventArgs e)
        {
            // Posting the check with BeginInvoke makes it read OverflowButton.Visible after the
            // current size-change handling has finished.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            BeginInvoke(new Action(() =>
            {
                buttonLeft.Visible = buttonRight.Visible = tsTypeItem.OverflowButton.Visible;
            }));
        }

        #region WS Management

        /*
         * QuoteUc
         * UI SetingTemplate  UI Setting= { Quote Table=setting, Quote GroupIds=setting },xml文件名
         * ViewModel
         * Quote Table=Template, Quote GroupIds相关
         * GridControl和TreeList复合体
         * xml
         * 
         * 工作空间保存用
         * 
         * 本地用
         * 
         * Template(列的所有信息, 加载Columns)
         * CfgVisible(状态)
         * Sort(状态)
         * Layout（内部使用adapter类序列化，当设置CfgVisible时会attach到view上, detach)
         * 
         * 
         * ws本地不存在才保存
         * */

        /// <summary>
        /// 获取页面编码
        /// </summary>
        /// <returns></returns>
        public override int GetPageCode()
        {
            // Controls hosted in the same form share one page code, the form's hash code; without
            // a form the global current page code is used.
            var f = FindForm();
            if (f != null)
            {
                return f.GetHashCode();
            }
            return SysGlobals.CurrentPageCode;
        }

        #endregion

        public void UpdateData(List<TickDeepLevelEntity> tickEntityList)
        {
            // BeginInvoke needs a created handle, so updates that arrive before creation or after
            // disposal are dropped.
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            BeginInvoke(new Action(() =>
            {
                // These checks run again on the UI thread because the view model may be cleaned
                // between posting and running.
                if (ViewModel == null || ViewModel.IsCleaned)
                {
                    return;
                }
                if (bFirstQuote)
                {
                    bFirstQuote = false;
                }
                var isAdded = false;
                if (this.ViewModel.TickDeepLevelList == null)
                    return;
                foreach (var newEntity in tickEntityList)
                {
                    TickDeepLevelModel item = null;
                    // IsAddOrUpdate decides whether the entity is used at all and sets item to the
                    // existing row when there is one; a null item means a new row.
                    if (ViewModel.IsAddOrUpdate(newEntity, ref item))
                    {
                        if (newEntity.IsOption)
                        {
                            // Option values are computed before the entity is stored, so the row
                            // never holds an option tick without them.
                            OptionHelper.CalcOptionData(newEntity);
                        }
                        if (item != null)
                        {
                            item.TickEntity = newEntity;
                        }
                        else
                        {
                            ViewModel.AddTickEntity(newEntity);
                            isAdded = true;
                        }
                    }
                }
                // Only new rows request a re-sort; updates to existing rows leave isUpdateSort as
                // it is.
                if (isAdded)
                {
                    isUpdateSort = true;
                }
            }));
        }

        /// <summary>
        /// 跳转到最前面，用来把高优先级的指数合约放到前面
        /// </summary>
        public void SelectFirstTick()
        {
            // Row 0 is the first row in the grid's current sort order.
            ViewModel?.SelectTick(mainView.GetRow(0) as TickDeepLevelModel, false);
        }

        #region 程序启动恢复
        /// <summary>
        /// 用程序启动时，获取界面用
        /// </summary>
        /// <returns></returns>
        public string GetQuotesID()
        {
            // The title is used as the quote ID, so saving and restoring match settings by title.
            return this.Title;
        }

        /// <summary>
        /// 用于保存工作空间配置
        /// </summary>
        /// <returns></returns>
        public QuotesUISetting GetQuotesUISetting()
        {
            // The template name is empty when no header template is set.
            return new QuotesUISetting()
            {
                QuotesID = GetQuotesID(),
                GroupIds = ViewModel.GroupIds.ToList(),
                TemplateName = CurrHeaderTemplate != null ? CurrHeaderTemplate.TemplateName : string.Empty,
            };
        }
        #endregion

        public void LoadWorkspaceSetting(string settingsXml)
        {
            // Parses the XML into QuotesSetting and then takes the same path as an already parsed
            // setting.
            var settings = Serializer.XmlDeserializer<QuotesSetting>(settingsXml);
            LoadWorkspaceSetting(settings);
        }

        /// <summary>
        /// Does nothing without a setting or view model. Otherwise it marks the workspace as
        /// loaded, restores the groups and header template for this title, builds the columns and
        /// restores the grid.
        /// </summary>
        public void LoadWorkspaceSetting(QuotesSetting setting)
        {

            if (setting == null ||
                ViewModel == null)
            {
                return;
            }

            WorkspaceIsLoaded = true;
            this.WorkspaceName = setting.WorkspaceName;

            // The lookup uses the same title-based ID that GetQuotesUISetting writes, so only this
            // control's entry is restored.
            var s = setting.GetQuotesUISetting(this.GetQuotesID());
            if (s != null)
            {
                ViewModel.SetGroupIds(s.GroupIds);

                if (!string.IsNullOrEmpty(s.TemplateName))
                {
                    // The template is read from a file named by the saved template name, so the
                    // workspace stores only the name.
                    var path = CommonHelper.GetTemplateFilePath(s.TemplateName);
                    CurrHeaderTemplate = Serializer.XmlDeserializerFromFile<BriviVik.Modules.Common.Model.HeaderTemplateModel>(path);
                }
            }





            //从工作空间还原，如果CurrHeaderTemplate为空或者存在状态保存信息的为空则使用默认模板

            if (CurrHeaderTemplate == null ||
                CurrHeaderTemplate.HeaderItems.Count <= 0)
            {
                // The default template replaces a missing template or one with no header items, so
                // there are always columns to build.
                SetDefaultHeaderTemplate();
            }

            // Columns are built from the chosen template before the grid layout is restored onto
            // them.
            CreateQuoteIndexColumns(false);

            RestoreGridControlColumns();

            // Cleared last, because the changes above came from loading, not from the user.
            WorkspaceIsChanged = false;
        }
        /// <summary>
        /// Restores the template columns first, then the saved layout, then column visibility, each
        /// step building on the previous one.
        /// </summary>
        public void RestoreGridControlColumns()
        {
            RestoreGridControlByTemplate();
            //140297 个股报价，期货报价，QH报价卡顿

            RestoreGridControlLayout();

            InitColVisible();
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs on every Dispose call, whether disposing is true or false, and before
            // the components and the base control are disposed.
            Cleanup();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
