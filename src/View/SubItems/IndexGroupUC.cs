/*
 * Three-pane editor over IndexGroupViewModel: groups bound to viewModel.Items, the selected
 * group's formulas, and that formula's outputs as a checked list mirroring FormulaVarNames.
 * SelectGroup wires the group's SettingVm callbacks into this control after unhooking the previous
 * group's output callback, so only the shown group refills the output list. The filling flag marks
 * programmatic updates, so the name and check handlers do not write them back. OK and
 * save-as-template go through Confirm, which sets DialogResult only when saving succeeds.
 */
using System;
using System.Drawing;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBPlus.Modules.Entities.StockUnit;

namespace System.Windows.Forms.Controls
{
    /// <summary>
    /// 指标详细设置：左边指标组（增删、改名），中间所选组的公式，右边所选公式的输出（勾选即显示为列）
    /// </summary>
    public class IndexGroupUC : UserControl
    {
        private readonly IndexGroupViewModel viewModel;
        private readonly ListBox groups = new ListBox { Name = "groups", Dock = DockStyle.Fill, DisplayMember = nameof(GroupTableItem.Name) };
        private readonly TextBox txtName = new TextBox { Name = "txtName", Dock = DockStyle.Top };
        private readonly ListBox tactics = new ListBox { Name = "tactics", Dock = DockStyle.Fill, DisplayMember = nameof(StockFormularModel.Code) };
        private readonly CheckedListBox vars = new CheckedListBox { Name = "vars", Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = nameof(FormulaVarName.VarName) };
        /// <summary>
        /// The group shown in the middle and right panes; null when none is selected.
        /// </summary>
        private GroupTableItem current;
        /// <summary>
        /// True while the control itself sets txtName or the output checks.
        /// </summary>
        private bool filling;

        public IndexGroupUC(IndexGroupViewModel viewModel)
        {
            this.viewModel = viewModel;
            Size = new Size(640, 400);

            var left = new Panel { Dock = DockStyle.Left, Width = 200 };
            left.Controls.Add(groups);
            left.Controls.Add(txtName);
            left.Controls.Add(Buttons(DockStyle.Bottom, Button("btnAddGroup", "添加组", (s, e) => AddGroup()), Button("btnRemoveGroup", "删除组", (s, e) => RemoveGroup())));
            var middle = new Panel { Dock = DockStyle.Left, Width = 200 };
            middle.Controls.Add(tactics);
            middle.Controls.Add(Buttons(DockStyle.Bottom, Button("btnAddFormula", "添加公式", (s, e) => current?.SettingVm.AddFormulaCommand.Execute()),
                Button("btnRemoveFormula", "删除公式", (s, e) => current?.SettingVm.TacticsOnCreateUnitViewModel.DeleteTacticCommand.Execute(null))));
            var bottom = Buttons(DockStyle.Bottom, Button("btnSaveAsTemplate", "另存为模板", (s, e) => Confirm(viewModel.SaveAsTemplate)),
                Button("btnOK", "确定", (s, e) => Confirm(() => { viewModel.Save(); return true; })),
                Button("btnCancel", "取消", (s, e) => ParentForm.DialogResult = DialogResult.Cancel));
            Controls.Add(vars);
            Controls.Add(middle);
            Controls.Add(left);
            // Added last, so the button row docks first at the bottom, then the left and middle
            // panels from the left edge, and the output list fills the rest.
            Controls.Add(bottom);

            vars.ItemCheck += Vars_ItemCheck;
            tactics.SelectedIndexChanged += (s, e) => SelectTactic();
            txtName.TextChanged += (s, e) =>
            {
                if (current != null && !filling)
                {
                    current.Name = txtName.Text;
                }
            };
            groups.SelectedIndexChanged += (s, e) => SelectGroup(groups.SelectedItem as GroupTableItem);
            groups.DataSource = viewModel.Items;
            // Called explicitly after binding so the panes match the selection even if binding
            // raised no selection change; with no groups it clears them.
            SelectGroup(groups.SelectedItem as GroupTableItem);
        }

