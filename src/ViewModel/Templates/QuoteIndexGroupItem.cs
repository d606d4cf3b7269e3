/*
 * GetItems flattens an index setting group into table rows: one group row, one row per tactic, and
 * one row per output variable of each tactic. Each row points to its parent only through ParentID,
 * which holds the parent row's generated ID. Only output rows carry an IndexColumn, and a row's
 * Applied reads and writes straight through to it. GetItems is a lazy iterator, so nothing happens
 * until the result is enumerated, not even the refresh of a reused group row.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    /// <summary>
    /// The row kind decides what Tag holds, and only Plot rows get a PlotColumn.
    /// </summary>
    public enum EQuoteIndexGroupItemType
    {
        SettingGroup,
        Tactic,
        Plot,
    }

    /// <summary>
    /// 指标组表格的一行：组、组内公式、公式输出（可应用为列）
    /// </summary>
    public class QuoteIndexGroupItem
    {
        /// <summary>
        /// Each row gets a new ID when it is built. A group row reused by GetItems keeps its ID, so
        /// the new child rows still link to it.
        /// </summary>
        public Guid ID { get; } = Guid.NewGuid();

        public Guid ParentID { get; private set; }

        public EQuoteIndexGroupItemType ItemType { get; private set; }

        public QuotesIndexSettingGroup SettingGroup { get; private set; }

        /// <summary>组行为 QuotesIndexSettingGroup，公式行为 TacticIndex，输出行为 tbnative.NativePlotSetting</summary>
        public object Tag { get; private set; }

        public string PlotName { get; private set; }

        public IndexColumn PlotColumn { get; private set; }

        public string Desc { get; private set; }

        /// <summary>
        /// 输出行是否应用为列（其他行恒为 false）
        /// </summary>
        public bool Applied
        {
            // Group and tactic rows have no PlotColumn, so they always read false and ignore
            // writes.
            get => PlotColumn != null && PlotColumn.Applied;
            set
            {
                if (PlotColumn != null)
                {
                    PlotColumn.Applied = value;
                }
            }
        }

        public void ResetGroupRefreshDesc()
        {
            Desc = SettingGroup.Name;
        }

        /// <summary>
        /// 组的各行；给出 groupItem 时沿用该组行（不再返回），只返回其下各行。
        /// hasItems 为真（已有别的组）时列标题带组名
        /// </summary>
        public static IEnumerable<QuoteIndexGroupItem> GetItems(QuotesIndexSettingGroup group, bool hasItems, QuoteIndexGroupItem groupItem = null)
        {
            // When groupItem is given, the caller's existing row object is kept and only its
            // fields are rebound to group, including Desc, which is reset to the group's current
            // name.
            var head = groupItem ?? new QuoteIndexGroupItem { ItemType = EQuoteIndexGroupItemType.SettingGroup };
            head.SettingGroup = group;
            head.Tag = group;
            head.ResetGroupRefreshDesc();
            // A reused group row is already in the caller's list, so it is not yielded a second
            // time.
            if (groupItem == null)
            {
                yield return head;
            }
            // A group with no tactics yields only its head row, and nothing at all when the head
            // is reused.
            foreach (var tactic in group.IndexSetting.TacticIndexs)
            {
                var tacticItem = new QuoteIndexGroupItem { ItemType = EQuoteIndexGroupItemType.Tactic, ParentID = head.ID, SettingGroup = group, Tag = tactic, Desc = tactic.TacticCode };
                yield return tacticItem;
                foreach (var v in tactic.Vars)
                {
                    // Caption carries the group name only when hasItems is true. For example,
                    // group "A" with variable "MA5" gives "A.MA5", and otherwise just "MA5".
                    var column = new TemplateColumnItem
                    {
                        FieldName = IndexSnapshot.Compose(group.Id, tactic.TacticAuth, tactic.TacticCode, v.Name),
                        Caption = hasItems ? group.Name + "." + v.Name : v.Name,
                        Source = ColumnSource.IndexQuote,
                    };
                    // Output rows hang under the tactic row. Tag copies the variable's name and
                    // type into a NativePlotSetting, and the new IndexColumn starts with Applied
                    // false.
                    yield return new QuoteIndexGroupItem
                    {
                        ItemType = EQuoteIndexGroupItemType.Plot,
                        ParentID = tacticItem.ID,
                        SettingGroup = group,
                        Tag = new tbnative.NativePlotSetting { strName = v.Name, ePlotType = v.Type },
                        PlotName = v.Name,
                        PlotColumn = new IndexColumn(column),
                        Desc = v.Name,
                    };
                }
            }
        }
    }
}
