/*
 * Narrows the base quotes-type tree to the types named in the index settings and relabels their
 * leaves with index names. The constructor turns each setting into a SuperQuotesType, then builds
 * a set of every allowed id and a dictionary keyed by each entry's main id. NeedSkip checks the
 * set, while the title and tooltip overrides read the dictionary and fall back to the base text
 * when a type has no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Modules.Common;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Common.View.Common;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 索引品种-刷新视图
    /// </summary>
    public partial class IndexRefreshQuotesTypesView : QuotesTypesView
    {
        /// <summary>
        /// Per-setting summary: the ids it admits, a short title and a tooltip listing its index
        /// names.
        /// </summary>
        class SuperQuotesType
        {
            /// <summary>
            /// Example: type title "Gold" with index names A.x and A.y gives "Gold(A.x...)"; with
            /// only A.x it gives "Gold(A.x)"; with none it gives "Gold". The tooltip puts every
            /// name on its own line.
            /// </summary>
            public static SuperQuotesType Convert(QuotesType type, IEnumerable<TacticIndex> tactics)
            {
                var ids = GetIds(type);
                var names = GetIndexNames(tactics);
                return new SuperQuotesType()
                {
                    MainId = ids.ElementAt(0),
                    AllowedIds = ids,
                    SimpleTitle = GetTitle(),
                    IndexNameToolTip = CombineToolTip()
                };

                string GetTitle()
                {
                    return names.Count <= 0 ? type.Title : type.Title + "(" + names[0] + (names.Count > 1 ? "..." : string.Empty) + ")";
                }

                string CombineToolTip()
                {
                    return string.Join(Environment.NewLine, names);
                }
            }

            private static IEnumerable<string> GetIds(QuotesType type)
            {
                // Walks the ParentID chain upward, adding each native id, so ancestor types are
                // admitted too; recursion stops at a null parent.
                void AddTo(List<string> ids_, QuotesType type1)
                {
                    ids_.Add(type1.NativeSecDataID);
                    if (type1.ParentID != null)
                    {
                        AddTo(ids_, type1.ParentID);
                    }
                }

                // A custom id replaces the whole chain, so no ancestors are admitted.
                if (!string.IsNullOrEmpty(type.CustomQuotesID))
                {
                    return new[] { type.CustomQuotesID };
                }

                var ids = new List<string>();
                AddTo(ids, type);
                return ids;
            }

            private static IList<string> GetIndexNames(IEnumerable<TacticIndex> tactics)
            {
                // Each name is TacticCode.VarName, for every variable of every tactic, in order.
                return tactics.SelectMany(x => x.Vars.Select(y => x.TacticCode + "." + y.Name)).ToArray();
            }

            private SuperQuotesType()
            {
            }

            public string SimpleTitle { get; set; }
            public string IndexNameToolTip { get; set; }
            public string MainId { get; set; }
            public IEnumerable<string> AllowedIds { get; set; }
        }

        private IEnumerable<SuperQuotesType> superQuotesTypes;
        private HashSet<string> allowedIds;
        private Dictionary<string,SuperQuotesType> quotesTypeTitleDict;

        /// <summary>
        /// Constructor
        /// </summary>
        public IndexRefreshQuotesTypesView(IEnumerable<QuotesIndexSetting> indexSettings)
          : base(true, true)
        {
            InitializeComponent();
            ExtractAllowedNativeIndexSettings(indexSettings);
        }

        private void ExtractAllowedNativeIndexSettings(IEnumerable<QuotesIndexSetting> indexSettings)
        {
            superQuotesTypes = indexSettings.Select(x =>
            SuperQuotesType.Convert(x.QuotesType, x.TacticIndexs)).ToArray();
            allowedIds = new HashSet<string>(superQuotesTypes.SelectMany(x => x.AllowedIds));
            // ToDictionary throws if two settings produce the same main id.
            quotesTypeTitleDict = superQuotesTypes.ToDictionary(x => x.MainId);
        }

        protected override bool NeedSkip(QuotesType type)
        {
            var id = GetTypeId(type);
            // Types with no id are never skipped; others are kept only when some setting admits
            // their id.
            return !string.IsNullOrEmpty(id) && !allowedIds.Contains(id);
        }

        private string GetTypeId(QuotesType type)
        {
            // CustomQuotesID is checked before NativeSecDataID, as in SuperQuotesType.GetIds, so a
            // type that has both is looked up by its custom id.
            if (!string.IsNullOrEmpty(type.CustomQuotesID))
            {
                return type.CustomQuotesID;
            }
            
            if (!string.IsNullOrEmpty(type.NativeSecDataID))
            {
                return type.NativeSecDataID;
            }

            // Empty means no id, so callers keep the type and use the base title and tooltip.
            return string.Empty;
        }

        protected override string GetLeafNodeTitle(QuotesType type)
        {
            var id = GetTypeId(type);
            // Only main ids are keys, so ancestors admitted through AllowedIds keep the base
            // title.
            return !string.IsNullOrEmpty(id) && quotesTypeTitleDict.TryGetValue(id, out var ret) ? ret.SimpleTitle : base.GetLeafNodeTitle(type);
        }

        protected override string GetLeafNodeToolTip(QuotesType type)
        {
            var id = GetTypeId(type);
            return !string.IsNullOrEmpty(id) && quotesTypeTitleDict.TryGetValue(id, out var ret) ? ret.IndexNameToolTip : base.GetLeafNodeToolTip(type);
        }
    }
}
