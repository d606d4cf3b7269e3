// Stand-in for the terminal's TBUtils.Common helpers: message boxes on WinForms MessageBox and DPI scaling from the screen.
using System;
using System.Drawing;
using System.Windows.Forms;
using tbnative;

namespace TBUtils.Common
{
    public static class ClientMessage
    {
        /// <summary>Set by tests to collect messages instead of showing a box.</summary>
        public static Action<string, string> Shown;

        public static void ShowMessage(string title, ENotifyMsgType type, ENotifyMsgLevel level, string message)
        {
            if (Shown != null)
            {
                Shown(title, message);
                return;
            }
            MessageBox.Show(message, title, MessageBoxButtons.OK, level >= ENotifyMsgLevel.NMLWarning ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }
    }

    public static class Win32Helper
    {
        private static readonly float scale = GetScale();

        private static float GetScale()
        {
            try
            {
                using (var g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return g.DpiY / 96f;
                }
            }
            catch (Exception)
            {
                return 1f;
            }
        }

        public static int DpiH(int height) => (int)Math.Round(height * scale);

        public static float ScaleX => scale;

        public static float ScaleY => scale;

        public static int GetDpiAwareY(int y) => DpiH(y);

        public static Size DpiSize(int width, int height) => new Size((int)Math.Round(width * scale), DpiH(height));

        public static Size DpiSize(double width, double height) => new Size((int)Math.Round(width * scale), (int)Math.Round(height * scale));

        public static Rectangle DpiRect(int x, int y, int width, int height) => new Rectangle((int)Math.Round(x * scale), DpiH(y), (int)Math.Round(width * scale), DpiH(height));
    }

    public static partial class NormalCommon
    {
        /// <summary>界面字体</summary>
        public static FontFamily AppFontFamily => SystemFonts.DefaultFont.FontFamily;
    }
}

namespace TBUtils.Common
{
    public static partial class FileHelper
    {
        public static void DeleteFile(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
        }
    }
}
