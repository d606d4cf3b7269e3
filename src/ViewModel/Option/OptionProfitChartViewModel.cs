/*
 * Holds the profit chart's inputs: expected valid days, a maximum for them, expected volatility,
 * the no-expire flag, the target tick, the legs and the curve object. Changing days or volatility
 * raises ActionParamsChanged. Changing IsNoExpire raises ActionNoExpireChanged unless Updating is
 * true. Every deep-level quote batch from the shared data center is passed to the view through
 * UpdateTick, and SetTargetTick(list) picks the current target out of such a batch. The
 * constructor's subscription is removed in Cleanup.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using BriviVik.Common;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using BriviVik.Modules.Services.Option;
using BriviVik.Modules.Smart;

namespace DalnoTia.Modules.Quote.ViewModel.Option
{
    /// <summary>
    /// 盈亏图vm
    /// </summary>
    public class OptionProfitChartViewModel : ViewModelCore
    {
        public Action ActionParamsChanged;
        public Action ActionNoExpireChanged;
        public Action ActionUpdateTargetTick;
        public Action<List<TickDeepLevelEntity>> UpdateTick;
        /// <summary>
        /// 预期有效天数
        /// </summary>
        int customValidDays;
        /// <summary>
        /// 最大有效天数
        /// </summary>
        int maxValidDays;
        /// <summary>
        /// 预期波动率
        /// </summary>
        double customVolatility;

        /// <summary>
        /// While true, the IsNoExpire setter still notifies the binding but skips
        /// ActionNoExpireChanged, so the flag can be set without starting a recalculation.
        /// </summary>
        public bool Updating
        {
            get;
            set;
        }
        /// <summary>
        /// 当前控件目标标的 即对应期货月的期权标的 用于计算 盈亏
        /// </summary>
        public TickDeepLevelEntity targetTick;

        public TickDeepLevelEntity TargetTick
        {
            get { return targetTick; }
            set { targetTick = value; }
        }

        public int CustomValidDays
        {
            get { return customValidDays; }
            set
            {
                // The setter notifies and calls ActionParamsChanged on every assignment, even when
                // the value is unchanged.
                customValidDays = value;
                RaisePropertyChanged("CustomValidDays");
                ActionParamsChanged?.Invoke();
            }
        }

        public int MaxValidDays
        {
            get { return maxValidDays; }
            set
            {
                maxValidDays = value;
                RaisePropertyChanged("MaxValidDays");
            }
        }

        public double CustomVolatility
        {
            get { return customVolatility; }
            set
            {
                customVolatility = value;
                RaisePropertyChanged("CustomVolatility");
                ActionParamsChanged?.Invoke();
            }
        }
        private bool isNoExpire = true;
        public bool IsNoExpire
        {
            get { return isNoExpire; }
            set
            {
                isNoExpire = value;
                RaisePropertyChanged("IsNoExpire");
                if (!Updating)
                {
                    ActionNoExpireChanged?.Invoke();
                }
            }
        }

        public IEnumerable<CompositionOrderEntity> CompositionOrderList { get; set; }

        public CreatePointsMultiProfitLoss CP { get; set; }


        public OptionProfitChartViewModel() : base()
        {
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged +=
               MarketDataDeepLevelData_DataDeepLevelDataChanged;
        }

        private void MarketDataDeepLevelData_DataDeepLevelDataChanged(object sender, DataDeepLevelDataArgs e)
        {
            // The whole batch is forwarded unfiltered; picking out the target's tick is left to
            // SetTargetTick(list).
            UpdateTick?.Invoke(e.TickEntitys);
        }

        public void SetTargetTick(List<TickDeepLevelEntity> tickEntitys)
        {
            foreach (var item in tickEntitys)
            {
                // A tick is applied only when a target is already set and its CodeID matches. With
                // no target nothing happens, and if the batch holds the same code twice, the last
                // one wins.
                if (TargetTick?.CodeID.Equals(item.CodeID) ?? false)
                {
                    SetTargetTick(item);
                }
            }
        }

        public void SetTargetTick(TickDeepLevelEntity targetTick)
        {
            if (targetTick == null)
            {
                return;
            }
            TargetTick = targetTick;
            ActionUpdateTargetTick?.Invoke();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Detaching here releases the reference that the shared data center holds through the
            // handler subscribed in the constructor.
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -=
            MarketDataDeepLevelData_DataDeepLevelDataChanged;
        }
    }
}
