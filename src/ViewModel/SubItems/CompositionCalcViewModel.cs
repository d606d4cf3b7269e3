/*
 * Keeps a bindable list of composition entries and a summary entity whose royalty, profit-loss and
 * Greek fields are the sums over that list. The constructor subscribes to deep-level market data
 * changes. Each change raises property notifications on entries whose tick code matches, then
 * re-sums the list. Adding, deleting and recalculating entries also end by re-summing, which
 * invokes ActionUpdateSummaries so the page can refresh. Cleanup must be called to detach the
 * handler; until then the data manager keeps calling into this instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using BriviVik.Modules.Services.Option;
using TBPlus.Modules.Entities.Sys;
using System.Linq;
using tbnative;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Services.GoodsProperty;
using TBPlus.Services.Model.GoodsProperty;
using TBPlus.Services.Tactic;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 份额资产
    /// </summary>
    public class CompositionCalcViewModel
    {
        #region 属性
        /// <summary>
        /// 份额资产列表
        /// </summary>
        public BindingList<CompositionCalcEntity> CompositionCalcList
        {
            get { return compositionCalcList; }
            set { compositionCalcList = value; }
        }
        /// <summary>
        /// Initialised here so the list is non-null from construction on.
        /// </summary>
        private BindingList<CompositionCalcEntity> compositionCalcList = new BindingList<CompositionCalcEntity>();

        /// <summary>
        /// 计算份额资产汇总实体
        /// </summary>
        public CompositionCalcEntity CompositionCalcSummary = new CompositionCalcEntity();

        /// <summary>
        /// 汇总更新后的回调
        /// </summary>
        public Action ActionUpdateSummaries;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CompositionCalcViewModel()
        {
            //绑定行情事件
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged += MarketDataDeepLevelData_DataDeepLevelDataChanged;
        }

        #region 方法
        /// <summary>
        /// 解绑行情事件（视图销毁时）
        /// </summary>
        public void Cleanup()
        {
            DataManager.Instance.DataCenter.MarketDataDeepLevelData.DataDeepLevelDataChanged -= MarketDataDeepLevelData_DataDeepLevelDataChanged;
        }

        /// <summary>
        /// 更新计算快照
        /// </summary>
        private void UpdateSummaries(IEnumerable<CompositionCalcEntity> summaryList)
        {
            // A null list leaves the previous totals and skips the callback.
            if (summaryList == null)
            {
                return;
            }
            // Totals are reset before accumulating, so repeated calls don't add onto earlier sums.
            this.CompositionCalcSummary.FutureRoyalty = 0;
            this.CompositionCalcSummary.CurrentRoyalty = 0;
            this.CompositionCalcSummary.ProfitLossMargin = 0;
            this.CompositionCalcSummary.Delta = 0;
            this.CompositionCalcSummary.Gamma = 0;
            this.CompositionCalcSummary.Vega = 0;
            this.CompositionCalcSummary.Theta = 0;
            this.CompositionCalcSummary.Rho = 0;
            foreach (var p in summaryList)
            {
                // Null entries are skipped rather than counted as zero.
                if (p != null)
                {
                    this.CompositionCalcSummary.FutureRoyalty += p.FutureRoyalty;
                    this.CompositionCalcSummary.CurrentRoyalty += p.CurrentRoyalty;
                    this.CompositionCalcSummary.ProfitLossMargin += p.ProfitLossMargin;
                    this.CompositionCalcSummary.Delta += p.Delta;
                    this.CompositionCalcSummary.Gamma += p.Gamma;
                    this.CompositionCalcSummary.Vega += p.Vega;
                    this.CompositionCalcSummary.Theta += p.Theta;
                    this.CompositionCalcSummary.Rho += p.Rho;
                }
            }
            this.ActionUpdateSummaries?.Invoke();//执行份额资产页面更新快照
        }
        /// <summary>
        /// 行情数据更新
        /// </summary>
        private void MarketDataDeepLevelData_DataDeepLevelDataChanged(object sender, DataDeepLevelDataArgs e)
        {
            // Nested loop over entries and ticks. An entry is notified once for each matching
            // tick, so a code that appears twice in e.TickEntitys raises it twice.
            foreach (var ccNode in this.CompositionCalcList)
            {
                foreach (var tick in e.TickEntitys)
                {
                    if (ccNode.Tick.CodeID.Equals(tick.CodeID))//在列表结点中
                    {
                        ccNode.RaiseProperty();
                    }
                }
            }
            // The summary is recomputed on every market event, even when no entry matched.
            UpdateSummaries(this.CompositionCalcList);//更新份额资产快照区块
        }

        public void DeleteCompositionCalcItem(CompositionCalcEntity cce)
        { 
            // If cce is not in the list, Remove does nothing, but the totals are still recomputed.
            this.CompositionCalcList.Remove(cce);
            UpdateSummaries(this.CompositionCalcList);
        }
        /// <summary>
        /// 更新份额资产日期
        /// </summary>
        public void UpdateCompositionDate(CompositionCalcEntity cce, DateTime dateTime, bool updateAll = false)
        {
            if (this.CompositionCalcList == null)
            {
                return;
            }

            // Only ValuationDate changes here. This method calls neither SetCompositionData nor
            // UpdateSummaries, so recalculation is left to UpdateCompositionCalc.
            if (updateAll)
            {
                this.CompositionCalcList.ForEach(it =>
                {
                    it.ValuationDate = dateTime;
                });
            }
            else
            {
                cce.ValuationDate = dateTime;
            }
        }
        /// <summary>
        /// 更新份额资产计算
        /// </summary>
        public void UpdateCompositionCalc(CompositionCalcEntity cce, bool updateAll = false)
        {
            // With updateAll, cce is ignored and may be null, as AddCodeIDList passes it.
            if (updateAll)
            {
                foreach (CompositionCalcEntity ccNode in this.CompositionCalcList)
                {
                    OptionHelper.SetCompositionData(ccNode);
                }
            }
            else
            {
                OptionHelper.SetCompositionData(cce);
            }
            UpdateSummaries(this.CompositionCalcList);
        }
        /// <summary>
        /// 添加份额资产项
        /// </summary>
        public void AddCodeIDList(List<NativeCodeID> checkedCodeIDList)
        {
            // Suppresses one ListChanged per added item. Events are switched back on below, and
            // ResetBindings then sends a single reset to the bound view.
            this.CompositionCalcList.RaiseListChangedEvents = false;//等添加完毕再统一调用

            foreach (var codeID in checkedCodeIDList)
            {
                TickDeepLevelEntity de = codeID.GetTickDeepLevelEntity();
                if (de != null)
                {
                    ContractPropertyEntity cp = de.GetContractProperty();
                    // Entries are matched by contract id. Checking a code already in the list
                    // increments that row's Number instead of adding a second row; for example,
                    // adding the same code twice gives one row with Number raised by one.
                    CompositionCalcEntity cce = this.GetCompositionCalcEntity(cp.CodeID.id);
                    if (cce != null)
                    {
                        cce.Number++;
                    }
                    else
                    {
                        CompositionCalcEntity ccNode = CreateCompositionCalcEntity(de);
                        CompositionCalcList.Add(ccNode);
                    }
                }
            }
            // Recalculates every row, including rows that existed before this call, so incremented
            // counts take effect.
            UpdateCompositionCalc(null, true);

            this.CompositionCalcList.RaiseListChangedEvents = true;
            this.CompositionCalcList.ResetBindings();
            // Totals are summed again after the bindings reset, so the callback runs against the
            // refreshed list.
            UpdateSummaries(this.CompositionCalcList);//更新快照区块
        }
        /// <summary>
        /// 创建"份额资产非自选"结点
        /// </summary>
        public CompositionCalcEntity CreateCompositionCalcEntity(TickDeepLevelEntity tick)
        {
            // A null tick yields a blank entity with default values.
            CompositionCalcEntity cce = new CompositionCalcEntity();
            if (tick != null)
            {
                ContractPropertyEntity cp = tick.GetContractProperty();
                cce.SetTickEntity(tick);
                // Name, today's valuation date and the default volatility of 20 are set only when
                // a contract property is found.
                if (cp != null)
                {
                    cce.Name = cp.CodeID.code;                              //代码名称
                    cce.ValuationDate = DateTime.Today;                     //估值日期
                    cce.Volatility = 20.0000;                               //波动率 
                }
                // GetTargetPrice returns a pair, and only its second item is used as the price.
                Tuple<double, double> d1d2 = OptionHelper.GetTargetPrice(tick);
                cce.Price = d1d2.Item2;                                     //价格
            }
            return cce;
        }
        /// <summary>
        /// get CompositionCalcItem
        /// </summary>
        public CompositionCalcEntity GetCompositionCalcEntity(long id)
        {
            CompositionCalcEntity cce = null;
            // Where is lazy, so Count and FirstOrDefault each enumerate the list. The result is
            // the first match, or null when there is none.
            var template = this.CompositionCalcList.Where(it => it.Tick.GetContractProperty().CodeID.id == id);
            if (template.Count() > 0)
            {
                cce = template.FirstOrDefault();
            }
            return cce;
        }
        #endregion
    }
}
