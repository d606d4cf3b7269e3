// Stand-in for the terminal's custom-board export and import dialogs (BriviVik.Common.CustomQuote): plain WinForms that
// call the module's board export and import services through the service locator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Modules.KChart.Services;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using Microsoft.Practices.ServiceLocation;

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
            var options = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 70 };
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
}
