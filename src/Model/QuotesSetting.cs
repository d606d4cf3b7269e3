/*
 * Holds saved quote settings, including the current type and code selection and per-quotes UI
 * layouts looked up by quotes ID.
 */
using System.Collections.Generic;
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.Model
{
    public class QuotesSetting
    {
        public List<GroupID> GroupIds { get; set; }

        public List<QuotesType> QuotesTypeList { get; set; }

        public QuotesType SelectedQuotesType { get; set; }

        public tbnative.NativeCodeID SelectedCodeID { get; set; }

        // 期货报价（FuturesQuotes）按页面保存的界面设置
        public string WorkspaceName { get; set; }

        public List<QuotesUISetting> QuotesUISettings { get; set; }

        /// <summary>
        /// Returns null if the list is unset or nothing matches; with duplicate IDs, the first
        /// match wins.
        /// </summary>
        public QuotesUISetting GetQuotesUISetting(string quotesID) => QuotesUISettings?.Find(x => x.QuotesID == quotesID);

    }
}
