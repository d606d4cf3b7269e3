/*
 * Holds the state and commands shared by the quote table and futures quote views: the open sector
 * and third-level category, the selected row, row numbering, the saved sort order and edits to
 * custom sectors. Most commands forward to the view interface given to the constructor. Commands
 * that work on contracts first collect the code IDs of the selected rows. Subclasses supply the
 * rows and LoadTickList. The custom-sector edits save the global custom quote list and then call
 * LoadTickList, so the table reloads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using BriviVik.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using TBPlus.Modules.Entities.StrategyCreator;
using DalnoTia.Modules.Quote.Data;
using DalnoTia.Modules.Quote.Interface;
using tbnative;

namespace DalnoTia.Modules.Quote.ViewModel
{
    /// <summary>
    /// 报价表（QuotesUC）与期货行情（FuturesQuotes）共用的视图模型部分：菜单命令、三级板块栏的顺序、选中行、排序序号与自定义板块的增删整理。
    /// </summary>
    public abstract class BoardViewModel
    {
        /// <summary>三级板块栏第一项：板块的全部合约</summary>
        public const string AllCategoryText = "全部";

        /// <summary>
        /// Every command forwards to this view, which is fixed for the view model's lifetime.
        /// </summary>
        protected readonly IFuturesQuotesView view;
        /// <summary>
        /// Filled by subclasses; ResetSortedCategoryItemList copies it into display order.
        /// </summary>
        protected readonly List<TypeItemEntity> categoryItemList = new List<TypeItemEntity>();
        protected readonly Dictionary<string, QuotesType> categoryTypes = new Dictionary<string, QuotesType>();

        protected BoardViewModel(IFuturesQuotesView view)
        {
            this.view = view;
            SaveDefSortClickCmd = new DelegateCommand(() => view.SaveSort());
            RestoreDefSortClickCmd = new DelegateCommand(() => view.RestoreDefaultSort());
            RefreshSortCmd = new DelegateCommand(() => view.RefreshSort());
            KlineWindowCmd = new DelegateCommand(() => view.ShowKLineChart());
            TimeSharingWindowCmd = new DelegateCommand(() => view.ShowTimeSharingChart());
            ShowCustomQuotesCmd = new DelegateCommand(() => view.ShowCustomQuotes());
            ShowCoverPositionCmd = new DelegateCommand(() => view.ShowCoverPosition());
            QueryPositionCmd = new DelegateCommand(() => view.ShowPosition(GetSelectCodeIDs()));
            AddToBatchOrderCmd = new DelegateCommand(() => view.ShowBatchOrder(GetSelectCodeIDs()));
            // Does nothing when no row is selected.
            ShowPositionCalculatorCmd = new DelegateCommand(() =>
            {
                if (QuoteSelectedTick != null)
                {
                    view.ShowPositionCalculator(QuoteSelectedTick.CodeID);
                }
            });
            ShowModePlaceOrderCmd = new DelegateCommand<object>(item => view.ShowModePlaceOrder(item as CPatternItem));
            // Only a view that is a BaseUserControl can zoom; for any other view the command has
            // no effect.
            ZoomWindowCmd = new DelegateCommand(() => (view as BaseUserControl)?.ZoomWindow());
            MenuAddCQClickCmd = new DelegateCommand<object>(AddToCustomQuote);
            MenuItemDeleteCmd = new DelegateCommand(DeleteFromCustomQuote);
        }

        #region 命令

        public ICommand SaveDefSortClickCmd { get; }

        public ICommand RestoreDefSortClickCmd { get; }

        public ICommand RefreshSortCmd { get; }

        public ICommand KlineWindowCmd { get; }

        public ICommand TimeSharingWindowCmd { get; }

        public ICommand ShowCustomQuotesCmd { get; }

        public ICommand ShowCoverPositionCmd { get; }

        public ICommand QueryPositionCmd { get; }

        public ICommand AddToBatchOrderCmd { get; }

        public ICommand ShowPositionCalculatorCmd { get; }

        public ICommand ShowModePlaceOrderCmd { get; }

        public ICommand ZoomWindowCmd { get; }

        public ICommand MenuAddCQClickCmd { get; }

        public ICommand MenuItemDeleteCmd { get; }

        #endregion

        #region 板块

        /// <summary>二级板块（期货行情为打开的板块）</summary>
        public QuotesType QuotesType { get; protected set; }

        /// <summary>当前三级板块</summary>
        public QuotesType ThirdQuotesType { get; protected set; }

        /// <summary>三级板块栏的显示顺序：选中项在溢出区时把它排到最前</summary>
        public List<TypeItemEntity> SortedCategoryItemList { get; private set; } = new List<TypeItemEntity>();

        public TypeItemEntity SelectedTypeCategory { get; protected set; }

        /// <summary>当前自定义板块：分组之下选中的板块，或本身即自定义板块的二级板块</summary>
        public string CurCustomQuoteID => ThirdQuotesType?.CustomQuotesID ?? QuotesType?.CustomQuotesID;

        /// <summary>
        /// True for both custom kinds of the second-level sector; the third level is not checked.
        /// </summary>
        public bool IsCustomQuote => QuotesType != null && (QuotesType.Type == EQuotesType.Custom || QuotesType.Type == EQuotesType.CustomQuotes);

        /// <summary>
        /// Narrows IsCustomQuote to the default custom index sector.
        /// </summary>
        public bool IsCustomIndexQuote => IsCustomQuote && QuotesType.CustomQuotesID == QuotesTypeHelper.DefaultCustomIndexQuoteID;

        public bool IsStockQuote => QuotesType?.Type == EQuotesType.Stock;

        /// <summary>
        /// Always rebuilds from categoryItemList. With selectedFirst, the selected item moves to
        /// the front only if it is in the list; e.g. A,B,C with C selected gives C,A,B.
        /// </summary>
        public void ResetSortedCategoryItemList(bool selectedFirst)
        {
            SortedCategoryItemList = categoryItemList.ToList();
            if (selectedFirst && SelectedTypeCategory != null && SortedCategoryItemList.Remove(SelectedTypeCategory))
            {
                SortedCategoryItemList.Insert(0, SelectedTypeCategory);
            }
        }

        /// <summary>按保存的排序序号生成行并交给界面</summary>
        protected abstract void LoadTickList();

        #endregion

        #region 行

        /// <summary>表格绑定的行</summary>
        protected abstract IEnumerable<TickDeepLevelModel> Rows { get; }

        public int TopRowIndex { get; set; }

        public TickDeepLevelModel SelectedTickModel { get; set; }

        public TickDeepLevelEntity QuoteSelectedTick => SelectedTickModel?.TickEntity;

        public bool IsFontBold { get; set; }

        /// <summary>
        /// Null entries returned by the view are skipped.
        /// </summary>
        public List<NativeCodeID> GetSelectCodeIDs() => view.GetSelectedRows().Where(x => x != null).Select(x => x.TickEntity.CodeID).ToList();

        /// <summary>按显示顺序重编 Index（及 SortIndex）</summary>
        public void UpdateSortIndex(IEnumerable<TickDeepLevelModel> rows, bool isUpdateSortIndex)
        {
            // Numbers start at 1 and follow the given order; the sequence is materialized once
            // before any row is changed.
            var i = 0;
            foreach (var row in rows.ToList())
            {
                row.Index = ++i;
                if (isUpdateSortIndex)
                {
                    row.SortIndex = i;
                }
            }
        }

        /// <summary>按 SortIndex 保存合约顺序（默认排序）</summary>
        public void SaveSortedCodeList(IEnumerable<TickDeepLevelModel> list = null)
        {
            // Without a third-level sector there is nothing to save the order under.
            if (ThirdQuotesType == null)
            {
                return;
            }
            // With no list given, rows are saved in SortIndex order. UpdateSortIndex with
            // isUpdateSortIndex set must run first if the current display order is what should be
            // kept.
            var rows = list ?? Rows.OrderBy(x => x.SortIndex);
            // Only the code ids are stored, keyed by the third-level sector and the selected
            // category.
            QuotesSortedDatas.SaveSortedQuotes(rows.Select(x => x.TickEntity.CodeID.id).ToList(), ThirdQuotesType, SelectedTypeCategory);
        }

        /// <summary>持仓汇总：行情源的账户没有持仓，无可汇总</summary>
        public void CalcPositionSummary()
        {
        }

        #endregion

        #region 自定义板块

        /// <summary>
        /// These switches are read by OneClickArrange to choose which 000, 888 and main contracts
        /// to add.
        /// </summary>
        public bool IsAdd000 { get; set; }

        public bool IsAdd888 { get; set; }

        public bool IsAddMain { get; set; }

        protected abstract void AddToCustomQuote(object id);

        private void DeleteFromCustomQuote()
        {
            var codes = GetSelectCodeIDs();
            // Stops when the current custom sector is not found, nothing is selected, or the user
            // does not confirm; a null answer from the dialog counts as no.
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item) || codes.Count == 0 || view.ShowConfirmDialog("确定删除合约", codes) != true)
            {
                return;
            }
            // Entries are matched by id only, so every stored entry with a selected id is removed.
            item.CodeList.RemoveAll(c => codes.Any(x => x.id == c.id));
            SysGlobals.CustomQuoteList.Save();
            LoadTickList();
        }

        /// <summary>一键整理：按开关加入板块中各品种的指数（000）、连续（888）与主力合约；该类合约排前，各类内按代码</summary>
        public void OneClickArrange(NativeCategory category)
        {
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item))
            {
                return;
            }
            // Collects the varieties of the futures contracts already in the sector; other codes
            // stay in the sector but add no candidates.
            var varieties = item.CodeList.Select(x => NativeQuoteSource.GetProperty(x.id)).Where(p => p != null && p.codeId.IsFutureContract()).Select(p => p.variety).ToList();
            // Candidates are source futures contracts of those varieties that are not yet in the
            // sector, picked per switch: code equal to the variety plus 000, the variety plus 888,
            // or flagged as main. E.g. variety X with only IsAdd888 set adds X888 when it is
            // missing.
            var added = NativeQuoteSource.Contracts.Where(p => p.codeId.IsFutureContract() && varieties.Contains(p.variety) && item.CodeList.All(x => x.id != p.codeId.id)
                && (IsAdd000 && p.codeId.code == p.variety + "000" || IsAdd888 && p.codeId.code == p.variety + "888" || IsAddMain && p.isMain)).Select(p => p.codeId);
            // OrderBy on a bool puts false first, so codes of the given category come first, and
            // each part is then sorted by code; e.g. b1 and a2 in the category and a1 outside it
            // give a2, b1, a1.
            item.CodeList = item.CodeList.Concat(added).OrderBy(x => x.category != category).ThenBy(x => x.code).ToList();
            SysGlobals.CustomQuoteList.Save();
            LoadTickList();
        }

        #endregion
    }
}
