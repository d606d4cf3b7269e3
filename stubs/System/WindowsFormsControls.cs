// Stand-in for the terminal's System.Windows.Forms.Controls dialog helpers: the wait form and a control shown as a dialog,
// bare or wrapped with OK/Cancel buttons, through the host's module service.
using System.Drawing;
using BriviVik.Common;
using BriviVik.Common.Interface;

namespace System.Windows.Forms.Controls
{
    public static class WaitFormExtensions
    {
        /// <summary>等待窗：显示 caption，Dispose 时关闭</summary>
        public static IDisposable ShowWaitForm(Control control, bool showDialog, string title, string caption)
        {
            var form = new Form { Text = title, Size = new Size(320, 100), StartPosition = FormStartPosition.CenterParent, ControlBox = false, ShowInTaskbar = false };
            form.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            form.Show(control?.FindForm());
            return form;
        }
    }

    /// <summary>确定/取消对话框的结果</summary>
    public class WrappedDialogResult
    {
        public WrappedDialogResult(DialogResult dialogResult)
        {
            DialogResult = dialogResult;
        }

        public DialogResult DialogResult { get; }

        public bool Ok => DialogResult == DialogResult.OK;
    }

    public static class DialogExtensions
    {
        /// <summary>把控件原样放进模态对话框</summary>
        public static DialogResult CreateAndShowDialog(this Control control, string title)
        {
            return new ModuleService().DialogUserControl(control, new FormOptions(title) { ShowDialog = true, ShowInTaskbar = false });
        }

        /// <summary>
        /// 控件下方加“确定”“取消”按钮后以模态对话框显示。“确定”置 DialogResult.OK 并关闭窗口，
        /// 控件可在窗口的 FormClosing 中取消关闭（窗口与所改内容都留着）。
        /// </summary>
        public static WrappedDialogResult ShowWrappedOkCancelDialog(this Control control, string title)
        {
            var ok = new Button { Text = "确定(&O)" };
            var cancel = new Button { Text = "取消(&C)" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            var panel = new Panel { Size = new Size(control.Width, control.Height + buttons.Height) };
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(control);
            panel.Controls.Add(buttons);
            void Close(DialogResult result)
            {
                var form = panel.FindForm();
                form.DialogResult = result;
                // 模态窗口置 DialogResult 即走 FormClosing 并关闭（取消时留着），如 Windows；再 Close() 会以 None 二次关闭
                if (!form.Modal)
                {
                    form.Close();
                }
            }
            ok.Click += (s, e) => Close(DialogResult.OK);
            cancel.Click += (s, e) => Close(DialogResult.Cancel);
            panel.ParentChanged += (s, e) =>
            {
                if (panel.Parent is Form form)
                {
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                }
            };
            var dialogResult = new ModuleService().DialogUserControl(panel, new FormOptions(title) { ShowDialog = true, ShowInTaskbar = false });
            panel.Controls.Remove(control);
            return new WrappedDialogResult(dialogResult);
        }
    }
}
