/*
 * Keeps a list of option legs picked for one combined order, sums their Greeks into COSummaryItem,
 * and rebuilds an expiry profit/loss curve whenever the legs change. The view takes part through
 * the public delegate fields: the view model calls them to show or hide the confirm window, bind
 * accounts and redraw charts. Trade accounts are copied from the shared data center into
 * TradeAccList, and SetSelectedTradeAccount turns the checked ones into SelectedTradeAccounts.
 * Ordering runs in two steps. PlaceOrderCmdExecute expands every leg for every selected account
 * into RspPlaceOrderList and shows the confirm window, then SendPlaceOrderCmd submits the checked
 * rows on a background task.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BriviVik.Common;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Interfaces;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using BriviVik.Modules.Services.Option;
using BriviVik.Modules.Smart;
using TBUtils.Common;
using tbnative;
using tbnative.FutureBiz;

namespace DalnoTia.Modules.Quote.ViewModel.Option
{
    /// <summary>
    /// 组合下单ViewModel
    /// </summary>
    public class CompositionOrderViewModel : BaseGangedViewModel
    {
        #region 事件

        /// <summary>
        /// 弹出下单确认窗口事件
        /// </summary>
        public Func<CompositionOrderViewModel, PlaceOrderPane, bool?> FuncShowConfirmPlaceOrder;
        /// <summary>
        /// 隐藏下单确认窗口事件
        /// </summary>
        public Action ActionHideConfirmPlaceOrder;
        /// <summary>
        /// 从列表中删除个股事件
        /// </summary>
        public Action<CheckableWrappedTick> ActionDelCompositionOrder;
        /// <summary>
        /// 向交易账户列表添加一个账户事件
        /// </summary>
        public Action<TradeAccountEntity, bool> ActionUpdateTradeAccountData;
        /// <summary>
        /// 加载交易账户数据
        /// </summary>
        public Action<BindingList<TradeAccountEntity>> ActionBindTradeAccounts;
        /// <summary>
        /// 刷新综合数据
        /// </summary>
        public Action ActionRefreshSummary;
        /// <summary>
        /// 刷新盈亏图
        /// </summary>
        public Action<CreatePointsMultiProfitLoss> ActionResetProfitChart;
        /// <summary>
        /// 选择交易账户事件
        /// </summary>
        public Func<IList<TradeAccountEntity>,IList<TradeAccountEntity>> FuncGetSelectedTradeAccount;
        /// <summary>
        /// 改变选中的标的
        /// </summary>
        public Action<TickDeepLevelEntity> ActionChangeTick;
        /// <summary>
        /// 改变选中的目标标的
        /// </summary>
        public Action<TickDeepLevelEntity> ActionChangeTargetTick;
        #endregion

        #region Command
        /// <summary>
        /// 发送下单命令
        /// </summary>
        DelegateCommand sendPlaceOrderCmd;

        /// <summary>
        /// 选择下单账户命令信道
        /// </summary>
        DelegateCommand<object> checkAllConfirmTradeAccountCmd;

        /// <summary>
        /// 发送下单命令
        /// </summary>
        public DelegateCommand SendPlaceOrderCmd
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards, so bindings never see two different commands.
                return sendPlaceOrderCmd ??
                    (sendPlaceOrderCmd = new DelegateCommand(SendPlaceOrderCmdExecute));
            }
        }

        /// <summary>
        /// 选择下单账户命令
        /// </summary>
        public DelegateCommand<object> CheckAllConfirmTradeAccountCmd
        {
            get
            {
                // Same lazy creation as SendPlaceOrderCmd; the command parameter is the check
                // state passed to CheckAllConfirmTradeAccountCmdExute.
                return checkAllConfirmTradeAccountCmd ??
                    (checkAllConfirmTradeAccountCmd =
                    new DelegateCommand<object>(CheckAllConfirmTradeAccountCmdExute));
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 组合下单列表
        /// </summary>
        public BindingList<CompositionOrderEntity> CompositionOrderList
        {
            get { return compositionOrderList; }
            set { compositionOrderList = value; }
        }
        /// <summary>
        /// 下单后返回数据列表
        /// </summary>
        public List<PlaceOrderEntity> RspPlaceOrderList
        {
            // The getter always returns a list. Assigning null through the setter only makes the
            // next read create a new empty list.
            get { return rspPlaceOrderList ?? (rspPlaceOrderList = new List<PlaceOrderEntity>()); }
            set
            {
                rspPlaceOrderList = value;
                RaisePropertyChanged("RspPlaceOrderList");
            }
        }

        /// <summary>
        /// 确认下单界面选取账户信息
        /// </summary>
        public string SelectedTradeInfo
        {
            get { return selectedTradeInfo; }
            set
            {
                selectedTradeInfo = value;
                RaisePropertyChanged("SelectedTradeInfo");
            }
        }
        /// <summary>
        /// 选取下单账户号列表
        /// </summary>
        public List<NativeTradeAccountID> SelectedTradeAccounts = new List<NativeTradeAccountID>();
        /// <summary>
        /// 交易账户
        /// </summary>
        public BindingList<TradeAccountEntity> TradeAccList
        {
            get { return tradeAccList; }
            set
            {
                tradeAccList = value;
                RaisePropertyChanged("TradeAccList");
            }
        }
        /// <summary>
        /// 组合下单标的 <see cref="CompositionOrderSummaryItem"/>
        /// </summary>
        public CompositionOrderSummaryItem COSummaryItem { get; set; } 
            = new CompositionOrderSummaryItem();
        /// <summary>
        /// 当前控件目标标的 即对应期货月的期权标的
        /// </summary>
        public TickDeepLevelEntity TargetTick
        {
            get { return targetTick; }
            set { targetTick = value; }
        }

        /// <summary>
        /// 确认下单界面 数量总和
        /// </summary>
        public PlaceOrderEntity ConfirmPoeSummary
        {
            get
            {
                // Built on first read with an empty price entity and a future-market account that
                // has empty ids and zero. This gives the confirm summary row a non-null
                // PO.tradeAcc before any order has been calculated.
                if (confirmPoeSummary == null)
                {
                    confirmPoeSummary = new PlaceOrderEntity
                    {
                        PlaceOrderDisplayPrice = new PlaceOrderDisplayPriceEntity(),
                    };
                    confirmPoeSummary.PO.tradeAcc = new NativeTradeAccountID(
                        new NativeInterLoginId(),
                        string.Empty,
                        string.Empty,
                        0,
                        NativeMarketType.NMT_FUTURE);
                }
                return confirmPoeSummary;
            }
            set
            {
                confirmPoeSummary = value;
                RaisePropertyChanged("ConfirmPoeSummary");
            }
        }
        #endregion

        #region 字段
        /// <summary>
        /// 组合下单列表
        /// </summary>
        BindingList<CompositionOrderEntity> compositionOrderList
            = new BindingList<CompositionOrderEntity>();
        /// <summary>
        /// 交易账户
        /// </summary>
        protected BindingList<TradeAccountEntity> tradeAccList
            = new BindingList<TradeAccountEntity>();
        /// <summary>
        /// 下单后返回数据列表
        /// </summary>
        List<PlaceOrderEntity> rspPlaceOrderList;
        /// <summary>
        /// 选取下单账户信息
        /// </summary>
        string selectedTradeInfo;
        /// <summary>
        /// 当前控件目标标的
        /// </summary>
        public TickDeepLevelEntity targetTick;
        /// <summary>
        /// 确认下单界面 数量总和
        /// </summary>
        PlaceOrderEntity confirmPoeSummary;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CompositionOrderViewModel() : base()
        {
            // Both handlers are attached to the shared DataManager singleton, which keeps this
            // view model referenced until Cleanup detaches them.
            DataManager.Instance.DataCenter.TradeAccountData.TradeAccountDataChanged +=
                TradeAccountData_TradeAccountDataChanged;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged +=
                MarketDataDeepLevelData_DataDeepLevelDataChanged;
        }

        /// <summary>
        /// 加载交易账户数据
        /// </summary>
        public void LoadData()
        {
            LoadTradeAccData();
        }

        private void LoadTradeAccData()
        {
            var data = DataManager.Instance.DataCenter.TradeAccountData.GetTradeAccountList();
            // Accounts are ordered by TradeId, so the bound list has a stable order no matter how
            // the data center returns them.
            data = data.OrderBy((item) => { return item.TradeId; }).ToList();
            TradeAccList.Clear();
            foreach (var entity in data)
            {
                // Each account is cloned and checked, so later IsChecked changes land on these
                // copies and not on the data center's entities.
                var n = (TradeAccountEntity)entity.Clone();
                n.IsChecked = true;
                TradeAccList.Add(n);
            }
            // Passing the full list back leaves every account checked, binds the list to the view
            // and recomputes the selection text.
            SetTradeAccounts(data);
        }

        /// <summary>
        /// 设置提交下单后生成的交易账户（通常为子账户）账户信息
        /// </summary>
        /// <param name="tradeAccounts">交易账户</param>
        public void SetTradeAccounts(IEnumerable<TradeAccountEntity> tradeAccounts)
        {
            // The projection is lazy, so GetTradeAccount runs again for each TradeAccList item in
            // the loop below. A null argument returns before anything is bound.
            var pTradeAccounts = tradeAccounts?.Select((it) => { return it.GetTradeAccount(); });
            if (pTradeAccounts == null)
            {
                return;
            }

            foreach (var item in TradeAccList)
            {
                var pItem = false;
                foreach (var acc in pTradeAccounts)
                {
                    // Accounts are matched by Equals on their account ids. For example, with
                    // TradeAccList A, B, C and an argument holding only B, B ends checked and A
                    // and C unchecked.
                    if (acc.Equals(item.GetTradeAccount()))
                    {
                        pItem = true;
                        break;
                    }
                }
                item.IsChecked = pItem;
            }
            // The view is rebound first, then SelectedTradeAccounts and SelectedTradeInfo are
            // rebuilt from the new check states.
            ActionBindTradeAccounts?.Invoke(TradeAccList);
            SetSelectedTradeAccount();
        }



        /// <summary>
        /// 设置选中的交易账户
        /// </summary>
        public virtual void SetSelectedTradeAccount()
        {
            int nCheckedCount = 0;
            string strAccInfo = string.Empty;
            // The list is rebuilt from scratch on each call. Only accounts that the view's
            // FuncGetSelectedTradeAccount returns and that are both checked and enabled are
            // counted.
            SelectedTradeAccounts.Clear();
            foreach (var item in FuncGetSelectedTradeAccount?.Invoke(TradeAccList))
            {
                if (item.IsChecked && item.IsEnabled)
                {
                    SelectedTradeAccounts.Add(item.GetTradeAccount());
                    // strAccInfo ends as the TradeId of the last matching account; it is shown
                    // only when exactly one matched.
                    strAccInfo = item.TradeId;
                    ++nCheckedCount;
                }
            }

            // For example, 0 accounts give "请选取账户", one account with TradeId 1001 gives "账户：1001",
            // and three give "多账户 (3)".
            SelectedTradeInfo = nCheckedCount == 0 ? "请选取账户" :
                nCheckedCount > 1 ? string.Format("多账户 ({0})", nCheckedCount) :
                string.Format("账户：{0}", strAccInfo);
        }

        /// <summary>
        /// 解除事件绑定
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            DataManager.Instance.DataCenter.TradeAccountData.TradeAccountDataChanged -=
                TradeAccountData_TradeAccountDataChanged;
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -=
                MarketDataDeepLevelData_DataDeepLevelDataChanged;
        }

        /// <summary>
        /// 处理交易账户数据更新事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">内容</param>
        private void TradeAccountData_TradeAccountDataChanged(object sender,
            TradeAccountArgs e)
        {
            // The handler only forwards the change to the view. The bool is true only for a Remove
            // action; TradeAccList itself is left untouched here.
            ActionUpdateTradeAccountData?.Invoke(e.TradeAccountEntity,
                e.Action == DataCollectionChangedAction.Remove);
        }

        /// <summary>
        /// 维护下单账户列表
        /// </summary>
        /// <param name="tradeAccountEntity">交易账户</param>
        /// <param name="isRomove">是否移除账户</param>
        public void UpdateTradeAccountData(TradeAccountEntity tradeAccountEntity, bool isRomove)
        {
            var isExit = false;
            // The first entry equal to the incoming account is either removed or replaced by a
            // fresh clone that keeps the old entry's check state. An account not found in the list
            // is appended as checked.
            for (int i = 0; i < TradeAccList.Count; i++)
            {
                var item = TradeAccList[i];
                if (item.Equals(tradeAccountEntity))
                {
                    isExit = true;
                    if (isRomove)
                    {
                        TradeAccList.Remove(TradeAccList[i]);
                        break;
                    }
                    else
                    {
                        var n = (TradeAccountEntity)tradeAccountEntity.Clone();
                        n.IsChecked = TradeAccList[i].IsChecked;
                        TradeAccList[i] = n;
                        break;
                    }
                }
            }
            if (!isExit)
            {
                var n = (TradeAccountEntity)tradeAccountEntity.Clone();
                n.IsChecked = true;
                TradeAccList.Add(n);
            }
            // The list is replaced by a new BindingList sorted by TradeId, which raises
            // TradeAccList change. It is then rebound and the selection is recomputed, because
            // added or removed accounts change SelectedTradeAccounts.
            TradeAccList = new BindingList<TradeAccountEntity>
                (TradeAccList.OrderBy((it) => { return it.TradeId; }).ToList());
            ActionBindTradeAccounts.Invoke(TradeAccList);
            SetSelectedTradeAccount();
        }

        private void MarketDataDeepLevelData_DataDeepLevelDataChanged(object sender,
            BriviVik.Modules.Services.DataDeepLevelDataArgs e)
        {
            // Each leg whose contract CodeID appears in the updated ticks refreshes its bound
            // values through RaiseProperty. A leg is refreshed once per matching tick in the
            // batch.
            foreach (CompositionOrderEntity item in CompositionOrderList)
            {
                foreach (var item1 in e.TickEntitys)
                {
                    if (item.GetCheckableWrappedTick().ExternWrappedTick.CodeID.Equals(item1.CodeID))
                    {
                        item.RaiseProperty();
                    }
                }
            }

            // Greeks totals are recomputed after every quote batch; the profit chart is not
            // redrawn here.
            UpdateCOSummaryItem();
        }

        #region 组合下单

        /// <summary>
        /// 接收到联动消息
        /// </summary>
        /// <param name="gangedMsg">联动消息</param>
        public override void ReceiveGangedMsg(GangedMsg gangedMsg)
        {
        }

        /// <summary>
        /// 添加或移除组合下单个股
        /// </summary>
        /// <param name="checkableWrappedTick">组合下单个股数据选中状态</param>
        public void AddOrUpdateCompositionOrder(CheckableWrappedTick checkableWrappedTick)
        {
            // 与已选中的期权个股有冲突时，移除 returnEntity[i]
            CompositionOrderEntity returnEntity = null;
            IEnumerable<CompositionOrderEntity> collection = null;
            bool isRemove = false;

            // The new entry is filled in before the lookup, but it is used only when no existing
            // leg matches. Its defaults are analysis on, quantity 1 and MktCrossPrice.
            var compositionOrderEntity = new CompositionOrderEntity();
            compositionOrderEntity.SetShapeTickEntity(checkableWrappedTick);
            compositionOrderEntity.IsAnalysis = true;
            compositionOrderEntity.OrderNumber = 1;
            compositionOrderEntity.PriceType = PlaceOrderPriceType.MktCrossPrice;

            // Choosed is compared with true, so both false and null count as a request to remove.
            isRemove = !(checkableWrappedTick.Choosed == true);

            // A leg matches only on the same CodeID and the same Direct, so a buy and a sell of
            // one contract are kept as two separate legs.
            collection = CompositionOrderList.Where((it) =>
            {
                return it.GetCheckableWrappedTick().ExternWrappedTick.CodeID
                    .Equals(checkableWrappedTick.ExternWrappedTick.CodeID)
                    && it.Direct == checkableWrappedTick.Direct;
            });

            if (collection != null && collection.Count() > 0)
            {
                returnEntity = collection.FirstOrDefault();
            }

            compositionOrderEntity.Name = checkableWrappedTick.ExternWrappedTick.StrSymbolName;
            compositionOrderEntity.Price = checkableWrappedTick.ExternWrappedTick.Last;
            compositionOrderEntity.BuyPrice = checkableWrappedTick.ExternWrappedTick.Bid0;
            compositionOrderEntity.SellPrice = checkableWrappedTick.ExternWrappedTick.Ask0;
            // For example, a contract unit of 10 and a FBigPointValue of 5 give UBigPoint 50.
            compositionOrderEntity.UBigPoint = checkableWrappedTick.ExternWrappedTick.GetContractProperty().NContractUnit
                * checkableWrappedTick.ExternWrappedTick.GetContractProperty().FBigPointValue;

            // There are three cases. A match with a remove request deletes the existing leg. A
            // match with Choosed true keeps the existing leg unchanged. No match adds the new
            // entry, whatever Choosed is.
            if (returnEntity != null)
            {
                if (isRemove)
                {
                    CompositionOrderList.Remove(returnEntity);
                }
            }
            else
            {
                CompositionOrderList.Add(compositionOrderEntity);
            }
            UpdateCOSummaryItem();
            ResetProfitChart();
        }

        /// <summary>
        /// 删除组合下单条目
        /// </summary>
        /// <param name="coe">组合下单条目实体</param>
        public void DeleteCompositionOrder(CompositionOrderEntity coe)
        {
            CompositionOrderList.Remove(coe);
            UpdateCOSummaryItem();
            // The source tick is unchecked and passed to the view, so the leg's row elsewhere
            // reflects the removal as well.
            coe.GetCheckableWrappedTick().Choosed = false;
            ActionDelCompositionOrder?.Invoke(coe.GetCheckableWrappedTick());
            // The chart is redrawn after each single deletion, including each step of
            // ClearCompositionOrderList.
            ResetProfitChart();
        }
        /// <summary>
        /// 主动试算组合下单
        /// </summary>
        public void AnalysisCompositionOrder()
        {
            UpdateCOSummaryItem();
            ResetProfitChart();
        }

        /// <summary>
        /// 刷新总计策略条目
        /// </summary>
        public void UpdateCOSummaryItem()
        {
            // MaxProfit and MaxLoss are set in ResetProfitChart, from the curve the chart draws.
            COSummaryItem.Delta = 0;
            // The totals are reset and then summed over all legs, so an empty list leaves Delta,
            // Gamma, Vega and Theta at zero.
            COSummaryItem.Gamma = 0;
            COSummaryItem.Vega = 0;
            COSummaryItem.Theta = 0;
            foreach (var item in CompositionOrderList)
            {
                COSummaryItem.Delta += item.Delta;
                COSummaryItem.Gamma += item.Gamma;
                COSummaryItem.Vega += item.Vega;
                COSummaryItem.Theta += item.Theta;
            }

            // COSummaryItem raises no notification here; the view refreshes it through
            // ActionRefreshSummary.
            ActionRefreshSummary?.Invoke();
        }

        /// <summary>
        /// 发送下单命令执行体
        /// </summary>
        private void SendPlaceOrderCmdExecute()
        {
            // PlaceOrder returns as soon as its task is started, so the confirm window is hidden
            // before any order result is known.
            PlaceOrder();
            ActionHideConfirmPlaceOrder?.Invoke();
        }

        private void CheckAllConfirmTradeAccountCmdExute(object obj)
        {
            if (RspPlaceOrderList == null || obj == null)
            {
                return;
            }
            // The parameter must be a boxed bool. Every confirm row takes that value, so one
            // checkbox checks or unchecks them all.
            var pCheck = (bool)obj;
            foreach (var item in RspPlaceOrderList)
            {
                item.IsChecked = pCheck;
            }
        }

        public void PlaceOrderCmdExecute()
        {
            // With no legs the call returns silently; with no selected account a warning dialog is
            // shown instead.
            if (CompositionOrderList == null || CompositionOrderList.Count() <= 0)
            {
                return;
            }

            if (SelectedTradeAccounts.Count <= 0)
            {
                ClientMessage.ShowMessage("提示", ENotifyMsgType.NMTDialog,
                    ENotifyMsgLevel.NMLWarning, string.Format("{0}", "请先选取交易账户"));
                return;
            }

            // RspPlaceOrderList is rebuilt before the confirm window opens, so the window always
            // shows the current legs and accounts; the returned order list is not used here.
            CalcPlaceOrder();
            FuncShowConfirmPlaceOrder?.Invoke(this, PlaceOrderPane.TradeMgr);
        }




        /// <summary>
        /// 开始进行下单
        /// </summary>
        private void PlaceOrder()
        {
            if (RspPlaceOrderList == null || RspPlaceOrderList.Count < 1)
            {
                return;
            }

            // The background task loops over this snapshot of the rows, not over
            // RspPlaceOrderList, which CalcPlaceOrder clears and refills.
            var poeList = RspPlaceOrderList.ToList();
            Task.Run(
             () =>
             {
                 // This initial rule is replaced for each submitted row by GetImplementRule.
                 var implementRule = new ImplementRule()
                 {
                     value = 0,
                     offset = 0,
                     type = ImplementRuleType.Immediately
                 };
                 var poList = new List<PlaceOrder>();
                 foreach (var poe in poeList)
                 {
                     // Only checked rows are sent, each as its own request with a one-item list;
                     // poList is cleared and reused between requests.
                     if (poe.IsChecked == true)
                     {
                         poList.Clear();
                         poList.Add(poe.PO);
                         implementRule = GetImplementRule(poe);
                         var result = DataManager.Instance.TradeCenterClr
                             .ReqPlaceOrder(poList, implementRule);
                         // A non-zero errCode shows an error for that order, and the loop goes on
                         // with the next row.
                         if (result.errCode != 0)
                         {
                             ClientMessage.ShowMessage("错误",
                                 ENotifyMsgType.NMTMessageBox, ENotifyMsgLevel.NMLFatal,
                                 string.Format("下单失败: {0}", result.errMsg));
                         }
                     }
                 }
             }).ContinueWith(t =>
             {
                 // The continuation runs only when the task throws and reports the innermost
                 // exception's message. Orders sent before the exception stay sent.
                 ClientMessage.ShowMessage("错误",
                     ENotifyMsgType.NMTMessageBox, ENotifyMsgLevel.NMLFatal,
                     string.Format("下单失败: {0}", t.Exception?.GetBaseException().Message));
             }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// 计算下单数据
        /// </summary>
        private List<PlaceOrder> CalcPlaceOrder()
        {
            // Accounts form the outer loop and legs the inner one. For example, 2 accounts and 3
            // legs give 6 orders: the 3 legs for the first account, then the 3 for the second.
            var poLst = new List<PlaceOrder>();
            RspPlaceOrderList.Clear();
            foreach (var accId in SelectedTradeAccounts)
            {
                foreach (var coe in CompositionOrderList)
                {
                    // Each order gets a new Guid as clientOrderFlag, the leg's Price and quantity,
                    // and always opens a position (PositionType.Open), whether the leg's Direct is
                    // an open or close variant.
                    var po = new PlaceOrder()
                    {
                        clientOrderFlag = Guid.NewGuid().ToString(),
                        quantity = coe.OrderNumber,
                        orderType = 0,
                        detail = new PlaceOrderData()
                        {
                            codeId = coe.GetCheckableWrappedTick().ExternWrappedTick.CodeID,
                            direct = ConvertToDirect(coe.Direct),
                            psType = PositionType.Open,
                            price = coe.Price,
                            orderPriceType = GetOrderPriceType(coe.PriceType),
                            insertTime = ClientUtils.DateTimeToLongDate(DateTime.Now),
                            aimType = AimType.Static,
                        },
                        algorithmTradeDatas = string.Empty,
                        tradeAcc = accId,
                    };
                    po.detail.orderSource = "交易师";

                    // 确认下单面板 数据
                    var poe = new PlaceOrderEntity(po)
                    {
                        ShowPlacePrice = CommonHelper.GetPriceTypeString(coe.PriceType),
                        PriceType = coe.PriceType,
                        Offset = 0
                    };
                    // The volume rule is fixed to the leg's OrderNumber, which matches the order
                    // quantity.
                    poe.SetPlaceOrderRule(new PlaceOrderRule()
                    {
                        type = ETraderVolumeRule.Fix,
                        value = coe.OrderNumber
                    });
                    poLst.Add(po);
                    RspPlaceOrderList.Add(poe);
                }
            }
            // The summary row is updated once all rows exist, so its count and total cover every
            // account and leg.
            UpdateConfirmPoSummaries();
            return poLst;
        }

        protected ImplementRule GetImplementRule(PlaceOrderEntity poe)
        {
            var rule = new ImplementRule()
            {
                type = default(ImplementRuleType),
                value = 0,
                offset = 0
            };

            // The rule value is always the order price; only type and offset depend on the price
            // type.
            rule.value = poe.PO.detail.price;
            switch (poe.PriceType)
            {
                // SequenceDelayPrice and FollowPricePA, like MktPriceWithSlippage, move the price
                // once with offset 0. MktCrossPrice sends immediately, and any other type keeps
                // default(ImplementRuleType) from the initializer.
                case PlaceOrderPriceType.SequenceDelayPrice:
                case PlaceOrderPriceType.FollowPricePA:
                    rule.type = ImplementRuleType.OncePriceMove;
                    rule.offset = 0;
                    break;
                case PlaceOrderPriceType.MktPriceWithSlippage:
                    rule.type = ImplementRuleType.OncePriceMove;
                    break;
                case PlaceOrderPriceType.MktCrossPrice:
                    rule.type = ImplementRuleType.Immediately;
                    break;
            }
            return rule;
        }

        /// <summary>
        /// 设置目标标的
        /// </summary>
        /// <param name="targetTick">目标标的</param>
        public void SetTargetTick(TickDeepLevelEntity targetTick)
        {
            // A null target is ignored. Any other target, even the same one, clears all legs
            // through DeleteCompositionOrder, so the view ticks are unchecked and the chart is
            // redrawn.
            if (targetTick == null)
            {
                return;
            }
            TargetTick = targetTick;
            ClearCompositionOrderList();
        }

        /// <summary>
        /// 更新确认下单界面相关数据
        /// </summary>
        public virtual void UpdateConfirmPoSummaries()
        {
            if (RspPlaceOrderList == null)
            {
                // TradeId is reused to hold the row count as text.
                ConfirmPoeSummary.TradeId = "0";
                return;
            }

            // For example, 6 rows of quantity 2 give TradeId "6" and Quantity 12.
            ConfirmPoeSummary.TradeId = RspPlaceOrderList.Count.ToString();
            ConfirmPoeSummary.Quantity = 0;
            foreach (PlaceOrderEntity item in RspPlaceOrderList)
            {
                ConfirmPoeSummary.Quantity += item.Quantity;
            }
        }

        /// <summary>
        /// 清空所有组合下单条目
        /// </summary>
        public void ClearCompositionOrderList()
        {
            if (CompositionOrderList == null || CompositionOrderList.Count <= 0)
            {
                return;
            }

            // The loop walks backwards because DeleteCompositionOrder removes each item from the
            // list; walking forward by index would skip entries.
            for (int i = CompositionOrderList.Count - 1; i >= 0; i--)
            {
                var item = CompositionOrderList[i];
                DeleteCompositionOrder(item);
            }
        }

        /// <summary>
        /// 转换下单价格规则
        /// </summary>
        /// <param name="placeOrderPriceType">价格规则</param>
        /// <returns>价格规则</returns>
        public OrderPriceType GetOrderPriceType(PlaceOrderPriceType placeOrderPriceType)
        {
            // Only FixedPrice and LatestPrice map explicitly; every other price type, including
            // the market ones, becomes FixPrice.
            switch (placeOrderPriceType)
            {
                case PlaceOrderPriceType.FixedPrice:
                    return OrderPriceType.FixPrice;
                case PlaceOrderPriceType.LatestPrice:
                    return OrderPriceType.LatestPrice;
                default:
                    return OrderPriceType.FixPrice;
            }
        }

        /// <summary>
        /// 转换买入类别
        /// </summary>
        public Direct ConvertToDirect(ChooseBuySellType chooseBuySellType)
        {
            Direct direct = Direct.Buy;
            // Open and close variants of the same side map to the same Direct; an unlisted value
            // keeps the initial Buy.
            switch (chooseBuySellType)
            {
                case ChooseBuySellType.OpenBuy:
                case ChooseBuySellType.CloseBuy:
                    direct = Direct.Buy;
                    break;
                case ChooseBuySellType.OpenSell:
                case ChooseBuySellType.CloseSell:
                    direct = Direct.Sell;
                    break;
            }
            return direct;
        }

        /// <summary>
        /// 获取多空收益试算 (pointCount为试算准确度)
        /// </summary>
        /// <param name="pointCount">试算准确度</param>
        /// <returns>多空收益</returns>
        public CreatePointsMultiProfitLoss GetCreatePointsMultiProfitLoss(int pointCount)
        {
            // A zero or negative count falls back to 320 points. With no target tick, 0 is passed
            // as the target's last price.
            pointCount = pointCount <= 0 ? 320 : pointCount;
            var targetLast = this.TargetTick != null ? this.TargetTick.Last : 0;
            CreatePointsMultiProfitLoss cp =
                new CreatePointsMultiProfitLoss(pointCount, targetLast);
            // RspPlaceOrderList is read through its getter, which always returns a list, so the
            // loop below always runs.
            if (RspPlaceOrderList == null)
            {
                return cp;
            }

            foreach (var item in CompositionOrderList)
            {
                // Only legs marked IsAnalysis contribute to the curve. AddOrUpdateCompositionOrder
                // turns this on for every new leg.
                if (item.IsAnalysis)
                {
                    // A target leg passes its own last price and 0 as the third argument. Any
                    // other leg passes its parent's PairTickID.Price and its own Price.
                    if (item.IsTarget)
                    {
                        var itemlast = item.GetCheckableWrappedTick().ExternWrappedTick.Last;
                        cp.Add(item.Direct, itemlast, 0, item.OrderNumber);
                    }
                    else
                    {
                        cp.Add(item.Direct, item.GetCheckableWrappedTick().Parent.PairTickID.Price,
                            item.Price, item.OrderNumber);
                    }
                }
            }
            return cp;
        }

        private void ResetProfitChart()
        {
            var pCreate = GetCreatePointsMultiProfitLoss(320);
            // MaxProfit and MaxLoss are the highest and lowest points of this expiry profit curve.
            var profitPoints = pCreate.CreatePoints();
            // MaxProfit and MaxLoss are the highest and lowest Y over the 320 generated points, or
            // 0 when CreatePoints returns null.
            COSummaryItem.MaxProfit = profitPoints == null ? 0 : profitPoints.Max(x => x.Y);
            COSummaryItem.MaxLoss = profitPoints == null ? 0 : profitPoints.Min(x => x.Y);
            ActionResetProfitChart?.Invoke(pCreate);
        }
        #endregion
    }
}
