/*
 * Base for group controls whose tab pages each host a QuotesUC that is created when first needed,
 * keeping only the selected page's visible codes subscribed. Derived classes supply the tab
 * control through GetFirstStepCurrentTabControl and the per-page QuotesUC through GetQuoteUC; both
 * return null here, so the public subscribe and unsubscribe methods do nothing until overridden.
 * SubscribeVisibleCodes first unsubscribes every unselected page, then fetches the selected page's
 * control with creation allowed and records it in currentFuturesQuotes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Services;
using ZenleTec.Services;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.ViewModel.SubItems;

namespace DalnoTia.Modules.Quote.View.Group
{
    public class BaseQuotesUC : BaseUserControl
    {
        /// <summary>
        /// Last QuotesUC subscribed by SubscribeVisibleCodes; it keeps its previous value when the
        /// newly selected page yields no control.
        /// </summary>
        protected QuotesUC currentFuturesQuotes;
        /// <summary>
        /// Filled by subclasses; nothing in this class reads it.
        /// </summary>
        protected Dictionary<string, TabControl> quoteTabControlDic = new Dictionary<string, TabControl>();

        private BaseGangedViewModel _viewModel;
        public new BaseGangedViewModel ViewModel
        {
            // Created on first read when none was set, without passing it to base.ViewModel; only
            // the setter updates the base property.
            get { return _viewModel ?? (_viewModel = new BaseGangedViewModel()); }
            set
            {
                _viewModel = value;
                base.ViewModel = _viewModel;
            }
        }

        protected void SubscribeVisibleCodes(TabControl tabControl1)
        {
            if (tabControl1 == null)
            {
                return;
            }
            foreach (TabPage page in tabControl1.TabPages)
            {
                var quotesUC = this.GetQuoteUC(page);
                // GetQuoteUC is called without creation, so pages never opened have no control and
                // are skipped rather than built just to be unsubscribed.
                if (page != tabControl1.SelectedTab && quotesUC != null)
                {
                    quotesUC.UnSubscribeVisibleCodes();
                }
            }
            foreach (TabPage page in tabControl1.TabPages)
            {
                if (page == tabControl1.SelectedTab)
                {
                    // Only the selected page may create its QuotesUC, so opening a tab is what
                    // builds its grid.
                    var quotesUC = this.GetQuoteUC(page, true);
                    if (quotesUC == null)
                    {
                        break;
                    }
                    quotesUC.SubscribeVisibleCodes();
                    this.currentFuturesQuotes = quotesUC;
                    break;
                }
            }
        }

        protected void UnSubscribeVisibleCodes(TabControl tabControl1)
        {
            if (tabControl1 == null)
            {
                return;
            }
            foreach (TabPage page in tabControl1.TabPages)
            {
                var quotesUC = this.GetQuoteUC(page);
                quotesUC?.UnSubscribeVisibleCodes();
            }
        }

       public  void SubscribeVisibleCodes()
        {
            SubscribeVisibleCodes(GetFirstStepCurrentTabControl());
        }

       public void UnSubscribeVisibleCodes()
        {
            UnSubscribeVisibleCodes(GetFirstStepCurrentTabControl());
        }

        protected virtual TabControl GetFirstStepCurrentTabControl()
        {
            return null;
        }
        protected virtual QuotesUC GetQuoteUC(TabPage tabPage, bool isCreate = false)
        {
            return null;
        }
    }
}
