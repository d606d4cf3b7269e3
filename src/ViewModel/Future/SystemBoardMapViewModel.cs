/*
 * Builds one editable row per board that holds the board's own quote template and K-chart
 * template. For a board without its own template, the row shows the template inherited from its
 * nearest ancestor. The constructor builds both template lists with a "none" entry first, then
 * orders the boards, creates the rows, computes inheritance and picks the initial selection. Every
 * call to SetSystemTemplate or SetKChartTemplate recomputes inheritance for all rows. Save
 * requires the root board to have a quote template and persists only rows that have at least one
 * template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BriviVik.Common;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.Templates;

namespace DalnoTia.Modules.Quote.ViewModel.Future
{
    /// <summary>
    /// 板块关联设置：每个板块自己的报价模板、K线模板，未设置时显示从上级板块继承的模板
    /// </summary>
    public class SystemBoardMapViewModel : IDisposable
    {
        private readonly SystemBoardMapService.TemplateManageProvider provider;

        public SystemBoardMapViewModel(SystemBoardMapService.TemplateManageProvider provider, SystemTemplateService systemTemplateService,
            KChartTemplateService kchartTemplateService, QuotesType quotesType)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

            // The sequence numbers start at 1 with the first real template, because the "none"
            // entry sits outside the numbered Select; three templates are numbered 1, 2, 3.
            int seq = 0;
            SystemTemplates = new[] { ReadonlySystemTemplateViewItem.Null }
                .Concat(systemTemplateService.GetAllTemplates().OrderByTemplateOwner().Select(x => new ReadonlySystemTemplateViewItem(x) { ItemSeq = ++seq }))
                .ToArray();
            // Reset so K-chart templates are numbered from 1 again.
            seq = 0;
            KChartTemplates = new[] { ReadonlyKChartTemplateViewItem.Null }
                .Concat(kchartTemplateService.GetAllTemplates().OrderByTemplateOwner().Select(x => new ReadonlyKChartTemplateViewItem(x) { ItemSeq = ++seq }))
                .ToArray();

            // 根板块在前，然后是板块树（深度优先），最后是树外有关联的板块（如自定义板块）
            var maps = provider.CachedMaps.Select(x => new MapRelationItem(x)).ToList();
            // Level-0 boards that already have a stored relation are placed first.
            var boards = maps.Where(x => x.Board.Level == BoardLevel.Level0).Select(x => x.Board).ToList();
            // Depth-first traversal that adds each board before its children.
            void AddTree(IEnumerable<QuotesType> level)
            {
                foreach (var board in level)
                {
                    boards.Add(board);
                    AddTree(board.GetChildQuotesTypes());
                }
            }
            AddTree(QuotesTypeHelper.GetAllFirstStepQuoteTypes());
            // Boards that have stored relations but are not in the tree are appended last;
            // Contains compares boards with Equals.
            boards.AddRange(maps.Select(x => x.Board).Where(x => !boards.Contains(x)));

            Items = new BindingList<BoardMapViewItem>(boards.Select(board =>
            {
                // A board with no stored relation gets an empty relation, so every board has a
                // row.
                var data = maps.FirstOrDefault(x => x.Board.Equals(board)) ?? new MapRelationItem { Board = board };
                // Guid.Empty is excluded so the "none" entry never matches; an id with no matching
                // template resolves to SystemTemplateItem.Null.
                var sysTmpl = SystemTemplates.FirstOrDefault(x => x.Id == data.SystemTemplateId && x.Id != Guid.Empty)?.Data ?? SystemTemplateItem.Null;
                var kchartTmpl = KChartTemplates.FirstOrDefault(x => x.Id == data.KChartTemplateId && x.Id != Guid.Empty)?.Data ?? KChartTemplateItem.Null;
                return new BoardMapViewItem(data, new BoardSystemTemplateInfoView(sysTmpl, data.Owner), new BoardKChartTemplateInfoView(kchartTmpl, data.Owner));
            }).ToList());
            // Must run after every row exists, because each row looks up its ancestors among
            // Items.
            RefreshInherit();

            // The initial selection falls back from the given board, to its parent, to the first
            // row.
            SelectedItem = Items.FirstOrDefault(x => x.Board.Equals(quotesType)) ?? Items.FirstOrDefault(x => x.Board.Equals(quotesType?.ParentID)) ?? Items.FirstOrDefault();
        }

        /// <summary>
        /// 报价模板（首项为“无”），序号 B1、B2…
        /// </summary>
        public ReadonlySystemTemplateViewItem[] SystemTemplates { get; }

        /// <summary>
        /// K线模板（首项为“无”），序号 K1、K2…
        /// </summary>
        public ReadonlyKChartTemplateViewItem[] KChartTemplates { get; }

        public BindingList<BoardMapViewItem> Items { get; }

        /// <summary>
        /// 打开时选中的板块
        /// </summary>
        public BoardMapViewItem SelectedItem { get; set; }

        public void SetSystemTemplate(BoardMapViewItem item, ReadonlySystemTemplateViewItem template)
        {
            // A null template means "none", which clears the board's own quote template.
            item.SysTmplViewInfo.OwnSystemTemplate = (template ?? ReadonlySystemTemplateViewItem.Null).Data;
            RefreshInherit();
        }

        public void SetKChartTemplate(BoardMapViewItem item, ReadonlyKChartTemplateViewItem template)
        {
            // The K-chart info object uses the same OwnSystemTemplate property for its own
            // template.
            item.KChartTmplViewInfo.OwnSystemTemplate = (template ?? ReadonlyKChartTemplateViewItem.Null).Data;
            RefreshInherit();
        }

        /// <summary>
        /// 没有自己模板的板块，继承最近一个有模板的上级板块（最后是根板块）
        /// </summary>
        private void RefreshInherit()
        {
            // The root is the first level-0 row; when there is none, every board falls through to
            // InheritFromNullParent.
            var root = Items.FirstOrDefault(x => x.Board.Level == BoardLevel.Level0);
            BoardMapViewItem Ancestor(BoardMapViewItem item, Func<BoardMapViewItem, bool> hasOwn)
            {
                // The root has nothing to inherit from.
                if (item == root)
                {
                    return null;
                }
                // Walks up the ParentID chain and skips ancestors that have no row or no template
                // of the requested kind.
                for (var board = item.Board.ParentID; board != null; board = board.ParentID)
                {
                    var parent = Items.FirstOrDefault(x => x.Board.Equals(board));
                    if (parent != null && hasOwn(parent))
                    {
                        return parent;
                    }
                }
                // With no matching ancestor, the board inherits from the root, whether or not the
                // root has a template of that kind.
                return root;
            }
            foreach (var item in Items)
            {
                // Each kind of template is looked up separately. For example, if C sits under B, B
                // has only a K-chart template and the root has a quote template, then C inherits
                // its quote template from the root and its K-chart template from B.
                var sysParent = Ancestor(item, x => x.HasOwnSystemTemplate());
                if (sysParent == null) { item.SysTmplViewInfo.InheritFromNullParent(); } else { item.SysTmplViewInfo.InheritFrom(sysParent); }
                var kchartParent = Ancestor(item, x => x.HasOwnKChartTemplate());
                if (kchartParent == null) { item.KChartTmplViewInfo.InheritFromNullParent(); } else { item.KChartTmplViewInfo.InheritFrom(kchartParent); }
            }
        }

        /// <summary>
        /// 保存：只留下有模板的关联；根板块必须有报价模板
        /// </summary>
        public void Save()
        {
            var root = Items.FirstOrDefault(x => x.Board.Level == BoardLevel.Level0);
            // Checked before PreSave, so no row is touched when saving is refused; with no root
            // row, there is no check.
            if (root != null && !root.HasOwnSystemTemplate())
            {
                throw new ApplicationException("根板块`" + root.Board.Title + "`必须关联报价模板");
            }
            foreach (var item in Items)
            {
                // Each row is prepared before its Data is read below.
                item.PreSave();
            }
            // Rows without any template are left out of what gets saved.
            provider.Save(Items.Select(x => x.Data).Where(x => !x.IsAllTemplateEmpty()).ToArray());
        }

        public void Dispose()
        {
        }
    }
}
