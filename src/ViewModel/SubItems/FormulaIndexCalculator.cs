/*
 * Runs compiled formula strategies over a set of goods through the native strategy executor and
 * raises one GoodsIndexResult per goods and formula variable. Run picks batch mode or overlay
 * mode. In batch mode each goods gets its own executor. In overlay mode the goods are split into
 * chunks of at most overGoodsCount, and each chunk shares one executor. For every executor the
 * order is fixed: insert instruments, insert strategies, execute all, then read plot values.
 * Progress from this class's own steps and from the native callback object both surface through
 * TaskProgressChanged. Cancelling the token stops native execution and ends Run with a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model.Quote;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces.Tactic;
using TBPlus.Services.Model.Tactic;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public sealed class FormulaIndexCalculator
    {
        private readonly string title;
        private readonly ExecMode mode;
        private readonly int overGoodsCount;
        private readonly Guid groupId;
        private readonly GoodsSettingModel[] goods;
        private readonly IEnumerable<StockFormularModel> tactics;
        private readonly IEnumerable<TacticIndex> tacticIndics;
        /// <summary>
        /// Called once per inserted instrument, so each goods gets a fresh data range whose CodeID
        /// is then overwritten.
        /// </summary>
        private readonly Func<tbnative.NativeDataRange> dataRangeFactory;
        /// <summary>
        /// Checked between steps and also registered on each executor, so a cancel can stop native
        /// execution while it runs.
        /// </summary>
        private readonly CancellationToken token;

        public event EventHandler<Phase> TaskProgressChanged;
        /// <summary>
        /// Raised synchronously on the thread running Run, once for each goods and variable pair.
        /// </summary>
        public event EventHandler<GoodsIndexResult> ResultGenerated;

        private readonly ITacticManagerService tacticManagerService;

        public FormulaIndexCalculator(
            Guid groupId,
            string title,
            ExecMode mode,
            int overGoodsCount,
            GoodsSettingModel[] goods,
            IEnumerable<StockFormularModel> tactics,
            IEnumerable<TacticIndex> tacticIndics,
            Func<tbnative.NativeDataRange> dataRangeFactory,
            CancellationToken token)
        {
            this.groupId = groupId;
            this.title = title;
            this.mode = mode;
            this.overGoodsCount = overGoodsCount;
            this.goods = goods;
            this.tactics = tactics;
            this.tacticIndics = tacticIndics;
            this.dataRangeFactory = dataRangeFactory;
            this.token = token;
            tacticManagerService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITacticManagerService>();
        }

        public void Run()
        {
            // The strategy descriptors are built once and reused for every executor in both modes.
            var stategies = CreateStrategies(this.tactics);
            try
            {
                switch (this.mode)
                {
                    case ExecMode.Batch:
                        Batch_Run();
                        break;

                    case ExecMode.Overlay:
                        Overlay_Run();
                        break;

                    // Thrown inside the try but not caught there, because only
                    // OperationCanceledException is handled.
                    default: throw new NotSupportedException("请确认参数：mode 是否正确。");
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation anywhere in the loops lands here and is logged as a user stop.
                // Run then returns normally and raises no further results.
                TBUtils.Log.Logger.Info(string.Format(Properties.Resource.UserHasStoppedAutoRefreshFormatString, title));
            }

            void Batch_Run()
            {
                var unitGoodsIndex = 0;
                var unitCount = goods.Length;

                foreach (var tradeUnitGoods in goods)
                {
                    this.token.ThrowIfCancellationRequested();
                    // For example, the third of five goods named A gives "(3/5)A", which is used
                    // as the callback title and in the step progress text.
                    var progressTitle = $"({++unitGoodsIndex}/{unitCount}){tradeUnitGoods.GoodsName}";
                    var spi = CreateSpi(Properties.Resource.BatchString, progressTitle);
                    using (var exec = new tbnative.TBNativeStrategyExecute(spi))
                    {
                        // The cancel callback is tied to this executor and is disposed after its
                        // values are read, before the executor itself is disposed.
                        var registration = Register(exec);

                        OnProgress(progressTitle, Properties.Resource.InsertingInstrumentString);
                        InsertInstrument(exec, tradeUnitGoods);

                        OnProgress(progressTitle, Properties.Resource.InsertingStrategiesString);
                        InsertStrategies(exec, stategies);

                        OnProgress(progressTitle, Properties.Resource.ExecutingAllStrategyString);
                        ExecuteAllStrategy(exec);

                        // Values are read only after ExecuteAllStrategy, one event per variable of
                        // each tactic index, all for this single goods.
                        foreach (var tacticIndex in this.tacticIndics)
                        {
                            this.token.ThrowIfCancellationRequested();
                            foreach (var var in tacticIndex.Vars)
                            {
                                this.token.ThrowIfCancellationRequested();
                                var varName = var.Name;
                                ResultGenerated?.Invoke(this, new GoodsIndexResult
                                {
                                    GroupId = groupId,
                                    Goods = tradeUnitGoods,
                                    TacticCode = tacticIndex.TacticCode,
                                    TacticAuth = tacticIndex.TacticAuth,
                                    Name = varName,
                                    Value = GetValue()
                                });

                                IIndexValue GetValue()
                                {
                                    switch (var.Type)
                                    {
                                        // Number values keep the variable's format. Unsupported
                                        // plot types are logged and still reported, as
                                        // StringValue.Null, rather than skipped.
                                        case tbnative.NativePlotType.NativePlotType_Number:
                                            return new NumberValue(exec.GetPlotNumericValue(0, tacticIndex.TacticCode, varName), var.Format);
                                        case tbnative.NativePlotType.NativePlotType_String:
                                            return new StringValue(exec.GetPlotStringValue(0, tacticIndex.TacticCode, varName));
                                        default:
                                            TBUtils.Log.Logger.Error($"指标计算：不支持返回值类型 {var.Type}");
                                            return StringValue.Null;
                                    }
                                }
                            }
                        }
                        registration.Dispose();
                    }
                    // Detaches the progress handler after the executor is disposed, so the
                    // callback object no longer raises into this instance.
                    UnloadSpi(spi);
                }
            }

            void Overlay_Run()
            {
                foreach (var units in SplitGoods())
                {
                    this.token.ThrowIfCancellationRequested();
                    var spi = CreateSpi(Properties.Resource.OverlayString);
                    using (var exec = new tbnative.TBNativeStrategyExecute(spi))
                    {
                        var registration = Register(exec);

                        // Maps insertion position to goods. Keys 0, 1, 2 and so on follow the
                        // order the instruments are inserted, and each result's layerId is looked
                        // up here to find its goods.
                        var dict = new Dictionary<int, GoodsSettingModel>();

                        var index = 0;
                        // Overlay step progress is always reported as 0, with the action text as
                        // the title.
                        OnProgress(0, Properties.Resource.InsertingInstrumentString);
                        foreach (var tradeUnitGoods in units)
                        {
                            dict.Add(index++, tradeUnitGoods);
                            InsertInstrument(exec, tradeUnitGoods);
                        }

                        OnProgress(0, Properties.Resource.InsertingStrategiesString);
                        InsertStrategies(exec, stategies);

                        OnProgress(0, Properties.Resource.ExecutingAllStrategyString);
                        ExecuteAllStrategy(exec);
                        var tacticAmount = this.tacticIndics.Count();
                        foreach (var tacticIndex in this.tacticIndics)
                        {
                            foreach (var var in tacticIndex.Vars)
                            {
                                this.token.ThrowIfCancellationRequested();
                                // In overlay mode a single read returns the values for every goods
                                // in the chunk at once.
                                foreach (var value in GetValue(tacticIndex, var))
                                {
                                    this.token.ThrowIfCancellationRequested();
                                    ResultGenerated?.Invoke(this, value);
                                }
                            }
                        }
                        registration.Dispose();

                        IEnumerable<GoodsIndexResult> GetValue(TacticIndex tacticIndex, FormulaVarItem var)
                        {
                            var varName = var.Name;
                            switch (var.Type)
                            {
                                case tbnative.NativePlotType.NativePlotType_Number:
                                    // ToArray forces the native reads to run now, while the
                                    // executor is still alive, rather than during later
                                    // enumeration.
                                    return exec.GetPlotNumericValue(tacticIndex.TacticCode, varName).Select(x => new GoodsIndexResult
                                    {
                                        GroupId = groupId,
                                        Goods = dict[x.layerId],
                                        TacticCode = tacticIndex.TacticCode,
                                        TacticAuth = tacticIndex.TacticAuth,
                                        Name = varName,
                                        Value = new NumberValue(x.value, var.Format)
                                    }).ToArray();
                                case tbnative.NativePlotType.NativePlotType_String:
                                    return exec.GetPlotStringValue(tacticIndex.TacticCode, varName).Select(x => new GoodsIndexResult
                                    {
                                        GroupId = groupId,
                                        Goods = dict[x.layerId],
                                        TacticCode = tacticIndex.TacticCode,
                                        TacticAuth = tacticIndex.TacticAuth,
                                        Name = varName,
                                        Value = new StringValue(x.value)
                                    }).ToArray();
                                default:
                                    TBUtils.Log.Logger.Error($"指标计算：不支持返回值类型 {var.Type}");
                                    return goods.Select(x => new GoodsIndexResult
                                    {
                                        GroupId = groupId,
                                        Goods = x,
                                        TacticCode = tacticIndex.TacticCode,
                                        TacticAuth = tacticIndex.TacticAuth,
                                        Name = varName,
                                        Value = StringValue.Null
                                    }).ToArray();
                            }
                        }
                    }
                    UnloadSpi(spi);
                }

            }
        }

        private StrategyExecutePhaseSpi CreateSpi(string type, string title = null)
        {
            // A null or empty title uses the one-argument constructor, which stores an empty
            // title, so the callback text is the status description alone.
            var spi = string.IsNullOrEmpty(title) ? new StrategyExecutePhaseSpi(type) : new StrategyExecutePhaseSpi(type, title);
            spi.PhaseProgressChanged += Spi_PhaseProgressChanged;
            return spi;
        }

        private void UnloadSpi(StrategyExecutePhaseSpi spi)
        {
            spi.PhaseProgressChanged -= Spi_PhaseProgressChanged;
        }

        private void Spi_PhaseProgressChanged(object sender, Phase e)
        {
            OnTaskProgressChanged(e);
        }

        private void OnProgress(string title, string action, double progress = 0)
        {
            // Batch step progress joins the progress title and the action, for example "(3/5)A"
            // followed by the inserting-instrument text.
            OnTaskProgressChanged(new Phase(Properties.Resource.BatchString, $"{title} {action}", progress));
        }

        private void OnProgress(double p, string title)
        {
            OnTaskProgressChanged(new Phase(Properties.Resource.OverlayString, title, p));
        }

        private void OnTaskProgressChanged(Phase e)
        {
            TaskProgressChanged?.Invoke(this, e);
        }

        private CancellationTokenRegistration Register(tbnative.TBNativeStrategyExecute exe)
        {
            // The executor is passed as state so the callback stops the right instance. If the
            // token is already cancelled, Register runs the callback immediately.
            return token.Register(e => { ((tbnative.TBNativeStrategyExecute)e).StopExecute(); }, exe);
        }

        #region Tactic

        private tbnative.NativeStrategyInfo[] CreateStrategies(IEnumerable<StockFormularModel> tactics)
        {
            // Each tactic becomes one descriptor. Its code is the name, the author and max bars
            // back come from the master, the parameters are converted, and the formula dll path
            // comes from the tactic manager service.
            return tactics.Select(tactic => new tbnative.NativeStrategyInfo
            {
                name = tactic.Code,
                author = tactic.TacticSetting.Master.Author,
                nMaxBarBack = tactic.TacticSetting.Master.MaxBarBack,
                @params = tactic.TacticSetting.Parameters.Select(x => x.ConvertToDPR()).ToList(),
                dllPath = IniFormulaPath(tactic.TacticSetting.Master)
            }).ToArray();
        }

        private void InsertStrategies(tbnative.TBNativeStrategyExecute exec, tbnative.NativeStrategyInfo[] tactics)
        {
            for (int i = 0; i < tactics.Length; i++)
            {
                exec.InsertStrategy(tactics[i]);
            }
            // Cancellation is checked only after all strategies are inserted, not between them.
            this.token.ThrowIfCancellationRequested();
        }

        #endregion Tactic

        #region GoodsSetting

        /// <summary>
        /// Cancellation is checked after each instrument, so a cancel stops the run before the next
        /// goods is inserted.
        /// </summary>
        private void InsertInstrument(tbnative.TBNativeStrategyExecute exec, GoodsSettingModel model)
        {
            var dataRange = dataRangeFactory();
            // Overwrites the fresh range's code with the goods' own code.
            dataRange.CodeID = model.DataRangeSetting.DataRange.GoodsKey.ConvertToCodeID();
            var setting = model.TradeSetting.ConvertToNativeInstrumentTradeSetting();
            exec.InsertInstrument(dataRange, setting);
            this.token.ThrowIfCancellationRequested();
        }

        #endregion GoodsSetting

        #region Execute

        private void ExecuteAllStrategy(tbnative.TBNativeStrategyExecute exec)
        {
            exec.ExecuteAllStrategy();
            this.token.ThrowIfCancellationRequested();
        }

        #endregion Execute

        private string IniFormulaPath(CFuncModel formula) => tacticManagerService.GetFormulaDllPath(formula);

        /// <summary>
        /// For example, overGoodsCount 3 and seven goods give chunks of 3, 3 and 1. An empty goods
        /// array still yields one empty chunk.
        /// </summary>
        private List<List<GoodsSettingModel>> SplitGoods()
        {
            var allGoods = new List<List<GoodsSettingModel>>();
            var currentGoods = new List<GoodsSettingModel>(this.overGoodsCount);
            allGoods.Add(currentGoods);
            var total = 0;
            foreach (var item in goods)
            {
                // total counts the items in the current chunk. Once it reaches overGoodsCount, a
                // new chunk starts with this item and total restarts at 1.
                if (total < this.overGoodsCount)
                {
                    currentGoods.Add(item);
                    total++;
                }
                else
                {
                    currentGoods = new List<GoodsSettingModel>(this.overGoodsCount);
                    currentGoods.Add(item);
                    allGoods.Add(currentGoods);
                    total = 1;
                }
            }
            return allGoods;
        }

        /// <summary>
        /// Adapts the native progress callback into Phase events, putting the title in front of the
        /// status text when a title is set.
        /// </summary>
        private class StrategyExecutePhaseSpi : tbnative.CNativeStrategyExecuteSpi
        {
            private readonly string type;
            private readonly string title;

            public StrategyExecutePhaseSpi(string type) : this(type, string.Empty)
            {
            }

            public StrategyExecutePhaseSpi(string type, string title)
            {
                this.type = type;
                this.title = title;
            }

            public event EventHandler<Phase> PhaseProgressChanged;

            public override void onProgress(tbnative.NativeLoadStatus status, int progress, int queuePos)
            {
                var statusDesc = tbnative.CNativeEnumConvert.ConvertToDescription(status);
                try
                {
                    // Exceptions thrown by handlers are caught and logged here, so they do not
                    // leave onProgress.
                    PhaseProgressChanged?.Invoke(this, new Phase(type, string.IsNullOrWhiteSpace(title) ? statusDesc : title + " " + statusDesc, progress));
                }
                catch (Exception e)
                {
                    TBUtils.Log.Logger.Error($"StrategyExecutePhaseSpi.{nameof(onProgress)}, Status:{statusDesc}, progress:{progress}", e);
                }
            }
        }
    }

    /// <summary>
    /// Immutable progress record. Type names the mode, Title carries the step or status text, and
    /// Progress is the number passed by the reporter.
    /// </summary>
    public class Phase
    {
        public Phase(string type, string title, double progress)
        {
            Type = type;
            Title = title;
            Progress = progress;
        }

        public string Type { get; }
        public string Title { get; }
        public double Progress { get; }
    }
}
