/*
 * Copies and reconciles quote index settings against the formulas they reference. The copy
 * rebuilds every tactic entry with a new author and assigns the remaining members directly. A
 * formula is usable only when its strategy chain is complete, and its plot info is the list of
 * variables it currently outputs. The sync step removes stored variables whose names are no longer
 * among those plots and updates the type of any whose plot type changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Common.Interfaces.TradeUnit;
using BriviVik.Modules.Entities.EntitiesEx;
using BriviVik.Modules.Model.Quote;
using tbnative;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Services.Model.TradeUnit;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.Model
{
    public class IndexSettingProvider
    {
        /// <summary>
        /// Replaces target.TacticIndexs with a new list holding one new entry per source entry, all
        /// stamped with the given author; Seq is not set on the new entries, and Vars and
        /// Parameters are assigned rather than rebuilt.
        /// </summary>
        public static void QuotesIndexSettingCopyTo(QuotesIndexSetting source, string author, QuotesIndexSetting target)
        {
            target.TacticIndexs = new List<TacticIndex>();
            foreach(var index in source.TacticIndexs)
            {
                target.TacticIndexs.Add(new TacticIndex()
                {
                    TacticCode = index.TacticCode,
                    TacticAuth = author,
                    IsValid = index.IsValid,
                    IsViewKLine = index.IsViewKLine,
                    IsViewKLineVOL = index.IsViewKLineVOL,
                    Vars = index.Vars,
                    Parameters = index.Parameters
                });
            }
            // These members are assigned directly, unlike the tactic entries above, which are
            // rebuilt one by one.
            target.FormalTactics = source.FormalTactics;
            target.IndexConfig = source.IndexConfig;
            target.LineIndexs = source.LineIndexs;
            target.ReloadCurrent = source.ReloadCurrent;
            target.UseSampleData = source.UseSampleData;
            target.ExternCondition = source.ExternCondition;
            target.DataRangeSetting = source.DataRangeSetting;
            target.KChartGoodsDataSetting = source.KChartGoodsDataSetting;
        }

        public static void UpdateVars(TacticIndex formulaSetting, List<FormulaVarName> formulaVarNames)
        {
            // Appends without checking for duplicates, so calling this twice with the same names
            // repeats them in Vars.
            formulaSetting.Vars.AddRange(formulaVarNames.Select(x => x.ConvertTo()));
        }

        public static void CompleteIndexSetting(QuotesIndexSetting setting)
        {
            
        }
        
        public static bool IsValid(StockFormularModel formular)
        {
            // Checks the whole chain down to NativeStrategy, which ConvertToVars and
            // SyncSettingWithFormula dereference without their own null checks, so callers test
            // this first.
            return formular != null && formular.TacticSetting != null && formular.TacticSetting.Master != null && formular.TacticSetting.Master.NativeStrategy != null;
        }

        public static IEnumerable<FormulaVarName> ConvertToVars(StockFormularModel formular)
        {
            // Materialised with ToArray so GetPlotInfo is read once, and each plot yields a name
            // and plot type.
            return formular.TacticSetting.Master.NativeStrategy.GetPlotInfo().Select(x => new FormulaVarName()
            {
                VarName = x.strName,
                ValueType = x.ePlotType
            }).ToArray();
        }

        /// <summary>
        /// Only removes or retypes stored vars; plots missing from the setting are not added.
        /// Example: stored [MA5:int, VOL:x], plots [MA5:double], so VOL is removed and MA5 becomes
        /// double.
        /// </summary>
        public static void SyncSettingWithFormula(TacticIndex formulaSetting, StockFormularModel formula)
        {
            var settingFormula = formulaSetting.Vars;
            // ToDictionary throws if two plots share a name.
            var formulaHash = ConvertToVars(formula).ToArray().Select(x => x.ConvertTo()).ToDictionary(x => x.Name, x => x);

            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int forIndex = settingFormula.Count - 1; forIndex >= 0; forIndex--)
            {
                var item = settingFormula[forIndex];
                var varName = item.Name;

                if (formulaHash.TryGetValue(varName, out var formulaItem))
                {
                    if (item.Type != formulaItem.Type)
                    {
                        // Logs the old and new type of a variable before the stored type is
                        // overwritten.
                        Logger.Info($"指标添加：公式`{formula.Code}`-指标`{varName}`的数据类型发生变化 {item.Type} -> {formulaItem.Type}");
                        item.Type = formulaItem.Type;
                    }
                }
                else
                {
                    // Logs that the variable no longer exists in the formula and is being removed
                    // from the setting.
                    Logger.Info($"指标添加：公式`{formula.Code}`-指标`{varName}`已不存在，将从配置中移除");
                    settingFormula.RemoveAt(forIndex);
                }
            }
        }
    }
}
