/*
 * Hosts a QuotesUC quote board and drives its two rows of category tabs from a list of QuotesType
 * entries. On first load it checks privilege. It then takes the entries from a selection dialog,
 * from workspace XML, or from the field's current list. InitQuotesTypes narrows them to
 * first-level types, drops markets the login lacks, may sort them, and fills the upper TabStrip.
 * Picking an upper tab fills the lower strip with filtered children, and picking a lower tab
 * switches the board. The chosen entries, groups, selected type and code are serialized into
 * ModuleItemInfo.SettingsXml and read back through the IWorkspacePart members, where
 * WorkspaceIsLoaded lets a load run only once until a custom-quote message clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;
using tbnative;
using TBAssit.Common;
using TBControls;
using TBLog;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Model;
using BriviVik.Services.Authen;
using BriviVik.Services.Model;
using TBPlus.Interfaces;
using TBPlus.Modules.Interfaces;
using TBPlus.TradeCommon;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBUtils.Common;
using TBUtils.Common.TBChart;
using TBUtils.Security;

namespace DalnoTia.Modules.Quote.View.Group
{
    /// <summary>
    /// 新行情报价组合控件
    /// </summary>
    public partial class Quotes : BaseUserControl, IWorkspacePart
    {
        /// <summary>
        /// Set on the first OnLoad and never cleared, so the loading body runs at most once per
        /// instance, even when the privilege check fails.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Last setting read from or written to workspace XML; InitTabStrip reads its
        /// SelectedQuotesType to choose the tab to select, so it must be assigned before tabs are
        /// built.
        /// </summary>
        private QuotesSetting quotesSetting = null;

        /// <summary>
        /// The entries the view is limited to, or all level-2 types when filtering is off or the
        /// given list was empty; set by GetSourceQuotesTypes, used by Filter and written into the
        /// saved setting.
        /// </summary>
        private List<QuotesType> quotesTypeList = null;
        private QuotesUC quotesUC;
        public QuotesUC QuotesUC => quotesUC;

        public System.Action<bool> MaximizeAction;

        /// <summary>
        /// Null until the first InitTabStrip call asks quotesUC to build the strips.
        /// </summary>
        public TabStrip TabStripL1 => quotesUC?.TabStripL1;

        public TabStrip TabStripL2 => quotesUC?.TabStripL2;

        /// <summary>
        /// 禁用板块过滤
        /// 其他模块会单独打开行情模块，禁用
        /// </summary>
        public bool DisableFilterQuotesTypes { get; set; }

        /// <summary>
        /// 显示箭头收缩按钮
        /// </summary>
        public bool ShowExpandLeftButton { get; set; }

        /// <summary>
        /// Assigned after the parameterless constructor has run; that is enough because it is read
        /// only in LoadQuotesBlocks during OnLoad.
        /// </summary>
        private bool isShowQuotesType;
        /// <summary>
        /// Creates and adds the board; its IndexCalcService and filter flag are set later, in
        /// OnLoad.
        /// </summary>
        private void InitQuotesUC()
        {
            quotesUC = new QuotesUC();
            quotesUC.SetQuotes(this);
            this.Controls.Add(quotesUC);
        }

        public Quotes()
        {
            InitializeComponent();

            Init();

            InitQuotesUC();
        }

        public Quotes(bool isShowQuotesType)
            : this()
        {
            this.isShowQuotesType = isShowQuotesType;            
        }




        /// <summary>
        /// Cleanup reverses both registrations made here, the QuoteUCHelper entry and the messenger
        /// subscription.
        /// </summary>
        private void Init()
        {
            //启用主题更换通知功能
            this.UseThemeChanged = true;

            //记录打开的行情模块信息
            QuoteUCHelper.AddOpenedQuotes(this);

            ModuleItemInfo = ModuleItemConstant.Quotes;

            // The handler reposts its work through TryBeginInvoke before touching controls.
            Messenger.Default.Register<CustomQuoteItem>(this, TBUtils.Common.MessageIDs.RefreshCustomQuote, RefreshCustomQuote);
        }

        public override void OnActived(EventArgs e)
        {
            quotesUC?.OnActived(e);
        }

        public override void Cleanup()
        {
            Messenger.Default.Unregister<CustomQuoteItem>(this, TBUtils.Common.MessageIDs.RefreshCustomQuote);
            QuoteUCHelper.RemoveClosedQuotes(this);  //移出打开的模块信息
            quotesUC?.Cleanup();
            base.Cleanup();
        }

        protected override void OnLoad(EventArgs e)
        {
            // This local function shadows the private InitQuotesUC, so the call below only
            // configures the existing board and does not create a second QuotesUC.
            void InitQuotesUC()
            {
                quotesUC.IndexCalcService = new IndexCalcService(WorkspaceName, TBPlus.Services.QuoteStrategyDataService.Instance);
                quotesUC.DisableFilterQuotesTypes = DisableFilterQuotesTypes;
            }

            base.OnLoad(e);

            if (isLoaded)
            {
                return;
            }
            isLoaded = true;

            // A failed check leaves the tab strips unbuilt; since isLoaded is already true, the
            // load is not retried on a later OnLoad.
            if (!CheckPrivilege())
            {
                return;
            }

            InitQuotesUC();

            LoadQuotesBlocks();
        }

        /// <summary>
        /// 载入行情版块
        /// 1，指定显示板块选择时，弹出板块选择框
        /// 2，否则按工作区配置载入
        /// </summary>
        private void LoadQuotesBlocks()
        {
            // Every box starts checked here; if the user cancels, the dialog returns null and
            // InitQuotesTypes receives null.
            if (isShowQuotesType)
            {
                List<QuotesType> quotesTypeList = ShowQuotesTypesForm(true);
                InitQuotesTypes(quotesTypeList);

                //SettingsXml设置后，就固定了Title，所以下在要清空
                ModuleItemInfo.Parameters = null;
            }
            else
            {
                // A deserialization exception yields an empty QuotesSetting rather than null, so
                // malformed XML still goes through LoadWorkspaceSetting; the else branch only
                // covers a null result.
                quotesSetting = GetQuotesSetting(ModuleItemInfo.SettingsXml);
                if (quotesSetting != null)
                {
                    //从工作区载入
                    LoadWorkspaceSetting(quotesSetting);
                }
                else
                {
                    // Here the field holds whatever it had before, which is null on a first load.
                    InitQuotesTypes(this.quotesTypeList);
                }
            }
        }

        /// <summary>
        /// 选中的板块
        /// </summary>
        internal List<QuotesType> GetQuotesTypes() => quotesTypeList;

        /// <summary>
        /// GetSourceQuotesTypes replaces quotesTypeList before filtering, so later Filter and save
        /// calls see the new selection. Only first-level types are filtered and sorted here;
        /// second-level tabs are built later from the selected upper tab's children.
        /// </summary>
        internal void InitQuotesTypes(List<BriviVik.Modules.Model.QuotesType> quotesTypeList)
        {
            // 按权限过滤报价的板块
            void FilterByPrivilege(List<QuotesType> items)
            {
                // match returns true for an entry that must be removed; privilege.Value is tested
                // as a set of NativeMarketType flags.
                TBPlus.Services.Model.Authen.PrivilegeQryResult privilege = TBPlus.Services.Authen.AuthenService.Instance.QryUserPrivilege(NativePrivilegeType.QryQuotations);
                Predicate<QuotesType> match = null;
                switch (ImageConsts.BrokerInfo.Type)
                {
                    case TBPlus.Modules.Interfaces.BrokerType.Future:
                    case TBPlus.Modules.Interfaces.BrokerType.Options:
                        {
                            // Futures and options: an HK_FUTURES entry is removed only when the
                            // login has neither the CME nor the HK_FUTURES flag; any other entry
                            // with a market type is removed when its own flag is missing. Entries
                            // without a market type are kept.
                            match = x =>
                            {
                                NativeMarketType? nativeMarketType = x.GetNativeMarketType();
                                if (nativeMarketType != null
                                    && nativeMarketType == NativeMarketType.HK_FUTURES)
                                {
                                    return ! privilege.Value.HasFlag(NativeMarketType.CME)
                                        && ! privilege.Value.HasFlag(NativeMarketType.HK_FUTURES);
                                }
                                return nativeMarketType != null
                                    && !privilege.Value.HasFlag((NativeMarketType)nativeMarketType);
                            };
                            break;
                        }
                    case TBPlus.Modules.Interfaces.BrokerType.Spot:
                        {
                            // Spot: SH and SZ entries are always kept; other markets need their
                            // own flag.
                            match = x =>
                            {
                                NativeMarketType? nativeMarketType = x.GetNativeMarketType();
                                if (nativeMarketType != null
                                    && (nativeMarketType == NativeMarketType.SH
                                    || nativeMarketType == NativeMarketType.SZ))
                                {
                                    return false;
                                }
                                return nativeMarketType != null
                                    && !privilege.Value.HasFlag((NativeMarketType)nativeMarketType);
                            };
                            break;
                        }
                    case TBPlus.Modules.Interfaces.BrokerType.HQYS:
                        {
                            // HQYS: HK and HK_FUTURES entries are always kept; other markets need
                            // their own flag.
                            match = x =>
                            {
                                NativeMarketType? nativeMarketType = x.GetNativeMarketType();
                                if (nativeMarketType != null
                                    && (nativeMarketType == NativeMarketType.HK
                                    || nativeMarketType == NativeMarketType.HK_FUTURES))
                                {
                                    return false;
                                }
                                return nativeMarketType != null
                                    && !privilege.Value.HasFlag((NativeMarketType)nativeMarketType);
                            };
                            break;
                        }
                    default:
                        {
                            // Any other broker type keeps every entry.
                            match = x => { return false; };
                            break;
                        }
                }
                // Walks backwards so RemoveAt does not shift entries not yet visited.
                for (int index = items.Count - 1; index >= 0; --index)
                {
                    var item = items[index];
                    if (match(item))
                    {
                        TBUtils.Log.Logger.Info($"当前登录账户，没有`{item.Title}`板块的权限");
                        items.RemoveAt(index);
                    }
                }               
            }

            // 根据账号版本排序
            void SortByVersion(List<QuotesType> items)
            {
                // Sorting happens only for these broker settings; otherwise the source order
                // stays. The sort is ascending by GetVersion, e.g. a NORMAL entry without a market
                // (0), then HK (1), then SH (10). List.Sort is not stable, so entries with equal
                // versions may swap places.
                if (ImageConsts.BrokerInfo.IsSmartStk() || AppHelper.BrokerInfo.BrokerCommFuncDisabled())
                {
                    items.Sort((QuotesType x, QuotesType y) =>
                    {
                        return GetVersion(x) - GetVersion(y);
                    });
                }
            }

            //一级板块，子板块
            List<BriviVik.Modules.Model.QuotesType> firstQuotesTypes;

            // Besides returning the first-level types, this resets the quotesTypeList field.
            GetSourceQuotesTypes(quotesTypeList, out firstQuotesTypes);

            // 按权限过滤版块
            FilterByPrivilege(firstQuotesTypes);

            // 按版本排序
            SortByVersion(firstQuotesTypes);

            //初始化一级板块TabStrip           
            InitTabStrip(true, firstQuotesTypes);
        }

        /// <summary>
        /// isFirstLever picks the upper strip (true) or the lower one; both strips are created and
        /// themed on the first call.
        /// </summary>
        private void InitTabStrip(bool isFirstLever, List<BriviVik.Modules.Model.QuotesType> quotesTypes)
        {
            TabStrip tabStrip = null;
            if (quotesUC.TabStripL1 == null)
            {
                quotesUC.InitTabStrip();
                this.QuotesUC.SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.QuoteThemeType);
            }

            if (isFirstLever)
            {
                tabStrip = quotesUC.TabStripL1;
            }
            else
            {
                tabStrip = quotesUC.TabStripL2;
            }

            // count advances for every input, skipped ones included, and is clamped to the current
            // tab count before inserting. Tabs therefore keep input order, and later duplicate
            // titles are dropped. Example with titles A, B, A, C: A goes at 0 and B at 1. The
            // second A is skipped at count 2. C gets count 3, which is clamped to 2, so it is
            // inserted at 2. The clamp also lowers count for the next item. The TabItem itself
            // receives the unclamped count.
            int count = -1;
            tabStrip.TabItems.Clear();
            foreach (var quote in quotesTypes)
            {
                count++;
                if (tabStrip.TabItems.Exists(x => x.Text == quote.Title))
                {
                    continue;
                }

                var tabItem = new TabItem(count, quote.Title)
                {
                    Tag = quote
                };

                count = Math.Min(count, tabStrip.TabItems.Count);
                tabStrip.TabItems.Insert(count, tabItem);
            }


            bool isSelected = false;
            // A saved selection picks the tab whose type equals the selected type's parent or
            // grandparent (ParentID is itself a QuotesType). This lets one rule serve the upper
            // strip for a third-level selection and the lower strip for its parent. With no saved
            // selection or no match, the first tab is selected.
            if (quotesSetting?.SelectedQuotesType != null)
            {
                foreach (TabItem tabItem in tabStrip.TabItems)
                {
                    if (tabItem.Tag is QuotesType quotesType)
                    {
                        if (quotesType.Equals(quotesSetting.SelectedQuotesType.ParentID)
                            || quotesType.Equals(quotesSetting.SelectedQuotesType.ParentID?.ParentID))
                        {
                            tabStrip.SelectedTab = tabItem;
                            isSelected = true;
                            break;
                        }
                    }
                }
            }
            if (!isSelected)
            {
                tabStrip.SelectFirst();
            }
        }

        /// <summary>
        /// 获取来源板块
        /// 如果quotesTypes有数据就获取这些板块，否则拿所有有效的
        /// </summary>
        /// <param name="quotesTypes"></param>
        /// <param name="firstQuotesTypes"></param>
        private void GetSourceQuotesTypes(List<QuotesType> quotesTypes,
            out List<QuotesType> firstQuotesTypes)
        {
            //处理禁用过滤，或者quotesTypes为空
            if (DisableFilterQuotesTypes || quotesTypes?.Count == 0)
            {
                // Filtering off, or an empty list, shows every first-level type and makes
                // quotesTypeList all level-2 types. A null list makes the condition false and
                // takes the else branch.
                firstQuotesTypes = QuotesTypeHelper.GetAllFirstStepQuoteTypes();
                quotesTypeList = QuotesTypeHelper.GetAllLevel2QuotesTypes();
            }
            else
            {
                // Otherwise the first-level types are derived from the given list, which is stored
                // as it is.
                firstQuotesTypes = QuotesTypeHelper.GetQuotesFirstStepTypes(quotesTypes);
                quotesTypeList = quotesTypes;
            }
        }

        /// <summary>
        /// Snapshot then reload. GetWorkspaceSetting captures the current state into quotesSetting.
        /// Clearing WorkspaceIsLoaded lets LoadWorkspaceSetting run again. Setting
        /// SelectedQuotesType makes InitTabStrip select the custom type's parents.
        /// </summary>
        private void RefreshCustomQuote(CustomQuoteItem customQuoteItem)
        {
            this.TryBeginInvoke(() =>
            {
                GetWorkspaceSetting(this.WorkspaceName);
                WorkspaceIsLoaded = false;

                if (DisableFilterQuotesTypes)
                {
                    // With filtering off, custom types are added to the full list, passed by
                    // reference.
                    QuotesTypeHelper.AddCustomQuoteTypeList(ref quotesTypeList);
                }

                QuotesType customQuoteType = QuotesTypeHelper.GetCustomQuoteType(customQuoteItem?.ID);
                // If no custom type exists for the ID, the current state is simply reloaded.
                if (customQuoteType != null && quotesSetting != null)
                {
                    if (customQuoteItem.IsAddNew)
                    {
                        // Only a newly added custom quote is appended; an existing one is just
                        // selected.
                        quotesSetting.QuotesTypeList?.Add(customQuoteType);
                    }
                    quotesSetting.SelectedQuotesType = customQuoteType;
                }

                LoadWorkspaceSetting(quotesSetting);
            });
        }

        public void SelectQuotesType(QuotesType quotesType, NativeCodeID codeID)
        {
            quotesUC.SelectQuotesType(quotesType, codeID);
        }

        public void TabStripL1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Does nothing unless the selected upper tab carries a QuotesType.
            if (!(TabStripL1.SelectedTab?.Tag is QuotesType quotesType))
            {
                return;
            }

            List<QuotesType> quotesTypeItems = quotesType.GetChildQuotesTypes();
            // Filter trims the children in place before they become lower tabs.
            Filter(quotesTypeItems);

            InitTabStrip(false, quotesTypeItems);

            this.Refresh();
        }

        public void TabStripL2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(TabStripL2.SelectedTab?.Tag is QuotesType quotesType))
            {
                return;
            }

            // A lower tab hands its type straight to the board.
            quotesUC.SwitchQuotesType(quotesType);
        }

        /// <summary>
        /// Keeps an item when it equals a chosen entry or is the parent of one, so a parent stays
        /// visible if any of its children was chosen.
        /// </summary>
        private void Filter(List<QuotesType> items)
        {
            //未指定过滤的板块，或者禁用板块过滤，就不过滤
            if (DisableFilterQuotesTypes || quotesTypeList == null || quotesTypeList.Count == 0)
            {
                return;
            }

            //只保留指定的板块，无指定的板块删除
            for (int i = 0; i < items.Count; i++)
            {
                if (!quotesTypeList.Exists(x => items[i].Equals(x) || items[i].Equals(x.ParentID)))
                {
                    // i-- makes the loop revisit the index that RemoveAt just filled with the next
                    // item.
                    items.RemoveAt(i--);
                }
            }
        }

        //按版本排序，账号版本排在前面
        internal static int GetVersion(QuotesType q)
        {
            // Lower values sort first. An entry with no market type scores 0 when NORMAL and 10
            // otherwise. HK scores 1, and every other market, SH, SZ and HK_FUTURES included,
            // scores 10.
            NativeMarketType? nativeMarketType = q.GetNativeMarketType();
            if (nativeMarketType == null)
            {
                if (q.Type == EQuotesType.NORMAL)
                {
                    return 0;
                }

                return 10;
            }
            switch (nativeMarketType)
            {
                case NativeMarketType.HK:
                    return 1;
                case NativeMarketType.SH:
                case NativeMarketType.SZ:
                case NativeMarketType.HK_FUTURES:
                default:
                    {
                        return 10;
                    }
            }
        }

        //订阅可见行情
        public void SubscribeVisibleCodes()
        {
            quotesUC.SubscribeVisibleCodes();
        }

        //取消可见行情订阅
        public void UnSubscribeVisibleCodes()
        {
            quotesUC.UnSubscribeVisibleCodes();
        }

        /// <summary>
        /// 显示板块
        /// </summary>
        public void ShowQuotesType()
        {
            // Inside a page, the whole form's workspace is saved through the main form; otherwise
            // only this control's setting is written into ModuleItemInfo.
            void Save()
            {
                if (InPage)
                {
                    AppHelper.CMainForm.SaveWorkspace(this.Form, true);
                }
                else
                {
                    SaveWorkspaceSetting(WorkspaceName);
                }

            }

            List<QuotesType> newQuotesTypeList = ShowQuotesTypesForm();
            // A cancelled dialog returns null and leaves the current tabs and the saved setting
            // unchanged.
            if (newQuotesTypeList != null)
            {
                InitQuotesTypes(newQuotesTypeList);

                Save();
            }
        }

        /// <summary>
        /// isCheckAll pre-checks every type; otherwise the current quotesTypeList is pre-checked.
        /// Returns the checked types on OK and null on any other result.
        /// </summary>
        private List<QuotesType> ShowQuotesTypesForm(bool isCheckAll = false)
        {
            var userControl = new QuotesTypesView(false, true) { Text = "板块显示" };
            if (isCheckAll)
            {
                userControl.CheckAllQuotesType();
            }
            else
            {
                userControl.CheckQuotesType(quotesTypeList);
            }

            var options = new FormOptions(userControl.Text)
            {
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                ShowInTaskbar = false,
                Owner = this.Form,
                FormSize = userControl.Size,
                StartPosition = FormStartPosition.CenterScreen
            };
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(userControl, options) == DialogResult.OK)
            {
                return (userControl).CheckedQuotesTypes;
            }

            return null;
        }

        #region 重写报价对KeyboardEvent处理的虚函数
        public override void OnFormKeyDown(KeyEventArgs e)
        {
            base.OnFormKeyDown(e);
            // Each key event goes to the base first and then to the board, if it exists.
            this.QuotesUC?.OnFormKeyDown(e);
        }

        public override void OnFormKeyPress(KeyPressEventArgs e)
        {
            base.OnFormKeyPress(e);
            this.QuotesUC?.OnFormKeyPress(e);
        }

        public override void OnFormKeyUp(KeyEventArgs e)
        {
            base.OnFormKeyUp(e);
            this.QuotesUC?.OnFormKeyUp(e);
        }
        #endregion 重写报价对KeyboardEvent处理的虚函数

        /// <summary>
        /// Any deserialization exception is swallowed and turned into an empty QuotesSetting.
        /// </summary>
        private QuotesSetting GetQuotesSetting(string settingsXml)
        {
            try
            {
                return Serializer.XmlDeserializer<QuotesSetting>(settingsXml);
            }
            catch
            {
                return new QuotesSetting();
            }
        }

        #region IWorkspacePart接口
        /// <summary>
        /// 工作组或工作区名称是否有变化
        /// </summary>
        public bool WorkspaceIsChanged
        {
            get
            {
                var isQuoteChanged = quotesUC.WorkspaceIsChanged;

                if (!string.IsNullOrWhiteSpace(WorkspaceName))
                {
                    var moduleList = ServiceLocator.Current.GetInstance<IModuleService>().GetModuleList<UserControl>(WorkspaceName);
                }
                // The stored XML is read as the first argument before GetWorkspaceSetting
                // overwrites it, so the stored text is compared with a fresh serialization. The
                // property is true when the board reports a change or CompareXmlString returns
                // true.
                bool result = CommonHelper.CompareXmlString(ModuleItemInfo.SettingsXml, GetWorkspaceSetting(WorkspaceName));
                return isQuoteChanged || result;
            }
        }

        /// <summary>
        /// 获取工作区设置内容
        /// </summary>
        /// <param name="workspaceName">工作区名称</param>
        /// <returns>工作区设置内容</returns>
        public string GetWorkspaceSetting(string workspaceName)
        {
            try
            {
                // Rebuilds quotesSetting from the current state, replacing the field. It then
                // stores the XML and asks the board to save its own part.
                quotesSetting = new QuotesSetting()
                {
                    QuotesTypeList = this.quotesTypeList,
                    GroupIds = quotesUC.ViewModel.GroupIds.ToList(),
                    SelectedQuotesType = quotesUC.ViewModel.ThirdQuotesType,
                    SelectedCodeID = quotesUC.ViewModel.SelectedCodeID,
                };

                ModuleItemInfo.SettingsXml = Serializer.XmlSerializer(quotesSetting);

                quotesUC.GetWorkspaceSetting(workspaceName);
            }
            catch (Exception ex)
            {
                // On failure the error is logged, and the method returns whatever SettingsXml held
                // when the exception was thrown.
                TBUtils.Log.Logger.Error("保存行情报价的版块配置出错:" + ex.Message, ex);
            }
            return ModuleItemInfo.SettingsXml;
        }

        /// <summary>
        /// 装载工作区设置内容
        /// </summary>
        /// <param name="settingsXml">工作区设置内容</param>
        public void LoadWorkspaceSetting(string settingsXml)
        {
            // 切换工作区在系统初始化加载时不用获取
            if (WorkspaceIsLoaded)
            {
                return;
            }

            // Once a load has run, later calls change nothing, not even the stored XML, until
            // WorkspaceIsLoaded is cleared.
            ModuleItemInfo.SettingsXml = settingsXml;

            QuotesSetting setting = GetQuotesSetting(settingsXml);
            LoadWorkspaceSetting(setting);
        }

        private void LoadWorkspaceSetting(QuotesSetting setting)
        {
            if (setting == null || WorkspaceIsLoaded)
            {
                return;
            }

            // Set before any work, so repeated or nested calls return early.
            WorkspaceIsLoaded = true;

            List<QuotesType> quotesTypeList = null;
            if (!DisableFilterQuotesTypes) //不是由其他界面提示显示行情时，按配置值加载
            {
                // With filtering off, null is passed on, and InitQuotesTypes then shows every
                // type.
                quotesTypeList = QuotesTypeHelper.UpdateQuotesTypeInfo(setting.QuotesTypeList);
            }

            InitQuotesTypes(quotesTypeList);

            // The saved code is handed to the view model before the saved type is selected by its
            // title.
            this.QuotesUC.ViewModel.InitCodeID = setting.SelectedCodeID;

            this.QuotesUC.SelectTypeItem(setting.SelectedQuotesType?.Title, true);
        }

        /// <summary>
        /// 保存工作区设置内容
        /// </summary>
        /// <param name="workspaceName">工作区名称</param>
        public void SaveWorkspaceSetting(string workspaceName)
        {
            // GetWorkspaceSetting already stores the XML in ModuleItemInfo; this assignment writes
            // the same value again.
            ModuleItemInfo.SettingsXml = GetWorkspaceSetting(workspaceName);
        }

        /// <summary>
        /// The theme goes to the base first, then to the board.
        /// </summary>
        public override void SetTheme(ThemeType themeType)
        {
            base.SetTheme(themeType);
            quotesUC.SetTheme(themeType);
        }

        #endregion IWorkspacePart接口        

        #region 组件设计器生成的代码
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Quotes
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "Quotes";
            this.Size = new System.Drawing.Size(800, 600);
            this.ResumeLayout(false);

        }

        private IContainer components = null;
        #endregion 组件设计器生成的代码
    }
}
