/*
 * Edits header templates held in a list supplied by the caller: the left list shows the templates,
 * and the checked list shows the selected template's columns ordered by Index, with IsVisible as
 * the check state. New and delete change the caller's list in place. Each template is its own XML
 * file whose path comes from its TemplateName and the type given to InitGUI, so InitGUI must run
 * before any save or delete. The column list is a working copy: moves and checks reach the
 * template only when SaveTemplate copies them back. GetHeaderTemplates reads the same files back
 * in file-name order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Common.Model;
using DalnoTia.Modules.Quote.View.SubItems;

namespace DalnoTia.Modules.Quote.View.Setting
{
    /// <summary>
    /// 表头模板设置：左为模板列表（新建、删除），右为所选模板的列（勾选显示、上下移动），保存写回模板文件
    /// </summary>
    public class HeaderTemplateSettings : UserControl
    {
        /// <summary>
        /// Shared with the caller, which sees templates added or removed here.
        /// </summary>
        private readonly List<HeaderTemplateModel> templates;
        private readonly List<HeaderItemModel> allItems;
        private readonly ListBox listTemplates = new ListBox { Dock = DockStyle.Fill, Name = "listTemplates", DisplayMember = nameof(HeaderTemplateModel.TemplateTitle) };
        private readonly CheckedListBox listColumns = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Name = "listColumns", DisplayMember = nameof(HeaderItemModel.HeaderCaption) };
        private readonly TextBox textName = new TextBox { Dock = DockStyle.Top, Name = "textName" };
        /// <summary>
        /// Set only by InitGUI; every file path built here depends on it.
        /// </summary>
        private EHeaderTemplateType templateType;

        /// <param name="templates">已有的模板</param>
        /// <param name="allItems">可选的全部列（新建模板的列）</param>
        public HeaderTemplateSettings(List<HeaderTemplateModel> templates, List<HeaderItemModel> allItems)
        {
            this.templates = templates;
            this.allItems = allItems;
            Size = new Size(630, 430);
            Text = "模板设置";

            var left = new Panel { Dock = DockStyle.Left, Width = 220 };
            var leftButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            leftButtons.Controls.Add(Button("新建", "btnNew", (s, e) => NewTemplate()));
            leftButtons.Controls.Add(Button("删除", "btnDelete", (s, e) => DeleteTemplate()));
            left.Controls.Add(listTemplates);
            left.Controls.Add(textName);
            // Added last, so the buttons dock first at the bottom, the name box then takes the
            // top, and the template list fills the rest.
            left.Controls.Add(leftButtons);

            var right = new Panel { Dock = DockStyle.Fill };
            // Right-to-left flow puts the first added button (close) at the right edge, followed
            // leftwards by save, down and up.
            var rightButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            rightButtons.Controls.Add(Button("关闭", "btnClose", (s, e) => ParentForm?.Close()));
            rightButtons.Controls.Add(Button("保存", "btnSave", (s, e) => SaveTemplate()));
            rightButtons.Controls.Add(Button("下移", "btnDown", (s, e) => MoveColumn(1)));
            rightButtons.Controls.Add(Button("上移", "btnUp", (s, e) => MoveColumn(-1)));
            right.Controls.Add(listColumns);
            right.Controls.Add(rightButtons);

            Controls.Add(right);
            Controls.Add(left);
            listTemplates.SelectedIndexChanged += (s, e) => ShowTemplate(SelectedTemplate);
        }

        private static Button Button(string text, string name, EventHandler click)
        {
            var button = new Button { Text = text, Name = name, AutoSize = true };
            button.Click += click;
            return button;
        }

        private HeaderTemplateModel SelectedTemplate => listTemplates.SelectedItem as HeaderTemplateModel;

        /// <summary>
        /// 载入模板列表并选中给出的模板
        /// </summary>
        public void InitGUI(string templateName, EHeaderTemplateType type)
        {
            templateType = type;
            listTemplates.Items.Clear();
            listTemplates.Items.AddRange(templates.Cast<object>().ToArray());
            // Falls back to the first template when no name matches. An empty list selects
            // nothing, so the column list stays empty.
            var selected = templates.FirstOrDefault(x => x.TemplateName == templateName) ?? templates.FirstOrDefault();
            if (selected != null)
            {
                // Setting SelectedItem raises SelectedIndexChanged, which calls ShowTemplate.
                listTemplates.SelectedItem = selected;
            }
        }

        private void ShowTemplate(HeaderTemplateModel template)
        {
            // The list is cleared before the null check, so no selection shows no columns;
            // textName keeps its last text in that case.
            listColumns.Items.Clear();
            if (template == null)
            {
                return;
            }
            textName.Text = template.TemplateTitle;
            foreach (var item in template.HeaderItems.OrderBy(x => x.Index))
            {
                // The template's own HeaderItemModel objects are added, so SaveTemplate later
                // writes IsVisible back onto those same objects.
                listColumns.Items.Add(item, item.IsVisible);
            }
        }

        /// <summary>新建模板：文本框里的名称，全部可选列</summary>
        private void NewTemplate()
        {
            // A blank box gives "模板" plus the count plus one; for example, with three templates
            // the title ends in 4. The title is used as both TemplateName and TemplateTitle, so it
            // also fixes the file path.
            var title = string.IsNullOrWhiteSpace(textName.Text) ? "模板" + (templates.Count + 1) : textName.Text.Trim();
            // The columns are clones of allItems, so editing the new template leaves the shared
            // list untouched; ResetIndex then renumbers them.
            var template = new HeaderTemplateModel { TemplateName = title, TemplateTitle = title, HeaderItems = allItems.Select(x => x.Clone()).ToList() };
            template.ResetIndex();
            templates.Add(template);
            listTemplates.Items.Add(template);
            listTemplates.SelectedItem = template;
            // Saved at once, so the new template has its file before the user presses save.
            SaveTemplate();
        }

        private void DeleteTemplate()
        {
            var template = SelectedTemplate;
            if (template == null)
            {
                return;
            }
            // The file is deleted first, using the same path SaveTemplate writes to, and then the
            // template is dropped from both lists.
            File.Delete(CommonHelper.GetTemplateFilePath(template.TemplateName, templateType));
            templates.Remove(template);
            listTemplates.Items.Remove(template);
        }

        private void MoveColumn(int step)
        {
            var index = listColumns.SelectedIndex;
            var target = index + step;
            // step is -1 for up and +1 for down. Moving index 0 up gives target -1, and moving the
            // last row down passes the end, so both are ignored.
            if (index < 0 || target < 0 || target >= listColumns.Items.Count)
            {
                return;
            }
            var item = listColumns.Items[index];
            // The check state is read before removal and set again after Insert, because
            // reinserting the item loses it.
            var isChecked = listColumns.GetItemChecked(index);
            listColumns.Items.RemoveAt(index);
            listColumns.Items.Insert(target, item);
            listColumns.SetItemChecked(target, isChecked);
            listColumns.SelectedIndex = target;
        }

        /// <summary>保存所选模板：列的顺序与勾选按右边列表</summary>
        private void SaveTemplate()
        {
            var template = SelectedTemplate;
            if (template == null)
            {
                return;
            }
            // List order becomes the template order, and check states are copied by position.
            // ResetIndex then renumbers the columns so the next ShowTemplate, which sorts by
            // Index, shows the same order.
            template.HeaderItems = listColumns.Items.Cast<HeaderItemModel>().ToList();
            for (var i = 0; i < listColumns.Items.Count; i++)
            {
                template.HeaderItems[i].IsVisible = listColumns.GetItemChecked(i);
            }
            template.ResetIndex();
            Serializer.XmlSerializerToFile(template, CommonHelper.GetTemplateFilePath(template.TemplateName, templateType));
        }

        /// <summary>
        /// 某类的全部表头模板（模板目录里的文件，按文件名）
        /// </summary>
        public static List<HeaderTemplateModel> GetHeaderTemplates(EHeaderTemplateType type)
        {
            var dir = SystemConfig.GetHeaderTemplateTypePath(type);
            // A missing directory yields an empty list rather than an exception.
            if (!Directory.Exists(dir))
            {
                return new List<HeaderTemplateModel>();
            }
            // Files load in ordinal file-name order, and any that deserialize to null are dropped.
            return Directory.GetFiles(dir, "*.xml").OrderBy(x => x, StringComparer.Ordinal)
                .Select(Serializer.XmlDeserializerFromFile<HeaderTemplateModel>).Where(x => x != null).ToList();
        }
    }
}
