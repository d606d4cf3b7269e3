/*
 * Defines when two quote types, two strategy keys or two index worker identities count as the
 * same. WorkspaceQuotesType sends the equality and hashing of QuotesType through
 * IndexQuotesTypeEqulityComparer.Default, so callers share one rule. IndexWorkerIdentity builds on
 * that rule to match a quote type and adds a group Guid. TBStrategyKey identifies a strategy by
 * author and code, with its hash fixed when the key is built.
 */
using System;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.Model
{
    public static class WorkspaceQuotesType
    {
        public static bool Equals(QuotesType type1, QuotesType type2)
        {
            return IndexQuotesTypeEqulityComparer.Default.Equals(type2, type1);
        }

        public static int GetHashCode(QuotesType type)
        {
            // The comparer's hash is shifted by a fixed constant. The product is unchecked, so its
            // overflow wraps instead of throwing. Types the comparer treats as equal still get
            // equal hashes.
            return unchecked(-598873093 * -1521134295) + IndexQuotesTypeEqulityComparer.Default.GetHashCode(type);
        }
    }

    public class TBStrategyKey
    {
        /// <summary>
        /// Computed once in the constructor. Author and Code are get-only, so this value cannot
        /// drift from the fields that Equals compares.
        /// </summary>
        private int hashcode;
        public TBStrategyKey(string author, string code)
        {
            // A null author is stored as empty, so keys built with null and with "" compare and
            // hash alike. A null code concatenates as an empty string in the hash.
            Author = author == null ? string.Empty : author;
            Code = code;
            // Example: code "MA" with a null author hashes the string "MA_".
            hashcode = (Code + "_" + Author).GetHashCode();
        }
        public string Author { get; }
        public string Code { get; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj == (object)this)
            {
                return true;
            }
            if (obj is TBStrategyKey)
            {
                TBStrategyKey entity = (TBStrategyKey)obj;
                // String == is ordinal and case-sensitive, so "ma" and "MA" are different keys.
                return Author == entity.Author && Code == entity.Code;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return hashcode;
        }
    }

    public class IndexWorkerIdentity
    {
        public IndexWorkerIdentity(QuotesType quotesType, Guid groupId)
        {
            QuotesType = quotesType ?? throw new ArgumentNullException(nameof(quotesType));
            GroupId = groupId;
        }

        public QuotesType QuotesType { get; }

        public Guid GroupId { get; }

        public bool Match(QuotesType type)
        {
            return WorkspaceQuotesType.Equals(QuotesType, type);
        }

        /// <summary>
        /// Both parts must agree: the quote type under the shared comparer, and the group Guid.
        /// </summary>
        public bool Equals(QuotesType quotesType, Guid groupId)
        {
            return Match(quotesType) && GroupId.Equals(groupId);
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            var other = obj as IndexWorkerIdentity;
            return other != null && Equals(other.QuotesType, other.GroupId);
        }

        public override int GetHashCode()
        {
            // Only GroupId is hashed. Equal identities always share a GroupId, so this agrees with
            // Equals. Identities that differ only in quote type land in the same bucket and are
            // told apart by Equals.
            return unchecked(-598873093 * -1521134295) + GroupId.GetHashCode();
        }

        public override string ToString()
        {
            return $"quoteType: {IndexQuotesTypeEqulityComparer.Default.GetString(QuotesType)} groupId: {GroupId}";
        }
    }
}
