// Stand-in for the terminal's BriviVik.Common host pieces: global settings saved under the user-data root, themes and
// element colours, module items, pictures and the quote formatting helpers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using tbnative;

namespace BriviVik.Common
{
    public enum ThemeType
    {
        Classic,
        White,
        Black,
        Light,
        LightTheme,
        TDXBlueTheme,
    }

    public class SysQuoteSettings
    {
        public bool IsEnableReadBaseData { get; set; }

        public int ReadBaseDataRate { get; set; } = 60000;

        public bool FQFontIsBold { get; set; }

        public TBFontSize FQSelectedSizeType { get; set; } = TBFontSize.x3;

        /// <summary>自动重新排序的间隔（秒），0 为不自动排序</summary>
        public int RefreshSortInterval { get; set; } = 30;

        public int BestFitAllColumnsAddWidth { get; set; } = 10;
    }

    public class SysFacadeSettings
    {
        public ThemeType QuoteThemeType { get; set; } = ThemeType.Classic;

        public ThemeType SysThemeType { get; set; } = ThemeType.Classic;
    }

    public class SysOtherSettings
    {
        public int TestTimeoutSeconds { get; set; } = 30;
    }

    public class GlSysSettings
    {
        public SysQuoteSettings SysQuoteSettings { get; set; } = new SysQuoteSettings();

        public SysFacadeSettings SysFacadeSettings { get; set; } = new SysFacadeSettings();

        public SysOtherSettings SysOtherSettings { get; set; } = new SysOtherSettings();
    }

    /// <summary>全局设置：存于用户设置目录的 SysSettings.xml</summary>
    public static partial class SysGlobals
    {
        private static GlSysSettings settings;
        private static string loadedFrom;

        private static string SettingsFile => Path.Combine(SystemConfig.TBUserSettingsFile, "SysSettings.xml");

        public static GlSysSettings GlSysSettings
        {
            get
            {
                if (settings == null || loadedFrom != SettingsFile)
                {
                    loadedFrom = SettingsFile;
                    settings = Serializer.XmlDeserializerFromFile<GlSysSettings>(SettingsFile) ?? new GlSysSettings();
                }
                return settings;
            }
        }

        public static void SaveSysQuoteSettings()
        {
            GlSysSettings.XmlSerializerToFile(SettingsFile);
        }

        public static int CurrentPageCode { get; set; }

        /// <summary>定时读基础数据的计时器</summary>
        public static System.Windows.Forms.Timer RefreshBaseDataTimer { get; } = new System.Windows.Forms.Timer { Interval = 60000 };
    }

    public static class ModuleItemConstant
    {
        public static ModuleItem Quotes { get; } = new ModuleItem { ModuleTitle = "行情报价" };

        public static ModuleItem SuperChart { get; } = new ModuleItem { ModuleTitle = "K线图" };

        public static ModuleItem FormQuotePage { get; } = new ModuleItem { ModuleTitle = "行情页" };

        public static ModuleItem CustomPage { get; } = new ModuleItem { ModuleTitle = "自定义页" };

        public static ModuleItem EnchangePositionOrderView { get; } = new ModuleItem { ModuleTitle = "持仓排名" };
    }

    /// <summary>宿主的图片（空白占位）与提示文字</summary>
    public static class Resources
    {
        private static Bitmap Blank => new Bitmap(16, 16);

        public static string Confirm => "确认";

        public static string Prompt => "提示";

        public static Image RSpread => Blank;
        public static Image maximize_16 => Blank;
        public static Image restore_16 => Blank;
        public static Image nav_icon_batch_order_16 => Blank;
        public static Image nav_icon_custom_fieldsetting_16 => Blank;
        public static Image nav_icon_custom_quotes_16 => Blank;
        public static Image nav_icon_export_csvfile_16 => Blank;
        public static Image nav_icon_fontcolor_16 => Blank;
        public static Image nav_icon_fq_16 => Blank;
        public static Image nav_icon_group_16 => Blank;
        public static Image nav_icon_kline_16 => Blank;
        public static Image nav_icon_merge_quotes_type_16 => Blank;
        public static Image nav_icon_restore_deflayout_16 => Blank;
        public static Image nav_icon_stockpicker_16 => Blank;
        public static Image nav_icon_time_sale_16 => Blank;
        public static Image nav_icon_top_16 => Blank;
        public static Image nav_icon_zoom_window_16 => Blank;
        public static Image nav_icon_zuhe_16 => Blank;
    }

    /// <summary>定时读基础数据的板块</summary>
    public class BaseDataStatus
    {
        public string TitleWithParent { get; set; }

