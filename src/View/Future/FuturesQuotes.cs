/*
 * Backs a DevExpress grid user control that shows domestic futures and options quotes. This part
 * finds the owning quotes group, sets the toolbar's visibility and rebuilds the right-click menu
 * each time it opens. ShowContextMenu calls ResetContextMenu, which clears popupMenu and adds
 * items in a fixed order, and PopupMenu_CloseUp clears it again when it closes. Which items appear
 * depends on the view-model flags (option, index, custom and custom-index quote),
 * AppHelper.IsTBSmart, and whether any custom quote groups or pattern items exist. Most item
 * clicks run a ViewModel command; the rest call methods of this control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model.Future;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel.Future;
using TBControls.Common;
using TBControls.DevControl;
using TBControls.DevControl.Grid;
using TBNativeProxy;
using BriviVik.Base.Entities;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Model;
using BriviVik.Common.Quote;
using BriviVik.Entities.System;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.TradeUnit;
using BriviVik.Modules.Interfaces;
using BriviVik.Modules.Interfaces.Entities;
using BriviVik.Modules.Interfaces.Entities.TradeUnit;
using BriviVik.Modules.Interfaces.TradeUnit;
using BriviVik.Modules.Interfaces.TradeUnit.ComponentEntity;
using BriviVik.Modules.Model;
using BriviVik.Modules.Smart.Common;
using BriviVik.Modules.Smart.Service;
using BriviVik.Modules.TradeUnit.Common;
using BriviVik.Resource.Resx;
using BriviVik.Services;
using BriviVik.Util;
using TBPlus.Modules.Entities.StrategyCreator;
using TBPlus.Modules.Interfaces.StrategyCreator;
using TBPlus.Modules.Interfaces.TradeUnit;
using DevExpress.XtraPrinting.Native;
using tbnative;
using BriviVik.Base.Modules;
using BriviVik.Common.Extend;
using TBPlus.Modules.EntitiesEx.MarkSymbol;
using Cursors = System.Windows.Forms.Cursors;
using Keys = System.Windows.Forms.Keys;
using Message = System.Windows.Forms.Message;
using Microsoft.Practices.ServiceLocation;
using BriviVik.Common.CustomQuote;
using TBPlus.Modules.Services.MarkSymbols;
using DalnoTia.Modules.Quote.Common;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    ///     国内期货期权行情
    /// </summary>
    public partial class FuturesQuotes : BaseUserControl, IFuturesQuotesView
    {
        /// <summary>
        ///     行情分组
        /// </summary>
        Quotes quotes;

        /// <summary>
        ///     获取所属行情分组
        /// </summary>
        public Quotes Quotes
        {
            // Resolution order is the value given to SetQuotes, then OutermostBaseUC as Quotes,
            // then the Quotes of an outermost QuotesGroup. A found value is cached in the field. A
            // null result is not cached, so the lookup runs again on every read until an owner is
            // found.
            get { return quotes ?? (quotes = OutermostBaseUC as Quotes) ?? (quotes = (OutermostBaseUC as QuotesGroup)?.Quotes); }
        }

        /// <summary>
        /// 设置所属的行情分组
        /// </summary>
        public void SetQuotes(Quotes quotes)
        {
            // Once set to non-null, this value wins over the OutermostBaseUC lookup in the Quotes
            // getter. Passing null makes the getter look the owner up again.
            this.quotes = quotes;
        }

        /// <summary>
        ///     获取所属模块组
        /// </summary>
        public QuotesGroup QuotesGroup
        {
            // Unlike Quotes, this is not cached and is evaluated on every read.
            get { return OutermostBaseUC as QuotesGroup; }
        }

        public bool ShowRightToolBar
        {
            get { return barRight.Visible; }
            set { barRight.Visible = value; }
        }

        public bool ShowExpandLeftButton
        {
            // Reads true only when the button's visibility is Always; any other visibility value
            // reads false.
            get { return barBtnExLeft.Visibility == BarItemVisibility.Always; }
            set
            {
                // Showing the button also forces the right toolbar visible. Hiding it leaves the
                // toolbar's visibility as it was.
                if (value) ShowRightToolBar = value;
                barBtnExLeft.Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
        }

        FuturesQuotesViewModel viewModel;
        public bool InGroupModule;
        private QuoteThirdBlocks quoteThirdBlocks;
        Popup categoryItemsPopup;
        bool ignoreSaveLayout;

        bool isSubscribe;
        bool isRefreshData;
        bool isTopRowChanged;
        int fitColumnsTimes;
        bool isPressKey;
        bool isSorting;
        IList<TickDeepLevelModel> dataSource;
        DepthMarketDataHelper depthMarketDataHelper;
        double lastTime;
        int autoSortTimes = 0;
        int threeTimes;
        Timer timerTypeItem;
        bool isMoveLeft;

        List<NativeCodeID> visibleCodeList;
        List<NativeCodeID> othersCodeList;
        private QuoteMarkSymbolInfo markSymbolInfo;
        private IModuleService moduleService_;

        private void InitToolBarOnLoad()
        {
            // Order matters: without a Document, the icon and right toolbar are hidden first. The
            // Quotes check below can then turn the toolbar back on, so an owned control with no
            // Document shows the toolbar but not the icon.
            if (Document == null)
            {
                barIcon.Visibility = BarItemVisibility.Never;
                ShowRightToolBar = false;
            }
            if (Quotes != null)
            {
                ShowRightToolBar = true;
            }
            SetBarButtonMax();
            barBtnExLeft.ImageOptions.Image = Resources.RSpread;
        }

        private void SetBarButtonMax()
        {
            // Hint and image are read from IsMaximize at call time, so this has to be called again
            // whenever the maximize state changes, or the button shows a stale state.
            barButtonMax.Hint = IsMaximize ? "还原" : "最大化";
            barButtonMax.ImageOptions.Image = IsMaximize ? Resources.restore_b_16 : Resources.maximize_b_16;
        }

        private void ShowContextMenu(Point pt)
        {
            // The menu is rebuilt right before every showing, so its items follow the current
            // selection and view-model flags rather than those from an earlier opening.
            ResetContextMenu();
            popupMenu.ShowPopup(pt);
        }

        private void PopupMenu_CloseUp(object sender, EventArgs e)
        {
            // Items are dropped when the menu closes, so nothing built for one opening carries
            // over to the next.
            popupMenu.ClearPopupMenuItem();
        }

        private void ResetContextMenu()
        {
            // With no view model, no items are added and the popup shows whatever popupMenu still
            // holds, normally nothing after a close-up.
            if (ViewModel == null)
            {
                return;
            }
            // The clear comes first because each item below is created anew. Without it, a
            // repeated opening would show duplicates.
            popupMenu.ClearPopupMenuItem();

            AddSortMenuItem();

            AddContextMenuOfSortByMark();

            InitContextMenuOfMultiKLine(true);

            //自定义行情菜单
            LoadCustomQuoteMenuItem();

            if (ViewModel.IsOptionQuote)
            {
                // The selected rows are read when the item is clicked, not when the menu is built,
                // so the selection at click time is what gets added.
                var barItemAddToTMarketCustom = DevWfHelper.CreateBarButtonMenuItem("添加到T型报价自定义");
                barItemAddToTMarketCustom.ItemClick += (o, e) =>
                {
                    CustomOptionQuoteHelper.AddCustomOptionQuote(GetSelectedRows().Select(it => it.TickEntity.CodeID).ToList());
                };
                popupMenu.ItemLinks.Add(barItemAddToTMarketCustom);
            }


            // Index quote views get no custom-block item.
            if (!ViewModel.IsIndexQuote)
            {
            var barItemCustomQuotes = DevWfHelper.CreateBarButtonMenuItem("自定义板块");
            barItemCustomQuotes.ItemClick += (o, e) => { ViewModel.ShowCustomQuotesCmd.Execute(null); };
            popupMenu.ItemLinks.Add(barItemCustomQuotes);
            }
            //过滤板块
            if (!DisableFilterQuotesTypes && Quotes != null)
            {
                var barItemFilterQuotesTypes = DevWfHelper.CreateBarButtonMenuItem("板块显示");
                barItemFilterQuotesTypes.ItemClick += (o, e) => { ShowQuotesType(); };
                popupMenu.ItemLinks.Add(barItemFilterQuotesTypes);
            }
            //板块分析
            var barBtnQuotesBlocksAnalysis = DevWfHelper.CreateBarButtonMenuItem("板块分析", "Alt + B");
            barBtnQuotesBlocksAnalysis.ItemClick += (o, e) => { ShowQuoteBlocksAnalysis(); };
            popupMenu.ItemLinks.Add(barBtnQuotesBlocksAnalysis);

            // The base-data submenu only appears for a custom quote view that is not a custom
            // index quote.
            if (ViewModel.IsCustomQuote && !ViewModel.IsCustomIndexQuote)
            {
                #region 基础数据

                //基础数据
                var bottomMenuItem = DevWfHelper.CreateBarSubMenuItem("基础数据");
                // The second argument starts a new group, so a separator is drawn above this
                // submenu in the menu.
                popupMenu.ItemLinks.Add(bottomMenuItem, true);

                //重新生成基础数据
                var barBtnCreateBaseData = DevWfHelper.CreateBarButtonMenuItem("生成基础数据");
                barBtnCreateBaseData.ItemClick += (o, e) => { GenerateBaseData(); };
                bottomMenuItem.ItemLinks.Add(barBtnCreateBaseData);

                //定时读基础数据
                string showStatus = GetCurBaseDataStatus();
                // The status text is fixed when the menu is built. A change made through
                // ConfigBaseData appears only on the next opening.
                var barBtnTimeBaseData = DevWfHelper.CreateBarButtonMenuItem("定时读基础数据(" + showStatus + ")");
                barBtnTimeBaseData.ItemClick += (o, e) => { ConfigBaseData(); };
                bottomMenuItem.ItemLinks.Add(barBtnTimeBaseData);
                #endregion
            }


            //自定义行情菜单
            LoadCustomQuoteMenu();

            #region 标记 启动模式 添加成批量下单

            //标记
            var barBtnChooseMacd = DevWfHelper.CreateBarButtonMenuItem("标记", "Alt + M");
            barBtnChooseMacd.ItemClick += (o, e) => { ShowQuotesMarks(); };
            popupMenu.ItemLinks.Add(barBtnChooseMacd);

            // LoadCustomPatternMenuItem returns false with no view model, no selected code, or no
            // pattern items. Only then is the plain item added, and it runs the command with null
            // instead of a specific pattern.
            if (!LoadCustomPatternMenuItem())
            {
                // 模式运行
                var barBtnModeRun = DevWfHelper.CreateBarButtonMenuItem("模式运行");
                barBtnModeRun.ItemClick += (o, e) => ViewModel.ShowModePlaceOrderCmd.Execute(null);
                popupMenu.ItemLinks.Add(barBtnModeRun, true);
            }

            // Batch ordering is only offered when AppHelper.IsTBSmart is set.
            if (AppHelper.IsTBSmart)
            {
                //批量下单
                var barBtnBatchOrder = DevWfHelper.CreateBarButtonMenuItem("批量下单");
                barBtnBatchOrder.ItemClick += (o, e) => { ViewModel.AddToBatchOrderCmd.Execute(null); };
                popupMenu.ItemLinks.Add(barBtnBatchOrder);
            }
            #endregion

            #region 分析菜单
            var subItemAnalysis = DevWfHelper.CreateBarSubMenuItem("分析");
            popupMenu.ItemLinks.Add(subItemAnalysis);
            //持仓
            var barItemHoldings = DevWfHelper.CreateBarButtonMenuItem("显示持仓");
            barItemHoldings.ItemClick += (o, e) => { ViewModel.QueryPositionCmd.Execute(null); };
            subItemAnalysis.ItemLinks.Add(barItemHoldings);

            //K线
            var barItemK = DevWfHelper.CreateBarButtonMenuItem("显示K线");
            barItemK.ItemClick += (o, e) => { ViewModel.KlineWindowCmd.Execute(null); };
            subItemAnalysis.ItemLinks.Add(barItemK);

            //分时
            var barItemTimeSharing = DevWfHelper.CreateBarButtonMenuItem("显示分时");
            barItemTimeSharing.ItemClick += (o, e) => { ViewModel.TimeSharingWindowCmd.Execute(null); };
            subItemAnalysis.ItemLinks.Add(barItemTimeSharing);

            //头寸计算
            var barItemPosition = DevWfHelper.CreateBarButtonMenuItem("头寸计算");
            barItemPosition.ItemClick += (o, e) => { ViewModel.ShowPositionCalculatorCmd.Execute(null); };
            subItemAnalysis.ItemLinks.Add(barItemPosition);
            #endregion




            // Local function used only by ResetContextMenu. It adds the save-default,
            // restore-default and refresh sort items, plus restore-original for every quote type
            // except ChinaFuturesOption.
            void AddSortMenuItem()
            {
                //保存排序
                var barButtonItem1 = DevWfHelper.CreateBarButtonMenuItem("保存为默认排序");
                barButtonItem1.ItemClick += (o, e) => { ViewModel.SaveDefSortClickCmd.Execute(null); };
                popupMenu.ItemLinks.Add(barButtonItem1);

                var barButtonItem2 = DevWfHelper.CreateBarButtonMenuItem("恢复默认排序");
                barButtonItem2.ItemClick += (o, e) => { ViewModel.RestoreDefSortClickCmd.Execute(null); };
                popupMenu.ItemLinks.Add(barButtonItem2);

                //恢复原始排序
                if (ViewModel.QuotesType.Type != EQuotesType.ChinaFuturesOption)
                {
                    var barButtonItem3 = DevWfHelper.CreateBarButtonMenuItem("恢复原始排序");
                    barButtonItem3.ItemClick += (o, e) => { RestoreOriginalSort(); };
                    popupMenu.ItemLinks.Add(barButtonItem3);
                }

                var barRefreshSort = DevWfHelper.CreateBarButtonMenuItem("刷新排序");
                barRefreshSort.ItemClick += (o, e) => { ViewModel.RefreshSortCmd.Execute(null); };
                popupMenu.ItemLinks.Add(barRefreshSort);
            }
            // Returns the enabled label only when reading base data is on in the system settings
            // and the loaded status list has at least one entry that passes
            // IsBaseDataStatusEnabled. A null or empty list, or the setting being off, gives the
            // disabled label.
            string GetCurBaseDataStatus()
            {
                if (SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData)
                {
                    var list = CommonHelper.LoadBaseDataStatus();
                    if (list != null && list.Any(IsBaseDataStatusEnabled))
                    {
                        return "已启用";
                    }
                }
                return "未启用";
            }
        }

        /// <summary>
        ///     添加自定义行情菜单
        /// </summary>
        private void LoadCustomQuoteMenu()
        {
            // The lambda is built and then invoked once immediately, below. It adds the one-click
            // arrange submenu only for custom quote views that are not index quotes.
            Action AddOneClickArrangeMenuItem = () =>
            {
                if (ViewModel.IsCustomQuote && !ViewModel.IsIndexQuote)
                {
                    var subItemArrangeRule = DevWfHelper.CreateBarSubMenuItem("期货一键整理");
                    popupMenu.ItemLinks.Add(subItemArrangeRule, true);

                    var barItemCN = DevWfHelper.CreateBarButtonMenuItem("国内期货");
                    subItemArrangeRule.ItemLinks.Add(barItemCN);
                    barItemCN.ItemClick += (o, e) =>
                    {
                        // CheckCustomGroup(true) runs before each arrange so the view model sorts
                        // the right group. Domestic and foreign futures differ only in the
                        // NativeCategory passed.
                        CheckCustomGroup(true);
                        ViewModel.OneClickArrange(NativeCategory.Spfc);
                    };

                    barItemCN = DevWfHelper.CreateBarButtonMenuItem("外盘期货");
                    subItemArrangeRule.ItemLinks.Add(barItemCN);
                    barItemCN.ItemClick += (o, e) =>
                    {
                        CheckCustomGroup(true);
                        ViewModel.OneClickArrange(NativeCategory.Foreign);
                    };

                    var bciArrange000 = DevWfHelper.CreateBarEditMenuItem("指数", ViewModel.IsAdd000);
                    bciArrange000.ItemClick += (o, e) =>
                    {
                        // Each toggle flips its view-model flag and copies it back into the check
                        // item's EditValue, keeping the check mark in step with the flag. For
                        // example, IsAdd000 false becomes true and the item then shows as checked.
                        ViewModel.IsAdd000 = !ViewModel.IsAdd000;
                        bciArrange000.EditValue = ViewModel.IsAdd000;
                    };
                    subItemArrangeRule.ItemLinks.Add(bciArrange000, true);

                    var bciArrange888 = DevWfHelper.CreateBarEditMenuItem("连续", ViewModel.IsAdd888);
                    bciArrange888.ItemClick += (o, e) =>
                    {
                        ViewModel.IsAdd888 = !ViewModel.IsAdd888;
                        bciArrange888.EditValue = ViewModel.IsAdd888;
                    };
                    subItemArrangeRule.ItemLinks.Add(bciArrange888);

                    var bciArrangeMain = DevWfHelper.CreateBarEditMenuItem("主力",ViewModel.IsAddMain);
                    bciArrangeMain.ItemClick += (o, e) =>
                    {
                        ViewModel.IsAddMain = !ViewModel.IsAddMain;
                        bciArrangeMain.EditValue = ViewModel.IsAddMain;
                    };
                    subItemArrangeRule.ItemLinks.Add(bciArrangeMain);

                    var bciArrangeMain1 = DevWfHelper.CreateBarEditMenuItem("次主力",ViewModel.IsAddMain1);
                    bciArrangeMain1.ItemClick += (o, e) =>
                    {
                        ViewModel.IsAddMain1 = !ViewModel.IsAddMain1;
                        bciArrangeMain1.EditValue = ViewModel.IsAddMain1;
                    };
                    subItemArrangeRule.ItemLinks.Add(bciArrangeMain1);
                }
            };

            AddOneClickArrangeMenuItem();

            //删除
            if (ViewModel.IsCustomQuote)
            {
                var barBtnDelete = DevWfHelper.CreateBarButtonMenuItem("删除");
                barBtnDelete.ItemClick += (o, e) => { ViewModel.MenuItemDeleteCmd.Execute(null); };
                popupMenu.ItemLinks.Add(barBtnDelete);
            }
        }

        /// <summary>
        ///     加载添加到自定义行情的菜单
        /// </summary>
        private bool LoadCustomQuoteMenuItem()
        {
            if (ViewModel == null)
            {
                return false;
            }
            // For a custom quote view, the current view's CustomQuotesID is passed to
            // GetMenuCustomQuoteGroupList; for any other view an empty list is passed.
            var groupIds = new List<string>();
            if (ViewModel.IsCustomQuote)
            {
                groupIds = new List<string> { ViewModel.QuotesType.CustomQuotesID };
            }
            var customQuoteGroupList = CommonHelper.GetMenuCustomQuoteGroupList(groupIds);
            // When no group comes back, no submenu is added and false is returned.
            if (customQuoteGroupList.Count <= 0)
            {
                return false;
            }
            //添加到自定义行情菜单项
            var barBtnAddQuotesGroup = DevWfHelper.CreateBarSubMenuItem("添加到自定义行情");
            popupMenu.ItemLinks.Add(barBtnAddQuotesGroup, true);
            foreach (var customQuoteGroup in customQuoteGroupList)
            {
                var groupMenu = DevWfHelper.CreateBarSubMenuItem(customQuoteGroup.Name);
                foreach (var customQuote in customQuoteGroup.CustomQuoteItems)
                {
                    var barBtnItem = DevWfHelper.CreateBarButtonMenuItem(customQuote.Title);
                    // Each loop pass captures its own customQuote, so every item runs
                    // MenuAddCQClickCmd with the ID of the entry it was built from.
                    barBtnItem.ItemClick += (o, e) => { ViewModel.MenuAddCQClickCmd.Execute(customQuote.ID); };
                    groupMenu.ItemLinks.Add(barBtnItem);
                    // Within this method, each leaf item is also added to the popup's bar manager
                    // item collection, on top of being linked into its group submenu.
                    popupMenu.Manager.Items.Add(barBtnItem);
                }
                barBtnAddQuotesGroup.ItemLinks.Add(groupMenu);
            }
            return true;
        }

        /// <summary>
        /// 加载模式菜单
        /// </summary>
        private bool LoadCustomPatternMenuItem()
        {
            if (ViewModel == null)
            {
                return false;
            }
            // Pattern running needs at least one selected code. With none, false sends the caller
            // to its fallback item.
            if (ViewModel.GetSelectCodeIDs().Count < 1)
                return false;

            // Pattern items come from the IPatternCreatorService resolved through the service
            // locator. With an empty result, false is returned and no submenu is added.
            var customPatternItems = ServiceLocator.Current.GetInstance<IPatternCreatorService>().GetPatternItems(false, true, NativeRuleVisualType.RuleFirst, false, true, true, true);
            if (customPatternItems.Count < 1)
            {
                return false;
            }

            //模式运行菜单项
            var barBtnAddQuotesGroup = DevWfHelper.CreateBarSubMenuItem("模式运行");
            popupMenu.ItemLinks.Add(barBtnAddQuotesGroup, true);
            foreach (var patternItem in customPatternItems)
            {
                // The strategy name is the caption and the strategy description is passed as the
                // item's third argument.
                var barBtnItem = DevWfHelper.CreateBarButtonMenuItem(patternItem.StrategyName, null, patternItem.StrategyDesc);
                barBtnItem.ItemClick += (o, e) =>
                {
                    // The chosen pattern item is passed to the command, whereas the fallback item
                    // in ResetContextMenu passes null.
                    ViewModel.ShowModePlaceOrderCmd.Execute(patternItem);
                }; barBtnAddQuotesGroup.ItemLinks.Add(barBtnItem);
            }
            return true;
        }
    }
}
