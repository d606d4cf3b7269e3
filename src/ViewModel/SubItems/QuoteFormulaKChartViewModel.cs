/*
 * Edits a KChartTemplateItemData. ResetWith runs the provider's completion step on the setting,
 * then loads its data range settings into DataRangeSettingViewModel and its tactic settings into
 * TacticsOnCreateUnitViewModel. EnsureSettingBeforeSave writes the two child view models' state
 * back into ItemDataSetting, so it must run before the setting is saved. AddFormulaCommand
 * forwards to the tactics view model's append command.
 */
using System;
using System.Linq;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using BriviVik.Modules.TradeUnit.Views;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Services.Model.GoodsProperty;
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 指标设置K线响应的的视图模型
    /// </summary>
    public class QuoteFormulaKChartViewModel : DocumentModuleViewModel
    {
        /// <summary>
        /// Reads the static serviceProvider. Static initializers run in text order and
        /// serviceProvider is declared before NullValue, so the locator is already set when
        /// NullValue's constructor reaches this field.
        /// </summary>
        IGoodsSettingService m_service = serviceProvider.GetInstance<IGoodsSettingService>(); 

        /// <summary>
        /// 商品区间设置视图模型
        /// </summary>
        public DataRangeSettingViewModel DataRangeSettingViewModel
        {
            get;
            set;
        } 
        /// <summary>
        /// 创新交易单位视图模型
        /// </summary>
        public TacticsOnCreateUnitViewModel TacticsOnCreateUnitViewModel
        {
            get;
            set;
        }

        DelegateCommand addFormulaCommand;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public DelegateCommand AddFormulaCommand => addFormulaCommand ?? (addFormulaCommand = new DelegateCommand(AddFormula_Executed));

        /// <summary>
        /// Initializes a new instance of the QuoteFormulaKChartViewModel class.
        /// </summary>
        public QuoteFormulaKChartViewModel() : this(new KChartTemplateItemData()) { }
        public QuoteFormulaKChartViewModel(KChartTemplateItemData setting)
        {
            // Both child view models must exist before ResetWith, which calls Init and Reset on
            // them.
            DataRangeSettingViewModel = new DataRangeSettingViewModel();
            this.TacticsOnCreateUnitViewModel = new TacticsOnCreateUnitViewModel();
            this.ResetWith(setting);
        }
        private void ResetCore()
        {
            // Loads defaults from the goods setting service for an empty GoodsKey, in place of a
            // template's own settings.
            var m = m_service.GetGoodsSettingModelFromDefault(new GoodsKey());
            this.DataRangeSettingViewModel.Init(m.DataRangeSetting, m.KChartGoodsDataSetting);
            this.TacticsOnCreateUnitViewModel.Reset(new System.Collections.Generic.List<CTacticSetting>());
        }

        public KChartTemplateItemData ItemDataSetting { get => GetProperty(() => ItemDataSetting); set => SetProperty(() => ItemDataSetting, value); }
        public void ResetWith(KChartTemplateItemData setting)
        {
            this.ItemDataSetting = setting ?? throw new ArgumentNullException(nameof(setting));
            // Runs on ItemDataSetting itself, before its parts are read into the child view
            // models.
            Model.IndexSettingProvider.CompleteIndexSetting(this.ItemDataSetting);
            this.DataRangeSettingViewModel.Init(this.ItemDataSetting.DataRangeSetting, this.ItemDataSetting.KChartGoodsDataSetting);
            this.TacticsOnCreateUnitViewModel.Reset(this.ItemDataSetting.TacticSettings);
        }
        public void Reset() => this.ResetWith(new KChartTemplateItemData());

        public void EnsureSettingBeforeSave()
        {
            // Replaces the tactic list with a new list built from the current tactic rows, so rows
            // added or removed in the editor are reflected.
            this.ItemDataSetting.TacticSettings = this.TacticsOnCreateUnitViewModel.Tactics.Select(c => c.TacticSetting).ToList();
            this.ItemDataSetting.DataRangeSetting = this.DataRangeSettingViewModel.DataRangeSetting;
            // Called on the data range just taken from the child view model, after it has been
            // assigned to ItemDataSetting.
            this.ItemDataSetting.DataRangeSetting.SampleSettingToDataRange(true);
            this.ItemDataSetting.KChartGoodsDataSetting = this.DataRangeSettingViewModel.KChartGoodsDataSetting;
        }

        private static readonly Microsoft.Practices.ServiceLocation.IServiceLocator serviceProvider = ServiceLocator.Current;

        /// <summary>
        /// 待添加到指示器上的指标
        /// </summary>
        public static readonly QuoteFormulaKChartViewModel NullValue = new QuoteFormulaKChartViewModel();

        private void AddFormula_Executed() => this.TacticsOnCreateUnitViewModel.AppendTactticCommand.Execute(null);
    }
}
