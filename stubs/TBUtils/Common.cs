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

        public static int DpiW(double width) => (int)Math.Round(width * scale);

        public static int GetDpiAwareX(int x) => (int)Math.Round(x * scale);

        public static Point DpiPt(Point p) => new Point(DpiW(p.X), DpiH(p.Y));

        public static Point DpiPt(int x, int y) => new Point(DpiW(x), DpiH(y));

        public static System.Windows.Forms.Padding DpiPadding(int left, int top, int right, int bottom) => new System.Windows.Forms.Padding(DpiW(left), DpiH(top), DpiW(right), DpiH(bottom));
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

        /// <summary>写文本文件（UTF-8 带 BOM）；返回出错信息，成功时为空串</summary>
        public static string WriteStringToFile(string content, string fileName)
        {
            try
            {
                System.IO.File.WriteAllText(fileName, content, new System.Text.UTF8Encoding(true));
                return string.Empty;
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                return ex.Message;
            }
        }
    }
}

namespace TBUtils.Common
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public static partial class NormalCommon
    {
        /// <summary>枚举的（值, 说明）列表</summary>
        public static List<KeyValuePair<Enum, string>> ToList(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Select(x => new KeyValuePair<Enum, string>(x, x.GetDesciption())).ToList();
        }

        /// <summary>枚举值的 Description 说明，无则为名称</summary>
        public static string GetDesciption(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr?.Description ?? value.ToString();
        }

        public static int GetNDateFromDateTime(DateTime date) => date.Year * 10000 + date.Month * 100 + date.Day;

        public static string UnixMillTimeToSecFormatString(long milliseconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
