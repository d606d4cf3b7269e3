/*
 * Saves a quote tab's manual sort order as an XML list of code ids in the user settings folder and
 * reads it back as a map from code id to 1-based position. The file name is the tab's FullTitle
 * plus "_sorted.xml", so tabs with the same FullTitle share one file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using BriviVik.Common;
using BriviVik.Modules.Model;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.Data
{
    /// <summary>
    /// 报价排序记录
    /// </summary>
    public class QuotesSortedDatas
    {
        private const string SettingFileNameExt = "_sorted.xml";

        /// <summary>
        /// 报价排序的文件路径
        /// </summary>
        /// <param name="thirdQuotesType"></param>
        /// <param name="typeCategory"></param>
        /// <returns></returns>
        private static string GetQuotesSortIndexFileName(QuotesType thirdQuotesType, TypeItemEntity typeCategory)
        {
            // Only the tab's FullTitle goes into the file name.
            return Path.Combine(SystemConfig.TBUserSettingsFile,
                thirdQuotesType.FullTitle + SettingFileNameExt);
        }

        /// <summary>
        /// 获取排序后的codeidlist
        /// </summary>
        /// <returns></returns>
        public static Dictionary<long, int> GetSortedQuotes(QuotesType thirdQuotesType, TypeItemEntity typeCategory)
        {
            var dicCodeIdsortIndex = new Dictionary<long, int>();
            // If the deserializer returns null, the lifted comparison i < null is false, so the
            // loop does not run and an empty map is returned.
            var listCodeId = Serializer.XmlDeserializerFromFile<List<long>>(GetQuotesSortIndexFileName(thirdQuotesType, typeCategory));
            // Positions start at 1, so the first id maps to 1. A duplicate id keeps the position
            // of its last occurrence.
            for (var i = 0; i < listCodeId?.Count; i++) dicCodeIdsortIndex[listCodeId[i]] = i + 1;
            return dicCodeIdsortIndex;
        }

        /// <summary>
        /// 保存排序后的CodeIDList
        /// </summary>
        /// <param name="codeIdList"></param>
        /// <param name="thirdQuotesType"></param>
        /// <param name="typeCategory"></param>
        public static void SaveSortedQuotes(List<long> codeIdList, QuotesType thirdQuotesType, TypeItemEntity typeCategory)
        {
            var filePath = GetQuotesSortIndexFileName(thirdQuotesType, typeCategory);

            try
            {
                // Written as UTF-16. Failures are only logged, so the caller is not told the order
                // was not saved.
                Serializer.XmlSerializerToFile(codeIdList, filePath, Encoding.Unicode);
            }
            catch (System.Exception ex)
            {
                Logger.Error("SaveSortedQuotes", ex);
            }
        }
    }
}
