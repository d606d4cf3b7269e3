/*
 * Shows the exchange position ranking for one contract on one date as an MVVM document. Init sets
 * the contract field directly and then sets the date. Setting either CurrentCPEntity or QueryDate
 * reruns the service query, which refills the bound list in place. ShowSummaryChartCommand opens a
 * chart unit for the current contract in K-line and summary view.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using TBControls;
using BriviVik.Common.Interface;
using BriviVik.Modules.Entities;
using TBPlus.Modules.Entities.Sys;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces.Sys;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Services.Model.GoodsProperty;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 交易所仓单视图模型
    /// </summary>
    [Export(typeof(ExchangPositionOrderViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ExchangPositionOrderViewModel : TBViewModel, IDocumentContent
    {
        /// <summary>
        /// Resolved once in the constructor from the service locator, and reused by Query on every
        /// refresh.
        /// </summary>
        private IExchangePositionOrderService exchangePositionOrderService;

        /// <summary>
        /// 仓单排名绑定
        /// </summary>
        public BindingList<ExchangePositionOrderModel> ListExchangePosition { get; set; } = new BindingList<ExchangePositionOrderModel>();
        /// <summary>
        /// 仓单排名选择
        /// </summary>
        public List<ExchangePositionOrderModel> SelectedExchangePositionList { get; set; } = new List<ExchangePositionOrderModel>();
        private BriviVik.Modules.Entities.ContractPropertyEntity currentCPEntity;
        /// <summary>
        /// 当前查询的合约
        /// </summary>
        public ContractPropertyEntity CurrentCPEntity
        {
            get { return currentCPEntity; }
            set
            {
                // The equality check skips the requery when the same entity is assigned again.
                if (currentCPEntity == value) return;
                currentCPEntity = value;
                RaisePropertyChanged("CurrentCPEntity");
                // The requery uses the date already set, so assigning only the contract refreshes
                // it with the previous date.
                Query(this.currentCPEntity.CodeID, this.QueryDate);
            }
        }

        public DateTime QueryDate
        {
            get { return GetProperty(() => QueryDate); }
            set
            {
                SetProperty(() => QueryDate, value);
                // Reads the contract from the field, so the contract must already be set when the
                // date is assigned; Init assigns it first for that reason. Query runs after
                // SetProperty even when the date is unchanged.
                Query(this.currentCPEntity.CodeID, this.QueryDate);
            }
        }

        public ExchangPositionOrderViewModel()
        {
            exchangePositionOrderService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                .GetInstance<IExchangePositionOrderService>();
            InitCommands();
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommands()
        {
            this.ShowSummaryChartCommand = new DelegateCommand(ShowSummaryChart_Executed);
        }
        #region 命令
        public DelegateCommand ShowSummaryChartCommand { get; set; }

        private void ShowSummaryChart_Executed()
        {
            var goodsSettingService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                .GetInstance<IGoodsSettingService>();

            var moduleService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current
               .GetInstance<BriviVik.Common.Interface.IModuleService>();
            // Builds a trade unit holding one goods, named with the contract code. The goods comes
            // from the default settings for the contract and is marked selected before the chart
            // is shown.
            var unit = new TradeUnitModel
            {
                GroupName = "交易所持仓排名",
                UnitName = "统计图表---" + this.currentCPEntity.Code
            };

            var goodsModel = goodsSettingService.GetGoodsSettingModelFromDefault(new GoodsKey(this.currentCPEntity.CodeID));
            var gModel = new TradeGoodsModel(new GoodsSettingModel(goodsModel));
            unit.Goods.Add(gModel);
            gModel.Selected = true;
            moduleService.ShowKChartUserControl(unit, eTradeQuoteType.KLineAndSummary);
        }
        #endregion

        public void Init(tbnative.NativeCodeID nativeCodeID, DateTime dt)
        {
            // Assigns the field rather than the property, so only the date assignment below
            // triggers a query and Init runs one query.
            this.currentCPEntity = new BriviVik.Modules.Entities.ContractPropertyEntity(nativeCodeID);
            this.QueryDate = dt;
        }
        private void Query(tbnative.NativeCodeID nativeCodeID, DateTime dt)
        {
            var list = exchangePositionOrderService.Query(nativeCodeID, dt);
            // Clears and refills the existing BindingList instead of replacing it, so bindings to
            // ListExchangePosition keep working. An empty result leaves the list empty.
            this.ListExchangePosition.Clear();
            list.ForEach(c => this.ListExchangePosition.Add(c));
        }

        #region IDocumentContent

        public IDocumentOwner DocumentOwner { get; set; }

        public void OnClose(CancelEventArgs e)
        {
        }

        public void OnDestroy()
        {
        }

        public object Title => "交易所持仓排名";

        #endregion
    }
}
