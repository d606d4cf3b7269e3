/*
 * Builds the quote view's toolbar and rebuilds the grid's right-click menus. InitMenuToolBar
 * creates the toolbar and every bar item, places most of them on the left and two on the right,
 * styles them, and then calls InitToolBarIcon, which needs those fields to be assigned first.
 * ShowContextMenu and ShowHeaderPopupMenu share one popupMenu. Each clears it and refills it
 * before showing, so the cell menu and the header menu never mix items. Most menu handlers read
 * ViewModel and the global settings when they are clicked, but a few labels and check marks are
 * fixed when the menu is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.ServiceLocation;
using TBControls;
using TBControls.ExtendToolBar;
using TBControls.TableControl.Model;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Interface;

namespace DalnoTia.Modules.Quote.View
{
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        #region MenuItems
        /// <summary>
        /// Items are added to barItems in display order, because that list decides the
        /// left-to-right layout; the maximize and expand buttons are kept out of it and go to
        /// RightItems instead.
        /// </summary>
        private void InitMenuToolBar()
        {
            menuToolBar = new TBToolBar();
            this.panelQuote.Controls.Add(menuToolBar);
            menuToolBar.Height = 23;
            menuToolBar.ButtonType = MoreItemType.RightArrow;
            menuToolBar.BackColor = itemBackColor;
            menuToolBar.BorderColor = itemBorderColor;
            menuToolBar.CheckedForeColor = Color.FromArgb(234, 85, 4);
            menuToolBar.CheckedBorderColor = Color.FromArgb(234, 85, 4);
            menuToolBar.BorderWidth = 0;
            ToolBarHelper h = new ToolBarHelper();
            // The toolbar was just created, so this clear starts it empty before the generated
            // items are added.
            menuToolBar.Items.Clear();

            // A label with no click handler; it works as the toolbar's title, and its hover and
            // press colors are reset below so it gives no feedback.
            barIcon = h.CreateLabelBarItem("自定义行情", null);
            barBtnCustomQuotes = h.CreateButtonBarItem("自定义板块", null, barBtnCustomQuotes_ItemClick, null, true);
            barBtnCustomQuotes.HoverBackColor = itemHoverBackColor;
            barBtnCustomQuotes.BorderColor = itemBorderColor;

            barBtnCustomFieldSettings = h.CreateButtonBarItem("分类设置", null, BarBtnCustomFieldSettings_ItemClick);
            // The drop-down's left and right padding of 10 is passed through DpiPadding, so it is
            // scaled to the screen DPI.
            barBtnFontColor = h.CreateDropDownBarItem("字体颜色", null, null, TBUtils.Common.Win32Helper.DpiPadding(10, 0, 10, 0), BarItemFontColor_ItemClick);
            // barBtnFontSize and barBtnColor are plain ToolStripMenuItems rather than bar items,
            // and neither is added to the toolbar lists below.
            barBtnFontSize = new ToolStripMenuItem { Text = "字体大小" };
            barBtnColor = new ToolStripMenuItem { Text = "字体颜色", ToolTipText = "字体颜色" };
            barBtnColor.Click += BarBtnColor_ItemClick;

            barBtnStockPicker = h.CreateButtonBarItem("公式选股", null, BarBtnStockPicker_ItemClick);
            barBtnMergeQuotesType = h.CreateButtonBarItem("板块计算", null, BarBtnMergeQuotesType_ItemClick);
            barBtnTop = h.CreateButtonBarItem("置顶", null, BarBtnTop_ItemClick, null, true);
            barBtnResoreDefLayout = h.CreateButtonBarItem("恢复布局", null, barBtnResoreDefLayout_ItemClick, "恢复模板布局");

            barBtnShowPlaceOrder = h.CreateButtonBarItem("交易师", null, barBtnShowPlaceOrder_ItemClick, null, true);
            barBtnShowKline = h.CreateButtonBarItem("K线", null, barBtnShowKline_ItemClick, "显示K线");
            barBtnShowTimeSale = h.CreateButtonBarItem("分时", null, barBtnShowTimeSale_ItemClick, "显示分时");
            barBtnUp = h.CreateButtonBarItem("上翻", null, barBtnUp_ItemClick, "上翻合约  ↑", true);
            barBtnDown = h.CreateButtonBarItem("下翻", null, barBtnDown_ItemClick, "下翻合约  ↓");
            barBtnExportCSVFile = h.CreateButtonBarItem("保存数据", null, BarBtnExportCSVFile_ItemClick, "保存数据到文件", true);
            barBtnZoomWindow = h.CreateButtonBarItem("弹出窗口", null, BarBtnZoomWindow_ItemClick);
            // The group drop-down is created with a null click handler, so any action comes from
            // its drop-down rather than from a click on the button itself.
            barBtnGroupID = h.CreateDropDownBarItem("联动", null, null, TBUtils.Common.Win32Helper.DpiPadding(10, 0, 10, 0), null, "联动分组");

            barBtnDatePeriod = h.CreateButtonBarItem("阶段统计", null, MenuItemPeriodSetting_ItemClick, "阶段统计", true);
            barBtnAddToBatchOrder = h.CreateButtonBarItem("批量下单", null, barBtnAddToBatchOrder_ItemClick, null, true);
            // The progress label starts empty and hidden; it is styled below with a bold black
            // font and no hover feedback.
            barItemProgress = h.CreateLabelBarItem("");
            barItemProgress.Visible = false;

            barButtonMax = h.CreateButtonBarItem("最大化", null, BarButtonMax_ItemClick);
            // The maximize button draws only its image, not its text.
            barButtonMax.PaintStyle = BarItemDrawStype.Image;
            barBtnExLeft = h.CreateButtonBarItem("...", null, BarBtnExLeft_ItemClick);
            barBtnExLeft.Visible = false;
            List<BarItemBase> barItems = new List<BarItemBase>();
            barItems.Add(barIcon);
            barItems.Add(barBtnCustomQuotes);
            barItems.Add(barBtnCustomFieldSettings);
            barItems.Add(barBtnFontColor);
            barItems.Add(barBtnStockPicker);
            barItems.Add(barBtnMergeQuotesType);
            barItems.Add(barBtnTop);
            barItems.Add(barBtnResoreDefLayout);
            barItems.Add(barBtnShowPlaceOrder);
            barItems.Add(barBtnShowKline);
            barItems.Add(barBtnShowTimeSale);
            barItems.Add(barBtnUp);
            barItems.Add(barBtnDown);
            barItems.Add(barBtnExportCSVFile);
            barItems.Add(barBtnZoomWindow);
            barItems.Add(barBtnGroupID); 
            barItems.Add(barBtnDatePeriod);
            barItems.Add(barBtnAddToBatchOrder);
            barItems.Add(barItemProgress);
            menuToolBar.Items.AddRange(barItems);
            // Gives every left item the same border, back, hover and press colors with no border.
            // The lines after the loop then override the title and progress label.
            foreach (var item in barItems)
            {
                item.BorderColor = itemBorderColor;
                item.BackColor = itemBackColor;
                item.HoverBackColor = itemHoverBackColor;
                item.PressBackColor = itemHoverBackColor;
                item.BorderWidth = 0;
            }
            // Setting hover and press to the normal back color makes the title label look inert
            // when it is pointed at or clicked.
            barIcon.HoverBackColor = itemBackColor;
            barIcon.PressBackColor = itemBackColor;

            barItemProgress.HoverBackColor = itemBackColor;
            barItemProgress.PressBackColor = itemBackColor;
            barItemProgress.BorderWidth = 0;
            barItemProgress.SetFont( new Font(barItemProgress.Font, FontStyle.Bold));
            barItemProgress.ForeColor = Color.Black;
            // The same list is reused for the right-side group, so only the maximize and expand
            // buttons get the reduced styling that follows.
            barItems.Clear(); 
            barItems.Add(barButtonMax);
            barItems.Add(barBtnExLeft);

            // Right-side items get only hover and border colors; their back and press colors stay
            // as TBToolBar creates them.
            foreach (var item in barItems)
            {
                item.HoverBackColor = itemHoverBackColor;
                item.BorderColor = itemBorderColor;

            }
            menuToolBar.RightItems.AddRange(barItems);


            // The batch-order button exists in every build but is shown only under TBSmart;
            // ResetContextMenu applies the same check to its batch-order menu entry.
            if (!AppHelper.IsTBSmart)
            {
                barBtnAddToBatchOrder.Visible = false;
            }
            InitToolBarIcon();
        }

        /// <summary>
        /// Assigns 16-pixel images from the shared resources. Every field it touches is created in
        /// InitMenuToolBar, so it must not run before that method has assigned them.
        /// </summary>
        private void InitToolBarIcon()
        {
            barBtnCustomQuotes.Image = BriviVik.Common.Resources.nav_icon_custom_quotes_16;
            barBtnCustomFieldSettings.Image = BriviVik.Common.Resources.nav_icon_custom_fieldsetting_16;
            barBtnFontColor.Image = BriviVik.Common.Resources.nav_icon_fontcolor_16;
            barBtnStockPicker.Image = BriviVik.Common.Resources.nav_icon_stockpicker_16;
            barBtnMergeQuotesType.Image = BriviVik.Common.Resources.nav_icon_merge_quotes_type_16;
            barBtnTop.Image = BriviVik.Common.Resources.nav_icon_top_16;
            barBtnResoreDefLayout.Image = BriviVik.Common.Resources.nav_icon_restore_deflayout_16;
            barBtnShowPlaceOrder.Image = BriviVik.Common.Resources.nav_icon_zuhe_16;
            barBtnAddToBatchOrder.Image = BriviVik.Common.Resources.nav_icon_batch_order_16;
            barBtnShowKline.Image = BriviVik.Common.Resources.nav_icon_kline_16;
            barBtnShowTimeSale.Image = BriviVik.Common.Resources.nav_icon_time_sale_16;
            barIcon.Image = BriviVik.Common.Resources.nav_icon_fq_16;
            barBtnExportCSVFile.Image = BriviVik.Common.Resources.nav_icon_export_csvfile_16;
            barBtnZoomWindow.Image = BriviVik.Common.Resources.nav_icon_zoom_window_16;
            barBtnGroupID.Image = BriviVik.Common.Resources.nav_icon_group_16;
            barBtnExLeft.Image = BriviVik.Common.Resources.RSpread;
        }
        #endregion

        #region 表格右键菜单
        /// <summary>
        /// 弹出表格内容右键菜单
        /// </summary>
        private void ShowContextMenu(Point pt)
        {
            // The menu is rebuilt on every right-click so that the sort items, report start or
            // cancel entry and base-data status match the current state.
            ResetContextMenu();
            popupMenu.Show(mainView, pt);
        }

        /// <summary>
        /// 弹出表格标题右键菜单
        /// </summary>
        private void ShowHeaderPopupMenu(HitTestInfo hitInfo, Point pt)
        {
            // Any hit that is not on the header returns here, and no menu is shown.
            if (hitInfo.Type != HitTestType.Header) { return; }
            // Layout is suspended while the items are cleared and refilled, and resumed just
            // before the menu is shown.
            popupMenu.SuspendLayout();
            popupMenu.Items.Clear();

            //添加模板右键菜单。
            CreateTemplateContextMenus(popupMenu);

            // The column-visibility submenu and the best-fit item come after the template items
            // and before the refresh button, in that order.
            AddGridViewPopupMenuShowColumns(mainView, popupMenu);
            AddGridViewPopupMenuBastFitAllColumn(mainView, popupMenu);
            CreateMainViewRefreahButton(popupMenu);

            popupMenu.ResumeLayout();
            popupMenu.Show(mainView, pt);
        }
        #endregion
        /// <summary>
        /// Adds one checkable item per grid column, in column order, under a single submenu. tc and
        /// miColumnShow are declared inside the loop, so each click handler toggles its own column.
        /// A click flips the check mark, copies it to the column's Visible and saves the grid
        /// layout.
        /// </summary>
        public void AddGridViewPopupMenuShowColumns(TBControls.TableControl.TableControl gv, ContextMenuStrip popupMenu)
        {
            var items = ControlHelper.CreateSubMenuItem("显示列");
            for (int i = 0; i < gv.Columns.Count; i++)
            {
                var tc = gv.Columns[i];

                ToolStripMenuItem miColumnShow = new ToolStripMenuItem(tc.ColumnText);
                miColumnShow.Click += (o, e) =>
                {
                    miColumnShow.Checked = !miColumnShow.Checked;
                    tc.Visible = miColumnShow.Checked;
                    SaveGridControlLayout();
                };
                // The initial check mark mirrors the column's visibility at the time the menu is
                // built.
                miColumnShow.Checked = tc.Visible;
                miColumnShow.Tag = tc;
                items.DropDownItems.Add(miColumnShow);
            }
            popupMenu.Items.Add(items);
        }
        public void AddGridViewPopupMenuBastFitAllColumn(TBControls.TableControl.TableControl gv, ContextMenuStrip popupMenu)
        {
            ToolStripMenuItem miBestFit = new ToolStripMenuItem("调整所有列宽    Alt + A");
            // The "Alt + A" in the text is only a label; no shortcut key is registered on this
            // item.
            miBestFit.ShortcutKeys = Keys.None;
            miBestFit.Click += (o, e) =>
            {
                BestFitColumnsAndSaveLayout();
            };

            // The loop runs with i from 0 to 5 inclusive and gives six spacing choices: 0, 10, 20,
            // 30, 40 and 50.
            for (int i = 0; i <= 5; i++)
            {
                int width = i * 10;
                ToolStripMenuItem miColumnAddWidth = new ToolStripMenuItem(string.Format("列间距：{0}", width));
                miColumnAddWidth.Tag = width;
                // Only the choice equal to the stored BestFitAllColumnsAddWidth is checked. A
                // stored value such as 15 matches none of them, so no item is checked.
                miColumnAddWidth.Checked = width == SysGlobals.GlSysSettings.SysQuoteSettings.BestFitAllColumnsAddWidth;
                miColumnAddWidth.Click += (o, e) =>
                {
                    // The Tag holds the boxed int width; for example, 30 becomes a ushort 30 and
                    // is written to the global setting. The columns are then refitted so the new
                    // spacing takes effect at once.
                    SysGlobals.GlSysSettings.SysQuoteSettings.BestFitAllColumnsAddWidth = Convert.ToUInt16(miColumnAddWidth.Tag);
                    BestFitColumnsAndSaveLayout();
                };
                miBestFit.DropDownItems.Add(miColumnAddWidth);
            }
            popupMenu.Items.Add(miBestFit);
        }

        /// <summary>
        /// Clears and rebuilds the whole cell menu. When ViewModel is null it returns before
        /// clearing, so the menu keeps whatever items it already had.
        /// </summary>
        private void ResetContextMenu()
        {
            if (ViewModel == null)
                return;

            this.popupMenu.SuspendLayout();
            this.popupMenu.Items.Clear();

            // The order of these calls is the order of the groups in the menu: sort items,
            // mark-based sort, multi-K-line items and custom quote items come first.
            AddSortMenuItem();

            this.AddContextMenuOfSortByMark();

            InitContextMenuOfMultiKLine(true);

            LoadCustomQuoteMenuItem();

            #region 自定义行情页右键菜单
            {
                if (ViewModel.IsOptionQuote)//期权T型报价
                {
                    var contextMenu = ControlHelper.CreateMenuItem("添加到T型报价自定义");
                    contextMenu.Click += (o, e) =>
                    {
                        // The selected rows are read when the item is clicked, so only the CodeIDs
                        // selected at that moment are added.
                        CustomOptionQuoteHelper.AddCustomOptionQuote(GetSelectedRows().Select(it => it.TickEntity.CodeID).ToList());
                    };
                    this.popupMenu.Items.Add(contextMenu);
                }
                // The custom block entry is left out of index quote views.
                if (!ViewModel.IsIndexQuote)
                {

                    ToolStripMenuItem miCustomQuotes = ControlHelper.CreateMenuItem("自定义板块");
                    miCustomQuotes.Click += (o, e) =>
                    {
                        this.ViewModel.ShowCustomQuotesCmd.Execute(null);
                    };
                    this.popupMenu.Items.Add(miCustomQuotes);
                }
                
            }
            #endregion 自定义行情页

            if (viewModel.IsCustomQuote)
            {
                var exportItem = ControlHelper.CreateMenuItem("导出自定义板块");
                exportItem.Click += (o, e) =>
                {
                    ShowExportCustomQuotesDlg();
                };
                popupMenu.Items.Add(exportItem);
                var importItem = ControlHelper.CreateMenuItem("导入自定义板块");
                importItem.Click += (o, e) =>
                {
                    ShowImportCustomQuotesDlg();
                };
                popupMenu.Items.Add(importItem);
            }
            // The block display entry needs filtering to be allowed and a non-null Quotes; the
            // handler calls Quotes as it is at click time.
            if (!this.DisableFilterQuotesTypes && this.Quotes != null)
            {
                ToolStripMenuItem miShowQuoteType = ControlHelper.CreateMenuItem("板块显示");
                miShowQuoteType.Click += (s, arg) => this.Quotes.ShowQuotesType();
                this.popupMenu.Items.Add(miShowQuoteType);  //板块
            }

            ToolStripMenuItem miBlockAnalysis = ControlHelper.CreateMenuItem("板块分析", "Alt + B");
            miBlockAnalysis.Click += (o, e) =>
            {
                ShowQuoteBlocksAnalysis();
            };
            popupMenu.Items.Add(miBlockAnalysis);

            #region 策略报告
            popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());

            // A count of zero or less offers to start a strategy report, and a positive count
            // offers to cancel. Because the menu is rebuilt on each show, the choice follows the
            // count at the moment the menu opens.
            if (this.m_runningReportCount <= 0)
            {
                var reportMenu = ControlHelper.CreateMenuItem("策略报告");
                reportMenu.Click += (o, e) =>
                {
                    ReportCratorExec();
                };
                this.popupMenu.Items.Add(reportMenu);
            }
            else
            {
                var reportCancelMenu = ControlHelper.CreateMenuItem("取消策略报告");
                reportCancelMenu.Click += (o, e) =>
                {
                    StopReportCratorExec();
                };
                this.popupMenu.Items.Add(reportCancelMenu);
            }

            #endregion


            // The base-data submenu appears only for custom quotes that are not custom index
            // quotes.
            if (ViewModel.IsCustomQuote && !ViewModel.IsCustomIndexQuote)
            {
                var menu = ControlHelper.CreateMenuItem("基础数据");
                var menuErr = ControlHelper.CreateMenuItem("生成基础数据");
                menuErr.Click += (s, arg) => GenerateBaseData();

                menu.DropDownItems.Add(menuErr);

                // The status text is computed once while the menu is built, so the label in
                // brackets shows the state at open time.
                var status = GetCurBaseDataStatus();
                var menuQryTimer = ControlHelper.CreateMenuItem("定时读基础数据(" + status + ")");
                menuQryTimer.Click += (s, arg) => this.ConfigBaseData();

                menu.DropDownItems.Add(menuQryTimer);

                popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());
                popupMenu.Items.Add(menu);
            }

            // The custom quote menu entries are inserted before the mark submenu.
            LoadCustomQuoteMenu();
            ToolStripMenuItem miMarkSetting = ControlHelper.CreateMenuItem("标记");
            ToolStripMenuItem miMarkSettingShowMarkWin = ControlHelper.CreateMenuItem("设置", "Alt + M");
            miMarkSettingShowMarkWin.Click += (o, e) =>
            {
                this.ShowQuotesMarks();
            };
            miMarkSetting.DropDownItems.Add(miMarkSettingShowMarkWin);
            ToolStripMenuItem miMarkSettingClearMarks = ControlHelper.CreateMenuItem("清除");
            miMarkSettingClearMarks.Click += (o, e) =>
            {
                this.ShowQuotesMarksClear();
            };
            miMarkSetting.DropDownItems.Add(miMarkSettingClearMarks);
            popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());
            popupMenu.Items.Add(miMarkSetting);

            // The pattern-run entry is added only when LoadCustomPatternMenuItem returns false.
            if (!LoadCustomPatternMenuItem())
            {
                var menu = ControlHelper.CreateMenuItem("模式运行");
                menu.Click += (s, e) =>
                {
                    this.ViewModel.ShowModePlaceOrderCmd.Execute(null);
                };
                ControlHelper.CreateSeparatorItem();
                this.popupMenu.Items.Add(menu);
            }

            if (AppHelper.IsTBSmart)
            {
                #region 批量下单
                {
                    var menuBatchOrder = ControlHelper.CreateMenuItem("批量下单");
                    menuBatchOrder.Click += (s, e) =>
                    {
                        this.ViewModel.AddToBatchOrderCmd.Execute(null);
                    };
                    this.popupMenu.Items.Add(menuBatchOrder);
                }
                #endregion
            }
            #region 分析功能菜单
            {
                // The analysis submenu is always added last and holds the position, K-line,
                // time-sharing and position calculator commands.
                var miAnalysis = ControlHelper.CreateMenuItem("分析");
                {
                    ToolStripMenuItem miCzWindow = ControlHelper.CreateMenuItem("显示持仓");
                    miCzWindow.Click += (s, e) =>
                    {
                        this.ViewModel.QueryPositionCmd.Execute(null);
                    };
                    miAnalysis.DropDownItems.Add(miCzWindow);
                }
                //显示K线
                {
                    var miKlineWindow = ControlHelper.CreateMenuItem("显示K线");
                    miKlineWindow.Click += (s, e) =>
                    {
                        this.ViewModel.KlineWindowCmd.Execute(null);
                    };
                    miAnalysis.DropDownItems.Add(miKlineWindow);
                }
                //显示分时
                {
                    var miTimeSharingWindow = ControlHelper.CreateMenuItem("显示分时");
                    miTimeSharingWindow.Click += (s, e) =>
                    {
                        this.ViewModel.TimeSharingWindowCmd.Execute(null);
                    };
                    miAnalysis.DropDownItems.Add(miTimeSharingWindow);
                }

                // 头寸计算
                var miPositionCalc = ControlHelper.CreateMenuItem("头寸计算");
                miPositionCalc.Click += (s, e) =>
                {
                    this.ViewModel.ShowPositionCalculatorCmd.Execute(null);
                };
                miAnalysis.DropDownItems.Add(miPositionCalc);

                popupMenu.Items.Add(miAnalysis);
            }
            #endregion

            popupMenu.ResumeLayout();

            // A local function that adds the save, restore, original and refresh sort entries to
            // popupMenu, reading ViewModel when each item is clicked.
            void AddSortMenuItem()
            {
                #region 保存为默认排序

                ToolStripMenuItem miSaveDefSort = ControlHelper.CreateMenuItem("保存为默认排序");
                miSaveDefSort.Click += (o, e) =>
                {
                    this.ViewModel.SaveDefSortClickCmd.Execute(null);
                };
                popupMenu.Items.Add(miSaveDefSort);

                #endregion

                #region 恢复默认排序

                ToolStripMenuItem miRestoreDefSort = ControlHelper.CreateMenuItem("恢复默认排序");
                miRestoreDefSort.Click += (o, e) =>
                {
                    this.ViewModel.RestoreDefSortClickCmd.Execute(null);
                };
                popupMenu.Items.Add(miRestoreDefSort);

                #endregion

                #region 恢复原始排序

                // The original-sort entry is left out when the quote type is CustomConfig.
                if (this.ViewModel.QuotesType.Type != EQuotesType.CustomConfig)
                {
                    ToolStripMenuItem miSaveOriginSort = ControlHelper.CreateMenuItem("恢复原始排序");
                    miSaveOriginSort.Click += (o, e) =>
                    {
                        this.RestoreOriginalSort();
                    };
                    popupMenu.Items.Add(miSaveOriginSort);
                }

                #endregion

                #region 刷新排序

                ToolStripMenuItem miRefreshSort = ControlHelper.CreateMenuItem("刷新排序");
                miRefreshSort.Click += (o, e) =>
                {
                    // isSorting is set to true before the refresh command runs, so it is already
                    // set while the sort refresh executes.
                    this.isSorting = true;
                    this.ViewModel.RefreshSortCmd.Execute(null);
                };
                popupMenu.Items.Add(miRefreshSort);

                #endregion
            }

            // Returns "已启用" only when reading base data is enabled globally and at least one
            // loaded status entry is non-null with Enable set. For example, when the setting is on
            // but the loaded list is null or every entry is disabled, the result is "未启用".
            string GetCurBaseDataStatus()
            {
                if (!SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData)
                    return "未启用";
                var datas = CommonHelper.LoadBaseDataStatus();
                if (datas != null && datas.Any(d => d != null && d.Enable))
                    return "已启用";
                return "未启用";
            }
        }

        /// <summary>
        /// Sets up the export dialog with the view model's ThirdQuotesType, then hands it to the
        /// IModuleService found through ServiceLocator, which shows it as a dialog.
        /// </summary>
        public void ShowExportCustomQuotesDlg()
        {
            var dlg = new ExportCustQuote();
            dlg.Init(this.ViewModel.ThirdQuotesType);
            var vm = dlg.ViewModel;
            // The dialog's own size is passed in the options together with the title.
            FormOptions options = new FormOptions("导出自定义板块", dlg.Size, true, null);
            ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(dlg, options);
        }

    }
}
