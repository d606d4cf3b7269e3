// Stand-in for the terminal's custom-board dialogs (BriviVik.Common.CustomQuote): the custom-board manager and the export and
// import dialogs, plain WinForms; export and import call the module's board services through the service locator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Modules.KChart.Services;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using Microsoft.Practices.ServiceLocation;
using tbnative;

namespace BriviVik.Common.CustomQuote
{
    public class CustomQuoteDialogViewModel
    {
        /// <summary>导出或导入已完成</summary>
        public bool Finished { get; set; }

        public List<string> Messages { get; } = new List<string>();
    }

    /// <summary>导出自定义板块：勾选板块与选项，写出 .qst 文件</summary>
    public class ExportCustQuote : UserControl
    {
        private readonly CheckedListBox boards = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly CheckBox template = new CheckBox { Text = "导出模板", Checked = true, AutoSize = true };
        private readonly CheckBox tactics = new CheckBox { Text = "导出指标公式", AutoSize = true };
        private readonly CheckBox codeInvisible = new CheckBox { Text = "隐藏公式源码", AutoSize = true };
        private readonly TextBox file = new TextBox { Width = 300 };

        public ExportCustQuote()
        {
            Size = new System.Drawing.Size(460, 420);
            var options = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 100 };
            var browse = new Button { Text = "浏览..." };
            browse.Click += (s, e) =>
            {
                using (var dialog = new SaveFileDialog { Filter = "自定义板块文件|*.qst" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        file.Text = dialog.FileName;
                    }
                }
            };
            var export = new Button { Text = "导出" };
            export.Click += (s, e) => Export();
            options.Controls.AddRange(new Control[] { template, tactics, codeInvisible, file, browse, export });
            Controls.Add(boards);
            Controls.Add(options);
        }

        public CustomQuoteDialogViewModel ViewModel { get; } = new CustomQuoteDialogViewModel();

        public CheckedListBox Boards => boards;

        public string FileName { get => file.Text; set => file.Text = value; }

        /// <summary>列出全部自定义板块，勾选当前板块</summary>
        public void Init(QuotesType current)
        {
            foreach (var item in SysGlobals.CustomQuoteList.SelectMany(x => x.CustomQuoteItems))
            {
                boards.Items.Add(new BoardItem(item), current != null && current.CustomQuotesID == item.ID);
            }
        }

        public void Export()
        {
            var checkedBoards = boards.CheckedItems.Cast<BoardItem>().Select(x => QuotesTypeHelper.GetCustomQuoteType(x.Item)).ToList();
            if (checkedBoards.Count == 0 || string.IsNullOrWhiteSpace(FileName))
            {
                MessageBox.Show("请勾选板块并选择文件", "导出自定义板块");
                return;
            }
            ServiceLocator.Current.GetInstance<IQuoteBoardExportService>().Export(new QuoteBoardExportOption
            {
                CheckedQuotesTypeList = checkedBoards,
                FileName = FileName,
                EnableExportTemplate = template.Checked,
                EnableExportTactics = tactics.Checked,
                CodeInvisible = codeInvisible.Checked,
            });
            ViewModel.Finished = File.Exists(FileName);
            if (ParentForm != null)
            {
                ParentForm.DialogResult = DialogResult.OK;
            }
        }

        private class BoardItem
        {
            public BoardItem(CustomQuoteItem item)
            {
                Item = item;
            }

            public CustomQuoteItem Item { get; }

