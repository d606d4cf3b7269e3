// Stand-in for the DevExpress pieces the quote board screen uses: Mvvm's delegate commands, the tool-tip controller and
// the message box (on WinForms MessageBox).
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter is T t ? t : default(T));

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute(parameter is T t ? t : default(T));
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : base(x => execute(), canExecute == null ? (Func<object, bool>)null : x => canExecute())
        {
        }
    }
}

namespace DevExpress.Utils
{
    /// <summary>控件的悬停提示</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip toolTip = new ToolTip();

        public ToolTipController()
        {
        }

        public ToolTipController(IContainer container)
        {
            container?.Add(this);
        }

        public void SetToolTip(System.Windows.Forms.Control control, string text) => toolTip.SetToolTip(control, text);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; set; }

        public System.Drawing.Rectangle Bounds { get; set; }

        public System.Drawing.Graphics Graphics { get; set; }
    }
}
