/*
 * Builds a split view with the index tabs (IndexQuotesUC) on the left and a QuotesUC on the right
 * that follows the index selected on the left; double-clicking the splitter hides or shows the
 * right panel. On first load it reads settings from ModuleItemInfo.SettingsXml, builds both
 * children, applies the settings unless hosted in a page, and subscribes a tab. Tab switches and
 * ticks selected on the left both end in SelectedIndexTickChanged, which rewrites the right
 * control's QuotesType. Key events go to whichever child has focus, and GetWorkspaceSetting writes
 * the selected tab's quote type and the right panel's width share back into SettingsXml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using tbnative;
using BriviVik.Common;
using BriviVik.Common.QuoteTypes;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Interfaces.Services;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.TableControl;
using ZenleTec.Base.Utilities;
using ZenleTec.Services;
using TBPlus.Services;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.View.Futures;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.View.Index;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel.SubItems;

namespace DalnoTia.Modules.Quote.View.Group
{
    public partial class IndexQuotesGroup : BaseQuotesUC, BriviVik.Common.Interface.IWorkspacePart
    {
        /// <summary>
        /// Guards OnLoad so the children are built and settings applied only on the first load.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Set when stored settings could not be deserialised, so the workspace reports a change
        /// even if the XML comparison finds none; cleared when settings are written.
        /// </summary>
        private bool workspaceIsChanged;

        private Index.IndexQuotesUC indexQuotesUC;
        private QuotesUC codeQuotesUC;
        private IndexQuotesUISetting indexQuotesUISetting;
        public IndexQuotesGroup()
        {
            this.InitializeComponent();
            this.IsGroupModule = true;
            this.UseThemeChanged = true;
            this.ModuleItemInfo = ModuleItemConstant.IndexQuotesGroup;
            // Tooltip for the splitter, whose double-click toggles the right panel.
            string str = "双击可收缩/展开";
            this.toolTip.SetToolTip(this.splitterV, str);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            // The settings are read from SettingsXml before InitUC, which hands their QuotesSetting
            // to the index control. Inside a page, the rest is applied only through
            // LoadWorkspaceSetting(string).
            this.indexQuotesUISetting = this.GetQuotesSetting(this.ModuleItemInfo.SettingsXml);
            this.InitUC();
            if (!this.InPage)
            {
                this.LoadWorkspaceSetting(this.indexQuotesUISetting);
            }
            // currentFuturesQuotes is set only by SubscribeVisibleCodes, so this runs when no tab
            // switch has subscribed yet; the single dictionary entry is the index control's tab
            // control, so its selected page gets its QuotesUC created and subscribed.
            if (this.currentFuturesQuotes == null)
            {
                this.SubscribeVisibleCodes(this.quoteTabControlDic.Values.FirstOrDefault());
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the right panel at its stored share of the width on every resize.
            this.ResetUCSize();
        }

        private void InitUC()
        {
            if (this.indexQuotesUC == null)
            {
                this.indexQuotesUC = new Index.IndexQuotesUC();
                indexQuotesUC.ModuleItemInfo = this.ModuleItemInfo;
                indexQuotesUC.QuotesSetting = this.indexQuotesUISetting?.QuotesSetting;
                indexQuotesUC.ViewModel = this.ViewModel;
                // The right panel is updated from two places: a tick chosen inside a tab's grid,
                // and a tab switch.
                indexQuotesUC.SelectedIndexCodeChanged = this.SelectedIndexTickChanged;
                indexQuotesUC.TabControl.SelectedIndexChanged += this.TabControlGroup_SelectedIndexChanged;
                this.panelLeft.Controls.Add(this.indexQuotesUC);
                // Stored under the empty key as the only entry, which OnLoad reads back with
                // FirstOrDefault.
                this.quoteTabControlDic[string.Empty] = indexQuotesUC.TabControl;
            }
            if (this.codeQuotesUC == null)
            {
                // The right control starts as a Custom type rooted at DetailRootIDOnIndexQuote;
                // SelectedIndexTickChanged later overwrites these fields. Reading SelectedTab.Text
                // requires the index control's tab control to have a selected tab at this point.
                var quotesType = new QuotesType() {
                    Type = EQuotesType.Custom,
                    IndexCode = FinanceInfoService.GetCodeWithExch(indexQuotesUC.SelectedIndexCode),
                    Title = this.indexQuotesUC.TabControl.SelectedTab.Text,
                    CustomQuotesID = QuotesTypeHelper.DetailRootIDOnIndexQuote,
                };
                this.codeQuotesUC = new QuotesUC(quotesType);
                this.codeQuotesUC.IndexCalcService = new IndexCalcService(this.WorkspaceName, QuoteStrategyDataService.Instance);
                this.codeQuotesUC.QuoteScene = QuoteScene.IndexMember;
                this.panelRight.Controls.Add(this.codeQuotesUC);
                codeQuotesUC.RestoreGridControlColumns();
            }
            // Applied after both children exist, since SetTheme forwards to each of them.
            this.SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.QuoteThemeType);
        }

        private void TabControlGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            // After resubscribing, the right panel is pointed at the tick selected in the new
            // tab's grid (an empty NativeCodeID when there is none) and at that tab's
            // CustomQuotesID.
            this.SubscribeVisibleCodes(sender as TabControl);
            this.SelectedIndexTickChanged(this.currentFuturesQuotes?.ViewModel?.SelectedTickModel?.TickEntity?.CodeID ?? new NativeCodeID(), this.currentFuturesQuotes?.ViewModel?.QuotesType?.CustomQuotesID);
            this.codeQuotesUC?.RestoreGridControlColumns();
        }

        private void ResetUCSize()
        {
            var pct = this.indexQuotesUISetting?.RightWidthPct;
            // A missing or zero share falls back to 0.4: with Width 800 the right panel becomes
            // 320 pixels.
            if (!pct.HasValue || pct.Value == 0)
            {
                pct = 0.4;
            }
            // The product is cast to int, so a share of 0.33 on a 1000-pixel control gives 330.
            this.panelRight.Width = (int)(this.Width * pct ?? 0);
        }

        protected override QuotesUC GetQuoteUC(TabPage tabPage, bool isCreate = false)
        {
            // The index control owns the tab pages, so lookup and creation are delegated to it.
            return this.indexQuotesUC.GetQuoteUC(tabPage, isCreate);
        }

        private void SelectedIndexTickChanged(NativeCodeID indexCodeID, string customQuotesID)
        {
            var code = FinanceInfoService.GetCodeWithExch(indexCodeID);
            // An empty CustomQuotesID falls back to the same root ID the right control was created
            // with.
            if (string.IsNullOrEmpty(customQuotesID))
            {
                this.codeQuotesUC.ViewModel.QuotesType.CustomQuotesID = QuotesTypeHelper.DetailRootIDOnIndexQuote;
            }
            else
            {
                this.codeQuotesUC.ViewModel.QuotesType.CustomQuotesID = customQuotesID;
            }
            this.codeQuotesUC.ViewModel.QuotesType.IndexGroup = this.indexQuotesUC.CurrentQuotesType?.IndexGroup;
            this.codeQuotesUC.ViewModel.QuotesType.IndexCode = code;
            this.codeQuotesUC.ViewModel.QuotesType.Title = this.indexQuotesUC.TabControl.SelectedTab.Text;
            // For a code that is neither a stock nor a futures contract, Type keeps its previous
            // value, initially Custom.
            if (indexCodeID.IsStockContract())
            {
                codeQuotesUC.ViewModel.QuotesType.Type = EQuotesType.Stock;
            }
            else if (indexCodeID.IsFutureContract())
            {
                this.codeQuotesUC.ViewModel.QuotesType.Type = EQuotesType.Futures;
            }
            // All fields are edited on the existing QuotesType first and then handed to
            // SetQuotesType in one call.
            this.codeQuotesUC.ViewModel.SetQuotesType(this.codeQuotesUC.ViewModel.QuotesType);
        }

        private void splitterV_DoubleClick(object sender, EventArgs e)
        {
            // The left panel is docked Fill, so it takes up the width freed when the right panel
            // is hidden.
            this.panelRight.Visible = !this.panelRight.Visible;
        }

        public override void OnFormKeyDown(KeyEventArgs e)
        {
            base.OnFormKeyDown(e);
            // Forwarded after base handling to the child chosen by GetCurrentModule.
            this.GetCurrentModule()?.OnFormKeyDown(e);
        }

        public override void OnFormKeyPress(KeyPressEventArgs e)
        {
            base.OnFormKeyPress(e);
            this.GetCurrentModule()?.OnFormKeyPress(e);
        }

        public override void OnFormKeyUp(KeyEventArgs e)
        {
            base.OnFormKeyUp(e);
            this.GetCurrentModule()?.OnFormKeyUp(e);
        }

        private BaseUserControl GetCurrentModule()
        {
            // The right control receives keys only while it has focus; otherwise they go to the
            // subscribed tab's control, which may still be null.
            if (this.codeQuotesUC.HasFocused())
            {
                return this.codeQuotesUC;
            }
            return this.currentFuturesQuotes;
        }

        private IndexQuotesUISetting GetQuotesSetting(string settingsXml)
        {
            // When deserialising yields null, defaults are used and the workspace is marked
            // changed so it gets saved.
            var quotesSetting = Serializer.XmlDeserializer<IndexQuotesUISetting>(settingsXml);
            if (quotesSetting == null)
            {
                quotesSetting = new IndexQuotesUISetting();
                this.workspaceIsChanged = true;
            }
            return quotesSetting;
        }


        /// <summary>
        /// Reading this calls GetWorkspaceSetting, which overwrites SettingsXml. Arguments are
        /// evaluated left to right, so the old SettingsXml is captured before it is replaced. The
        /// result is kept, so a later read still reports a change until the workspace is saved.
        /// </summary>
        public bool WorkspaceIsChanged => this.workspaceIsChanged = this.workspaceIsChanged || CommonHelper.CompareXmlString(this.ModuleItemInfo.SettingsXml, this.GetWorkspaceSetting(this.WorkspaceName));

        public string GetWorkspaceSetting(string workspaceName)
        {
            // A maximised grid is restored before the layout state is captured.
            if (this.currentFuturesQuotes != null && this.currentFuturesQuotes.IsMaximize)
            {
                this.currentFuturesQuotes.MaximizeOrRestore();
            }
            var quotesSetting = new IndexQuotesUISetting {
                QuotesSetting = new QuotesSetting(),
                RightWidthPct = this.panelRight.Width / Convert.ToDouble(this.Width),
            };
            var quotesUCList = new List<QuotesUC>();
            // Only pages whose QuotesUC already exists are collected; for the selected one, a
            // Clone of its quote type is saved, titled with the selected category's text when
            // there is one.
            foreach (TabPage page in this.indexQuotesUC.TabControl.TabPages)
            {
                var quotesUC = this.GetQuoteUC(page);
                if (quotesUC != null)
                {
                    quotesUCList.Add(quotesUC);
                    if (page == this.indexQuotesUC.TabControl.SelectedTab)
                    {
                        quotesSetting.QuotesSetting.SelectedQuotesType = quotesUC.ViewModel.QuotesType.Clone() as QuotesType;
                        if (quotesUC.ViewModel.SelectedTypeCategory != null)
                        {
                            quotesSetting.QuotesSetting.SelectedQuotesType.Title = quotesUC.ViewModel.SelectedTypeCategory.Text;
                        }
                    }
                }
            }
            // Added so the right control's change flag is reset together with the tabs'.
            quotesUCList.Add(this.codeQuotesUC);
            this.ModuleItemInfo.SettingsXml = Serializer.XmlSerializer(quotesSetting);
            // Writing the settings counts as saving, so the group's flag and every collected
            // child's flag are reset, and each child gets this control's WorkspaceName.
            this.workspaceIsChanged = false;
            foreach (var ucItem in quotesUCList)
            {
                ucItem.WorkspaceName = this.WorkspaceName;
                ucItem.WorkspaceIsChanged = false;
            }

            return this.ModuleItemInfo.SettingsXml;
        }

        public void LoadWorkspaceSetting(string settingsXml)
        {
            // Once the private overload has applied settings, later calls are ignored.
            if (this.WorkspaceIsLoaded)
            {
                return;
            }
            // Stored first so WorkspaceIsChanged compares against the XML just loaded.
            this.ModuleItemInfo.SettingsXml = settingsXml;
            this.indexQuotesUISetting = this.GetQuotesSetting(settingsXml);
            this.LoadWorkspaceSetting(this.indexQuotesUISetting);
        }

        private void LoadWorkspaceSetting(IndexQuotesUISetting setting)
        {
            if (setting == null)
            {
                return;
            }
            // Only tabs already holding a QuotesUC get the saved selection here; tabs created
            // later take it from the QuotesSetting the index control was given in InitUC.
            this.WorkspaceIsLoaded = true;
            foreach (TabPage page in this.indexQuotesUC.TabControl.TabPages)
            {
                var quotesUC = this.GetQuoteUC(page);
                if (quotesUC != null)
                {
                    quotesUC.WorkspaceName = this.WorkspaceName;
                    if (setting.QuotesSetting != null)
                    {
                        quotesUC.SelectQuotesType(setting.QuotesSetting.SelectedQuotesType, setting.QuotesSetting.SelectedCodeID);
                    }
                }
            }
            // Reapplies the width share from the settings now current.
            this.ResetUCSize();
        }

        public void SaveWorkspaceSetting(string workspaceName)
        {
            // GetWorkspaceSetting already writes SettingsXml, so this assignment stores the same
            // string again.
            this.ModuleItemInfo.SettingsXml = this.GetWorkspaceSetting(workspaceName);
        }

        public override void SetTheme(ThemeType themeType)
        {
            base.SetTheme(themeType);
            this.codeQuotesUC.SetTheme(themeType);
            this.indexQuotesUC.SetTheme(themeType);
            // Darker splitter for the black theme, lighter gray for every other theme.
            if (themeType == ThemeType.Black)
            {
                this.splitterV.BackColor = System.Drawing.Color.FromArgb(96, 96, 96);
            }
            else
            {
                this.splitterV.BackColor = System.Drawing.Color.FromArgb(176, 176, 176);
            }
        }
    }
}
