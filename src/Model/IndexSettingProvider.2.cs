/*
 * Wraps one board's index setting cluster for editing. The constructor first fills in missing data
 * range settings on every group, then hands the cluster to the nested ClusterCollection_, which
 * lists groups, adds them with resolved names and removes them. Subclasses decide how edits are
 * kept through Save and SaveAsTempalte. Static helpers check that a formula reaches a native
 * strategy, read its plot variables, and prune or retype a stored index's variables to match that
 * formula.
 */
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Services.Model.GoodsProperty;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.Model
{
    public abstract class IndexSettingProvider
    {
        /// <summary>
        /// Resolved once for the type; CompleteIndexSetting gets the goods setting service from it.
        /// </summary>
        private static readonly IServiceLocator serviceProvider = ServiceLocator.Current;

        protected readonly ClusterCollection_ _data;

        public abstract void Save();

        public abstract void SaveAsTempalte(string templateName);

        public IndexSettingProvider(QuotesIndexSettingCluster cluster)
        {
            if (cluster == null)
                throw new ArgumentNullException(nameof(cluster));

            // Complete edits the caller's cluster in place and returns it, so the provider works
            // on that same object.
            _data = new ClusterCollection_(Complete(cluster));
        }

        /// <summary>
        /// Fills a null DataRangeSetting or KChartGoodsDataSetting from the default goods settings
        /// and returns the same object. The default view model is lazy, so the service is called
        /// only when at least one field is missing, and only once even when both are missing.
        /// </summary>
        public static IKChartDataRangeSetting CompleteIndexSetting(IKChartDataRangeSetting qis)
        {
            Lazy<DataRangeSettingViewModel> defaultDataRangeSetting = new Lazy<DataRangeSettingViewModel>(() =>
            {
                //获得默认数据周期设置
                var goodsSetting = serviceProvider.GetInstance<IGoodsSettingService>().GetGoodsSettingModelFromDefault(new GoodsKey(), false);

                //使用默认数据周期设置初始化ViewModel
                var result = new DataRangeSettingViewModel();
                result.Init(goodsSetting.DataRangeSetting, goodsSetting.KChartGoodsDataSetting);
                return result;
            });

            if (qis.DataRangeSetting == null)
            {
                qis.DataRangeSetting = defaultDataRangeSetting.Value.DataRangeSetting;
            }
            if (qis.KChartGoodsDataSetting == null)
            {
                qis.KChartGoodsDataSetting = defaultDataRangeSetting.Value.KChartGoodsDataSetting;
            }

            return qis;
        }

        /// <summary>
        /// Completes each group's IndexSetting in place.
        /// </summary>
        private static QuotesIndexSettingCluster Complete(QuotesIndexSettingCluster setting)
        {
            foreach (var group in setting.Groups)
            {
                CompleteIndexSetting(group.IndexSetting);
            }

            return setting;
        }

        /// <summary>
        /// 可能返回空
        /// </summary>
        public IEnumerable<QuotesIndexSettingGroup> GetAllGroups()
        {
            return _data.GetAllGroups();
        }

        public QuotesIndexSettingGroup AddGroup()
        {
            return _data.AddGroup();
        }

        public void RemoveGroup(QuotesIndexSettingGroup g)
        {
            _data.RemoveGroup(g);
        }

        /// <summary>
        /// True only when every link from the formula down to its native strategy is set;
        /// ConvertToVars dereferences that chain without checks.
        /// </summary>
        public static bool IsValid(StockFormularModel formular)
        {
            return formular != null
                && formular.TacticSetting != null
                && formular.TacticSetting.Master != null
                && formular.TacticSetting.Master.NativeStrategy != null;
        }

        /// <summary>
        /// Brings a stored index's variables in line with the formula's current plots. A variable
        /// whose name no longer appears is removed, and a variable whose type changed takes the
        /// formula's type; both cases are logged. Plots that the setting lacks are not added.
        /// ToDictionary throws if two plots share a name.
        /// </summary>
        public static void SyncSettingWithFormula(TacticIndex formulaSetting, StockFormularModel formula)
        {
            var vars = formulaSetting.Vars;
            var nameToVarDic = ConvertToVars(formula)
                .Select(x => x.ConvertTo())
                .ToArray()
                .ToDictionary(x => x.Name, x => x);
            // Walks backwards so that RemoveAt does not shift entries not yet visited. For
            // example, with vars [A, B, C] and plots [A, C], i=1 removes B and the loop still
            // reaches A at i=0.
            for (int i = vars.Count - 1; i >= 0; i--)
            {
                var varItem = vars[i];
                var varName = varItem.Name;
                if (nameToVarDic.TryGetValue(varName, out var value))
                {
                    if (varItem.Type != value.Type)
                    {
                        Logger.Info($"指标添加：公式`{formula.Code}`-指标`{varName}`的数据类型发生变化 {varItem.Type} -> {value.Type}");
                        varItem.Type = value.Type;
                    }
                }
                else
                {
                    Logger.Info($"指标添加：公式`{formula.Code}`-指标`{varName}`已不存在，将从配置中移除");
                    vars.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Maps each plot of the native strategy to its name and plot type, materialized into an
        /// array.
        /// </summary>
        public static IEnumerable<FormulaVarName> ConvertToVars(StockFormularModel formular)
        {
            return formular.TacticSetting.Master.NativeStrategy.GetPlotInfo()
                .Select(x => new FormulaVarName { VarName = x.strName, ValueType = x.ePlotType })
                .ToArray();
        }

        public QuotesType BoardId
        {
            get { return _data.Cluster.QuotesType; }
        }

        public class ClusterCollection_
        {
            public QuotesIndexSettingCluster Cluster { get; }

            /// <summary>
            /// Seeded in the constructor with the names of the existing groups, so New() in
            /// AddGroup resolves against them.
            /// </summary>
            private IndexGroupNameResolver indexGroupNameResolver = new IndexGroupNameResolver();

            public ClusterCollection_(QuotesIndexSettingCluster cluster)
            {
                Cluster = cluster;
                indexGroupNameResolver.Cache(cluster.Groups.Select(c => c.Name));
            }

            public IEnumerable<QuotesIndexSettingGroup> GetAllGroups()
            {
                return Cluster.Groups;
            }

            public QuotesIndexSettingGroup AddGroup()
            {
                QuotesIndexSettingGroup g = new QuotesIndexSettingGroup()
                {
                    Name = indexGroupNameResolver.New()
                };
                Cluster.Groups.Add(g);

                return g;
            }

            /// <summary>
            /// Matches by Id, not by reference, and removes only the last match; an unknown group
            /// leaves the list unchanged.
            /// </summary>
            public void RemoveGroup(QuotesIndexSettingGroup g)
            {
                var list = Cluster.Groups;
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].Id == g.Id)
                    {
                        list.RemoveAt(i);
                        return;
                    }
                }
            }

            /// <summary>
            /// Returns null when no group has that Id.
            /// </summary>
            public QuotesIndexSettingGroup GetGroup(Guid id)
            {
                return Cluster.Groups.FirstOrDefault(x => x.Id == id);
            }
        }
    }
}
