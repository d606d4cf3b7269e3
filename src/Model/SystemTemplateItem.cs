/*
 * A quote template holding its column list and its index setting groups, with a shared Null
 * instance representing no template. Copies made with the copying constructor get fresh Ids and
 * element-by-element copies of both lists, so editing a copy leaves the source lists untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 报价模板：列与指标分组
    /// </summary>
    public class SystemTemplateItem : TemplateBase
    {
        private const string NullName = "(无)";

        /// <summary>
        /// The default constructor assigns a new Id first, and the initializer then overwrites it
        /// with Guid.Empty, which marks this instance.
        /// </summary>
        public static readonly SystemTemplateItem Null = new SystemTemplateItem
        {
            Id = Guid.Empty,
            Name = NullName
        };

        public override string Type { get; set; } = "SystemTemplateItem";

        public SystemTemplateItem()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// 复制列与指标分组，给复制品新的 Id；名称不能为空
        /// </summary>
        public SystemTemplateItem(SystemTemplateItem source, string name)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentException("name must not be empty", nameof(name));

            Id = Guid.NewGuid();
            Name = name;
            // Each column goes through the copy constructor, so the two lists hold different
            // column objects.
            Columns = source.Columns.Select(x => new TemplateColumnItem(x)).ToList();
            Groups = source.Groups.Select(QuotesIndexSettingGroup.CreateFullCopy).ToList();
        }

        public List<TemplateColumnItem> Columns { get; set; } = new List<TemplateColumnItem>();

        public List<QuotesIndexSettingGroup> Groups { get; set; } = new List<QuotesIndexSettingGroup>();

        public static bool IsNull(SystemTemplateItem item)
        {
            // A null reference counts as the Null template too.
            return item == null || item == Null;
        }

        public static Guid TryGetIdOrNull(SystemTemplateItem item)
        {
            // Returns Guid.Empty for both null and Null.
            return (item ?? Null).Id;
        }
    }
}
