/*
 * Combines the contract lists of two sectors by union, intersection or difference and stores the
 * result as a custom sector in the MergeGroupName group. The constructor fills both pickers from
 * AllBoards and preselects the given sectors. AllBoards walks every source sector tree and then
 * appends every custom sector. Merge reads the pickers, gets each sector's codes through Codes and
 * computes the result. It then finds or creates the group and the named item, and saves the whole
 * custom quote list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using tbnative;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 板块计算：两个板块的合约取并集、交集或差集，结果存为自定义板块（分组“板块计算”）
    /// </summary>
    public class QuotesBlocksMerge : UserControl
    {
        /// <summary>结果板块所在的自定义分组</summary>
        public const string MergeGroupName = "板块计算";

        /// <summary>
        /// Index order matters: Merge treats 0 as union, 1 as intersection and any other index as
        /// difference.
        /// </summary>
        private static readonly string[] Operations = { "并集", "交集", "差集" };
        private readonly ComboBox cmbFirst = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(90, 14), Width = 260 };
        private readonly ComboBox cmbSecond = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(90, 82), Width = 260 };
        private readonly ComboBox cmbOperation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(90, 48), Width = 100 };
        private readonly TextBox txtName = new TextBox { Location = new Point(90, 116), Width = 260 };
        private readonly Label lblResult = new Label { AutoSize = true, Location = new Point(16, 184) };

        public QuotesBlocksMerge(QuotesType first, QuotesType second = null)
        {
            Text = "板块计算";
            Size = new Size(380, 250);
            // The sectors are materialized once, so both pickers and Find work on the same
            // instances.
            var boards = AllBoards().ToArray();
            cmbFirst.Items.AddRange(boards);
            cmbSecond.Items.AddRange(boards);
            cmbOperation.Items.AddRange(Operations);
            cmbOperation.SelectedIndex = 0;
            // 板块的“全部”分类与板块本身同 ID：按 ID 找不到同层的板块时取同 ID 的板块
            QuotesType Find(QuotesType type) => type == null ? null : boards.FirstOrDefault(x => x.Equals(type))
                ?? boards.FirstOrDefault(x => (x.NativeSecDataID ?? x.CustomQuotesID) == (type.NativeSecDataID ?? type.CustomQuotesID));
            // Preselection goes through Find. When no sector matches, the picker stays empty and
            // Merge will ask for a choice.
            cmbFirst.SelectedItem = Find(first);
            cmbSecond.SelectedItem = Find(second);
            var calc = new Button { Text = "计算", Location = new Point(180, 150) };
            var close = new Button { Text = "关闭", Location = new Point(270, 150) };
            calc.Click += (s, e) => Merge();
            close.Click += (s, e) => ParentForm?.Close();
            Controls.AddRange(new Control[]
            {
                new Label { Text = "板块一", AutoSize = true, Location = new Point(16, 18) }, cmbFirst,
                new Label { Text = "运算", AutoSize = true, Location = new Point(16, 52) }, cmbOperation,
                new Label { Text = "板块二", AutoSize = true, Location = new Point(16, 86) }, cmbSecond,
                new Label { Text = "结果名称", AutoSize = true, Location = new Point(16, 120) }, txtName, calc, close, lblResult,
            });
        }

        /// <summary>行情源的各级板块与自定义板块</summary>
        internal static IEnumerable<QuotesType> AllBoards()
        {
            // The walk is depth-first with parents before children, so each first-level sector is
            // followed by all of its descendants.
            IEnumerable<QuotesType> Walk(QuotesType type) => new[] { type }.Concat(type.GetChildQuotesTypes().SelectMany(Walk));
            return QuotesTypeHelper.GetAllFirstStepQuoteTypes().SelectMany(Walk)
                .Concat(SysGlobals.CustomQuoteList.SelectMany(x => x.CustomQuoteItems).Select(QuotesTypeHelper.GetCustomQuoteType));
        }

        private static List<NativeCodeID> Codes(QuotesType type)
        {
            // A sector whose custom ID is found in the custom quote list uses that item's stored
            // codes; every other sector gets its codes from the source helper.
            return !string.IsNullOrEmpty(type.CustomQuotesID) && SysGlobals.CustomQuoteList.TryGetQuoteItem(type.CustomQuotesID, out var item)
                ? item.CodeList : QuotesTypeHelper.GetCodeIDs(type);
        }

        /// <summary>按所选运算算出合约，存为分组“板块计算”下的板块（同名覆盖）；返回结果板块，未选全时为 null</summary>
        public CustomQuoteItem Merge()
        {
            var first = cmbFirst.SelectedItem as QuotesType;
            var second = cmbSecond.SelectedItem as QuotesType;
            var name = txtName.Text.Trim();
            // All three inputs are required; otherwise a prompt is shown and nothing is saved.
            if (first == null || second == null || name.Length == 0)
            {
                lblResult.Text = "请选择两个板块并输入结果名称";
                return null;
            }
            var a = Codes(first);
            // The second sector's ids go into a set for the intersection and difference tests.
            var b = new HashSet<long>(Codes(second).Select(x => x.id));
            // Union keeps the first code seen per id, first sector before second; intersection and
            // difference keep the first sector's order. E.g. A = {1,2,3} and B = {2,4} give union
            // 1,2,3,4, intersection 2 and difference 1,3.
            var result = cmbOperation.SelectedIndex == 0 ? a.Concat(Codes(second)).GroupBy(x => x.id).Select(x => x.First())
                : cmbOperation.SelectedIndex == 1 ? a.Where(x => b.Contains(x.id)) : a.Where(x => !b.Contains(x.id));
            // The result group is created the first time it is needed.
            if (!SysGlobals.CustomQuoteList.TryGet(MergeGroupName, out var group))
            {
                group = new CustomQuoteGroup(MergeGroupName);
                SysGlobals.CustomQuoteList.Add(group);
            }
            // Items are matched by title, so a second merge under the same name replaces that
            // item's codes instead of adding a new item.
            var item = group.CustomQuoteItems.Find(x => x.Title == name);
            if (item == null)
            {
                item = new CustomQuoteItem { Title = name, GroupName = MergeGroupName };
                group.CustomQuoteItems.Add(item);
            }
            // ToList runs the deferred query at this point, before the list is saved.
            item.CodeList = result.ToList();
            SysGlobals.CustomQuoteList.Save();
            lblResult.Text = $"已存为 {MergeGroupName}/{name}，共 {item.CodeList.Count} 个合约";
            return item;
        }
    }
}
