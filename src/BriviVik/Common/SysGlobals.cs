// Stand-in for the terminal's global settings (SysGlobals). It lives in src, not stubs/, because its quote settings hold
// the module's own TBFontSize. Settings are kept as a file under the user-data root.
using System.IO;
using DalnoTia.Modules.Quote.Common;

namespace BriviVik.Common
{
    public class SysFacadeSettings
    {
        public ThemeType SysThemeType { get; set; } = ThemeType.Black;
    }

    public class SysQuoteSettings
    {
        /// <summary>T 型报价的字号</summary>
        public TBFontSize FQSelectedSizeTypeT { get; set; } = TBFontSize.x2;

        /// <summary>T 型报价是否加粗</summary>
        public bool FQFontIsBoldT { get; set; }
    }

    public class GlSysSettings
    {
        public SysFacadeSettings SysFacadeSettings { get; set; } = new SysFacadeSettings();

        public SysQuoteSettings SysQuoteSettings { get; set; } = new SysQuoteSettings();
    }

    public static class SysGlobals
    {
        private static string loadedRoot;
        private static GlSysSettings settings;

        private static string QuoteSettingsFile => Path.Combine(SystemConfig.TBUserSettingsFile, "SysQuoteSettings.xml");

        /// <summary>全局设置（用户数据根改变时重读）</summary>
        public static GlSysSettings GlSysSettings
        {
            get
            {
                if (settings == null || loadedRoot != Base.CommonWorkDatas.Root)
                {
                    loadedRoot = Base.CommonWorkDatas.Root;
                    settings = new GlSysSettings { SysQuoteSettings = QuoteSettingsFile.XmlDeserializerFromFile<SysQuoteSettings>() ?? new SysQuoteSettings() };
                }
                return settings;
            }
        }

        public static void SaveSysQuoteSettings()
        {
            GlSysSettings.SysQuoteSettings.XmlSerializerToFile(QuoteSettingsFile);
        }
    }
}
