/*
 * Holds the settings used when creating a report: a data range, goods trade settings, unit trade
 * settings and tactics, with the first and last delegated to injected child view models. Reset
 * loads the default goods setting model for a key through the injected service, forces its quote
 * type to primary index, and copies the parts into the child and setting objects. Tactic settings
 * come from a static list that every instance shares, and the add-formula command forwards to the
 * tactics child view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.Mvvm;
using static BriviVik.Common.SysGlobals;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.TradeUnit.Views;
using TBPlus.Modules.Entities.Account;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Services.Model.GoodsProperty;
using TBUtils.Common;
namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    [Export(typeof(ReportCreatorViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportCreatorViewModel : DocumentModuleViewModel
    {
        public DataRangeSettingViewModel DataRangeSettingViewModel { get; set; }
        public GoodsTradeSetting GoodsTradeSetting { get; set; }
        public CTradeUnitTradeSetting UnitTradeSetting { get; set; }
        public bool IsBatchLayer { get; set; }

        /// <summary>
        /// Calls NormalCommon.ToList on every read rather than caching the result; the two getters
        /// below do the same.
        /// </summary>
        public IList<KeyValuePair<Enum, string>> ServiceCharges { get {
            return NormalCommon.ToList(typeof(ETradeSimulatorCommissionFlag));
        } }
        public IList<KeyValuePair<Enum, string>> ServiceDirections { get {
            return NormalCommon.ToList(typeof (ETradeServiceDirection));
        } }
        public IList<KeyValuePair<Enum, string>> SlipPointTypes { get {
            return NormalCommon.ToList(typeof(ETradeSlipPoint));
        } }

        /// <summary>
        /// Static, so all instances see the same list; Reset passes it to the tactics view model.
        /// </summary>
        public static List<CTacticSetting>LastTacticSettings=new List<CTacticSetting>();

        public TacticsOnCreateUnitViewModel TacticsOnCreateUnitViewModel { get; set; }

        private IGoodsSettingService m_service;

        [ImportingConstructor]
        public ReportCreatorViewModel(DataRangeSettingViewModel dataRangeSettingViewModel,
            TacticsOnCreateUnitViewModel tacticsOnCreateUnitViewModel,
            IGoodsSettingService service
            )
        {
            m_service = service;
            this.DataRangeSettingViewModel = dataRangeSettingViewModel;
            TacticsOnCreateUnitViewModel = tacticsOnCreateUnitViewModel;
            // Created once here so that Reset copies values into the existing objects instead of
            // replacing them.
            this.GoodsTradeSetting = new GoodsTradeSetting();
            this.UnitTradeSetting = new CTradeUnitTradeSetting();
        }
        public void Reset(GoodsKey goodsKey)
        {
            // Loads the default settings for the given goods key.
            var gsm = m_service.GetGoodsSettingModelFromDefault(goodsKey, true);
            // Set before Init so the data-range view model is initialised with the primary index
            // quote type.
            gsm.KChartGoodsDataSetting.TradeQuoteType=eTradeQuoteType.PrimaryIndex;
            this.DataRangeSettingViewModel.Init(gsm.DataRangeSetting, gsm.KChartGoodsDataSetting);
            this.GoodsTradeSetting.CopyFrom(gsm.TradeSetting, true, true, true);
            // Taken from the global system settings, not from the goods model, so this part does
            // not depend on goodsKey.
            this.UnitTradeSetting.CopyFrom(GlSysSettings.SysTradeSettings.ProgramTradeSysSetting.UnitTradeSetting);
            TacticsOnCreateUnitViewModel.Reset(LastTacticSettings);
        }

        private DelegateCommand addFormulaCommand;

        public DelegateCommand AddFormulaCommand
        {
            get
            {
                // Builds the command on first read and returns the same instance afterwards.
                return this.addFormulaCommand ??
                       (this.addFormulaCommand = new DelegateCommand(this.AddFormula_Executed));
            }
        }

        private void AddFormula_Executed()
        {
            TacticsOnCreateUnitViewModel.AppendTactticCommand.Execute(null);
        }
    }
}
