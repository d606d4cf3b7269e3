/*
 * Builds the scope for tying a K-chart template to contracts, narrowing from category to exchanges
 * to varieties, with each choice list taken from the contracts in NativeQuoteSource.Contracts. The
 * setters must be called in order. SetRetCategory rebuilds the exchange list for the new category.
 * SetRetExchanges rebuilds the variety list, filtered through ContractsOfCategory and therefore
 * through the category already set. SetRetClassifyItems only records the picked varieties.
 * CreateRelations then turns the narrowest non-empty choice into KChartRelationItem rows for one
 * template id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalnoTia.Modules.Quote.Model;
using tbnative;

namespace DalnoTia.Modules.Quote.ViewModel.Future
{
    /// <summary>
    /// 可选的品种大类（行情源中有合约的）
    /// </summary>
    public class BindCategoryItem
    {
        public NativeCategory Category { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Returns one item per category present among the contracts, named after the market of the
        /// first contract in that group; with no contracts it returns an empty list.
        /// </summary>
        public static List<BindCategoryItem> GetBindItems()
        {
            return NativeQuoteSource.Contracts
                .GroupBy(x => x.codeId.category)
                .Select(x => new BindCategoryItem { Category = x.Key, Name = x.First().market })
                .ToList();
        }
    }

    public class BindExchangeItem
    {
        public NativeExchange Exchange { get; set; }

        public string Name => Exchange.ToString();
    }

    /// <summary>
    /// 品种分类（如 rb 螺纹钢）及其交易所
    /// </summary>
    public class BindClassifyItem
    {
        public NativeExchange Exchange { get; set; }

        public string ClassifyID { get; set; }

        public string ClassifyName { get; set; }
    }

    /// <summary>
    /// 按品种大类、交易所、品种分类选取K线模板关联的范围
    /// </summary>
    public class AddKChartRelationViewModel
    {
        public BindingList<BindExchangeItem> ExchangeItems { get; } = new BindingList<BindExchangeItem>();

        public BindingList<BindClassifyItem> ClassifyItems { get; } = new BindingList<BindClassifyItem>();

        public NativeCategory RetCategory { get; private set; } = NativeCategory.NCG_UNDEFINED;

        public List<NativeExchange> RetExchanges { get; private set; } = new List<NativeExchange>();

        public List<BindClassifyItem> RetClassifyItems { get; private set; } = new List<BindClassifyItem>();

        /// <summary>
        /// Re-queried on every access against the current RetCategory, so the exchange and variety
        /// lists always follow the latest category.
        /// </summary>
        private IEnumerable<NativeCodeProperty> ContractsOfCategory => NativeQuoteSource.Contracts.Where(x => x.codeId.category == RetCategory);

        /// <summary>
        /// 换大类时交易所列表随之更换
        /// </summary>
        public void SetRetCategory(NativeCategory category)
        {
            // Choosing the same category again returns early, so the exchange list and any binding
            // on it are not rebuilt.
            if (category == RetCategory)
            {
                return;
            }
            RetCategory = category;
            ExchangeItems.Clear();
            // Distinct keeps the exchanges in the order they first appear among the contracts.
            foreach (var exchange in ContractsOfCategory.Select(x => x.codeId.exch).Distinct())
            {
                ExchangeItems.Add(new BindExchangeItem { Exchange = exchange });
            }
        }

        /// <summary>
        /// 选中的交易所变化时分类列表随之更换
        /// </summary>
        public void SetRetExchanges(List<NativeExchange> exchanges)
        {
            // A null list is treated as choosing no exchanges.
            exchanges = exchanges ?? new List<NativeExchange>();
            // SequenceEqual is order-sensitive, so the same exchanges in a different order count
            // as a change and rebuild the list.
            if (exchanges.SequenceEqual(RetExchanges))
            {
                return;
            }
            RetExchanges = exchanges;
            ClassifyItems.Clear();
            // Grouping by the exchange and variety pair means one variety code listed on two
            // exchanges gives two separate items.
            foreach (var variety in ContractsOfCategory.Where(x => exchanges.Contains(x.codeId.exch)).GroupBy(x => new { x.codeId.exch, x.variety }))
            {
                // The display name comes from the first contract's symbolName with trailing digits
                // cut off; for example, 螺纹2410 becomes 螺纹.
                ClassifyItems.Add(new BindClassifyItem { Exchange = variety.Key.exch, ClassifyID = variety.Key.variety, ClassifyName = variety.First().symbolName.TrimEnd("0123456789".ToCharArray()) });
            }
        }

        public void SetRetClassifyItems(List<BindClassifyItem> classifyItems)
        {
            RetClassifyItems = classifyItems ?? new List<BindClassifyItem>();
        }

        /// <summary>
        /// 选中的范围：有分类按分类，否则有交易所按交易所，否则整个大类
        /// </summary>
        public List<KChartRelationItem> CreateRelations(Guid kchartTemplateId)
        {
            // With no usable category there is no scope to relate, so nothing is created.
            if (RetCategory == NativeCategory.NCG_UNDEFINED || RetCategory == NativeCategory.UnKnown)
            {
                return new List<KChartRelationItem>();
            }
            if (RetClassifyItems.Count > 0)
            {
                // Picked varieties take precedence over picked exchanges, and each relation
                // carries the variety's own exchange.
                return RetClassifyItems.Select(x => new KChartRelationItem { Category = RetCategory, Exchange = x.Exchange, ClassifyID = x.ClassifyID, ClassifyName = x.ClassifyName, KChartTemplateId = kchartTemplateId }).ToList();
            }
            // With no exchanges picked, a single relation with NativeExchange.UnKnown covers the
            // whole category; two picked exchanges give two relations, each with an empty
            // ClassifyID.
            var exchanges = RetExchanges.Count > 0 ? RetExchanges : new List<NativeExchange> { NativeExchange.UnKnown };
            return exchanges.Select(x => new KChartRelationItem { Category = RetCategory, Exchange = x, ClassifyID = string.Empty, KChartTemplateId = kchartTemplateId }).ToList();
        }
    }
}
