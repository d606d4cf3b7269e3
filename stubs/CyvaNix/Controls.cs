// Stand-in for the terminal's CyvaNix library: its tool strip and its logger (handing on to TBUtils.Log.Logger).
using System;
using System.Windows.Forms;

namespace CyvaNix
{
    /// <summary>工具条</summary>
    public class ToolStripEx : ToolStrip
    {
    }
}

namespace CyvaNix.Log
{
    public static class Logger
    {
        public static void Error(string message, Exception ex) => TBUtils.Log.Logger.Error(message, ex);
    }
}
