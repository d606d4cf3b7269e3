// Stand-in for the terminal's quote colour and font settings page (BriviVik.Modules.Smart.Views.Setting.QuoteSettings):
// a plain WinForms page that saves the quote board's colour scheme, font size and bold into the global settings.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Model;

namespace BriviVik.Modules.Smart.Views.Setting.QuoteSettings
{
    /// <summary>行情配色与字体：确定时写入全局设置并保存，再通知打开的行情页面</summary>
    public class ColorFontSettingsUC : UserControl
    {
        /// <summary>颜色风格改变的消息（Messenger 的 token），消息内容为 0</summary>
        public const string ColorStyleSettingToken = "QuoteColorStyleSetting";

        private static readonly ThemeType[] Themes = { ThemeType.Black, ThemeType.Classic, ThemeType.Light };
        private readonly ComboBox cmbTheme = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 16), Width = 140 };
        private readonly ComboBox cmbSize = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 52), Width = 140 };
        private readonly CheckBox chkBold = new CheckBox { Text = "字体加粗", AutoSize = true, Location = new Point(100, 88) };

        public ColorFontSettingsUC()
        {
            Text = "行情配色与字体";
            Size = new Size(300, 190);
            var settings = SysGlobals.GlSysSettings;
            cmbTheme.Items.AddRange(new object[] { "黑色", "经典", "白色" });
            cmbTheme.SelectedIndex = Math.Max(0, Array.IndexOf(Themes, settings.SysFacadeSettings.QuoteThemeType));
            cmbSize.Items.AddRange(Enum.GetValues(typeof(TBFontSize)).Cast<TBFontSize>().Select(x => CommonHelper.GetFontSizeText(x)).ToArray());
            cmbSize.SelectedIndex = (int)settings.SysQuoteSettings.FQSelectedSizeType;
            chkBold.Checked = settings.SysQuoteSettings.FQFontIsBold;
            var ok = new Button { Text = "确定", Location = new Point(110, 124) };
            var cancel = new Button { Text = "取消", Location = new Point(196, 124) };
            ok.Click += (s, e) => Close(Apply());
            cancel.Click += (s, e) => Close(DialogResult.Cancel);
            Controls.AddRange(new Control[] { new Label { Text = "配色", AutoSize = true, Location = new Point(20, 20) }, cmbTheme,
                new Label { Text = "字体大小", AutoSize = true, Location = new Point(20, 56) }, cmbSize, chkBold, ok, cancel });
        }

        /// <summary>写入并保存设置，主题随之切换，再发出颜色风格改变的消息</summary>
        public DialogResult Apply()
        {
            var settings = SysGlobals.GlSysSettings;
            settings.SysFacadeSettings.QuoteThemeType = Themes[cmbTheme.SelectedIndex];
            settings.SysQuoteSettings.FQSelectedSizeType = (TBFontSize)cmbSize.SelectedIndex;
            settings.SysQuoteSettings.FQFontIsBold = chkBold.Checked;
            SysGlobals.SaveSysQuoteSettings();
            ThemeColors.SetTheme(settings.SysFacadeSettings.QuoteThemeType);
            DevExpress.Mvvm.Messenger.Default.Send(0, ColorStyleSettingToken);
            return DialogResult.OK;
        }

        private void Close(DialogResult result)
        {
            if (ParentForm != null)
            {
                ParentForm.DialogResult = result;
            }
        }
    }
}
