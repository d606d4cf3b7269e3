/*
 * In the constructor, builds the board's third-level tabs: a made-up "all" tab keyed by the empty
 * string, followed by the child boards keyed by NativeSecDataID. It then loads rows for the
 * selected tab from the market data center, ordered by saved sort indexes. LoadTickList replaces
 * boardCodeIds on each call, and IsAddOrUpdate checks pushed ticks against it. Pushed data reaches
 * the view through the data-changed event, which is subscribed in the constructor and removed in
 * Cleanup. The remaining members add contracts to custom boards and broadcast a chosen contract to
 * linked windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using TBPlus.Modules.Entities.StrategyCreator;
using DalnoTia.Modules.Quote.Data;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.View.Future;
using tbnative;

namespace DalnoTia.Modules.Quote.ViewModel.Future
{
    /// <summary>
    /// 期货行情的视图模型：板块下的三级板块栏、当前三级板块的行（行情源推送时原地刷新）、选中行、排序序号与各菜单命令。
    /// </summary>
    public partial class FuturesQuotesViewModel : BoardViewModel
    {
        /// <summary>
        /// Linked window groups, replaced as a whole by SetGroupIds.
        /// </summary>
        private readonly List<GroupID> groupIds = new List<GroupID>();
        /// <summary>
        /// Ids of every contract on the current tab, including contracts that have no row because
        /// they have no tick entity yet.
        /// </summary>
        private HashSet<long> boardCodeIds = new HashSet<long>();

        public FuturesQuotesViewModel(IFuturesQuotesView view, QuotesType quotesType) : base(view)
        {
            QuotesType = quotesType;
            // The "all" tab copies the board's own type data under AllCategoryText, with ParentID
            // pointing back to the board.
            foreach (var child in new[] { new QuotesType { Title = AllCategoryText, Type = quotesType.Type, NativeSecDataID = quotesType.NativeSecDataID, CustomQuotesID = quotesType.CustomQuotesID, CustomGroup = quotesType.CustomGroup, ParentID = quotesType } }.Concat(quotesType.GetChildQuotesTypes()))
            {
                // The "all" tab is keyed by the empty string so SelectedTypeItemCmdExecute can
                // find it in categoryTypes; children use their NativeSecDataID.
                var id = child.Title == AllCategoryText ? string.Empty : child.NativeSecDataID;
                categoryItemList.Add(new TypeItemEntity { ID = id, Name = child.Title, Text = child.Title });
                categoryTypes[id] = child;
            }
            ResetSortedCategoryItemList(false);
            // Rows are loaded before the push event is subscribed, so boardCodeIds is already
            // filled when the first push arrives.
            SelectedTypeItemCmdExecute(categoryItemList.First());
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged += OnDataDeepLevelDataChanged;
        }

        #region 板块

        public List<TypeItemEntity> CategoryItemList => categoryItemList;

        public bool IsUserCustomIndexQuote => IsCustomQuote && QuotesType.CustomQuotesID == QuotesTypeHelper.UserCustomIndexQuoteID;

        public bool IsIndexQuote => QuotesType.Type == EQuotesType.tagPlateIndexQuote || IsCustomIndexQuote;

        public bool IsFutureQuote => QuotesType.Type == EQuotesType.Futures;

        /// <summary>
        /// An option board is one whose type is Option, whose sec-data id equals the option id, or
        /// whose id is a child of it written as the option id followed by a dot.
        /// </summary>
        public bool IsOptionQuote => QuotesType.Type == EQuotesType.EQuotesType_Option || QuotesType.NativeSecDataID == QuotesTypeHelper.OptionSecDataID || QuotesType.NativeSecDataID?.StartsWith(QuotesTypeHelper.OptionSecDataID + ".") == true;

        /// <summary>选中三级板块并载入它的合约</summary>
        public void SelectedTypeItemCmdExecute(TypeItemEntity item)
        {
            SelectedTypeCategory = item;
            // The item's ID must be one of the keys built in the constructor; any other ID throws
            // from the dictionary lookup.
            ThirdQuotesType = categoryTypes[item.ID];
            LoadTickList();
        }

        private List<NativeCodeID> GetBoardCodeIDs()
        {
            // The "all" tab resolves to the parent board, so it lists every contract of the board.
            var board = ThirdQuotesType.Title == AllCategoryText ? QuotesType : ThirdQuotesType;
            if (IsCustomQuote)
            {
                // Custom boards ignore the tab and use the code list of the current custom quote,
                // or an empty list when that quote is not found.
                return SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item) ? item.CodeList.ToList() : new List<NativeCodeID>();
            }
            return QuotesTypeHelper.GetCodeIDs(board);
        }

        /// <summary>未保存序号的排在后面</summary>
        protected override void LoadTickList()
        {
            var sorted = QuotesSortedDatas.GetSortedQuotes(ThirdQuotesType, SelectedTypeCategory);
            var codeIds = GetBoardCodeIDs();
            boardCodeIds = new HashSet<long>(codeIds.Select(c => c.id));
            // Change events are suspended while filling, so the grid receives a single reset
            // instead of one notification per added row.
            TickDeepLevelList.RaiseListChangedEvents = false;
            TickDeepLevelList.Clear();
            // Contracts without a saved index are numbered after the saved ones; with 3 saved
            // indexes, the first unsaved contract gets 4 because of the pre-increment, the next
            // gets 5.
            var next = sorted.Count;
            foreach (var codeId in codeIds)
            {
                var entity = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(codeId.id);
                // Contracts with no tick entity get no row but remain in boardCodeIds.
                if (entity != null)
                {
                    var sortIndex = sorted.TryGetValue(codeId.id, out var index) ? index : ++next;
                    TickDeepLevelList.Add(new TickDeepLevelModel { TickEntity = entity, SortIndex = sortIndex, Index = sortIndex });
                }
            }
            TickDeepLevelList.RaiseListChangedEvents = true;
            TickDeepLevelList.ResetBindings();
            // Hands the list to the view with no contract to focus.
            view.BingDataSource(TickDeepLevelList, default(NativeCodeID), 0);
        }

        #endregion

        #region 行

        /// <summary>表格绑定的行</summary>
        public BindingList<TickDeepLevelModel> TickDeepLevelList { get; } = new BindingList<TickDeepLevelModel>();

        protected override IEnumerable<TickDeepLevelModel> Rows => TickDeepLevelList;

        public TBFontSize SelectedsizeType { get; set; } = SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType;

        public bool IsCleaned { get; private set; }

        public void SelectTick(TickDeepLevelModel model, bool notify)
        {
            // A null model leaves the current selection unchanged.
            if (model != null)
            {
                SelectedTickModel = model;
            }
        }

        /// <summary>推送的行情是否属于本板块；已有行时给出该行</summary>
        public bool IsAddOrUpdate(TickDeepLevelEntity entity, ref TickDeepLevelModel item)
        {
            // Returns false for contracts that are not on the current tab. When it returns true,
            // item is overwritten with the existing row, or with null when the contract has no row
            // yet.
            if (!boardCodeIds.Contains(entity.CodeID.id))
            {
                return false;
            }
            item = TickDeepLevelList.FirstOrDefault(x => x.TickEntity.CodeID.id == entity.CodeID.id);
            return true;
        }

        public void AddTickEntity(TickDeepLevelEntity entity)
        {
            // New rows go after the largest sort index: with a maximum of 7 the new row gets 8,
            // and an empty list starts at 1.
            var sortIndex = TickDeepLevelList.Count == 0 ? 1 : TickDeepLevelList.Max(x => x.SortIndex) + 1;
            TickDeepLevelList.Add(new TickDeepLevelModel { TickEntity = entity, SortIndex = sortIndex, Index = sortIndex });
        }

        private void OnDataDeepLevelDataChanged(object sender, DataDeepLevelDataArgs e)
        {
            (view as FuturesQuotes)?.UpdateData(e.TickEntitys);
        }

        #endregion

        #region 自定义板块

        public bool IsAddMain1 { get; set; }

        protected override void AddToCustomQuote(object id)
        {
            // An id that is not a string falls back to the default custom board.
            CustomQuoteHelper.AddToCustomQuoteGroupEx(id as string ?? QuotesTypeHelper.DefaultCustomQuoteID, GetSelectCodeIDs(), false, false, default(NativeCodeID));
        }

        /// <summary>把键入的合约加入当前自定义板块</summary>
        public void InsertGoods(List<NativeCodeID> codes)
        {
            CustomQuoteHelper.AddToCustomQuoteGroupEx(CurCustomQuoteID, codes, false, false, default(NativeCodeID));
            // The rows are reloaded so the inserted contracts appear straight away.
            LoadTickList();
        }

        #endregion

        #region 联动

        public IEnumerable<GroupID> GroupIds => groupIds;

        public void SetGroupIds(IEnumerable<GroupID> ids)
        {
            groupIds.Clear();
            // A null argument simply clears the linked groups.
            groupIds.AddRange(ids ?? Enumerable.Empty<GroupID>());
        }

        /// <summary>把合约发给联动的窗口</summary>
        public void SendCodeId(NativeCodeID codeID)
        {
            // Sent through the DevExpress default messenger with no token, so every recipient
            // registered for NativeCodeID receives it.
            Messenger.Default.Send(codeID);
        }

        #endregion

        public void Cleanup()
        {
            // After this call, pushes no longer reach this instance; IsCleaned lets callers check
            // for that.
            IsCleaned = true;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -= OnDataDeepLevelDataChanged;
        }
    }
}
