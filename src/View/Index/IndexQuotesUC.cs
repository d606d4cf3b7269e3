/*
 * Hosts a bottom-aligned tab control with one page per index block plus two custom pages, building
 * a QuotesUC inside a page only when asked with isCreate. Init adds a page for each block from
 * FinanceInfoService.GetIndexBlockInfos, skipping names already present, then appends the two
 * custom pages; each page's Tag holds the QuotesType its QuotesUC is built from. Ticks selected in
 * any page's grid reach SelectedIndexTickChanged, which drops repeats of the same code and raises
 * SelectedIndexCodeChanged for the owner. Each created QuotesUC's view model is added to this
 * control's ganged ViewModel, so that must be set before a page is created.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using tbnative;
using TB.Infrastructure.Services;
using TBControls.Common;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Properties;
using BriviVik.Common.QuoteTypes;
using BriviVik.Facade.MessageCenter;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Interfaces.Entities;
using BriviVik.Modules.Interfaces.Services;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Services;
using BriviVik.TradeUnit.Interface.Services;
using ZenleTec.Base.Utilities;
using ZenleTec.Services;
using TBPlus.Services;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBUtils.Common;
namespace DalnoTia.Modules.Quote.View.Index
{
    public partial class IndexQuotesUC : BaseUserControl
    {
        /// <summary>
        /// Ensures Init runs only on the first OnLoad, so pages are not appended again.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Code last passed to SelectedIndexCodeChanged; replaced with a new NativeCodeID whenever
        /// a page's QuotesUC is created.
        /// </summary>
        public NativeCodeID SelectedIndexCode;
        public Action<NativeCodeID, string> SelectedIndexCodeChanged;

        public TabControl TabControl => this.tabControlRoot;

        public QuotesType CurrentQuotesType
        {
            // Null when no page is selected or the selected page's Tag is not a QuotesType.
            get { return this.tabControlRoot?.SelectedTab?.Tag as QuotesType; }
        }

        public new BaseGangedViewModel ViewModel
        {
            get { return base.ViewModel as BaseGangedViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Saved selection applied to each QuotesUC created after it is set; may be null.
        /// </summary>
        public QuotesSetting QuotesSetting { get; set; }

        public IndexQuotesUC()
        {
            this.InitializeComponent();
            this.Dock = DockStyle.Fill;
            this.tabControlRoot.OffsetRect = Win32Helper.DpiRect(-4, -4, 6, 8);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            this.Init();
        }
        
        private void Init()
        {
            var blocks = FinanceInfoService.GetIndexBlockInfos();
            var isHasTabPage = false;
            int index = -1;
            TabPage tabPage = null;
            QuotesType quotesType = null;

            // index counts blocks, so each new page goes to its block's position; Math.Min clamps
            // it when earlier blocks were skipped. Example: blocks X, X, Y insert X at 0, skip the
            // second X, and insert Y at Min(2, 1) = 1.
            foreach (var block in blocks)
            {
                index++;
                isHasTabPage = false;
                foreach (TabPage page in this.tabControlRoot.TabPages)
                {
                    // Pages are matched by their visible text, so blocks sharing a name share one
                    // page.
                    if (block.BlockName == page.Text)
                    {
                        isHasTabPage = true;
                        break;
                    }
                }
                if (!isHasTabPage)
                {
                    quotesType = new QuotesType() {
                        Type = EQuotesType.Stock,
                        IndexGroup = block.BlockKey,
                        CustomQuotesID = QuotesTypeHelper.IndexQuoteRootIDOnIndexQuote,
                    };
                    tabPage = new TabPage(block.BlockName)
                    {
                        Margin = new Padding(0),
                        Tag = quotesType,
                    };
                    index = Math.Min(index, this.tabControlRoot.TabPages.Count);
                    this.tabControlRoot.TabPages.Insert(index, tabPage);
                }
            }

            // The two custom pages are added with Add, so they always follow every block page.
            quotesType = new QuotesType() {
                Type = EQuotesType.Custom,
                CustomQuotesID = QuotesTypeHelper.DefaultCustomIndexQuoteID,
            };
            tabPage = new TabPage(Resource.UserIndexQuotes)
            {
                Margin = new Padding(0),
                Tag = quotesType,
            };
            index = Math.Min(index, this.tabControlRoot.TabPages.Count);
            this.tabControlRoot.TabPages.Add(tabPage);
            quotesType = new QuotesType() {
                Type = EQuotesType.Custom,
                CustomQuotesID = QuotesTypeHelper.UserCustomIndexQuoteID,
            };
            tabPage = new TabPage(Resource.QuotesTypeCustom)
            {
                Margin = new Padding(0),
                Tag = quotesType,
            };
            index = Math.Min(index, this.tabControlRoot.TabPages.Count);
            this.tabControlRoot.TabPages.Add(tabPage);
        }

        public QuotesUC GetQuoteUC(TabPage tabPage, bool isCreate = false)
        {
            if (tabPage == null)
            {
                return null;
            }
            // A page that already has a control returns its first one, or null if that is not a
            // QuotesUC, so a page never gets a second grid.
            if (tabPage.Controls.Count > 0)
            {
                return tabPage.Controls[0] as QuotesUC;
            }
            // Without isCreate, a page not yet opened yields null, which callers use to skip it.
            if (isCreate && tabPage.Tag != null)
            {
                QuotesUC quotesUC = null;
                if (tabPage.Tag is QuotesType quotesType)
                {
                    quotesUC = new QuotesUC(quotesType);
                    quotesUC.IndexCalcService = new IndexCalcService(base.WorkspaceName, QuoteStrategyDataService.Instance);
                    quotesUC.QuoteScene = QuoteScene.IndexGroup;
                    quotesUC.SetTheme(SysGlobals.GlSysSettings.SysFacadeSettings.QuoteThemeType);
                }
                if (null == quotesUC)
                {
                    return null;
                }
                this.SelectedIndexCode = new NativeCodeID();
                quotesUC.ViewModel.SelectedTickChanged = this.SelectedIndexTickChanged;
                quotesUC.DisableFilterQuotesTypes = true;
                quotesUC.InGroupModule = true;
                quotesUC.Dock = DockStyle.Fill;
                // Every page's grid has all groups cancelled and then selects Group1, so they all
                // start in the same group.
                quotesUC.ViewModel.CancelAllGroupCmd.Execute(null);
                quotesUC.ViewModel.SelectGroupCmd.Execute(GroupID.Group1);
                tabPage.Controls.Add(quotesUC);
                // Registers the new view model in the ganged list of the ViewModel that
                // IndexQuotesGroup.InitUC assigns.
                this.ViewModel.SubGangedViewModelList.Add(quotesUC.ViewModel);
                quotesUC.RestoreGridControlColumns();
                if (QuotesSetting != null)
                {
                    // The saved selection is applied after the grid is added and its columns
                    // restored.
                    quotesUC.SelectQuotesType(QuotesSetting.SelectedQuotesType, QuotesSetting.SelectedCodeID);
                }
                return quotesUC;
            }
            return null;
        }

        private void SelectedIndexTickChanged(TickDeepLevelEntity tick, string customQuotesID)
        {
            var newCode = tick?.CodeID ?? new NativeCodeID();
            // A repeat counts only when both ids are nonzero and equal; if either id is 0 the
            // change is always passed on.
            bool IsSame()
            {
                return this.SelectedIndexCode.id != 0 && newCode.id != 0 && this.SelectedIndexCode.id == newCode.id;
            }
            if (IsSame())
            {
                return;
            }
            // A null tick becomes a new NativeCodeID, so listeners always receive a value.
            this.SelectedIndexCode = tick?.CodeID ?? new NativeCodeID();
            this.SelectedIndexCodeChanged?.Invoke(this.SelectedIndexCode, customQuotesID);
        }

        public override void SetTheme(ThemeType themeType)
        {
            void SetTabTheme()
            {
                this.tabControlRoot.SetTheme(themeType);
            }
            SetTabTheme();
            foreach (TabPage tabPage in this.TabControl.TabPages)
            {
                // Only pages whose QuotesUC exists are themed here; pages created later get the
                // theme in GetQuoteUC.
                var quotesUC = this.GetQuoteUC(tabPage, false);
                quotesUC?.SetTheme(themeType);
            }
        }
    }
}
