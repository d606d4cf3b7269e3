/*
 * Decides whether a layout item must react to a set of changed quote boards, either because its
 * own board changed or because its board sits under a changed one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.Services.Layouts
{
    public static class LayoutExtensions
    {
        /// <summary>
        /// 扩展方法：判断该布局的品种是否有变化被影响
        /// </summary>
        /// <param name="layout">布局项</param>
        /// <param name="changes">品种表变化集合</param>
        public static bool CanBeInfluencedByBoardChange(this LayoutItem layout, IEnumerable<QuotesType> changes)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }
            if (changes == null)
            {
                throw new ArgumentNullException("changes");
            }

            var lb = layout.Board;

            // && binds before ||, so a direct match on the layout's board always returns true;
            // ancestor matches via IsDescendantOf count only when Link.Own is false.
            return changes.Contains(lb) || !layout.Link.Own && changes.Any(y => lb.IsDescendantOf(y));
        }
    }
}