        public bool Enable { get; set; }
    }

    public static class CommonHelper
    {
        private static string BaseDataStatusFile => Path.Combine(SystemConfig.TBUserSettingsFile, "BaseDataStatus.xml");

        /// <summary>两段 XML 内容是否不同（忽略格式）</summary>
        public static bool CompareXmlString(string xml1, string xml2)
        {
            string Normalize(string x)
            {
                try
                {
                    return string.IsNullOrEmpty(x) ? string.Empty : XElement.Parse(x).ToString(SaveOptions.DisableFormatting);
                }
                catch (System.Xml.XmlException)
                {
                    return x;
                }
            }
            return Normalize(xml1) != Normalize(xml2);
        }

        /// <summary>正数红、负数绿、零为普通文字色</summary>
        public static Color DataToColor(double value, bool isFluctuationC = false)
        {
            if (value > 0)
            {
                return ThemeColors.GetElementColor(Theme.EElementColor.PriceUp);
            }
            if (value < 0)
            {
                return ThemeColors.GetElementColor(Theme.EElementColor.PriceDown);
            }
            return ThemeColors.GetElementColor(Theme.EElementColor.TextBase);
        }

        /// <summary>价格颜色：与昨收比较</summary>
        public static Color TickToColor(double value, TickDeepLevelEntity tde, bool isFluctuationC = false, bool isSpread = false, bool isByPreClosePrice = true)
        {
            if (tde == null || value == 0)
            {
                return ThemeColors.GetElementColor(Theme.EElementColor.TextBase);
            }
            return DataToColor(value - (isByPreClosePrice ? tde.PreClosePrice : tde.PreSettlePrice));
        }

        /// <summary>涨停、跌停价的底色；其余透明</summary>
        public static Color TickToBgColor(double value, TickDeepLevelEntity tde)
        {
            if (tde != null && value != 0 && value >= tde.UpperLimit)
            {
                return ThemeColors.GetElementColor(Theme.EElementColor.PriceUp);
            }
            if (tde != null && value != 0 && value <= tde.LowerLimit)
            {
                return ThemeColors.GetElementColor(Theme.EElementColor.PriceDown);
            }
            return Color.Transparent;
        }

        public static Color CustomFieldForeColor(int flag, bool isBackground)
        {
            return flag > 0 ? ThemeColors.GetElementColor(Theme.EElementColor.PriceUp)
                : flag < 0 ? ThemeColors.GetElementColor(Theme.EElementColor.PriceDown)
                : ThemeColors.GetElementColor(Theme.EElementColor.TextBase);
        }

        private static int Digits(double priceTick)
        {
            var digits = 0;
            while (digits < 6 && Math.Abs(priceTick * Math.Pow(10, digits) - Math.Round(priceTick * Math.Pow(10, digits))) > 1e-9)
            {
                digits++;
            }
            return digits;
        }

        /// <summary>按合约的最小变动价位的小数位格式化；isSign 时正数带 +</summary>
        public static string FormatNumberString(double value, ContractPropertyEntity property, bool isSign = false)
        {
            var text = value.ToString("F" + Digits(property?.PriceTick ?? 0.01), CultureInfo.InvariantCulture);
            return isSign && value > 0 ? "+" + text : text;
        }

        public static string FormatNumberString(double value, NativeCodeID? codeID)
        {
            var p = codeID.HasValue ? NativeQuoteSource.GetProperty(codeID.Value.id) : null;
            return FormatNumberString(value, p == null ? null : new ContractPropertyEntity(p));
        }

        /// <summary>固定小数位；不显示 0 时 0 显示为 -</summary>
        public static string FormatNumberString(double value, bool isDisplayZero, int digits)
        {
            return value == 0 && !isDisplayZero ? "-" : value.ToString("F" + digits, CultureInfo.InvariantCulture);
        }

        /// <summary>0 显示为 -（000 合约也如此）</summary>
        public static string FormatNumberStringZero(double value, bool isTB000, ContractPropertyEntity property)
        {
            return value == 0 ? "-" : FormatNumberString(value, property);
        }

        /// <summary>0 为 -，其余原值</summary>
        public static object NumericToEmptyString(double value, bool isZeroEmpty = true)
        {
            if (double.IsNaN(value) || (isZeroEmpty && value == 0))
            {
                return "-";
            }
            return value;
        }

        public static string OpenIntChgRangeToEmptyString(double value)
        {
            return value == 0 ? "-" : value.ToString("P", CultureInfo.InvariantCulture);
        }

