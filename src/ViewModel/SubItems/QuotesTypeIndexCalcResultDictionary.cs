/*
 * Stores indicator results per board in nested concurrent maps. Writers key each value by code id,
 * group id, author, formula code and indicator name. Readers rebuild the same key by splitting the
 * column id, so a column id that does not split gives null.
 */
using System;
using System.Collections.Concurrent;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Services;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 指标计算结果：按板块、合约与指标列（组Id|公式作者|公式名|指标名）存放
    /// </summary>
    public class QuotesTypeIndexCalcResultDictionary
    {
        /// <summary>
        /// Boards are matched with IndexQuotesTypeEqulityComparer rather than by reference, so
        /// equal boards share one inner map.
        /// </summary>
        private readonly ConcurrentDictionary<QuotesType, ConcurrentDictionary<Tuple<long, Guid, string, string, string>, IIndexValue>> boards =
            new ConcurrentDictionary<QuotesType, ConcurrentDictionary<Tuple<long, Guid, string, string, string>, IIndexValue>>(IndexQuotesTypeEqulityComparer.Default);

        /// <summary>
        /// 存一个结果，同一板块、合约与指标的旧值被替换；数值也按“公式.指标”交给行情指标数据服务
        /// </summary>
        public void CacheCalcResult(QuotesType board, GoodsIndexResult result)
        {
            var codeId = result.Goods.DataRangeSetting.DataRange.GoodsKey.ConvertToCodeID().id;
            // A null author is stored as an empty string, so a column id with an empty author part
            // finds it.
            boards.GetOrAdd(board, x => new ConcurrentDictionary<Tuple<long, Guid, string, string, string>, IIndexValue>())
                [Tuple.Create(codeId, result.GroupId, result.TacticAuth ?? string.Empty, result.TacticCode, result.Name)] = result.Value;
            if (result.Value is NumberValue number)
            {
                // Only numeric results are also published, under TacticCode.Name; text results
                // stay only in this map.
                TBPlus.Services.QuoteStrategyDataService.Instance.SetQuoteIndexStrategyData(codeId, result.TacticCode + "." + result.Name, number.Value);
            }
        }

        /// <summary>
        /// 读一个结果；没有算过或指标列名不合格时为 null
        /// </summary>
        public IIndexValue ReadCalcResult(QuotesType board, long codeId, string indexId)
        {
            if (!boards.TryGetValue(board, out var values)
                || !IndexFieldNameCacher.Instance.Deconstruct(indexId, out var groupId, out var author, out var code, out var varName))
            {
                return null;
            }
            values.TryGetValue(Tuple.Create(codeId, groupId, author, code, varName), out var value);
            return value;
        }
    }
}
