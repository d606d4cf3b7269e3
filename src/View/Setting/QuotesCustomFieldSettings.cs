/*
 * Dialog for custom-field category settings, driven by QuotesCustomFieldSettingsViewModel. The
 * field list sends its selection to SelectQuoteFieldNameCmd, and the view model pushes setting
 * lists back through RefreshSettingsAction, which rebuilds the tree. Top-level nodes are tagged
 * with a QuotesCustomFieldSetting and child nodes with a QuotesType. RefreshSettingsAction is
 * assigned before InitOnLoad so a list produced during initialization is already shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.ViewModel.Setting;

namespace DalnoTia.Modules.Quote.View.Setting
{
    /// <summary>
    /// 自定义字段分类设置：左为分类字段，右为各一级板块及其所选的二级板块；确定时保存并应用到行情
    /// </summary>
    public class QuotesCustomFieldSettings : UserControl
    {
        private readonly ListBox fields = new ListBox { Dock = DockStyle.Left, Width = 120, IntegralHeight = false };
        private readonly TreeView settings = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

        public QuotesCustomFieldSettings()
        {
            Text = "分类设置";
            Size = new Size(520, 420);
            ViewModel = new QuotesCustomFieldSettingsViewModel();
            ViewModel.RefreshSettingsAction = ShowSettings;
            fields.Items.AddRange(ViewModel.QuoteFieldNames.ToArray());
            // The first field is selected before the SelectedIndexChanged handler is attached, so
            // this initial choice does not execute the command.
            fields.SelectedIndex = fields.Items.Count > 0 ? 0 : -1;
            fields.SelectedIndexChanged += (s, e) => ViewModel.SelectQuoteFieldNameCmd.Execute(fields.SelectedItem);
            settings.AfterSelect += (s, e) => ViewModel.SelectedQuotesType = e.Node.Tag as QuotesType;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // Right-to-left flow puts cancel at the right edge and the add-board button furthest
            // left.
            buttons.Controls.AddRange(new Control[]
            {
                Button("取消", () => Close(DialogResult.Cancel)),
                Button("确定", () => { ViewModel.OkCmd.Execute(); Close(DialogResult.OK); }),
                Button("恢复默认", () => ViewModel.ResetDefault()),
                Button("删除板块", () => ViewModel.DelQuotesTypeCmd.Execute(CurrentSetting)),
                Button("添加板块", () => ViewModel.SetQuotesTypeCmd.Execute(CurrentSetting)),
            });
            Controls.Add(settings);
            Controls.Add(fields);
            Controls.Add(buttons);
            ViewModel.InitOnLoad();
        }

        public QuotesCustomFieldSettingsViewModel ViewModel { get; }

        /// <summary>所选节点（一级板块或其下的二级板块）所在的设置行</summary>
        private QuotesCustomFieldSetting CurrentSetting => (settings.SelectedNode?.Parent ?? settings.SelectedNode)?.Tag as QuotesCustomFieldSetting;

        private static Button Button(string text, Action click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => click();
            return button;
        }

        private void ShowSettings(List<QuotesCustomFieldSetting> list)
        {
            // Remembers the selected first-level board by NativeSecDataID before clearing. The
            // node with the same id is selected again after the rebuild; if none matches, nothing
            // is selected.
            var selected = CurrentSetting?.FirstQuotesType?.NativeSecDataID;
            // BeginUpdate and EndUpdate hold repainting while all nodes are rebuilt and expanded.
            settings.BeginUpdate();
            settings.Nodes.Clear();
            foreach (var setting in list)
            {
                var node = settings.Nodes.Add(setting.FirstQuotesType.Title);
                node.Tag = setting;
                foreach (var second in setting.SecondQuoteTypes)
                {
                    node.Nodes.Add(new TreeNode(second.Title) { Tag = second });
                }
                if (setting.FirstQuotesType.NativeSecDataID == selected)
                {
                    settings.SelectedNode = node;
                }
            }
            settings.ExpandAll();
            settings.EndUpdate();
        }

        private void Close(DialogResult result)
        {
            // Without a hosting form the buttons do nothing; for a modal form, setting
            // DialogResult is enough to close it.
            if (ParentForm != null)
            {
                ParentForm.DialogResult = result;
                // 非模态打开时（期货报价的分类设置）设结果不关窗，要关掉
                if (!ParentForm.Modal)
                {
                    ParentForm.Close();
                }
            }
        }
    }
}
