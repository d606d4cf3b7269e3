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
    /// <summary>全局设置：报价表的设置项</summary>
    public partial class SysQuoteSettings
    {
        public bool IsEnableReadBaseData { get; set; }

        public int ReadBaseDataRate { get; set; } = 60000;

        public bool FQFontIsBold { get; set; }

        public TBFontSize FQSelectedSizeType { get; set; } = TBFontSize.x3;

        /// <summary>自动重新排序的间隔（秒），0 为不自动排序</summary>
        public int RefreshSortInterval { get; set; } = 30;

        public int BestFitAllColumnsAddWidth { get; set; } = 10;
    }

    public partial class SysFacadeSettings
    {
        public ThemeType QuoteThemeType { get; set; } = ThemeType.Classic;
    }

    public class SysOtherSettings
    {
        public int TestTimeoutSeconds { get; set; } = 30;
    }

    public partial class GlSysSettings
    {
        public SysOtherSettings SysOtherSettings { get; set; } = new SysOtherSettings();
    }

    public static partial class SysGlobals
    {
        public static int CurrentPageCode { get; set; }

        /// <summary>自定义字段分类设置（CommonHelper.LoadQuotesCustomFieldSettings 读入）</summary>
        public static List<QuotesCustomFieldSetting> QuotesCustomFieldSettings { get; set; }

        /// <summary>定时读基础数据的计时器</summary>
        public static System.Windows.Forms.Timer RefreshBaseDataTimer { get; } = new System.Windows.Forms.Timer { Interval = 60000 };
    }

    /// <summary>定时读基础数据的板块</summary>
    public class BaseDataStatus
    {
        public string TitleWithParent { get; set; }

        public bool Enable { get; set; }
    }

    public static partial class CommonHelper
    {
        private static string BaseDataStatusFile => Path.Combine(SystemConfig.TBUserSettingsFile, "BaseDataStatus.xml");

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

        /// <summary>自定义字段按标志着色：正为涨色、负为跌色</summary>
        public static Color CustomFieldForeColor(int flag, bool isBackground) => DataToColor(flag);

        /// <summary>按合约的最小变动价位格式化</summary>
        public static string FormatNumberString(double value, ContractPropertyEntity property, bool isSign = false)
        {
            return FormatNumberString(value, property?.CodeID, isSign);
        }

        /// <summary>固定小数位；不显示 0 时 0 显示为 -</summary>
        public static string FormatNumberString(double value, bool isDisplayZero, int digits)
        {
            return value == 0 && !isDisplayZero ? "-" : value.ToString("F" + digits, CultureInfo.InvariantCulture);
        }

        /// <summary>0 显示为 -</summary>
        public static string FormatNumberStringZero(double value, bool isTB000, ContractPropertyEntity property)
        {
            return value == 0 ? "-" : FormatNumberString(value, property);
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

        private static string QuotesCustomFieldSettingsFile => Path.Combine(SystemConfig.TBUserSettingsFile, "QuotesCustomFieldSettings.xml");

        public static void LoadQuotesCustomFieldSettings()
        {
            SysGlobals.QuotesCustomFieldSettings = Serializer.XmlDeserializerFromFile<List<QuotesCustomFieldSetting>>(QuotesCustomFieldSettingsFile) ?? new List<QuotesCustomFieldSetting>();
        }

        public static void SaveQuotesCustomFieldSettings(List<QuotesCustomFieldSetting> settings)
        {
            SysGlobals.QuotesCustomFieldSettings = settings;
            settings.XmlSerializerToFile(QuotesCustomFieldSettingsFile);
        }

        public static void DeleteQuotesCustomFieldSettings()
        {
            File.Delete(QuotesCustomFieldSettingsFile);
        }

        /// <summary>按分类设置给各合约的 CustomField1～3 填上所在二级板块的名称（不在任何所选板块中的清空）</summary>
        public static void ApplyAllQuotesCustomFieldSetting(bool x1)
        {
            var data = BriviVik.Modules.Services.Futures.DataManager.Instance.DataCenter.MarketDataDeepLevelData;
            foreach (var property in NativeQuoteSource.Contracts)
            {
                var tick = data.GetTickEntity(property.codeId.id);
                if (tick == null)
                {
                    continue;
                }
                string Field(int field) => SysGlobals.QuotesCustomFieldSettings.Where(x => x.QuoteField == field).SelectMany(x => x.SecondQuoteTypes)
                    .FirstOrDefault(t => QuotesTypeHelper.GetCodeIDs(t).Any(c => c.id == property.codeId.id))?.Title;
                tick.CustomField1 = Field(1);
                tick.CustomField2 = Field(2);
                tick.CustomField3 = Field(3);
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

namespace BriviVik.Common.Constant
{
    public static class ApplicationContant
    {
        /// <summary>终端名称（提示框标题）</summary>
        public const string AppCaption = "行情报价";
    }
}
