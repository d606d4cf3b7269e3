/*
 * Builds the formula stock-picking form on a view model taken from the service locator and reset
 * on creation. The form drives the view model through the command buttons and the edit events. The
 * view model calls back through the actions it is handed: refresh the group list, select a group,
 * set the expression text and close the dialog. Whenever the view model raises PropertyChanged,
 * the whole output section is re-read from it. The group list is bound to the view model's group
 * collection, so edits made in place need RefreshGroups to show.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.Interface;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;
using TBPlus.Modules.Entities.Tactic;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 公式选股：公式组（公式与条件）、组号的逻辑表达式、输出（标记或自定义板块），设置可导出导入；绑定到公式选股视图模型
    /// </summary>
    public class QuoteStockPicker : UserControl
    {
        private readonly ListBox groups = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox txtExpression = new TextBox { Width = 200 };
        private readonly RadioButton rbMark = new RadioButton { Text = "标记", AutoSize = true };
        private readonly RadioButton rbCustom = new RadioButton { Text = "加入自定义板块", AutoSize = true };
        private readonly ComboBox cmbMark = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
        private readonly TextBox txtRemark = new TextBox { Width = 120 };
        private readonly Label lblTarget = new Label { AutoSize = true };
        private readonly CheckBox chkAppend = new CheckBox { Text = "追加", AutoSize = true };

        public QuoteStockPicker()
        {
            Text = "公式选股";
            Size = new Size(640, 420);
            ViewModel = ServiceLocator.Current.GetInstance<QuoteStockPickerViewModel>();
            // Reset runs before the callbacks and the PropertyChanged handler are wired, so
            // nothing it raises reaches this form.
            ViewModel.Reset();
            ViewModel.RefreshTacticAction = RefreshGroups;
            ViewModel.SetCurrentTacticAction = i => groups.SelectedIndex = i;
            ViewModel.SetLogicalExpression = x => txtExpression.Text = x;
            // The view model closes the hosting form with an OK result through this callback.
            ViewModel.CloseDialog = () => Close(DialogResult.OK);
            ViewModel.PropertyChanged += (s, e) => ShowOutput();
            groups.DataSource = ViewModel.ScreenTacticsGroups;
            groups.SelectedIndexChanged += (s, e) => ViewModel.SelectedScreenTacticsGroup = groups.SelectedItem as ScreenTacticsGroup;
            txtExpression.TextChanged += (s, e) => ViewModel.Expression = txtExpression.Text;
            cmbMark.DataSource = ViewModel.CodeMarkIDList.ToList();
            cmbMark.DisplayMember = "Value";
            // A null SelectedValue, as when nothing is selected, falls back to Mark1.
            cmbMark.SelectedIndexChanged += (s, e) => ViewModel.SelectedMarkID = (ECodeMarkID)(cmbMark.SelectedValue ?? ECodeMarkID.Mark1);
            cmbMark.ValueMember = "Key";
            txtRemark.TextChanged += (s, e) => ViewModel.RemarkDesc = txtRemark.Text;
            rbMark.CheckedChanged += (s, e) => ViewModel.ScreenResultOutMark = rbMark.Checked;
            chkAppend.CheckedChanged += (s, e) => ViewModel.DataAddMode = chkAppend.Checked;
            // Each (text, action) pair becomes a button. The delete-group and clear-formula
            // buttons pass the selected group to their commands; the other buttons pass nothing.
            var tools = Buttons(("新增组", ViewModel.CreateTacticsGroupCommand.Execute), ("删除组", () => ViewModel.DelTacticGroupCmd.Execute(ViewModel.SelectedScreenTacticsGroup)),
                ("添加公式", ViewModel.AddFormulaCommand.Execute), ("清空公式", () => ViewModel.DelTacticCmd.Execute(ViewModel.SelectedScreenTacticsGroup)),
                ("参数", ViewModel.TacticsSettingCmd.Execute), ("条件", ViewModel.SetConditionCmd.Execute), ("上移", ViewModel.MoveUpCmd.Execute),
                ("下移", ViewModel.MoveDownCmd.Execute), ("导入", ViewModel.ImportTacticGroupCmd.Execute), ("导出", ViewModel.ExportTacticGroupCmd.Execute));
            tools.Dock = DockStyle.Top;
            tools.WrapContents = true;
            var output = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 100 };
            output.Controls.AddRange(new Control[]
            {
                new Label { Text = "逻辑表达式", AutoSize = true }, txtExpression, Break(),
                rbMark, cmbMark, txtRemark, Break(),
                rbCustom, Buttons(("选择板块", ViewModel.SelectQuotesTypeCmd.Execute)), lblTarget, chkAppend, Break(),
                Buttons(("执行选股", ViewModel.ExecMarkSysbolCmd.Execute), ("取消", () => Close(DialogResult.Cancel))),
            });
            Controls.Add(groups);
            Controls.Add(tools);
            Controls.Add(output);
            ShowOutput();
        }

        public QuoteStockPickerViewModel ViewModel { get; }

        private static Control Break() => new Label { Width = 0, Height = 0, Margin = Padding.Empty };

        /// <summary>
        /// Creates an auto-sized, non-wrapping row with one button per (text, action) pair, in the
        /// order given.
        /// </summary>
        private static FlowLayoutPanel Buttons(params (string Text, Action Click)[] buttons)
        {
            var panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            foreach (var b in buttons)
            {
                var button = new Button { Text = b.Text, AutoSize = true };
                // C# gives each foreach iteration its own loop variable, so every button runs its
                // own action.
                button.Click += (s, e) => b.Click();
                panel.Controls.Add(button);
            }
            return panel;
        }

        /// <summary>
        /// Asks the form's currency manager for the group collection to re-read it, so edits the
        /// view model makes to that collection appear in the list box.
        /// </summary>
        private void RefreshGroups()
        {
            ((CurrencyManager)BindingContext[ViewModel.ScreenTacticsGroups]).Refresh();
        }

        private void ShowOutput()
        {
            // Setting these controls fires their change handlers above, which write the same
            // values back to the view model. Checking one radio button unchecks the other in the
            // shared panel.
            rbMark.Checked = ViewModel.ScreenResultOutMark;
            rbCustom.Checked = ViewModel.ScreenResultOutCustomQuote;
            chkAppend.Checked = ViewModel.DataAddMode;
            txtRemark.Text = ViewModel.RemarkDesc;
            cmbMark.SelectedValue = ViewModel.SelectedMarkID;
            // Shows a placeholder when no target sector has been chosen.
            lblTarget.Text = ViewModel.TargetQuotesType?.Title ?? "（未选）";
        }

        private void Close(DialogResult result)
        {
            // Does nothing when the control is not hosted in a form.
            if (ParentForm != null)
            {
                ParentForm.DialogResult = result;
            }
        }
    }
}
