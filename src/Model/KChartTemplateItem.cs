/*
 * Describes a KChart template, plus a shared Null placeholder with a Guid.Empty Id and no
 * ItemData. The static helpers treat a null reference like Null, so callers can read a name or Id,
 * or compare Ids, without checking for null first.
 */
using System;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    public class KChartTemplateItem : TemplateBase
    {
        private const string NullName = "(无)";

        public static readonly KChartTemplateItem Null = new KChartTemplateItem
        {
            Id = Guid.Empty,
            Name = NullName,
            ItemData = null
        };

        public override string Type { get; set; } = "KChartTemplateItem";

        /// <summary>
        /// Each new item gets a fresh Id; this overload also starts with new empty item data.
        /// </summary>
        public KChartTemplateItem()
        {
            Id = Guid.NewGuid();
            ItemData = new KChartTemplateItemData();
        }

        public KChartTemplateItem(KChartTemplateItemData data)
        {
            Id = Guid.NewGuid();
            ItemData = data;
        }

        /// <summary>
        /// Makes a copy with a new Id and a non-blank name. It passes the source's data to a new
        /// KChartTemplateItemData instead of sharing the same object.
        /// </summary>
        public KChartTemplateItem(KChartTemplateItem source, string name)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentException("name must not be empty", nameof(name));

            Id = Guid.NewGuid();
            Name = name;
            ItemData = new KChartTemplateItemData(source.ItemData);
        }

        public KChartTemplateItemData ItemData { get; set; }

        public static string TryGetNameOrNull(KChartTemplateItem item)
        {
            return (item ?? Null).Name;
        }

        public static Guid TryGetIdOrNull(KChartTemplateItem item)
        {
            return (item ?? Null).Id;
        }

        public static bool IsNull(KChartTemplateItem item)
        {
            return item == null || item == Null;
        }

        /// <summary>
        /// A null reference and Null compare equal, because both map to Guid.Empty.
        /// </summary>
        public static bool IsSameId(KChartTemplateItem item1, KChartTemplateItem item2)
        {
            item1 = item1 ?? Null;
            item2 = item2 ?? Null;
            return item1.Id == item2.Id;
        }
    }
}