        /// <summary>大数以万、亿为单位</summary>
        public static string TurnOverFormatString(double value, bool isZeroEmpty = true)
        {
            if (value == 0 && isZeroEmpty)
            {
                return "-";
            }
            var abs = Math.Abs(value);
            if (abs >= 1e8)
            {
                return (value / 1e8).ToString("F2", CultureInfo.InvariantCulture) + "亿";
            }
            if (abs >= 1e4)
            {
                return (value / 1e4).ToString("F2", CultureInfo.InvariantCulture) + "万";
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        public static string GetExchangePlaceName(NativeExchange exch)
        {
            switch (exch)
            {
                case NativeExchange.SHFE: return "上期所";
                case NativeExchange.DCE: return "大商所";
                case NativeExchange.CZCE: return "郑商所";
                case NativeExchange.CFFEX: return "中金所";
                case NativeExchange.SSE: return "上交所";
                case NativeExchange.SZSE: return "深交所";
                default: return exch.ToString();
            }
        }

        public static string GetFontSizeText(TBFontSize size)
        {
            switch (size)
            {
                case TBFontSize.x0: return "特大";
                case TBFontSize.x1: return "大";
                case TBFontSize.x2: return "较大";
                case TBFontSize.x3: return "中";
                default: return "小";
            }
        }

        public static List<BaseDataStatus> LoadBaseDataStatus()
        {
            return Serializer.XmlDeserializerFromFile<List<BaseDataStatus>>(BaseDataStatusFile);
        }

        public static void SaveBaseDataStatus(List<QuotesType> quotesTypes)
        {
            quotesTypes.Select(x => new BaseDataStatus { TitleWithParent = x.TitleWithParent, Enable = true }).ToList().XmlSerializerToFile(BaseDataStatusFile);
        }
    }
}

namespace BriviVik.Common.Theme
{
    public enum EElementColor
    {
        TextBase,
        Text01,
        Text02,
        TextCanceled,
        NormalText,
        SelectedText,
        PriceUp,
        PriceDown,
        MainContractMark,
        BackgroundPrice,
        F01,
        F03,
        F04,
    }
}

namespace BriviVik.Modules.Common.Forms
{
    using BriviVik.Common;
    using BriviVik.Common.Theme;

    /// <summary>主题颜色：按主题取各元素的颜色</summary>
    public static class ThemeColors
    {
        private static ThemeType theme = ThemeType.Classic;
        private static Dictionary<EElementColor, Color> colors = Build(ThemeType.Classic);

        private static Dictionary<EElementColor, Color> Build(ThemeType type)
        {
            var dark = type == ThemeType.Black;
            return new Dictionary<EElementColor, Color>
            {
                [EElementColor.TextBase] = dark ? Color.FromArgb(204, 204, 204) : Color.Black,
                [EElementColor.Text01] = dark ? Color.White : Color.FromArgb(51, 51, 51),
                [EElementColor.Text02] = Color.FromArgb(234, 85, 4),
                [EElementColor.TextCanceled] = Color.Gray,
                [EElementColor.NormalText] = dark ? Color.FromArgb(204, 204, 204) : Color.Black,
                [EElementColor.SelectedText] = Color.White,
                [EElementColor.PriceUp] = Color.FromArgb(230, 0, 0),
                [EElementColor.PriceDown] = Color.FromArgb(0, 150, 0),
                [EElementColor.MainContractMark] = Color.FromArgb(234, 85, 4),
                [EElementColor.BackgroundPrice] = Color.White,
                [EElementColor.F01] = dark ? Color.FromArgb(165, 165, 165) : Color.Black,
                [EElementColor.F03] = dark ? Color.FromArgb(7, 7, 7) : Color.White,
                [EElementColor.F04] = dark ? Color.FromArgb(48, 48, 48) : Color.FromArgb(204, 232, 255),
            };
        }

        public static Color ColorDefaultfPositionBg => theme == ThemeType.Black ? Color.FromArgb(30, 30, 30) : Color.FromArgb(250, 250, 235);

        public static Color GetElementColor(EElementColor element) => colors.TryGetValue(element, out var c) ? c : Color.Black;

        public static void SetTheme(ThemeType themeType)
        {
            theme = themeType;
        }

        public static void LoadColorSettings()
        {
            colors = Build(theme);
        }

        public static void ApplyColorSettings()
        {
            LoadColorSettings();
        }
    }
}

namespace BriviVik.Modules.Services.Option
{
    public static class ClientUtils
    {
        /// <summary>毫秒（自 1970-01-01）转本地时间</summary>
        public static DateTime LongDateToDateTimeWithMS(long milliseconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
        }
    }
}