            public override string ToString() => Item.GroupName + " / " + Item.Title;
        }
    }

    /// <summary>导入自定义板块：读 .qst（或其中的 XML），合并到自定义板块</summary>
    public class ImportCustQuoteUC : UserControl
    {
        private readonly ListBox boards = new ListBox { Dock = DockStyle.Fill };
        private readonly RadioButton append = new RadioButton { Text = "追加合约", Checked = true, AutoSize = true };
        private readonly RadioButton overrideGoods = new RadioButton { Text = "覆盖合约", AutoSize = true };
        private string fileName;
        private string content;

        public ImportCustQuoteUC()
        {
            Size = new System.Drawing.Size(460, 420);
            var options = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
            var import = new Button { Text = "导入" };
            import.Click += (s, e) => Import();
            options.Controls.AddRange(new Control[] { append, overrideGoods, import });
            Controls.Add(boards);
            Controls.Add(options);
        }

        public CustomQuoteDialogViewModel ViewModel { get; } = new CustomQuoteDialogViewModel();

        public bool OverrideOnGoods { get => overrideGoods.Checked; set => (value ? overrideGoods : append).Checked = true; }

        public string FileName
        {
            set
            {
                fileName = value;
                content = string.Equals(Path.GetExtension(value), ".xml", StringComparison.OrdinalIgnoreCase)
                    ? File.ReadAllText(value)
                    : TacticService.Instance.ReadExtInfoFromSignedFile(value, QuoteBoardExportOption.QSTID);
                boards.Items.Clear();
                if (content == null)
                {
                    boards.Items.Add("不是自定义板块文件：" + value);
                    return;
                }
                foreach (var title in System.Xml.Linq.XElement.Parse(content).Descendants("CustBoard").Select(x => (string)x.Element("GroupName") + " / " + (string)x.Element("Title")))
                {
                    boards.Items.Add(title);
                }
            }
        }

        public void Import()
        {
            if (content == null)
            {
                return;
            }
            ServiceLocator.Current.GetInstance<IQuoteBoardImportService>().Import(new QuoteBoardImportOption
            {
                BoardContentList = { content },
                OverrideOnGoods = OverrideOnGoods,
            }, out var messages);
            ViewModel.Messages.AddRange(messages);
            ViewModel.Finished = true;
            if (messages.Count > 0)
            {
                MessageBox.Show(string.Join(Environment.NewLine, messages), "导入自定义板块");
            }
            if (ParentForm != null)
            {
                ParentForm.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>关闭后释放读入的内容</summary>
        public void CloseDocument()
        {
            content = null;
        }
    }

    /// <summary>自定义板块管理：分组、分组下的板块与板块中的合约；确定时保存，取消时重读</summary>
    public class CustomQuotes : UserControl
    {
        private readonly ListBox groups = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly ListBox items = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly ListBox codes = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, SelectionMode = SelectionMode.MultiExtended };
        private readonly TextBox txtName = new TextBox { Width = 160 };
        private readonly List<CustomQuoteItem> added = new List<CustomQuoteItem>();

        public CustomQuotes(bool showButtons)
        {
            Size = new System.Drawing.Size(1000, 480);
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
            for (var i = 0; i < 3; i++)
            {
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            }
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 36));
            table.Controls.Add(Box("分组", groups), 0, 0);
            table.Controls.Add(Box("板块", items), 1, 0);
            table.Controls.Add(Box("合约", codes), 2, 0);
            table.Controls.Add(Buttons(("新建分组", AddGroup), ("删除分组", DeleteGroup)), 0, 1);
            table.Controls.Add(Buttons(("新建板块", AddItem), ("删除板块", DeleteItem)), 1, 1);
            table.Controls.Add(Buttons(("添加合约", AddCode), ("删除合约", DeleteCode)), 2, 1);
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            bottom.Controls.Add(new Label { Text = "名称/代码", AutoSize = true, Margin = new Padding(3, 8, 3, 3) });
            bottom.Controls.Add(txtName);
            if (showButtons)
            {
                bottom.Controls.Add(Buttons(("确定", () => Close(DialogResult.OK)), ("取消", () => Close(DialogResult.Cancel))));
            }
            Controls.Add(table);
            Controls.Add(bottom);
            groups.SelectedIndexChanged += (s, e) => ShowItems();
            items.SelectedIndexChanged += (s, e) => ShowCodes();
            groups.Items.AddRange(SysGlobals.CustomQuoteList.Select(x => x.Name).ToArray());
            if (groups.Items.Count > 0)
            {
                groups.SelectedIndex = 0;
            }
        }

        /// <summary>打开时选中的分组（GroupName 为分组名）</summary>
        public CustomQuoteItem SelectedCustomQuote
        {
            set => groups.SelectedItem = value?.GroupName;
        }

        private CustomQuoteGroup CurrentGroup => SysGlobals.CustomQuoteList.Find(x => x.Name == (string)groups.SelectedItem);

        private CustomQuoteItem CurrentItem => CurrentGroup?.CustomQuoteItems.ElementAtOrDefault(items.SelectedIndex);

        private static Control Box(string title, Control content)
        {
            var box = new GroupBox { Text = title, Dock = DockStyle.Fill };
            box.Controls.Add(content);
            return box;
        }

        private static Control Buttons(params (string Text, Action Click)[] buttons)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            foreach (var b in buttons)
            {
                var button = new Button { Text = b.Text };
                button.Click += (s, e) => b.Click();
                panel.Controls.Add(button);
            }
            return panel;
        }

        private void ShowItems()
        {
            items.Items.Clear();
            items.Items.AddRange(CurrentGroup?.CustomQuoteItems.Select(x => x.Title).ToArray() ?? new object[0]);
            if (items.Items.Count > 0)
            {
                items.SelectedIndex = 0;
            }
            ShowCodes();
        }

        private void ShowCodes()
        {
            codes.Items.Clear();
            codes.Items.AddRange(CurrentItem?.CodeList.Select(x => (object)(x.code + " " + NativeQuoteSource.GetProperty(x.id)?.symbolName)).ToArray() ?? new object[0]);
        }

        private string TakeName()
        {
            var name = txtName.Text.Trim();
            if (name.Length == 0)
            {
                TBUtils.Common.ClientMessage.ShowMessage("自定义板块", ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, "请先输入名称");
            }
            return name.Length == 0 ? null : name;
        }

        public void AddGroup()
        {
            var name = TakeName();
            if (name == null || SysGlobals.CustomQuoteList.TryGet(name, out _))
            {
                return;
            }
            SysGlobals.CustomQuoteList.Add(new CustomQuoteGroup(name));
            groups.SelectedIndex = groups.Items.Add(name);
        }

        public void DeleteGroup()
        {
            if (CurrentGroup != null)
            {
                SysGlobals.CustomQuoteList.Remove(CurrentGroup);
                groups.Items.Remove(groups.SelectedItem);
                ShowItems();
            }
        }

        public void AddItem()
        {
            var name = TakeName();
            if (name == null || CurrentGroup == null || CurrentGroup.CustomQuoteItems.Any(x => x.Title == name))
            {
                return;
            }
            added.Add(new CustomQuoteItem { Title = name, GroupName = CurrentGroup.Name });
            CurrentGroup.CustomQuoteItems.Add(added.Last());
            ShowItems();
            items.SelectedIndex = items.Items.Count - 1;
        }

        public void DeleteItem()
        {
            if (CurrentItem != null)
            {
                CurrentGroup.CustomQuoteItems.Remove(CurrentItem);
                ShowItems();
            }
        }

        /// <summary>按代码（逗号分隔）把行情源中的合约加入当前板块；找不到的代码提示</summary>
        public void AddCode()
        {
            if (CurrentItem == null)
            {
                return;
            }
            var missing = new List<string>();
            foreach (var code in txtName.Text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var property = NativeQuoteSource.FindProperty(code);
                if (property == null)
                {
                    missing.Add(code);
                }
                else if (!CurrentItem.CodeList.Any(x => x.id == property.codeId.id))
                {
                    CurrentItem.CodeList.Add(property.codeId);
                }
            }
            ShowCodes();
            if (missing.Count > 0)
            {
                TBUtils.Common.ClientMessage.ShowMessage("自定义板块", ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, "找不到合约：" + string.Join(",", missing));
            }
        }

        public void DeleteCode()
        {
            if (CurrentItem != null)
            {
                foreach (var index in codes.SelectedIndices.Cast<int>().OrderByDescending(x => x))
                {
                    CurrentItem.CodeList.RemoveAt(index);
                }
                ShowCodes();
            }
        }

        /// <summary>确定时保存并通知各报价（新建了板块时带上最后新建的，报价切到它）；取消时丢弃改动，重读保存的板块</summary>
        private void Close(DialogResult result)
        {
            if (result == DialogResult.OK)
            {
                SysGlobals.CustomQuoteList.Save();
                var last = added.LastOrDefault(x => SysGlobals.CustomQuoteList.TryGetQuoteItem(x.ID, out _));
                if (last != null)
                {
                    last.IsAddNew = true;
                }
                DevExpress.Mvvm.Messenger.Default.Send(last, TBUtils.Common.MessageIDs.RefreshCustomQuote);
            }
            else
            {
                SysGlobals.CustomQuoteList.Clear();
                SysGlobals.CustomQuoteList.AddRange(CustomQuoteList.Load());
            }
            if (ParentForm != null)
            {
                ParentForm.DialogResult = result;
            }
        }
    }
}
