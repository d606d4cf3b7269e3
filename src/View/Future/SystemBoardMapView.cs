/*
 * Lists every board with its quote and K-line templates. Grid rows are added once from
 * ViewModel.Items in order, so row i is Items[i]. The two combo boxes are filled from the
 * SystemTemplates and KChartTemplates arrays in order, so a combo index is an array index.
 * Selecting a board shows its own templates in the combos. Choosing in a combo writes to the view
 * model, and RefreshRows then rewrites the two template columns for every row, since a change can
 * alter what other boards inherit. Saving happens on OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.ViewModel.Future;
using DalnoTia.Modules.Quote.ViewModel.Templates;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 板块关联设置：板块列表，选中板块后在下方选它的报价模板与K线模板
    /// </summary>
    public class SystemBoardMapView : UserControl
    {
        private readonly DataGridView gvBoards = new DataGridView
        {
            Name = "gvBoards",
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
        };
        private readonly ComboBox cbSystemTemplate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox cbKChartTemplate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        /// <summary>
        /// Set while ShowCurrent moves the combos, so their change handlers do not write those
        /// values back.
        /// </summary>
        private bool updating;

        public SystemBoardMapViewModel ViewModel { get; }

        public SystemBoardMapView(SystemBoardMapViewModel viewModel)
        {
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            Size = new Size(760, 520);

            gvBoards.Columns.Add("colBoard", "板块");
            gvBoards.Columns.Add("colLevel", "级别");
            gvBoards.Columns.Add("colSystemTemplate", "报价模板");
            gvBoards.Columns.Add("colKChartTemplate", "K线模板");
            foreach (var item in ViewModel.Items)
            {
                // Only the board and level cells are set here; RefreshRows fills cells 2 and 3.
                gvBoards.Rows.Add(item.Board.FullTitle, item.Board.Level.Name);
            }
            RefreshRows();

            // Combo item i describes SystemTemplates[i], and the change handlers depend on that.
            cbSystemTemplate.Items.AddRange(ViewModel.SystemTemplates.Select(x => Describe(x.Id, x.SeqDesc, x.Data.Name)).ToArray());
            cbKChartTemplate.Items.AddRange(ViewModel.KChartTemplates.Select(x => Describe(x.Id, x.SeqDesc, x.Data.Name)).ToArray());
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            bottom.Controls.AddRange(new Control[]
            {
                new Label { Text = "报价模板", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, cbSystemTemplate,
                new Label { Text = "K线模板", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, cbKChartTemplate,
            });
            // The Fill grid is added before the bottom panel, so the panel keeps its strip and the
            // grid takes the rest.
            Controls.Add(gvBoards);
            Controls.Add(bottom);

            gvBoards.SelectionChanged += (s, e) =>
            {
                if (!Disposing)
                {
                    ShowCurrent();
                }
            };
            cbSystemTemplate.SelectedIndexChanged += (s, e) =>
            {
                // Index -1 means no entry matched, and it is ignored.
                if (!updating && CurrentItem != null && cbSystemTemplate.SelectedIndex >= 0)
                {
                    ViewModel.SetSystemTemplate(CurrentItem, ViewModel.SystemTemplates[cbSystemTemplate.SelectedIndex]);
                    RefreshRows();
                }
            };
            cbKChartTemplate.SelectedIndexChanged += (s, e) =>
            {
                if (!updating && CurrentItem != null && cbKChartTemplate.SelectedIndex >= 0)
                {
                    ViewModel.SetKChartTemplate(CurrentItem, ViewModel.KChartTemplates[cbKChartTemplate.SelectedIndex]);
                    RefreshRows();
                }
            };
            Load += (s, e) =>
            {
                // If SelectedItem is not in Items, the index is -1 and the default current row is
                // kept.
                int index = ViewModel.Items.IndexOf(ViewModel.SelectedItem);
                if (index >= 0)
                {
                    gvBoards.CurrentCell = gvBoards.Rows[index].Cells[0];
                }
                ShowCurrent();
            };
            this.SaveWhenOk("板块关联设置", ViewModel.Save);
        }

        private BoardMapViewItem CurrentItem => gvBoards.CurrentRow == null ? null : ViewModel.Items[gvBoards.CurrentRow.Index];

        /// <summary>
        /// An entry with Guid.Empty shows only its name; any other shows its sequence text, a
        /// space, and its name.
        /// </summary>
        private static string Describe(Guid id, string seqDesc, string name) => id == Guid.Empty ? name : seqDesc + " " + name;

        /// <summary>
        /// 选中板块的模板显示到下方
        /// </summary>
        private void ShowCurrent()
        {
            var item = CurrentItem;
            if (item == null)
            {
                return;
            }
            updating = true;
            // FindIndex returns -1 when the board's own template is not in the list, which clears
            // the combo's selection.
            cbSystemTemplate.SelectedIndex = Array.FindIndex(ViewModel.SystemTemplates, x => x.Id == item.GetOwnSystemTemplate().Id);
            cbKChartTemplate.SelectedIndex = Array.FindIndex(ViewModel.KChartTemplates, x => x.Id == item.GetOwnKChartTemplate().Id);
            updating = false;
        }

        /// <summary>
        /// 自己的模板显示序号与名称，没有时显示继承来源
        /// </summary>
        private void RefreshRows()
        {
            for (int i = 0; i < ViewModel.Items.Count; i++)
            {
                var item = ViewModel.Items[i];
                var sys = item.SysTmplViewInfo;
                var kchart = item.KChartTmplViewInfo;
                // There are three cases. An own template shows "seq name". Otherwise, when
                // ShowInheritInfo is set, it shows "继承 board：name" naming the board it inherits
                // from. Otherwise it falls back to the own template's name.
                gvBoards.Rows[i].Cells[2].Value = sys.HasOwnSystemTemplate
                    ? item.GetOwnSystemTemplateSeqDesc(ViewModel.SystemTemplates) + " " + sys.OwnSystemTemplate.Name
                    : sys.ShowInheritInfo ? $"继承 {sys.InheritBoardTitle}：{sys.InheritSystemTemplateName}" : sys.OwnSystemTemplate.Name;
                // Same three cases for the K-line template, read from KChartTmplViewInfo.
                gvBoards.Rows[i].Cells[3].Value = kchart.HasOwnSystemTemplate
                    ? item.GetOwnKChartTemplateSeqDesc(ViewModel.KChartTemplates) + " " + kchart.OwnSystemTemplate.Name
                    : kchart.ShowInheritInfo ? $"继承 {kchart.InheritBoardTitle}：{kchart.InheritSystemTemplateName}" : kchart.OwnSystemTemplate.Name;
            }
        }
    }
}
