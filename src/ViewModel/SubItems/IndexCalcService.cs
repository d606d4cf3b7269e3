using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using BriviVik.Modules.Model;
using TBPlus.Services;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 指标计算的一个结果值
    /// </summary>
    public interface IIndexValue : IComparable
    {
    }

    /// <summary>
    /// 列的固定方式
    /// </summary>
    public enum EFixedStyle
    {
        None,
        Left,
        Right,
    }

    /// <summary>
    /// 各板块各合约的指标计算结果
    /// </summary>
    public class QuotesTypeIndexCalcResultDictionary
    {
        private readonly ConcurrentDictionary<Tuple<QuotesType, long, string>, IIndexValue> results = new ConcurrentDictionary<Tuple<QuotesType, long, string>, IIndexValue>();

        /// <summary>
        /// 读一个板块内某合约某指标的结果，未计算时为 null
        /// </summary>
        public IIndexValue ReadCalcResult(QuotesType quotesType, long codeId, string indexId)
        {
            return results.TryGetValue(Tuple.Create(quotesType, codeId, indexId), out var value) ? value : null;
        }
    }

    /// <summary>
    /// 报价页的指标计算：当前板块、手动启停与计算结果
    /// </summary>
    public class IndexCalcService : IDisposable
    {
        private readonly string workspaceName;
        private readonly QuoteStrategyDataService dataService;
        private readonly HashSet<QuotesType> running = new HashSet<QuotesType>();
        private QuotesType activeType;

        public IndexCalcService(string workspaceName, QuoteStrategyDataService dataService)
        {
            this.workspaceName = workspaceName;
            this.dataService = dataService;
        }

        public QuotesTypeIndexCalcResultDictionary IndexCalcResultDic { get; } = new QuotesTypeIndexCalcResultDictionary();

        /// <summary>
        /// 切到板块：之后的计算针对它
        /// </summary>
        public void Active(QuotesType quotesType)
        {
            activeType = quotesType;
        }

        public bool TestRunning(QuotesType quotesType)
        {
            lock (running)
            {
                return quotesType != null && running.Contains(quotesType);
            }
        }

        /// <summary>
        /// 当前板块是否在计算
        /// </summary>
        public bool CheckRunning(out QuotesType quotesType)
        {
            quotesType = activeType;
            return TestRunning(activeType);
        }

        public void ManualStart(QuotesType quotesType)
        {
            lock (running)
            {
                running.Add(quotesType);
            }
            dataService.RefreshData(0, "指标计算");
        }

        public void ManualStop(QuotesType quotesType)
        {
            lock (running)
            {
                running.Remove(quotesType);
            }
            dataService.RefreshData(100, string.Empty);
        }

        public void Dispose()
        {
            lock (running)
            {
                running.Clear();
            }
        }
    }
}
