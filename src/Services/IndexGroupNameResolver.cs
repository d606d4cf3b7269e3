/*
 * Picks a new group name from NameResolverBase with the base title "分组", after loading the names
 * of the given index groups into the base's names collection so that New can avoid them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Base;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Services
{
    public class IndexGroupNameResolver : NameResolverBase
    {
        public IndexGroupNameResolver() : base("分组")
        {
        }

        public string NewName(IEnumerable<QuotesIndexSettingGroup> gg)
        {
            // Fill must run before New so the existing group names are known when the new one is
            // chosen.
            Fill(gg);
            return base.New();
        }

        private void Fill(IEnumerable<QuotesIndexSettingGroup> gg)
        {
            // Null or empty input leaves names as it is; Fill never clears it, so names from
            // earlier calls stay.
            if (gg.IsNullOrEmpty())
            {
                return;
            }
            gg.ForEach(x =>
            {
                string title = x.Name;
                // A title already present is skipped, so each name is added once.
                if (names.Contains(title))
                {
                    return;
                }
                names.Add(title);
            });
        }

        public static readonly IndexGroupNameResolver Instance = new IndexGroupNameResolver();

    }
}