        private static Button Button(string name, string text, EventHandler click)
        {
            var button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        private static FlowLayoutPanel Buttons(DockStyle dock, params Button[] buttons)
        {
            var panel = new FlowLayoutPanel { Dock = dock, Height = 34 };
            panel.Controls.AddRange(buttons);
            return panel;
        }

        private void AddGroup()
        {
            viewModel.AddItem();
            // Selecting the last row of Items shows the group just added, through
            // SelectedIndexChanged.
            groups.SelectedIndex = viewModel.Items.Count - 1;
        }

        private void RemoveGroup()
        {
            if (current != null)
            {
                groups.SelectedIndex = viewModel.RemoveItem(current);
                // Called directly because the returned index may equal the old one, and then no
                // SelectedIndexChanged fires to load the new current group.
                SelectGroup(groups.SelectedItem as GroupTableItem);
            }
        }

        /// <summary>保存失败（组名为空或重复）时提示并留在对话框</summary>
        private void Confirm(Func<bool> save)
        {
            try
            {
                // A false result keeps the dialog open with no message; only ApplicationException
                // is reported.
                if (save())
                {
                    ParentForm.DialogResult = DialogResult.OK;
                }
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(ex.Message, "指标详细设置", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void SelectGroup(GroupTableItem item)
        {
            if (current != null)
            {
                // The old group's output callback is removed so it can no longer refill the list
                // once another group is shown.
                current.SettingVm.RefreshFormulaVarNames = null;
            }
            current = item;
            // The flag stops the TextChanged handler from writing this text back as a rename.
            filling = true;
            txtName.Text = item?.Name ?? string.Empty;
            filling = false;
            txtName.Enabled = item != null;
            // The old group's formulas are unbound before anything else, and the output list is
            // emptied, so nothing from the previous group stays visible.
            tactics.DataSource = null;
            vars.Items.Clear();
            if (item == null)
            {
                return;
            }
            var tacticsVm = item.SettingVm.TacticsOnCreateUnitViewModel;
            item.SettingVm.RefreshFormulaVarNames = FillVars;
            tacticsVm.SetCurrentTacticAction = i => tactics.SelectedIndex = i;
            // When the last formula is removed its outputs are cleared here, because SelectTactic
            // returns early with no formula selected.
            tacticsVm.RefreshTacticAction = () =>
            {
                if (tacticsVm.Tactics.Count == 0)
                {
                    item.SettingVm.ClearFormulaVarNames();
                }
            };
            tactics.DataSource = tacticsVm.Tactics;
            // Loads outputs for whichever formula is selected after binding.
            SelectTactic();
        }

        private void SelectTactic()
        {
            var tactic = tactics.SelectedItem as StockFormularModel;
            if (current == null || tactic == null)
            {
                return;
            }
            var tacticsVm = current.SettingVm.TacticsOnCreateUnitViewModel;
            // Keeps the view model's current and selected formulas equal to this single selection
            // before rebuilding the output names from it.
            tacticsVm.CurrentTactic = tactic;
            tacticsVm.SelectedTactics.Clear();
            tacticsVm.SelectedTactics.Add(tactic);
            current.SettingVm.ResetFormulaVarNamesWith(tactic);
        }

        private void FillVars()
        {
            // ItemCheck raised while items are added with their saved states is ignored.
            filling = true;
            vars.Items.Clear();
            foreach (var item in current.SettingVm.FormulaVarNames)
            {
                vars.Items.Add(item, item.IsChecked);
            }
            filling = false;
        }

        private void Vars_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (filling)
            {
                return;
            }
            // ItemCheck fires before the state changes, so NewValue is the state being set.
            // e.Index maps into FormulaVarNames because FillVars adds items in that order.
            current.SettingVm.FormulaVarNames[e.Index].IsChecked = e.NewValue == CheckState.Checked;
            current.SettingVm.RefreshCurrentTacticVars();
        }
    }
}
