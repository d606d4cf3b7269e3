// Stand-in for the DevExpress tool-tip controller the quote board screen uses (on a WinForms ToolTip).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>控件的悬停提示</summary>
    public partial class ToolTipController : Component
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
