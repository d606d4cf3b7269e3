/*
 * View model for editing a quote index setting. It lists the chosen formulas through
 * TacticsOnCreateUnitViewModel, shows the current formula's plot variables as checkable
 * FormulaVarNames, and keeps data-range options in DataRangeSettingViewModel. ResetWith loads a
 * setting: it first resets to defaults, then rebuilds the compiled formulas with their stored
 * parameter values, then fills the variable list for the current formula. RefreshCurrentTacticVars
 * writes the ticks back into the setting. EnsureSettingBeforeSave orders the entries by their list
 * position, drops unlisted entries and syncs their variables before the setting is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;
using BriviVik.Modules.Common.Interfaces.TradeUnit;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.TradeUnit.Views;
using tbnative;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Interfaces;
using TBPlus.Modules.Interfaces.Tactic;
using TBPlus.Modules.Interfaces.TradeUnit;
using DalnoTia.Modules.Quote.Model;
using TBUtils;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public class QuoteFormulaIndexViewModel : DocumentModuleViewModel
    {
        #region Statics
        /// <summary>
        /// Resolved once when the type is initialised, so ServiceLocator.Current must be configured
        /// before this class is first touched.
        /// </summary>
        static readonly IServiceLocator serviceProvider = ServiceLocator.Current;
        private IGoodsSettingService m_service;

        /// <summary>
        /// Declared after serviceProvider so that static initialiser runs first; building this
        /// instance already resolves services through it.
        /// </summary>
        public static readonly QuoteFormulaIndexViewModel NullValue = new QuoteFormulaIndexViewModel();
        #endregion

        #region Properties
        public Action RefreshFormulaVarNames { get; set; }
        public DataRangeSettingViewModel DataRangeSettingViewModel { get; set; }
        public TacticsOnCreateUnitViewModel TacticsOnCreateUnitViewModel { get; set; }
        public BindingList<FormulaVarName> FormulaVarNames { get; private set; }

        private DelegateCommand addFormulaCommand;
        public DelegateCommand AddFormulaCommand
        {
            // Created on first access and reused afterwards.
            get { return addFormulaCommand ?? (addFormulaCommand = new DelegateCommand(AddFormula_Executed)); }
        }
        #endregion

        /// <summary>
        /// Private, so within this class it is reached only through NullValue, and it starts from
        /// an empty setting.
        /// </summary>
        private QuoteFormulaIndexViewModel()
            : this(new QuotesIndexSetting(), new QuoteIndexCalcType())
        {
        }

        public QuoteFormulaIndexViewModel(QuotesIndexSetting setting, QuoteIndexCalcType calcType)
        {
            m_service = serviceProvider.GetInstance<IGoodsSettingService>();
            DataRangeSettingViewModel = new DataRangeSettingViewModel();
            TacticsOnCreateUnitViewModel = new TacticsOnCreateUnitViewModel();
            FormulaVarNames = new BindingList<FormulaVarName>();
            // Must run after the child view models and list exist, because ResetWith and ResetCore
            // use all three.
            ResetWith(setting, calcType);
        }

        /// <summary>
        /// Only ever set to true here; nothing in this class sets it back.
        /// </summary>
        public bool IsVarsChanged
        {
            get;
            private set;
        }
        public void SetVarsChanged()
        {
            IsVarsChanged = true;
        }

        /// <summary>
        /// Returns the editor to defaults: no variables, data range from the default goods setting,
        /// and no formulas.
        /// </summary>
        private void ResetCore()
        {
            FormulaVarNames.Clear();
            var goodsSetting = m_service.GetGoodsSettingModelFromDefault(new TBPlus.Services.Model.GoodsProperty.GoodsKey(), false);
            // Seeds the data range from the default goods setting; ResetWith then overwrites it
            // with the loaded setting's own values.
            DataRangeSettingViewModel.Init(goodsSetting.DataRangeSetting, goodsSetting.KChartGoodsDataSetting);

            TacticsOnCreateUnitViewModel.Reset(new List<CTacticSetting>());
            RaiseRefreshFormulaVarNames();
        }

        public QuotesIndexSetting QuotesIndexSetting { get; private set; }

        public QuoteIndexCalcType QuoteIndexCalcType { get; private set; }

        public void ResetWith(QuotesIndexSetting setting, QuoteIndexCalcType calcType)
        {
            // Both arguments are required; null throws ArgumentNullException before any state
            // changes.
            QuotesIndexSetting = setting ?? throw new ArgumentNullException("setting");
            QuoteIndexCalcType = calcType ?? throw new ArgumentNullException("calcType");

            IndexSettingProvider.CompleteIndexSetting(QuotesIndexSetting);
            ResetCore();

            DataRangeSettingViewModel.Init(QuotesIndexSetting.DataRangeSetting, QuotesIndexSetting.KChartGoodsDataSetting);

            var tacticService = ServiceLocator.Current.GetInstance<ITacticManagerService>();
            var tacticSettings = new List<CTacticSetting>();
            foreach (var hostIndex in QuotesIndexSetting.TacticIndexs)
            {
                // Missing or uncompiled formulas are left out of the list, but their TacticIndex
                // entries stay in the setting until EnsureSettingBeforeSave drops them, because
                // their Seq stays at -1.
                var tactic = tacticService.GetStrategy(hostIndex.TacticCode, true, hostIndex.TacticAuth);
                if (tactic != null && tactic.IsCompile)
                {
                    var setting2 = new CTacticSetting(tactic, true);
                    foreach (var param in setting2.Parameters)
                    {
                        // Stored Parameters may be null; parameters with no stored match keep the
                        // formula's defaults.
                        var current = hostIndex.Parameters?.FirstOrDefault(c => c.EqualTypeAndCode(param));
                        if (current != null)
                        {
                            param.CopyData(current);
                        }
                    }
                    tacticSettings.Add(setting2);
                }
            }
            TacticsOnCreateUnitViewModel.Reset(tacticSettings);
            // CurrentTactic may be null; ResetFormulaVarNamesWith then just leaves the list empty.
            ResetFormulaVarNamesWith(TacticsOnCreateUnitViewModel.CurrentTactic);
        }

        public void Reset()
        {
            ResetWith(new QuotesIndexSetting(), new QuoteIndexCalcType());
        }

        /// <summary>
        /// 保存前确保配置是最新的
        /// </summary>
        public void EnsureSettingBeforeSave()
        {
            // Marks every entry with -1 so entries not matched below can be filtered out
            // afterwards.
            ResetSeqOfSetting();

            var seq = 0;
            foreach (var tacticItem in TacticsOnCreateUnitViewModel.Tactics)
            {
                // Matched by code and author. Example: listed A, B; stored B, C, A → A gets 0, B
                // gets 1, C keeps -1.
                var target = QuotesIndexSetting.TacticIndexs.Find(it => string.Compare(it.TacticCode, tacticItem.Code) == 0 && string.Compare(it.TacticAuth, tacticItem.Author) == 0);
                if (target != null)
                {
                    target.Seq = seq++;

                    // Takes the parameter values currently edited in the formula list.
                    target.Parameters = tacticItem.TacticSetting.Parameters;
                    if (IndexSettingProvider.IsValid(tacticItem))
                    {
                        IndexSettingProvider.SyncSettingWithFormula(target, tacticItem);
                    }
                }
            }

            // Continuing the example, this keeps [A, B] in list order and drops C.
            QuotesIndexSetting.TacticIndexs = QuotesIndexSetting.TacticIndexs.Where(it => it.Seq >= 0).OrderBy(it => it.Seq).ToList();

            void ResetSeqOfSetting()
            {
                QuotesIndexSetting.TacticIndexs.ForEach(x => x.Seq = -1);
            }

            // DataRangeSetting
            QuotesIndexSetting.DataRangeSetting = DataRangeSettingViewModel.DataRangeSetting;
            QuotesIndexSetting.DataRangeSetting.SampleSettingToDataRange(true);
            QuotesIndexSetting.KChartGoodsDataSetting = DataRangeSettingViewModel.KChartGoodsDataSetting;
        }

        private bool CheckHasTatic()
        {
            // 1. 判断是否有选择公式
            if (TacticsOnCreateUnitViewModel.Tactics.Count <= 0) return false;
            // 2. 判断这些公式是否有选择指标
            var count = 0;
            foreach (var item in QuotesIndexSetting.TacticIndexs)
            {
                count += item.Vars.Count;
            }

            return count > 0;
        }

        private void AddFormula_Executed()
        {
            // Forwards to the formula list's append command with no parameter.
            this.TacticsOnCreateUnitViewModel.AppendTactticCommand.Execute(null);
        }

        /// <summary>
        /// 清空指标项目
        /// </summary>
        public void ClearFormulaVarNames()
        {
            FormulaVarNames.Clear();
            RaiseRefreshFormulaVarNames();
        }

        /// <summary>
        /// 根据当前公式，更新指标项目
        /// </summary>
        public void ResetFormulaVarNamesWith(StockFormularModel formular)
        {
            // Cleared before the validity check, so an invalid or null formula leaves the list
            // empty and returns without raising the refresh callback.
            FormulaVarNames.Clear();
            if (!IndexSettingProvider.IsValid(formular)) return;

            // Adds an entry to the setting if none exists, so just viewing a formula creates an
            // entry even with no variables ticked.
            var setting = GetOrAddFormulaSetting(formular.Code, formular.Author);
            // Throws if the stored Vars repeat a name, for example after duplicate appends.
            var settingHash = setting.Vars.ToDictionary(c => c.Name);
            var vars = IndexSettingProvider.ConvertToVars(formular);
            using (FormulaVarNames.BatchUpdate(true))
            {
                vars.ForEach(x =>
                {
                    // A plot is ticked when its name is stored, and its stored Format is restored.
                    if (settingHash.ContainsKey(x.VarName))
                    {
                        x.IsChecked = true;
                        x.Format = settingHash[x.VarName].Format;
                    }
                    FormulaVarNames.Add(x);
                });
            }
            RaiseRefreshFormulaVarNames();
        }

        public void RefreshCurrentTacticVars()
        {
            // Replaces the current formula's Vars with only the ticked items; CurrentTactic must
            // be non-null here.
            GetOrAddFormulaSetting(TacticsOnCreateUnitViewModel.CurrentTactic.Code, TacticsOnCreateUnitViewModel.CurrentTactic.Author).Vars = FormulaVarNames.Where(x => x.IsChecked).Select(x => x.ConvertTo()).ToList();
        }

        private TacticIndex GetOrAddFormulaSetting(string tacticCode, string tacticAuth)
        {
            // Finds the entry by code and author; when there is none, a new one is appended and
            // returned.
            var setting = QuotesIndexSetting.TacticIndexs.Find(it => string.Compare(it.TacticCode, tacticCode) == 0 && string.Compare(it.TacticAuth, tacticAuth) == 0);
            if (setting == null)
            {
                setting = new TacticIndex { TacticCode = tacticCode, TacticAuth = tacticAuth };
                QuotesIndexSetting.TacticIndexs.Add(setting);
            }
            return setting;
        }

        public bool UseOverlay
        {
            // Reads and writes straight through to the setting's IndexConfig, which must be
            // non-null.
            get { return QuotesIndexSetting.IndexConfig.UseOverlay; }
            set { QuotesIndexSetting.IndexConfig.UseOverlay = value; }
        }

        private void RaiseRefreshFormulaVarNames()
        {
            // The callback is optional; when it is unset, nothing is notified.
            RefreshFormulaVarNames?.Invoke();
        }

        private bool IsValid(StockFormularModel formular)
        {
            return formular != null
                && formular.TacticSetting != null
                && formular.TacticSetting.Master != null
                && formular.TacticSetting.Master.NativeStrategy != null;
        }

        private static IEnumerable<FormulaVarName> ConvertToVars(StockFormularModel formular)
        {
            var plots = formular.TacticSetting.Master.NativeStrategy.GetPlotInfo();
            return plots.Select(plot => new FormulaVarName { VarName = plot.strName, ValueType = plot.ePlotType }).ToArray();
        }

        private static void SyncSettingWithFormula(TacticIndex formulaSetting, StockFormularModel formula)
        {
            var settingVars = formulaSetting.Vars;
            var formulaVars = ConvertToVars(formula).Select(x => x.ConvertTo()).ToArray().ToDictionary(x => x.Name, x => x);

            for (int index = settingVars.Count - 1; index >= 0; index--)
            {
                var settingVar = settingVars[index];
                var name = settingVar.Name;

                FormulaVarItem formulaVar;
                if (!formulaVars.TryGetValue(name, out formulaVar))
                {
                    Logger.Info("指标添加：公式`" + formula.Code + "`-指标`" + name + "`已不存在，将从配置中移除");
                    settingVars.RemoveAt(index);
                    continue;
                }

                if (settingVar.Type != formulaVar.Type)
                {
                    Logger.Info(string.Format("指标添加：公式`{0}`-指标`{1}`的数据类型发生变化 {2} -> {3}", formula.Code, name, settingVar.Type, formulaVar.Type));
                    settingVar.Type = formulaVar.Type;
                }
            }
        }
    }
}
