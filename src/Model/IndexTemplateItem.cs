/*
 * An index template owns a cluster of indicator groups. The copy constructor clones the cluster
 * and gives each group a new Id and name. Convert flattens every group, formula and output
 * variable into table column definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Services;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 指标模板：一组或多组指标
    /// </summary>
    public class IndexTemplateItem : TemplateBase
    {
        private const string NullName = "(无)";

        /// <summary>
        /// Shared placeholder with an empty Id that stands for no template. TryGetNameOrNull
        /// returns its name for a null item.
        /// </summary>
        public static readonly IndexTemplateItem Null = new IndexTemplateItem
        {
            Id = Guid.Empty,
            Name = NullName
        };

        public override string Type { get; set; } = "IndexTemplateItem";

        public IndexTemplateItem()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// 复制指标组，组名按 groupNameResolver 重新生成；名称不能为空
        /// </summary>
        public IndexTemplateItem(IndexTemplateItem source, string name, IndexGroupNameResolver groupNameResolver)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentException("name must not be empty", nameof(name));

            Id = Guid.NewGuid();
            Name = name;
            Setting = QuotesIndexSettingCluster.CreateFullCopy(source.Setting);
            foreach (var group in Setting.Groups)
            {
                // The Id is part of each IndexData field name, so new group Ids keep the copy's
                // column fields distinct from the source's.
                group.Id = Guid.NewGuid();
                // Each group is named against all the others: earlier groups already hold their
                // new names, later ones still hold their copied names.
                group.Name = groupNameResolver.NewName(Setting.Groups.Where(x => x != group));
            }
        }

        public QuotesIndexSettingCluster Setting { get; set; } = new QuotesIndexSettingCluster();

        public static string TryGetNameOrNull(IndexTemplateItem item)
        {
            return (item ?? Null).Name;
        }

        /// <summary>
        /// 每组每个公式的每个变量一列（字段名 IndexData.组Id|公式作者|公式名|指标名）；模板有多组时列名带组名
        /// </summary>
        public List<TemplateColumnItem> Convert(int templateGroupCount)
        {
            // Only Vars are read, so v1.0 VarNames produce no columns. templateGroupCount comes
            // from the caller. When it is above 1, group "G" with variable "MA5" gets the caption
            // "G.MA5"; otherwise the caption is "MA5".
            return Setting.Groups
                .SelectMany(g => g.IndexSetting.TacticIndexs.SelectMany(t => t.Vars.Select(v => new TemplateColumnItem
                {
                    FieldName = "IndexData." + IndexSnapshot.Compose(g.Id, t.TacticAuth, t.TacticCode, v.Name),
                    Caption = templateGroupCount > 1 ? g.Name + "." + v.Name : v.Name,
                    Source = ColumnSource.IndexQuote,
                })))
                .ToList();
        }
    }
}
