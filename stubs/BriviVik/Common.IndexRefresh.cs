// Stand-in for the terminal's BriviVik.Common.CommonHelper: the timed indicator refresh setting, kept as a file in the user
// settings folder.
using System.IO;
using BriviVik.Modules.Model.Quote;

namespace BriviVik.Common
{
    public static partial class CommonHelper
    {
        public const string DefaultCustomQuoteID = QuotesTypeHelper.DefaultCustomQuoteID;

        private static string QuotesIndexRefreshSettingFile => Path.Combine(SystemConfig.TBUserSettingsFile, "QuotesIndexRefreshSetting.xml");

        /// <summary>指标定时刷新设置；没有保存过时为 null</summary>
        public static QuoteIndexRefreshSetting LoadQuotesIndexRefreshSetting()
        {
            return File.Exists(QuotesIndexRefreshSettingFile) ? Serializer.XmlDeserializerFromFile<QuoteIndexRefreshSetting>(QuotesIndexRefreshSettingFile) : null;
        }

        public static void SaveQuotesIndexRefreshSetting(QuoteIndexRefreshSetting setting)
        {
            Directory.CreateDirectory(SystemConfig.TBUserSettingsFile);
            Serializer.XmlSerializerToFile(setting, QuotesIndexRefreshSettingFile);
        }
    }
}
