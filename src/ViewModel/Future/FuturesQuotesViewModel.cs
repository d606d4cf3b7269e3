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
    public partial class FuturesQuotesViewModel
    {
        /// <summary>三级板块栏第一项：板块的全部合约</summary>
        public const string AllCategoryText = "全部";

        private readonly IFuturesQuotesView view;
        private readonly List<TypeItemEntity> categoryItemList = new List<TypeItemEntity>();
        private readonly Dictionary<string, QuotesType> categoryTypes = new Dictionary<string, QuotesType>();
        private readonly List<GroupID> groupIds = new List<GroupID>();
        private HashSet<long> boardCodeIds = new HashSet<long>();

        public FuturesQuotesViewModel(IFuturesQuotesView view, QuotesType quotesType)
        {
            this.view = view;
            QuotesType = quotesType;

            SaveDefSortClickCmd = new DelegateCommand(() => view.SaveSort());
            RestoreDefSortClickCmd = new DelegateCommand(() => view.RestoreDefaultSort());
            RefreshSortCmd = new DelegateCommand(() => view.RefreshSort());
            KlineWindowCmd = new DelegateCommand(() => view.ShowKLineChart());
            TimeSharingWindowCmd = new DelegateCommand(() => view.ShowTimeSharingChart());
            ShowCustomQuotesCmd = new DelegateCommand(() => view.ShowCustomQuotes());
            ShowCoverPositionCmd = new DelegateCommand(() => view.ShowCoverPosition());
            QueryPositionCmd = new DelegateCommand(() => view.ShowPosition(GetSelectCodeIDs()));
            AddToBatchOrderCmd = new DelegateCommand(() => view.ShowBatchOrder(GetSelectCodeIDs()));
            ShowPositionCalculatorCmd = new DelegateCommand(() =>
            {
                if (QuoteSelectedTick != null)
                {
                    view.ShowPositionCalculator(QuoteSelectedTick.CodeID);
                }
            });
            ShowModePlaceOrderCmd = new DelegateCommand<object>(item => view.ShowModePlaceOrder(item as CPatternItem));
            ZoomWindowCmd = new DelegateCommand(() => (view as BaseUserControl)?.ZoomWindow());
            MenuAddCQClickCmd = new DelegateCommand<object>(AddToCustomQuote);
            MenuItemDeleteCmd = new DelegateCommand(DeleteFromCustomQuote);

            foreach (var child in new[] { new QuotesType { Title = AllCategoryText, Type = quotesType.Type, NativeSecDataID = quotesType.NativeSecDataID, CustomQuotesID = quotesType.CustomQuotesID, CustomGroup = quotesType.CustomGroup, ParentID = quotesType } }.Concat(quotesType.GetChildQuotesTypes()))
            {
                var id = child.Title == AllCategoryText ? string.Empty : child.NativeSecDataID;
                categoryItemList.Add(new TypeItemEntity { ID = id, Name = child.Title, Text = child.Title });
                categoryTypes[id] = child;
            }
            ResetSortedCategoryItemList(false);
            SelectedTypeItemCmdExecute(categoryItemList.First());
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged += OnDataDeepLevelDataChanged;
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

        /// <summary>打开的板块</summary>
        public QuotesType QuotesType { get; }

        /// <summary>当前三级板块（“全部”为板块自身）</summary>
        public QuotesType ThirdQuotesType { get; private set; }

        public List<TypeItemEntity> CategoryItemList => categoryItemList;

        /// <summary>三级板块栏的显示顺序：选中项在溢出区时把它排到最前</summary>
        public List<TypeItemEntity> SortedCategoryItemList { get; private set; }

        public TypeItemEntity SelectedTypeCategory { get; private set; }

        public string CurCustomQuoteID => ThirdQuotesType?.CustomQuotesID ?? QuotesType.CustomQuotesID;

        public bool IsCustomQuote => QuotesType.Type == EQuotesType.Custom || QuotesType.Type == EQuotesType.CustomQuotes;

        public bool IsCustomIndexQuote => IsCustomQuote && QuotesType.CustomQuotesID == QuotesTypeHelper.DefaultCustomIndexQuoteID;

        public bool IsUserCustomIndexQuote => IsCustomQuote && QuotesType.CustomQuotesID == QuotesTypeHelper.UserCustomIndexQuoteID;

        public bool IsIndexQuote => QuotesType.Type == EQuotesType.tagPlateIndexQuote || IsCustomIndexQuote;

        public bool IsStockQuote => QuotesType.Type == EQuotesType.Stock;

        public bool IsFutureQuote => QuotesType.Type == EQuotesType.Futures;

        public bool IsOptionQuote => QuotesType.Type == EQuotesType.EQuotesType_Option || QuotesType.NativeSecDataID == QuotesTypeHelper.OptionSecDataID || QuotesType.NativeSecDataID?.StartsWith(QuotesTypeHelper.OptionSecDataID + ".") == true;

        public void ResetSortedCategoryItemList(bool selectedFirst)
        {
            SortedCategoryItemList = categoryItemList.ToList();
            if (selectedFirst && SelectedTypeCategory != null && SortedCategoryItemList.Remove(SelectedTypeCategory))
            {
                SortedCategoryItemList.Insert(0, SelectedTypeCategory);
            }
        }

        /// <summary>选中三级板块并载入它的合约</summary>
        public void SelectedTypeItemCmdExecute(TypeItemEntity item)
        {
            SelectedTypeCategory = item;
            ThirdQuotesType = categoryTypes[item.ID];
            LoadTickList();
        }

        private List<NativeCodeID> GetBoardCodeIDs()
        {
            var board = ThirdQuotesType.Title == AllCategoryText ? QuotesType : ThirdQuotesType;
            if (IsCustomQuote)
            {
                return SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item) ? item.CodeList.ToList() : new List<NativeCodeID>();
            }
            return QuotesTypeHelper.GetCodeIDs(board);
        }

        /// <summary>按保存的排序序号生成行（未保存的排在后面）并交给界面</summary>
        private void LoadTickList()
        {
            var sorted = QuotesSortedDatas.GetSortedQuotes(ThirdQuotesType, SelectedTypeCategory);
            var codeIds = GetBoardCodeIDs();
            boardCodeIds = new HashSet<long>(codeIds.Select(c => c.id));
            TickDeepLevelList.RaiseListChangedEvents = false;
            TickDeepLevelList.Clear();
            var next = sorted.Count;
            foreach (var codeId in codeIds)
            {
                var entity = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(codeId.id);
                if (entity != null)
                {
                    var sortIndex = sorted.TryGetValue(codeId.id, out var index) ? index : ++next;
                    TickDeepLevelList.Add(new TickDeepLevelModel { TickEntity = entity, SortIndex = sortIndex, Index = sortIndex });
                }
            }
            TickDeepLevelList.RaiseListChangedEvents = true;
            TickDeepLevelList.ResetBindings();
            view.BingDataSource(TickDeepLevelList, default(NativeCodeID), 0);
        }

        #endregion

        #region 行

        /// <summary>表格绑定的行</summary>
        public BindingList<TickDeepLevelModel> TickDeepLevelList { get; } = new BindingList<TickDeepLevelModel>();

        public int TopRowIndex { get; set; }

        public TickDeepLevelModel SelectedTickModel { get; set; }

        public TickDeepLevelEntity QuoteSelectedTick => SelectedTickModel?.TickEntity;

        public bool IsFontBold { get; set; }

        public TBFontSize SelectedsizeType { get; set; } = SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType;

        public bool IsCleaned { get; private set; }

        public void SelectTick(TickDeepLevelModel model, bool notify)
        {
            if (model != null)
            {
                SelectedTickModel = model;
            }
        }

        public List<NativeCodeID> GetSelectCodeIDs() => view.GetSelectedRows().Where(x => x != null).Select(x => x.TickEntity.CodeID).ToList();

        /// <summary>推送的行情是否属于本板块；已有行时给出该行</summary>
        public bool IsAddOrUpdate(TickDeepLevelEntity entity, ref TickDeepLevelModel item)
        {
            if (!boardCodeIds.Contains(entity.CodeID.id))
            {
                return false;
            }
            item = TickDeepLevelList.FirstOrDefault(x => x.TickEntity.CodeID.id == entity.CodeID.id);
            return true;
        }

        public void AddTickEntity(TickDeepLevelEntity entity)
        {
            var sortIndex = TickDeepLevelList.Count == 0 ? 1 : TickDeepLevelList.Max(x => x.SortIndex) + 1;
            TickDeepLevelList.Add(new TickDeepLevelModel { TickEntity = entity, SortIndex = sortIndex, Index = sortIndex });
        }

        private void OnDataDeepLevelDataChanged(object sender, DataDeepLevelDataArgs e)
        {
            (view as FuturesQuotes)?.UpdateData(e.TickEntitys);
        }

        /// <summary>按显示顺序重编 Index（及 SortIndex）</summary>
        public void UpdateSortIndex(IEnumerable<TickDeepLevelModel> rows, bool isUpdateSortIndex)
        {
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
            var rows = list ?? TickDeepLevelList.OrderBy(x => x.SortIndex);
            QuotesSortedDatas.SaveSortedQuotes(rows.Select(x => x.TickEntity.CodeID.id).ToList(), ThirdQuotesType, SelectedTypeCategory);
        }

        /// <summary>持仓汇总：行情源的账户没有持仓，无可汇总</summary>
        public void CalcPositionSummary()
        {
        }

        #endregion

        #region 自定义板块

        public bool IsAdd000 { get; set; }

        public bool IsAdd888 { get; set; }

        public bool IsAddMain { get; set; }

        public bool IsAddMain1 { get; set; }

        private void AddToCustomQuote(object id)
        {
            CustomQuoteHelper.AddToCustomQuoteGroupEx(id as string ?? QuotesTypeHelper.DefaultCustomQuoteID, GetSelectCodeIDs(), false, false, default(NativeCodeID));
        }

        private void DeleteFromCustomQuote()
        {
            var codes = GetSelectCodeIDs();
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item) || codes.Count == 0 || view.ShowConfirmDialog("确定删除合约", codes) != true)
            {
                return;
            }
            item.CodeList.RemoveAll(c => codes.Any(x => x.id == c.id));
            SysGlobals.CustomQuoteList.Save();
            LoadTickList();
        }

        /// <summary>把键入的合约加入当前自定义板块</summary>
        public void InsertGoods(List<NativeCodeID> codes)
        {
            CustomQuoteHelper.AddToCustomQuoteGroupEx(CurCustomQuoteID, codes, false, false, default(NativeCodeID));
            LoadTickList();
        }

        /// <summary>一键整理：该类合约排前，各类内按代码</summary>
        public void OneClickArrange(NativeCategory category)
        {
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(CurCustomQuoteID, out var item))
            {
                return;
            }
            item.CodeList = item.CodeList.OrderBy(x => x.category != category).ThenBy(x => x.code).ToList();
            SysGlobals.CustomQuoteList.Save();
            LoadTickList();
        }

        #endregion

        #region 联动

        public IEnumerable<GroupID> GroupIds => groupIds;

        public void SetGroupIds(IEnumerable<GroupID> ids)
        {
            groupIds.Clear();
            groupIds.AddRange(ids ?? Enumerable.Empty<GroupID>());
        }

        /// <summary>把合约发给联动的窗口</summary>
        public void SendCodeId(NativeCodeID codeID)
        {
            Messenger.Default.Send(codeID);
        }

        #endregion

        public void Cleanup()
        {
            IsCleaned = true;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -= OnDataDeepLevelDataChanged;
        }
    }
}
