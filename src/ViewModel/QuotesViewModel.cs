/*
 * Drives a quote table. SetQuotesType rebuilds the third-level category bar for a second-level
 * board and selects its first entry. That selection runs LoadTickList, which gathers the board's
 * code ids, picks history-snapshot or live tick entities, numbers them by saved sort order and
 * binds them to the view. Custom-board edits, typed codes and history period changes all end by
 * reloading through the same LoadTickList. HistoryQuoteDataManager's current subscriber holds the
 * history state, and Cleanup disposes it and ends the color-style registration made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Settings;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using BriviVik.Modules.Smart.Views.Setting.QuoteSettings;
using TBPlus.Modules.Entities.StrategyCreator;
using DalnoTia.Modules.Quote.Data;
using DalnoTia.Modules.Quote.HistoryQuote;
using DalnoTia.Modules.Quote.Interface;
using tbnative;

namespace DalnoTia.Modules.Quote.ViewModel
{
    /// <summary>
    /// 报价表的视图模型：二级板块下的三级板块栏、当前板块的行、选中行、排序序号、历史时段与各菜单命令。
    /// </summary>
    public class QuotesViewModel : BoardViewModel, IThirdQuotesType, IGangedViewModel
    {
        /// <summary>
        /// Built with this view model; its CurrentSubscriber may be null, and every history method
        /// here then does nothing or falls back to live data.
        /// </summary>
        private readonly HistoryQuoteDataManager historyQuoteDataManager;
        private readonly HashSet<GroupID> groupIds = new HashSet<GroupID>();

        public QuotesViewModel(IFuturesQuotesView view) : base(view)
        {
            historyQuoteDataManager = new HistoryQuoteDataManager(this);

            SelectGroupCmd = new DelegateCommand<object>(x =>
            {
                // Toggle: Add returns false when the id is already held, so a second pick removes
                // it; arguments that are not a GroupID are ignored.
                if (x is GroupID id && !groupIds.Add(id))
                {
                    groupIds.Remove(id);
                }
            });
            CancelAllGroupCmd = new DelegateCommand(() => groupIds.Clear());
            // 宿主的配色与字体设置改变时，页面重设字体与颜色
            Messenger.Default.Register<int>(this, ColorFontSettingsUC.ColorStyleSettingToken, view.OnColorStyleSetting);
        }

        #region 板块

        public IReadOnlyList<TypeItemEntity> CategoryItemList => categoryItemList;

        public QuoteScene QuoteScene { get; set; }

        public bool IsUserCustomIndexQuote => IsCustomIndexQuote;

        /// <summary>
        /// True for every scene other than Normal, or for a plate index type; a null QuotesType in
        /// the Normal scene gives false.
        /// </summary>
        public bool IsIndexQuote => QuoteScene != QuoteScene.Normal || QuotesType?.Type == EQuotesType.tagPlateIndexQuote;

        /// <summary>
        /// The Count check keeps an empty table from counting as an option quote, since All is true
        /// on an empty list.
        /// </summary>
        public bool IsOptionQuote => TickDeepLevelList.Count > 0 && TickDeepLevelList.All(x => x.TickEntity.IsOption);

        /// <summary>
        /// 切换二级板块：重建三级板块栏（首项为“全部”）并载入选中的三级板块
        /// </summary>
        public void SetQuotesType(QuotesType quotesType)
        {
            QuotesType = quotesType;
            // Both the bar items and their id-to-type map are emptied, so ids from the previous
            // board can no longer resolve.
            categoryItemList.Clear();
            categoryTypes.Clear();
            if (quotesType != null)
            {
                // The leading all-category entry copies the parent's type, security and custom ids
                // and keeps the parent in ParentID, which GetBoardCodeIDs uses to load the whole
                // board.
                AddCategory(new QuotesType { Title = AllCategoryText, Type = quotesType.Type, NativeSecDataID = quotesType.NativeSecDataID, CustomQuotesID = quotesType.CustomQuotesID, ParentID = quotesType });
                foreach (var child in quotesType.GetChildQuotesTypes())
                {
                    AddCategory(child);
                }
            }
            ResetSortedCategoryItemList(false);
            // With a null quotesType the bar is empty, FirstOrDefault gives null and the table
            // loads with no rows.
            SelectedTypeItemCmdExecute(categoryItemList.FirstOrDefault());

            void AddCategory(QuotesType type)
            {
                // Two children with the same id both appear in the bar, but the map keeps only the
                // last one.
                var id = type.NativeSecDataID + "|" + type.Title;
                categoryItemList.Add(new TypeItemEntity { ID = id, Name = type.Title, Text = type.Title });
                categoryTypes[id] = type;
            }
        }

        /// <summary>选中三级板块并载入它的合约</summary>
        public void SelectedTypeItemCmdExecute(TypeItemEntity item)
        {
            SelectedTypeCategory = item;
            // An item whose id is not in the map leaves ThirdQuotesType null, which loads an empty
            // table.
            ThirdQuotesType = item != null && categoryTypes.TryGetValue(item.ID, out var type) ? type : null;
            LoadTickList();
        }

        private List<NativeCodeID> GetBoardCodeIDs()
        {
            if (ThirdQuotesType == null)
            {
                return new List<NativeCodeID>();
            }
            var board = ThirdQuotesType.Title == AllCategoryText ? ThirdQuotesType.ParentID : ThirdQuotesType;
            // Order of sources: index code or group first, then a custom board, then the board's
            // own code list.
            if (!string.IsNullOrEmpty(board.IndexCode) || !string.IsNullOrEmpty(board.IndexGroup))
            {
                return QuotesTypeHelper.GetCodeIDs(board);
            }
            if (!string.IsNullOrEmpty(board.CustomQuotesID))
            {
                // A custom id that is not found gives no codes; ToList hands back a new list
                // rather than the board's own CodeList.
                return SysGlobals.CustomQuoteList.TryGetQuoteItem(board.CustomQuotesID, out var custom) ? custom.CodeList.ToList() : new List<NativeCodeID>();
            }
            return board.Title == AllCategoryText ? new List<NativeCodeID>() : QuotesTypeHelper.GetCodeIDs(board);
        }

        protected override void LoadTickList()
        {
            var codeIds = GetBoardCodeIDs();
            // Saved sort positions by code id for the selected category; empty when no category is
            // selected.
            var sorted = ThirdQuotesType == null ? new Dictionary<long, int>() : QuotesSortedDatas.GetSortedQuotes(ThirdQuotesType, SelectedTypeCategory);
            // History entities are used only outside realtime mode and only when a subscriber
            // exists; otherwise every row reads live market data.
            var store = IsRealtimeQuote ? null : historyQuoteDataManager.CurrentSubscriber?.DataCenter;
            store?.InitTickDeepLevelEntity(codeIds.Select(x => x.id));
            var history = store?.GetTickDeepLevelEntityList().Where(x => x != null).ToDictionary(x => x.CodeID.id);
            var models = new List<TickDeepLevelModel>();
            // Codes with no saved position are numbered after the saved count: with 3 saved
            // entries next starts at 3, so the first new code gets 4 and the next 5.
            var next = sorted.Count;
            foreach (var codeId in codeIds)
            {
                TickDeepLevelEntity entity = null;
                // A code missing from the history snapshot falls back to the live tick entity;
                // codes found in neither source get no row.
                if (history == null || !history.TryGetValue(codeId.id, out entity))
                {
                    entity = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(codeId.id);
                }
                if (entity == null)
                {
                    continue;
                }
                var sortIndex = sorted.TryGetValue(codeId.id, out var index) ? index : ++next;
                models.Add(new TickDeepLevelModel { TickEntity = entity, SortIndex = sortIndex, Index = sortIndex });
            }
            // Rows go to the view in SortIndex order, with InitCodeID and TopRowIndex so it can
            // place the row to show.
            view.BingDataSource(models.OrderBy(x => x.SortIndex).ToList(), InitCodeID, TopRowIndex);
        }

        #endregion

        #region 行

        /// <summary>表格绑定的行（原地刷新）</summary>
        public List<TickDeepLevelModel> TickDeepLevelList { get; } = new List<TickDeepLevelModel>();

        protected override IEnumerable<TickDeepLevelModel> Rows => TickDeepLevelList;

        private NativeCodeID initCodeID;

        /// <summary>载入后要定位的合约；板块已在载入时（如 QuotesUC.SelectQuotesType 在选板块后才给出）也定位到它</summary>
        public NativeCodeID InitCodeID
        {
            get => initCodeID;
            set
            {
                initCodeID = value;
                // Setting the default value only clears the target; any other value locates the
                // row at once.
                if (!value.Equals(default(NativeCodeID)))
                {
                    view.LocateToCode(value, TopRowIndex);
                }
            }
        }

        public NativeCodeID SelectedCodeID => QuoteSelectedTick?.CodeID ?? default(NativeCodeID);

        /// <summary>选中行变化：行情与所在板块的自定义板块 ID</summary>
        public Action<TickDeepLevelEntity, string> SelectedTickChanged { private get; set; }

        public TBFontSize SelectedsizeType { get; set; } = TBFontSize.x3;

        public void SelectTick(TickDeepLevelModel model, bool notify)
        {
            if (model == null)
            {
                return;
            }
            SelectedTickModel = model;
            // With notify false the selection changes quietly; the callback gets the second-level
            // board's CustomQuotesID, not the third-level one's.
            if (notify)
            {
                SelectedTickChanged?.Invoke(model.TickEntity, QuotesType?.CustomQuotesID);
            }
        }

        public TickDeepLevelModel GetTickModel(NativeCodeID codeID) => TickDeepLevelList.FirstOrDefault(x => x.TickEntity.CodeID.Equals(codeID));

        /// <summary>载入的定位合约只用一次</summary>
        public void ResetInitSort()
        {
            InitCodeID = default(NativeCodeID);
        }

        #endregion

        #region 自定义板块

        protected override void AddToCustomQuote(object id)
        {
            var codes = GetSelectCodeIDs();
            // An id that is not a string selects the default custom board; an unknown board or an
            // empty selection saves nothing.
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(id as string ?? QuotesTypeHelper.DefaultCustomQuoteID, out var item) || codes.Count == 0)
            {
                return;
            }
            // Only codes not yet in the board are appended after the existing ones, and the list
            // is saved at once.
            item.CodeList.AddRange(codes.Where(c => !item.CodeList.Contains(c)));
            SysGlobals.CustomQuoteList.Save();
        }

        /// <summary>把键入的合约加入当前自定义板块</summary>
        public void InsertGoods(List<NativeCodeID> codes, bool isUseShift)
        {
            // Without a current custom board nothing is saved: the first typed code is only
            // located, and an empty list leaves the target at default.
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item))
            {
                InitCodeID = codes.FirstOrDefault();
                var existing = GetTickModel(InitCodeID);
                if (existing != null)
                {
                    view.LocateToCode(InitCodeID, TopRowIndex);
                }
                return;
            }
            item.CodeList.AddRange(codes.Where(c => !item.CodeList.Contains(c)));
            SysGlobals.CustomQuoteList.Save();
            // The target is set before reloading so LoadTickList passes it to the view and the new
            // row is shown.
            InitCodeID = codes.FirstOrDefault();
            LoadTickList();
        }

        #endregion

        #region 联动

        public IEnumerable<GroupID> GroupIds => groupIds;

        public ICommand SelectGroupCmd { get; }

        public ICommand CancelAllGroupCmd { get; }

        /// <summary>把合约发给联动的窗口</summary>
        public void SendCodeId(NativeCodeID codeID)
        {
            // No selected group sends the code once on GroupID.None; otherwise it is sent once per
            // group, with the group as the Messenger token.
            foreach (var group in groupIds.DefaultIfEmpty(GroupID.None))
            {
                Messenger.Default.Send(codeID, group);
            }
        }

        #endregion

        #region 历史时段

        public QuoteDatePeriodSetting DatePeriodSetting => historyQuoteDataManager.GetQuoteDatePeriodSetting() ?? realtimeSetting;

        private readonly QuoteDatePeriodSetting realtimeSetting = new QuoteDatePeriodSetting { QuoteSubscribeType = EQuoteSubscribeType.Realtime };

        /// <summary>
        /// An Unknown subscribe type counts as realtime.
        /// </summary>
        public bool IsRealtimeQuote => DatePeriodSetting.QuoteSubscribeType == EQuoteSubscribeType.Realtime || DatePeriodSetting.QuoteSubscribeType == EQuoteSubscribeType.Unknown;

        public Action<double> OnHistorySnapshotProgress
        {
            // Write-only; with no subscriber the handler is dropped, so it must be set after a
            // subscriber exists.
            set
            {
                var subscriber = historyQuoteDataManager.CurrentSubscriber;
                if (subscriber != null)
                {
                    subscriber.OnHistorySnapshotProgress = value;
                }
            }
        }

        /// <summary>阶段统计：起止日期之间的行情</summary>
        public void SetHistoryPeriod(DateTime begin, DateTime end, int offsetDay, EQuoteSubscribeType subscribeType)
        {
            var subscriber = historyQuoteDataManager.CurrentSubscriber;
            if (subscriber == null)
            {
                return;
            }
            // The subscriber is told first, then the stored dates are moved by the same number of
            // trading days before the table reloads.
            subscriber.SetHistoryPeriod(begin, end, offsetDay, subscribeType);
            DatePeriodSetting.BeginDate = ShiftDate(begin, offsetDay);
            DatePeriodSetting.EndDate = ShiftDate(end, offsetDay);
            LoadTickList();
        }

        /// <summary>某一日的行情快照；offsetDay 为前后移动的天数</summary>
        public void SetHistoryDate(DateTime date, int offsetDay)
        {
            var subscriber = historyQuoteDataManager.CurrentSubscriber;
            if (subscriber == null)
            {
                return;
            }
            // DateTime.MinValue stands for no date and becomes today.
            date = date == DateTime.MinValue ? DateTime.Today : date;
            subscriber.SetHistoryDate(date, offsetDay);
            DatePeriodSetting.SectionDate = ShiftDate(date, offsetDay);
            LoadTickList();
        }

        /// <summary>前后移动若干个交易日</summary>
        private static DateTime ShiftDate(DateTime date, int offsetDay)
        {
            // The date travels as a yyyyMMdd integer (year times 10000 plus month times 100 plus
            // day), and the result is split back with /10000, /100 % 100 and % 100.
            var day = NativeQuoteSource.AddTradingDays(date.Year * 10000 + date.Month * 100 + date.Day, offsetDay);
            return new DateTime(day / 10000, day / 100 % 100, day % 100);
        }

        public void ClearHistoryPeriod()
        {
            historyQuoteDataManager.CurrentSubscriber?.ClearHistoryPeriod();
            LoadTickList();
        }

        public void SubscribeHistoryQuote(List<NativeCodeID> codeList)
        {
            if (codeList != null && historyQuoteDataManager.CurrentSubscriber != null)
            {
                historyQuoteDataManager.Subscribe(codeList);
            }
        }

        #endregion

        public void Cleanup()
        {
            historyQuoteDataManager.Dispose();
            Messenger.Default.Unregister<int>(this, ColorFontSettingsUC.ColorStyleSettingToken);
        }
    }
}
