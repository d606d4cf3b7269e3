/*
 * Describes one relation that maps a category, exchange, classify id and owner to a K-line
 * template id. Relations are matched by a string key built from those four values. The two static
 * comparers compare either that key alone or the key together with the classify name and the
 * template id.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Model.Templates;
using tbnative;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 按品种、交易所与品种分类关联的K线模板
    /// </summary>
    public class KChartRelationItem
    {
        /// <summary>
        /// 只比较键（品种、交易所、分类、出处）
        /// </summary>
        public static readonly IEqualityComparer<KChartRelationItem> CategoryEqualsComparer = EqualityComparerExtensions.Create<KChartRelationItem, string>(x => x.GetKey());

        /// <summary>
        /// 比较键、分类名称与模板
        /// </summary>
        public static readonly IEqualityComparer<KChartRelationItem> AllEqualsComparer = EqualityComparerExtensions.Create<KChartRelationItem, string>(x => x.GetKey() + "|" + x.ClassifyName + "|" + x.KChartTemplateId);

        public KChartRelationItem() { }

        /// <summary>
        /// Copies every property, so the copy is equal to the source under both comparers.
        /// </summary>
        public KChartRelationItem(KChartRelationItem source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            Category = source.Category;
            Exchange = source.Exchange;
            ClassifyID = source.ClassifyID;
            ClassifyName = source.ClassifyName;
            KChartTemplateId = source.KChartTemplateId;
            Owner = source.Owner;
        }

        public NativeCategory Category { get; set; }

        public NativeExchange Exchange { get; set; }

        public string ClassifyID { get; set; }

        public string ClassifyName { get; set; }

        public Guid KChartTemplateId { get; set; }

        /// <summary>
        /// New relations default to the Product owner, and the owner is part of the key.
        /// </summary>
        public TemplateOwner Owner { get; set; } = TemplateOwner.Product;

        public static string GetKey(NativeCategory category, NativeExchange exchange, string classify, TemplateOwner owner)
        {
            // Enum values are written by name. For example, category A, exchange B, classify "C1"
            // and owner Product give "A|B|C1|Product".
            return $"{category}|{exchange}|{classify}|{owner}";
        }

        public string GetKey()
        {
            // A null ClassifyID is keyed as empty, so null and empty classify ids produce the same
            // key.
            return GetKey(Category, Exchange, ClassifyID ?? string.Empty, Owner);
        }

        public bool IsTemplateEmpty()
        {
            return KChartTemplateId == Guid.Empty;
        }
    }
}
