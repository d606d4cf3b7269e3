// Stand-in for the terminal's host shell: the main window that keeps pages as tabs, and IModuleService opening a control
// in a window or a modal dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities;
using tbnative;

namespace BriviVik.Common.Interface
{
    public class FormOptions
    {
        public FormOptions(string title)
        {
            Title = title;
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

    public partial interface IModuleService
    {
        DialogResult DialogUserControl(Control control, FormOptions options);

        Form ShowUserControl(Control control, FormOptions options);

        void ShowCompositionCalcForm(Control owner, List<NativeCodeID> codeIds);

        Form ShowConfirmPlaceOrder(object viewModel, PlaceOrderPane pane, out IConfirmPlaceOrder confirmControl);

        DialogResult ShowContractTree(Control owner, ref List<NativeCodeID> codeIds);
    }

    /// <summary>下单确认面板</summary>
    public interface IConfirmPlaceOrder
    {
    }

    /// <summary>参与工作区保存与恢复的模块</summary>
    public interface IWorkspacePart
    {
        bool WorkspaceIsChanged { get; }

        string GetWorkspaceSetting(string workspaceName);

        void LoadWorkspaceSetting(string settingsXml);

        void SaveWorkspaceSetting(string workspaceName);
    }
}

namespace BriviVik.Common
{
    /// <summary>宿主主窗口：每页一个标签</summary>
    public partial class CMainForm : Form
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

    public static partial class AppHelper
    {
        public static CMainForm CMainForm { get; set; }
    }

    /// <summary>打开控件的窗口与对话框</summary>
    [Export(typeof(IModuleService))]
    public partial class ModuleService : IModuleService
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

        /// <summary>宿主登记的组合计算器：由合约建出计算器控件</summary>
        public static Func<List<NativeCodeID>, Control> CompositionCalcFactory;

        public void ShowCompositionCalcForm(Control owner, List<NativeCodeID> codeIds)
        {
            var calc = CompositionCalcFactory?.Invoke(codeIds);
            if (calc != null)
            {
                ShowUserControl(calc, new FormOptions("组合计算") { FormSize = new Size(1200, 500), Owner = owner?.FindForm() });
            }
        }

        /// <summary>合约树（期权板块，可勾选）：确定后给出勾选板块的合约</summary>
        public DialogResult ShowContractTree(Control owner, ref List<NativeCodeID> codeIds)
        {
            var view = new QuotesTypesView(true, true, null, QuotesTypeHelper.OptionSecDataID, null, false, true, true) { Text = "合约树" };
            var result = DialogUserControl(view, new FormOptions(view.Text) { FormSize = view.Size, Owner = owner?.FindForm() });
            if (result == DialogResult.OK)
            {
                codeIds = view.CheckedQuotesTypes.SelectMany(QuotesTypeHelper.GetCodeIDs).ToList();
            }
            return result;
        }

        /// <summary>下单确认窗口：列出视图模型的 RspPlaceOrderList，确认时执行其 SendPlaceOrderCmd</summary>
        public Form ShowConfirmPlaceOrder(object viewModel, PlaceOrderPane pane, out IConfirmPlaceOrder confirmControl)
        {
            var view = new ConfirmPlaceOrderView(viewModel);
            confirmControl = view;
            var form = CreateForm(view, new FormOptions("确认下单") { FormSize = new Size(620, 320) });
            form.Shown += (s, e) =>
            {
                if (DialogHandler != null)
                {
                    form.DialogResult = DialogHandler(form);
                }
            };
            return form;
        }

        /// <summary>在窗口里打开控件（ShowDialog 时模态；DialogHandler 设置时由它关闭对话框），返回窗口</summary>
        public Form ShowUserControl(Control control, FormOptions options)
        {
            var form = CreateForm(control, options);
            if (options.ShowDialog && DialogHandler != null)
            {
                form.Show();
                form.DialogResult = DialogHandler(form);
                form.Hide();
            }
            else if (options.ShowDialog)
            {
                form.ShowDialog(options.Owner);
            }
            else
            {
                form.Show(options.Owner);
            }
            return form;
        }
    }
}

namespace BriviVik.Common
{
    /// <summary>下单确认面板：委托列表、账户信息、确认与取消按钮（按属性名绑到视图模型）</summary>
    public class ConfirmPlaceOrderView : UserControl, IConfirmPlaceOrder
    {
        public ConfirmPlaceOrderView(object viewModel)
        {
            var props = TypeDescriptor.GetProperties(viewModel);
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false, RowHeadersVisible = false };
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "TradeId", HeaderText = "账户" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Code", HeaderText = "合约" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ShowPlacePrice", HeaderText = "价格" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Quantity", HeaderText = "数量" });
            grid.DataSource = props["RspPlaceOrderList"]?.GetValue(viewModel);
            var info = new Label { Dock = DockStyle.Top, Height = 24, Text = props["SelectedTradeInfo"]?.GetValue(viewModel) as string };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "确认下单", Name = "btnConfirm" };
            ok.Click += (s, e) => (props["SendPlaceOrderCmd"]?.GetValue(viewModel) as System.Windows.Input.ICommand)?.Execute(null);
            cancel.Click += (s, e) => ParentForm.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(info);
            Controls.Add(buttons);
        }
    }
}
