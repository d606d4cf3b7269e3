/*
 * Drives an option T-quote through the chain category, then underlying, then expiry. Each setter
 * rebuilds the next list and selects its first entry, ending in LoadTShapeTicks, which pairs calls
 * and puts by strike. In custom mode the rows come from CustomOptionQuoteHelper instead, and its
 * Changed event reloads them. SetRows refills the grid, computes each row's values and subscribes
 * market data under this object's hash code. Pushed ticks are passed to the view through
 * UpdateTick and come back through UpdateTicks. Custom-list edits are only saved through the
 * helper; the rows are rebuilt when it raises Changed. Cleanup removes both event handlers and the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BriviVik.Modules.Common.DevExpressEx;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.View.Option;
using tbnative;

namespace DalnoTia.Modules.Quote.ViewModel.Option
{
    /// <summary>
    /// 期权T型报价ViewModel：类别、标的、到期日的选择，按行权价排好的看涨/看跌行与其计算值，自定义列表的维护
    /// </summary>
    public class OptionQuotesViewModel : ViewModelCore
    {
        #region 回调

        /// <summary>
        /// Callbacks set by the view; each one is null-checked before it is invoked.
        /// </summary>
        public Action<CheckableWrappedTick> ActionAddOrUpdateCompositionOrder;
        public Action<TickDeepLevelEntity> ActionChangeTargetTick;
        public Action<TickDeepLevelEntity> ActionChangeTick;
        /// <summary>行情到达（非界面线程），界面转回后调用 UpdateTicks</summary>
        public Action<List<TickDeepLevelEntity>> UpdateTick;
        /// <summary>清除标的、到期日下拉框的绑定</summary>
        public Action ResetBindings;
        /// <summary>重新绑定并选中当前的类别、标的、到期日</summary>
        public Action SelectTargetItem;
        /// <summary>
        /// Only a true answer confirms deletion; false, null or a missing handler cancels it.
        /// </summary>
        public Func<string, List<NativeCodeID>, bool?> ShowConfirmDialog;

        #endregion

        /// <summary>
        /// Used to marshal custom-list reloads onto the view's thread.
        /// </summary>
        private readonly OptionQuotes view;
        private ContractCategory selectedCategory;
        private TargetInfo selectedTarget;
        private ContractExpiredInfo selectedExpireDate;

        public OptionQuotesViewModel(OptionQuotes view)
        {
            this.view = view;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged += MarketDataDeepLevelData_DataDeepLevelDataChanged;
            CustomOptionQuoteHelper.Changed += CustomOptionQuoteHelper_Changed;
        }

        #region 属性

        public EOptionShowType OptionShowType { get; set; }

        public bool IsCustomQuote => OptionShowType == EOptionShowType.CustomQuote;

        /// <summary>有新行情需要刷新表头</summary>
        public bool IsRefresh { get; set; }

        public bool IsResetFocusedTick { get; set; } = true;

        /// <summary>表格的行，默认按行权价从高到低</summary>
        public BindingList<TShapeTickEntity> DisplayTickEntities { get; } = new BindingList<TShapeTickEntity>();

        public List<ContractCategory> CategoryList { get; private set; } = new List<ContractCategory>();

        public List<TargetInfo> TargetList { get; private set; } = new List<TargetInfo>();

        public List<ContractExpiredInfo> ExpireDateList { get; private set; } = new List<ContractExpiredInfo>();

        public bool IsShowTargetList => !IsCustomQuote;

        public bool IsShowExpireDateList => !IsCustomQuote;

        /// <summary>标的行情</summary>
        public TickDeepLevelEntity TargetTick { get; private set; }

        public TickDeepLevelEntity SelectedTickEntity { get; private set; }

        /// <summary>
        /// Re-queries every option contract in the quote source on each access.
        /// </summary>
        private static IEnumerable<NativeCodeProperty> Options => NativeQuoteSource.Contracts.Where(p => p.codeId.category == NativeCategory.OPTIONS);

        public ContractCategory SelectedCategory
        {
            get => selectedCategory;
            set
            {
                selectedCategory = value;
                // Lists the distinct underlying codes of options on the selected exchange, drops
                // codes the quote source cannot resolve, and uses the underlying's own symbol name
                // for display.
                TargetList = value == null ? new List<TargetInfo>() : Options.Where(p => p.codeId.exch == value.Exchange).Select(p => p.underlying).Distinct()
                    .Select(code => NativeQuoteSource.FindProperty(code)).Where(p => p != null)
                    .Select(p => new TargetInfo { CodeID = p.codeId, Name = p.symbolName }).ToList();
                RaisePropertyChanged(nameof(TargetList));
                // Setting SelectedTarget cascades to the expiry list and then the rows, so
                // changing the category reloads the grid.
                SelectedTarget = TargetList.FirstOrDefault();
            }
        }

        public TargetInfo SelectedTarget
        {
            get => selectedTarget;
            set
            {
                selectedTarget = value;
                // Expiries are sorted ascending and labelled by year and month, so two expiries in
                // the same month share a label.
                ExpireDateList = value == null ? new List<ContractExpiredInfo>() : Options.Where(p => p.underlying == value.CodeID.code).Select(p => p.expireDate).Distinct().OrderBy(d => d)
                    .Select(d => new ContractExpiredInfo { Date = d, ExpiredType = d.ToString("yyyy-MM") }).ToList();
                RaisePropertyChanged(nameof(ExpireDateList));
                SelectedExpireDate = ExpireDateList.FirstOrDefault();
            }
        }

        public ContractExpiredInfo SelectedExpireDate
        {
            get => selectedExpireDate;
            set
            {
                selectedExpireDate = value;
                // Every assignment reloads the rows, even when the value is the same.
                LoadTShapeTicks();
            }
        }

        #endregion

        #region 加载

        public void LoadInitData()
        {
            // Custom mode skips the category, underlying and expiry lists entirely.
            if (IsCustomQuote)
            {
                LoadCustomTicks();
                return;
            }
            // One category per exchange that has options, labelled with the exchange followed by
            // 期权.
            CategoryList = Options.Select(p => p.codeId.exch).Distinct().Select(exch => new ContractCategory { Exchange = exch, Category = exch + "期权" }).ToList();
            SelectedCategory = CategoryList.FirstOrDefault();
        }

        /// <summary>当前标的与到期日的期权，按行权价配成看涨/看跌行</summary>
        private void LoadTShapeTicks()
        {
            // If either the underlying or the expiry is missing, the grid is cleared.
            if (selectedTarget == null || selectedExpireDate == null)
            {
                SetRows(new List<TShapeTickEntity>());
                return;
            }
            // Each row takes the first call and the first put at one strike, so either side may be
            // null; rows go from the highest strike to the lowest.
            var rows = Options.Where(p => p.underlying == selectedTarget.CodeID.code && p.expireDate == selectedExpireDate.Date)
                .GroupBy(p => p.strike).OrderByDescending(g => g.Key)
                .Select(g => CreateRow(g.FirstOrDefault(p => p.isCall), g.FirstOrDefault(p => !p.isCall))).ToList();
            // TargetTick is set before SetRows because CalcRows uses it to find the at-the-money
            // row.
            TargetTick = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(selectedTarget.CodeID.id);
            SetRows(rows);
            ActionChangeTargetTick?.Invoke(TargetTick);
        }

        private void LoadCustomTicks()
        {
            // Stored codes are treated as the call side; the matching put is the option with the
            // same underlying, expiry and strike. Codes the source cannot resolve are dropped.
            var rows = CustomOptionQuoteHelper.Load().Select(code => NativeQuoteSource.FindProperty(code)).Where(p => p != null)
                .Select(call => CreateRow(call, Options.FirstOrDefault(p => !p.isCall && p.underlying == call.underlying && p.expireDate == call.expireDate && p.strike == call.strike)))
                .ToList();
            var first = rows.FirstOrDefault()?.Call;
            // The target is taken from the first row's call; an empty list leaves it null.
            TargetTick = first == null ? null : OptionHelper.GetOptionTargetTick(first);
            SetRows(rows);
        }

        private static TShapeTickEntity CreateRow(NativeCodeProperty call, NativeCodeProperty put)
        {
            var data = DataManager.Instance.DataCenter.MarketDataDeepLevelData;
            var row = new TShapeTickEntity
            {
                Call = call == null ? null : data.GetTickEntity(call.codeId.id),
                Put = put == null ? null : data.GetTickEntity(put.codeId.id),
            };
            // Both callers always pass at least one non-null side, so the strike is always found.
            row.PairTickID.Price = (call ?? put).strike;
            return row;
        }

        private void SetRows(List<TShapeTickEntity> rows)
        {
            // CalcRows runs while notifications are off, so the single reset shows rows that are
            // already computed.
            DisplayTickEntities.RaiseListChangedEvents = false;
            DisplayTickEntities.Clear();
            foreach (var row in rows)
            {
                DisplayTickEntities.Add(row);
            }
            CalcRows();
            DisplayTickEntities.RaiseListChangedEvents = true;
            DisplayTickEntities.ResetBindings();
            // Subscribes each row's call, put and underlying once, keyed by this object's hash
            // code so Cleanup can unsubscribe the same set.
            var ids = rows.SelectMany(r => new[] { r.Call, r.Put, OptionHelper.GetOptionTargetTick(r.Call ?? r.Put) }).Where(t => t != null).Select(t => t.CodeID).Distinct().ToList();
            SubscribeHelper.SubscribeMarketData(ids, GetHashCode());
            IsRefresh = true;
        }

        /// <summary>每行的希腊值、实值方与平值行权价的涨跌标记</summary>
        private void CalcRows()
        {
            // The at-the-money row is the one whose strike is nearest the underlying's last price.
            // Ties go to the earlier, higher strike: with a last price of 3450, strikes 3500 and
            // 3400 are both 50 away, so the 3500 row is chosen.
            var atm = TargetTick == null ? null : DisplayTickEntities.OrderBy(r => Math.Abs(r.PairTickID.Price - TargetTick.Last)).FirstOrDefault();
            foreach (var row in DisplayTickEntities)
            {
                row.ContractCall = row.Call == null ? null : OptionHelper.CalcOptionData(row.Call);
                row.ContractPut = row.Put == null ? null : OptionHelper.CalcOptionData(row.Put);
                var target = OptionHelper.GetOptionTargetTick(row.Call ?? row.Put);
                // True when the strike is below the underlying's last price; for example, strike
                // 3400 with a last price of 3450 gives true.
                row.InTheMoney = target != null && row.PairTickID.Price < target.Last;
                // Only the at-the-money row is marked, up when FluctuationC is zero or above and
                // down otherwise; that row exists only when TargetTick is non-null.
                row.eStrikePriceType = row != atm ? StrikePriceType.Normal : TargetTick.FluctuationC >= 0 ? StrikePriceType.UpTActive : StrikePriceType.DownTActive;
            }
        }

        #endregion

        #region 行情

        private void MarketDataDeepLevelData_DataDeepLevelDataChanged(object sender, DataDeepLevelDataArgs e)
        {
            // Forwards the whole batch unfiltered; the view calls UpdateTicks back on its own
            // thread.
            UpdateTick?.Invoke(e.TickEntitys);
        }

        /// <summary>行内合约或标的有新行情时重算并刷新</summary>
        public void UpdateTicks(List<TickDeepLevelEntity> ticks)
        {
            var ids = new HashSet<long>(ticks.Select(t => t.CodeID.id));
            // A row counts as changed when its call, its put or its underlying appears in the
            // batch.
            var changed = DisplayTickEntities.Any(r => r.Call != null && ids.Contains(r.Call.CodeID.id) || r.Put != null && ids.Contains(r.Put.CodeID.id)
                || OptionHelper.GetOptionTargetTick(r.Call ?? r.Put) is TickDeepLevelEntity t && ids.Contains(t.CodeID.id));
            // A new tick for the target flags a header refresh even when no row changed.
            if (TargetTick != null && ids.Contains(TargetTick.CodeID.id))
            {
                IsRefresh = true;
            }
            if (changed)
            {
                CalcRows();
                // 逐行刷新：整表重置会清掉表格里选中的行
                for (var i = 0; i < DisplayTickEntities.Count; i++)
                {
                    DisplayTickEntities.ResetItem(i);
                }
            }
        }

        private void CustomOptionQuoteHelper_Changed()
        {
            if (!IsCustomQuote)
            {
                return;
            }
            // Changed may be raised off the UI thread, so the reload is posted to the view.
            if (view.InvokeRequired)
            {
                view.BeginInvoke(new Action(LoadCustomTicks));
            }
            else
            {
                LoadCustomTicks();
            }
        }

        #endregion

        #region 选择与组合

        public void SelectTick(TickDeepLevelEntity tick, bool notify)
        {
            if (tick == null)
            {
                return;
            }
            SelectedTickEntity = tick;
            // With notify false, only the selection is recorded.
            if (notify)
            {
                ActionChangeTick?.Invoke(tick);
                if (IsCustomQuote)
                {
                    // In custom mode the rows may have different underlyings, so the target
                    // follows the selected contract.
                    TargetTick = OptionHelper.GetOptionTargetTick(tick);
                    IsRefresh = true;
                    ActionChangeTargetTick?.Invoke(TargetTick);
                }
            }
        }

        /// <summary>组合单删去一条腿后，刷新对应勾选格</summary>
        public void UpdateBuySellStatus(CheckableWrappedTick checkableWrappedTick)
        {
            // A null wrapper or a parent that is not in the grid gives -1 and leaves the grid
            // untouched.
            var index = DisplayTickEntities.IndexOf(checkableWrappedTick?.Parent);
            if (index >= 0)
            {
                DisplayTickEntities.ResetItem(index);
            }
        }

        #endregion

        #region 自定义T型报价

        /// <summary>自定义列表中加入合约；其它方式下加入自定义T型报价</summary>
        public void InsertGoods(List<NativeCodeID> codeIds)
        {
            // Only the helper is updated here; the rows are rebuilt when it raises Changed.
            CustomOptionQuoteHelper.AddCustomOptionQuote(codeIds);
        }

        public void DeleteCustomOptionQuote(List<TShapeTickEntity> rows)
        {
            // Only rows that have a call are deleted; null rows and put-only rows are skipped.
            var codes = rows.Where(r => r?.Call != null).Select(r => r.Call.CodeID).ToList();
            if (codes.Count == 0 || ShowConfirmDialog?.Invoke("确定删除", codes) != true)
            {
                return;
            }
            // The remaining rows' call codes are saved in their current order.
            SaveCustomOptionQuote(DisplayTickEntities.Select(r => r.Call.CodeID).Where(c => !codes.Contains(c)).ToList(), false);
        }

        public void MoveUp(TShapeTickEntity row) => Move(row, -1);

        public void MoveDown(TShapeTickEntity row) => Move(row, 1);

        private void Move(TShapeTickEntity row, int offset)
        {
            var codes = DisplayTickEntities.Select(r => r.Call.CodeID).ToList();
            var index = DisplayTickEntities.IndexOf(row);
            // Moves past either end are ignored; for example, moving the first row up gives a
            // target index of -1, so nothing happens.
            if (index < 0 || index + offset < 0 || index + offset >= codes.Count)
            {
                return;
            }
            // Removing and reinserting swaps the row with its neighbour: moving c up in [a,b,c,d]
            // gives [a,b,d] and then [a,c,b,d].
            codes.RemoveAt(index);
            codes.Insert(index + offset, row.Call.CodeID);
            SaveCustomOptionQuote(codes, true);
        }

        /// <summary>按给出的顺序保存自定义列表并重新加载</summary>
        public void SaveCustomOptionQuote(List<NativeCodeID> callCodes, bool isSort)
        {
            // Saves the code strings with duplicates removed, keeping each code's first position.
            CustomOptionQuoteHelper.Save(callCodes.Select(c => c.code).Distinct().ToList());
        }

        #endregion

        public override void Cleanup()
        {
            base.Cleanup();
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -= MarketDataDeepLevelData_DataDeepLevelDataChanged;
            CustomOptionQuoteHelper.Changed -= CustomOptionQuoteHelper_Changed;
            // Removes every subscription that SetRows registered under this object's hash code.
            SubscribeHelper.UnSubscribeQuote(GetHashCode());
        }
    }
}
