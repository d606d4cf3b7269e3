// Stand-in for the terminal's host shell: the main window that keeps pages as tabs, and IModuleService opening a control
// in a window or a modal dialog.
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Common.Interface;

namespace BriviVik.Common.Interface
{
    public class FormOptions
    {
        public FormOptions(string title)
        {
            Title = title;
        }

        public FormOptions(string title, Size formSize, bool showDialog, IWin32Window owner) : this(title)
        {
            FormSize = formSize;
            ShowDialog = showDialog;
            Owner = owner;
        }

        public string Title { get; }

        public bool ShowDialog { get; set; }

        public Size FormSize { get; set; }

        public Size MininumSize { get; set; }

        public bool NoResize { get; set; }

        public IWin32Window Owner { get; set; }

        public bool PressEscKeyToClose { get; set; }

        public bool ShowInTaskbar { get; set; } = true;

        public bool ShowMaximizeBox { get; set; } = true;

        public bool ShowMinimizeBox { get; set; } = true;

        public FormStartPosition StartPosition { get; set; } = FormStartPosition.CenterParent;
    }

    public interface IModuleService
    {
        DialogResult DialogUserControl(Control control, FormOptions options);

        void ShowUserControl(Control control, FormOptions options);
    }
}

namespace BriviVik.Common
{
    /// <summary>宿主主窗口：每页一个标签</summary>
    public class CMainForm : Form
    {
        private readonly TabControl pages = new TabControl { Dock = DockStyle.Fill };

        public CMainForm()
        {
            Text = "行情报价";
            Size = new Size(1280, 760);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(pages);
        }

        /// <summary>加一页（或切到已有的同名页）</summary>
        public void OpenPage(Control control, string title)
        {
            foreach (TabPage page in pages.TabPages)
            {
                if (page.Text == title)
                {
                    pages.SelectedTab = page;
                    return;
                }
            }
            var tab = new TabPage(title);
            control.Dock = DockStyle.Fill;
            tab.Controls.Add(control);
            pages.TabPages.Add(tab);
            pages.SelectedTab = tab;
        }
    }

    public static class AppHelper
    {
        public static CMainForm CMainForm { get; set; }
    }

    /// <summary>打开控件的窗口与对话框</summary>
    [Export(typeof(IModuleService))]
    public class ModuleService : IModuleService
    {
        /// <summary>测试设置：代替用户关闭对话框，返回对话框结果</summary>
        public static Func<Form, DialogResult> DialogHandler;

        private static Form CreateForm(Control control, FormOptions options)
        {
            var form = new Form
            {
                Text = options.Title ?? control.Text,
                ClientSize = options.FormSize.IsEmpty ? control.Size : options.FormSize,
                MaximizeBox = options.ShowMaximizeBox,
                MinimizeBox = options.ShowMinimizeBox,
                ShowInTaskbar = options.ShowInTaskbar,
                StartPosition = options.StartPosition,
                KeyPreview = options.PressEscKeyToClose,
            };
            if (!options.MininumSize.IsEmpty)
            {
                form.MinimumSize = options.MininumSize;
            }
            if (options.NoResize)
            {
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
            }
            if (options.PressEscKeyToClose)
            {
                form.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Escape)
                    {
                        form.Close();
                    }
                };
            }
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        public DialogResult DialogUserControl(Control control, FormOptions options)
        {
            using (var form = CreateForm(control, options))
            {
                if (DialogHandler != null)
                {
                    form.Show();
                    var result = DialogHandler(form);
                    form.Controls.Remove(control);
                    return result;
                }
                var dialogResult = options.Owner != null ? form.ShowDialog(options.Owner) : form.ShowDialog();
                form.Controls.Remove(control);
                return dialogResult;
            }
        }

        public void ShowUserControl(Control control, FormOptions options)
        {
            var form = CreateForm(control, options);
            if (options.ShowDialog)
            {
                form.ShowDialog(options.Owner);
            }
            else
            {
                form.Show(options.Owner);
            }
        }
    }
}
