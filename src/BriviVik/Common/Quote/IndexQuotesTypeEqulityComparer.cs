/*
 * Treats two QuotesType values as equal when GetStringId returns the same string, even for
 * distinct instances, and hashes that string so equal values hash alike. The private constructor
 * leaves Default as the single shared instance.
 */
using System.Collections.Generic;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Services.Layouts;

namespace BriviVik.Common.Quote
{
    public class IndexQuotesTypeEqulityComparer : IEqualityComparer<QuotesType>
    {
        #region --

        public static readonly IndexQuotesTypeEqulityComparer Default = new IndexQuotesTypeEqulityComparer();

        private IndexQuotesTypeEqulityComparer()
        {
        }

        #endregion

        public bool Equals(QuotesType x, QuotesType y)
        {
            // Same reference, including both null, returns true without reading any id.
            if (ReferenceEquals(x, y)) return true;

            return x.GetStringId() == y.GetStringId();
        }

        public int GetHashCode(QuotesType obj)
        {
            return obj.GetStringId().GetHashCode();
        }

        public string GetString(QuotesType x)
        {
            return x.GetStringId();
        }
    }
}
