/*
 * Extension methods on QuotesType that derive string identifiers for a board and test its ancestry
 * by walking the ParentID chain. GetStringId and GetUniqueId both prefer NativeSecDataID, then
 * CustomQuotesID, but fall back differently, and GetUniqueId also adds the level's UniqueId;
 * LayoutStorage uses that result to name its layout files.
 */
using System;
using BriviVik.Modules.Model;
using TBUtils.Log;
using BriviVik.Common;

namespace DalnoTia.Modules.Quote.Services.Layouts
{
    public static class QuotesTypeExtensions
    {
        public static string GetStringId(this QuotesType type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            if (!string.IsNullOrEmpty(type.NativeSecDataID))
            {
                return type.NativeSecDataID;
            }
            
            if (!string.IsNullOrEmpty(type.CustomQuotesID))
            {
                return type.CustomQuotesID;
            }
            // Reached only when both ids are null or empty; the error is logged and a fixed
            // default id is returned instead of throwing.
            Logger.FatalError("原生ID和自定义ID都为空！暂以`自定义行情板块ID`返回");
            return QuotesTypeHelper.DefaultCustomQuoteID;
        }

        public static string GetUniqueId(this QuotesType board)
        {
            string Construct(string lId, string id2)
            {
                // Example: NativeSecDataID "A" and level id "L" give "A_L"; interning returns one
                // shared instance for equal strings.
                return string.Intern(id2 + @"_" + lId);
            }

            string GetId2()
            {
                if (!string.IsNullOrEmpty(board.NativeSecDataID))
                {
                    return board.NativeSecDataID;
                }
                if (!string.IsNullOrEmpty(board.CustomQuotesID))
                {
                    return board.CustomQuotesID;
                }
                // Unlike GetStringId, the last fallback is the Title, and a null Title is treated
                // as empty by the concatenation.
                return board.Title;
            }

            if (board == null) throw new ArgumentNullException(nameof(board));

            return Construct(board.Level.UniqueId, GetId2());
        }

        /// <summary>
        /// 判断是否是指定板块的孙代。
        /// </summary>
        /// <param name="board"></param>
        /// <param name="another"></param>
        /// <returns>如果是则为<c>true</c>；否则为<c>false</c>。</returns>
        public static bool IsDescendantOf(this QuotesType board, QuotesType another)
        {
            if (board == null) throw new ArgumentNullException(nameof(board));

            // Starts from the parent, so a board is not its own descendant; a board without a
            // parent returns false without checking another for null.
            var p = board.ParentID;
            if (p == null)
            {
                return false;
            }

            return p.IsSelfOrDescendantOf(another);
        }

        /// <summary>
        /// 判断是否是当前板块或者指定板块的孙代。
        /// </summary>
        /// <param name="board"></param>
        /// <param name="another"></param>
        /// <returns>如果是则为<c>true</c>；否则为<c>false</c>。</returns>
        public static bool IsSelfOrDescendantOf(this QuotesType board, QuotesType another)
        {
            if (board == null) throw new ArgumentNullException(nameof(board));

            if (another == null) throw new ArgumentNullException(nameof(another));
            
            // Compares each node with Equals, starting with the board itself; reaching a null
            // parent means another is not in the chain.
            for (; board != null; board = board.ParentID)
            {
                if (board.Equals(another))
                    return true;
            }
            return false;
        }
    }
}
