/*
 * Keeps the custom T-quote list as call-option codes in an XML file. GetCall maps any option to
 * its call leg. AddCustomOptionQuote merges those calls into the loaded list, and Save writes the
 * file and raises Changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriviVik.Common;
using tbnative;

namespace DalnoTia.Modules.Quote.Interface
{
    /// <summary>
    /// 自定义T型报价列表：按看涨合约代码记录的行，存于用户设置目录的 CustomOptionQuote.xml
    /// </summary>
    public static class CustomOptionQuoteHelper
    {
        private static string FilePath => Path.Combine(SystemConfig.TBUserSettingsFile, "CustomOptionQuote.xml");

        /// <summary>列表改变（其它窗口加入合约时）</summary>
        public static event Action Changed;

        public static List<string> Load()
        {
            // A null result from reading the file becomes an empty list, so callers always get a
            // list to add to.
            return FilePath.XmlDeserializerFromFile<List<string>>() ?? new List<string>();
        }

        public static void Save(List<string> callCodes)
        {
            callCodes.XmlSerializerToFile(FilePath);
            // Raised after every save, even when the list did not change.
            Changed?.Invoke();
        }

        /// <summary>同一标的、到期日、行权价的看涨合约；非期权为 null</summary>
        public static NativeCodeProperty GetCall(NativeCodeID codeId)
        {
            var p = NativeQuoteSource.GetProperty(codeId.id);
            if (p == null || p.codeId.category != NativeCategory.OPTIONS)
            {
                return null;
            }
            // For a put, searches all contracts for a call with the same underlying, expiry and
            // strike. If none exists the result is null, and AddCustomOptionQuote skips that
            // option.
            return p.isCall ? p : NativeQuoteSource.Contracts.FirstOrDefault(x => x.isCall && x.underlying == p.underlying && x.expireDate == p.expireDate && x.strike == p.strike);
        }

        /// <summary>把期权加入列表（看跌换成同行权价的看涨，已有的不重复加）</summary>
        public static void AddCustomOptionQuote(List<NativeCodeID> codeIds)
        {
            var list = Load();
            foreach (var call in codeIds.Select(GetCall).Where(x => x != null))
            {
                // Only the code is stored, without the exchange, and duplicates are found by exact
                // string match.
                if (!list.Contains(call.codeId.code))
                {
                    list.Add(call.codeId.code);
                }
            }
            Save(list);
        }
    }
}
