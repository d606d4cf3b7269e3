/*
 * Keeps one cached layout per quote board, built on first use from the system template the board
 * maps to plus any layout saved in storage, and keeps those cached layouts in step with later
 * template and board-mapping changes. A startup task waits for the map and template services to
 * finish loading before subscribing to their change events, and Dispose removes those
 * subscriptions. Public readers go through GetCore, which builds, caches and reconciles a layout
 * on first access. Edition numbers decide whether event-driven updates are written back: those
 * updates save a layout only when its edition is positive. Index-quote columns are merged into a
 * grid either by appending them or by inserting them after a named field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Messages;
using DalnoTia.Modules.Quote.Model;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.Services.Layouts
{
    public class LayoutService : IDisposable
    {
        /// <summary>
        /// Shared instance wired to the shared map and template services and a new storage;
        /// constructing it starts LoadTask at once.
        /// </summary>
        public static readonly LayoutService Instance =
            new LayoutService(SystemBoardMapService.Instance, SystemTemplateService.Instance, new LayoutStorage());

        private const string LogHeader = "布局服务：";

        private readonly SystemBoardMapService mapService;

        private readonly SystemTemplateService templateService;

        private readonly LayoutStorage storage;

        /// <summary>
        /// Cache keyed by each item's Board. GetCore and EnsureIndexQuote add to it,
        /// DeleteLayoutFile removes from it, and both event handlers walk it.
        /// </summary>
        private readonly KeyedCollection3<QuotesType, LayoutItem> layouts;

        /// <summary>
        /// 虚拟布局
        /// 程序启动是尝试加载，加载失败是创建的布局
        /// 布局版本号
        /// 分时显示： 0
        /// 第一次创建的布局 -10000
        /// 恢复为系统默认布局 大于等于10000
        /// </summary>
        private const int VirtualEdition = -10000;

        /// <summary>
        /// Floor for editions written by Save or by a template switch. Save turns a virtual edition
        /// into max(-9999, 10000) = 10000, and turns 10005 into 10006.
        /// </summary>
        private const int BeginEdition = 10000;

        private LayoutService(SystemBoardMapService mapService, SystemTemplateService templateService,
            LayoutStorage storage)
        {
            this.mapService = mapService ?? throw new ArgumentNullException(nameof(mapService));
            this.templateService = templateService ?? throw new ArgumentNullException(nameof(templateService));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));

            layouts = new KeyedCollection3<QuotesType, LayoutItem>(x => x.Board);

            // The dependency loads are awaited only if not already finished. Any exception is
            // logged and swallowed, so LoadTask still completes normally, but the event
            // subscriptions are skipped if a wait failed.
            LoadTask = Task.Run(async () =>
            {
                try
                {
                    Logger.Info(LogHeader + "初始化任务开始执行");
                    if (!mapService.LoadTaskCompleted)
                    {
                        await mapService.LoadTask;
                    }

                    if (!templateService.LoadTaskCompleted)
                    {
                        await templateService.LoadTask;
                    }

                    ListenServiceEvents();
                    Logger.Info(LogHeader + "初始化任务执行结束");
                }
                catch (Exception e)
                {
                    Logger.FatalError(LogHeader + e);
                }
            });
        }

        public Task LoadTask { get; }

        /// <summary>
        /// Stays false until the startup task has ended, whether it subscribed to the events or
        /// logged a failure.
        /// </summary>
        public bool LoadTaskCompleted => LoadTask != null && LoadTask.IsCompleted;

        /// <summary>
        ///     根据板块名获取系统模板
        /// </summary>
        /// <returns></returns>
        public GridSetting Get(QuotesType board)
        {
            // On the first call for a board, GetCore builds the layout and may read and save
            // storage.
            return GetCore(board).Grid;
        }


        public SystemTemplateItem GetTemplate(QuotesType board)
        {
            return GetCore(board).SysTemplate;
        }

        /// <summary>
        /// 是否存在策略化指数列
        /// </summary>
        /// <param name="board"></param>
        /// <returns></returns>
        public bool HaveTacticIndex(QuotesType board)
        {
            // True when any group in the system template, or in the grid's own IndexGroups, has a
            // tactic index with at least one var. The template is checked first, and the grid is
            // checked only if the template has none.
            var layoutItem = GetCore(board);
            var gridSetting = layoutItem.Grid;
            var tacticIdxInSysTmpl =
                layoutItem.SysTemplate.Groups.Exists(
                    g => g.IndexSetting.TacticIndexs.Exists(ti => ti.Vars.Count > 0));
            if (!tacticIdxInSysTmpl && !gridSetting.IndexGroups.Exists(g => g.IndexSetting.TacticIndexs.Exists(ti => ti.Vars.Count > 0)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 合并指数列
        /// </summary>
        /// <param name="board">板块</param>
        /// <param name="gridSetting">表格信息</param>
        /// <param name="afterFileName">在此Field之后（不包含）的字段插入指数列（如果为空，就插到最后）</param>
        public void MergerIndexPlot(QuotesType board, GridSetting gridSetting, string afterFileName)
        {
            // An empty field name sends the merge to the append path.
            if (string.IsNullOrEmpty(afterFileName))
            {
                MergerIndexPlotByAppend(board, gridSetting);
            }

            //指定字段所在的列位置
            var insertPoint = gridSetting.TemplateLayout.Columns.FindIndex(
                c => string.Compare(c.FieldName, afterFileName) == 0);

            // If no column carries that field name, the index columns go to the end instead.
            if (insertPoint == -1)
            {
                MergerIndexPlotByAppend(board, gridSetting);
                return;
            }
            var l = gridSetting.TemplateLayout.Columns.Count;
            // Scanning starts at the matched column itself and moves right to the first column
            // taken from the system template, whose field becomes the anchor.
            // MergerIndexPlotByIndex removes index-quote columns before it looks up the anchor.
            // For example, with columns [A(sys), B(index), C(sys)] and afterFileName B, the anchor
            // becomes C. If no system column follows, the name is kept as given.
            for (var i = insertPoint; i >= 0 && i < l; i++) //从该位置往右找到第一个来源于系统模板的列
            {
                if (gridSetting.TemplateLayout.Columns[i].Source == ColumnSource.SystemTemplate)
                {
                    afterFileName = gridSetting.TemplateLayout.Columns[i].FieldName;
                    break;
                }
            }
            MergerIndexPlotByIndex(board, gridSetting, afterFileName);
        }

        /// <summary>
        /// 添加指数列（在尾部添加）
        /// </summary>
        /// <param name="board">板块</param>
        /// <param name="gridSetting">表格信息</param>
        private void MergerIndexPlotByAppend(QuotesType board, GridSetting gridSetting)
        {
            var sysTmp = GetCore(board).SysTemplate;
            // Field-name lookup of the grid's current columns; on a duplicate name, the later
            // column wins.
            var existed = new Dictionary<string, TemplateColumnItem>(gridSetting.TemplateLayout.Columns.Count);
            foreach (var item in gridSetting.TemplateLayout.Columns)
            {
                existed[item.FieldName] = item;
            }
            var idxPlotTmp = new IndexTemplateItem();
            // The grid's own index groups come first, then system template groups whose Id the
            // grid lacks, so the grid's version of a group wins on an Id clash.
            idxPlotTmp.Setting.Groups.AddRange(gridSetting.IndexGroups);
            idxPlotTmp.Setting.Groups.AddRange(sysTmp.Groups.Where(g => !gridSetting.IndexGroups.Exists(x => x.Id == g.Id)));
            // The index columns are generated from the grid's own index groups and the system
            // template's, with the system template group count passed along.
            var indexPlotCols = idxPlotTmp.Convert(sysTmp.Groups.Count);
            var justAddFieldName = new HashSet<string>();
            // Every generated column is tagged IndexQuote and remembered. Only fields missing from
            // the grid are appended, so existing columns keep their place and settings.
            foreach (var item in indexPlotCols)
            {
                item.Source = ColumnSource.IndexQuote;
                justAddFieldName.Add(item.FieldName);
                if (!existed.ContainsKey(item.FieldName))
                {
                    gridSetting.TemplateLayout.Columns.Add(item);
                }
            }
            // The rebuild keeps every non-index column and only those index columns whose field
            // was just generated, in their current order. For example, grid [Code, I1, I2] with
            // generated {I1, I3} becomes [Code, I1, I2, I3] after appending, then [Code, I1, I3].
            var columns = new List<TemplateColumnItem>(gridSetting.TemplateLayout.Columns.Count);
            foreach (var item in gridSetting.TemplateLayout.Columns)
            {
                if (item.Source != ColumnSource.IndexQuote)
                {
                    columns.Add(item);
                }
                else if (justAddFieldName.Contains(item.FieldName))
                {
                    columns.Add(item);
                }
            }
            // The list is refilled in place and then tidied by the layout itself.
            gridSetting.TemplateLayout.Columns.Clear();
            gridSetting.TemplateLayout.Columns.AddRange(columns);
            gridSetting.TemplateLayout.SelfTidyColumns();
        }

        /// <summary>
        /// 添加指数列（在指定索引后插入）
        /// </summary>
        /// <param name="board">板块</param>
        /// <param name="gridSetting">表格信息</param>
        /// <param name="afterFileName">要插入的位置（为空时插入尾部）</param>
        private void MergerIndexPlotByIndex(QuotesType board, GridSetting gridSetting, string afterFileName)
        {
            var sysTmp = GetCore(board).SysTemplate;
            var existed = new Dictionary<string, TemplateColumnItem>(gridSetting.TemplateLayout.Columns.Count);
            foreach (var item in gridSetting.TemplateLayout.Columns)
            {
                existed[item.FieldName] = item;
            }
            var idxPlotTmp = new IndexTemplateItem();
            idxPlotTmp.Setting.Groups.AddRange(gridSetting.IndexGroups);
            idxPlotTmp.Setting.Groups.AddRange(sysTmp.Groups.Where(g => !gridSetting.IndexGroups.Exists(x => x.Id == g.Id)));
            var indexPlotCols = idxPlotTmp.Convert(sysTmp.Groups.Count);
            var newAddOrExisted = new List<TemplateColumnItem>();
            // A field already in the grid reuses its existing column object, keeping its settings,
            // and re-tags it IndexQuote. New fields are appended. Both kinds are collected in
            // generated order.
            foreach (var col in indexPlotCols)
            {
                col.Source = ColumnSource.IndexQuote;
                if (existed.ContainsKey(col.FieldName))
                {
                    var c = existed[col.FieldName];
                    c.Source = col.Source;
                    //现有的指数列跳过，只新增新的指数列
                    newAddOrExisted.Add(c);
                }
                else
                {
                    gridSetting.TemplateLayout.Columns.Add(col);
                    newAddOrExisted.Add(col);
                }
            }


            // All IndexQuote columns are dropped, including the collected ones, which are
            // reinserted below as one block. Index columns that no group generates any more are
            // lost.
            var columns = new List<TemplateColumnItem>(gridSetting.TemplateLayout.Columns.Count);
            foreach (var col in gridSetting.TemplateLayout.Columns)
            {
                if (col.Source != ColumnSource.IndexQuote)
                {
                    columns.Add(col);
                }
            }
            //该字段对应的执行插入，如果不存在系统模板里对应的字段
            var insertPoint = columns.FindIndex(c => string.Compare(c.FieldName, afterFileName) == 0);
            // For example, non-index [Code, Name, Price] with anchor Name and block [I1, I2] gives
            // [Code, Name, I1, I2, Price]. A missing anchor puts the block at the end.
            if (newAddOrExisted.Count > 0)
            {
                if (insertPoint == -1)
                {
                    columns.AddRange(newAddOrExisted);
                }
                else
                {
                    columns.InsertRange(insertPoint + 1, newAddOrExisted);
                }
            }
            gridSetting.TemplateLayout.Columns.Clear();
            gridSetting.TemplateLayout.Columns.AddRange(columns);
            gridSetting.TemplateLayout.SelfTidyColumns();
        }

        /// <summary>
        /// A cached layout is returned as-is. Otherwise the board's mapped template is resolved,
        /// the saved layout item is loaded or a virtual one is created, and the item is cached
        /// before its columns are settled.
        /// </summary>
        private LayoutItem GetCore(QuotesType board)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            LayoutItem layout;
            if (layouts.TryGetValue(board, out layout))
            {
                return layout;
            }
            var mapRelation = mapService.SafeGetRelation(board, ESearchMapWithTemplateType.Quote);
            var sysTmpl = templateService.GetTemplate(mapRelation.SystemTemplateId);
            if (!storage.TryLoad(board, out layout))
            {
                layout = new LayoutItem { Edition = VirtualEdition };
            }
            layout.SysTemplate = sysTmpl;
            layout.Link.Id = sysTmpl.Id;
            // Records whether the relation found belongs to this board itself.
            layout.Link.Own = mapRelation.Board.Equals(board);
            layout.Board = board;

            layouts.Add(layout);

            TemplateLayout templateLayout;
            //如果当前虚拟编号或者不存在保存文件时，直接返回布局模板，什么都不做
            if (layout.Edition == VirtualEdition || !storage.TryLoad(board, sysTmpl.Id, out templateLayout))
            {
                layout.Grid.TemplateLayout.Edition = sysTmpl.Edition;
                layout.Columns = TemplateLayout.TidyColumns(
                    sysTmpl.Columns.Select(x => new TemplateColumnItem(x)).ToArray());
            }
            else //如果存在布局文件时，就需要判定文件的编号与模板的编号是否一致
            {
                layout.Grid.TemplateLayout = templateLayout;
                if (layout.Grid.TemplateLayout.Edition != sysTmpl.Edition)
                {
                    UpdateWithTwoAPolicy(layout, sysTmpl);
                }
            }
            return layout;
        }

        /// <summary>
        /// Resets a cached board to its template, discarding the grid's index groups. Uncached
        /// boards are ignored. The edition is bumped by one, so a virtual -10000 becomes -9999, and
        /// the result is saved directly whatever the edition.
        /// </summary>
        public void RestoreCore(QuotesType board)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            LayoutItem layout;
            if (!layouts.TryGetValue(board, out layout))
            {
                return;
            }
            layout.Edition++;
            layout.Grid = new GridSetting();
            layout.Grid.TemplateLayout.Edition = layout.SysTemplate.Edition;
            layout.Columns = TemplateLayout.TidyColumns(
                layout.SysTemplate.Columns.Select(x => new TemplateColumnItem(x)).ToArray());
            //保存本地文件
            storage.Save(layout);
        }

        /// <summary>
        /// Registers a virtual layout from an explicit template id, without consulting the mapping
        /// or storage. It does nothing if the board is already cached. Being virtual, it is never
        /// saved by event-driven updates.
        /// </summary>
        public void EnsureIndexQuote(QuotesType board, Guid templateId)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            if (layouts.Contains(board))
            {
                return;
            }
            var sysTmpl = SystemTemplateService.Instance.GetTemplate(templateId);
            // An unknown template id only logs. Nothing is cached, so a later GetCore builds the
            // layout through the mapping.
            if (sysTmpl == null)
            {
                Logger.Info($"读取指数报价，固定模板:{templateId}失败!");
                return;
            }

            LayoutItem layout = new LayoutItem { Edition = VirtualEdition };

            layout.SysTemplate = sysTmpl;
            layout.Link.Id = sysTmpl.Id;
            layout.Link.Own = false;
            layout.Board = board;
            layout.Grid.TemplateLayout.Edition = sysTmpl.Edition;
            layout.Columns = TemplateLayout.TidyColumns(
                sysTmpl.Columns.Select(x => new TemplateColumnItem(x)).ToArray());

            layouts.Add(layout);
        }

        /// <summary>
        /// 保存系统默认布局
        /// </summary>
        /// <param name="board"></param>
        /// <param name="grid"></param>
        /// <returns></returns>
        public Task Save(QuotesType board, GridSetting grid)
        {
            // The board must already be cached, through Get, GetTemplate or EnsureIndexQuote;
            // otherwise an ApplicationException is thrown.
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            if (grid == null)
            {
                throw new ArgumentNullException(nameof(grid));
            }
            LayoutItem layout;
            if (!layouts.TryGetValue(board, out layout))
            {
                throw new ApplicationException(LogHeader + "保存布局时，未找到板块`" + board.GetUniqueId() + "`");
            }
            layout.Edition = Math.Max(layout.Edition + 1, BeginEdition);
            layout.Grid.TemplateLayout.Edition = layout.SysTemplate.Edition;
            // Takes a new list of the caller's index groups and new TemplateColumnItem objects
            // built from the caller's columns. The write is synchronous, so the returned task is
            // already complete.
            layout.Grid.IndexGroups = grid.IndexGroups.ToList();
            layout.Columns = grid.TemplateLayout.Columns.Select(x => new TemplateColumnItem(x)).ToList();
            storage.Save(layout);
            return TaskEx.CompletedTask;
        }

        public bool ExistsLayoutFile(QuotesType board)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            return storage.ExistsLayoutFile(board);
        }

        /// <summary>
        /// The outputs stay empty or null unless a stored layout loads and the board is cached. In
        /// that case they hold the cached template id and grid from before removal. The cache entry
        /// is dropped only when a stored layout loaded, so the next GetCore rebuilds it.
        /// </summary>
        public void DeleteLayoutFile(QuotesType board, out Guid sysTmpId, out GridSetting gridSetting)
        {
            sysTmpId = Guid.Empty;
            gridSetting = null;
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            LayoutItem layout;
            if (storage.TryLoad(board, out layout))
            {
                LayoutItem exists;
                if (layouts.TryGetValue(board, out exists))
                {
                    sysTmpId = exists.SysTemplate?.Id ?? Guid.Empty;
                    gridSetting = exists.Grid;
                }
                layouts.Remove(board);
            }
            if (layout?.SysTemplate == null) //加载失败，文件没有或者报错，只删除文件
            {
                storage.DeleteLayoutFile(board);
            }
            else
            {
                storage.Delete(layout);
            }

        }

        /// <summary>
        /// Called only from the startup task, once both dependency services have loaded.
        /// </summary>
        private void ListenServiceEvents()
        {
            mapService.MapRelationChanged += MapService_MapRelationChanged;
            templateService.SystemTemplateSaved += TemplateService_SystemTemplateSaved;
        }

        private void StopListenServiceEvents()
        {
            templateService.SystemTemplateSaved -= TemplateService_SystemTemplateSaved;
            mapService.MapRelationChanged -= MapService_MapRelationChanged;
        }

        private void MapService_MapRelationChanged(object sender, SystemBoardMapChangeMessage e)
        {
            // Nothing is cached, so no layout can be affected.
            if (layouts.Count == 0)
            {
                return;
            }
            try
            {
                Logger.Info(LogHeader + "处理板块关联服务保存事件");
                // Boards in Added, Removed and Changed are joined and deduplicated. Only layouts
                // that accept this set through CanBeInfluencedByBoardChange are refreshed. Any
                // exception ends the loop for the remaining boards and is logged.
                var boardsInfluenced = e.Added.Concat(e.Removed).Concat(e.Changed).Select(x => x.Board).Distinct().ToArray();
                foreach (
                    var layout in layouts.Where(x => x.CanBeInfluencedByBoardChange(boardsInfluenced)))
                {
                    var board = layout.Board;
                    var boardUniqueId = board.GetUniqueId();
                    Logger.Info(LogHeader + "更新板块`" + boardUniqueId + "`布局中");
                    var mapRelation = mapService.SafeGetRelation(board, ESearchMapWithTemplateType.Quote);
                    var tmpId = mapRelation.SystemTemplateId;
                    SystemTemplateItem sysTmpl;
                    // A board whose newly mapped template cannot be found is logged and left
                    // unchanged.
                    if (!templateService.TryGetTemplate(tmpId, out sysTmpl))
                    {
                        Logger.Warn(string.Format("{0}无法找到板块`{1}`关联的报价模板`{2}`", LogHeader, boardUniqueId, tmpId));
                        continue;
                    }
                    layout.Link.Own = mapRelation.Board.Equals(board);
                    // When the template is unchanged, only a re-save is attempted. Otherwise the
                    // layout switches templates.
                    if (layout.Link.Id == tmpId)
                    {
                        TrySaveAccordingToEdition(layout);
                    }
                    else
                    {
                        UpdateWithTenAPolicy(layout, sysTmpl);
                    }

                    Logger.Info(LogHeader + "更新板块`" + boardUniqueId + "`布局成功");
                }
                Logger.Info(LogHeader + "处理板块关联服务保存事件结束");
            }
            catch (Exception ex)
            {
                Logger.Error(LogHeader + ex);
            }
        }

        /// <summary>
        ///     十字方针
        /// </summary>
        private void UpdateWithTenAPolicy(LayoutItem layout, SystemTemplateItem sysTmpl)
        {
            // The layout is pointed at the new template first, so the storage lookup below uses
            // the new template's id.
            layout.Link.Id = sysTmpl.Id;
            layout.SysTemplate = sysTmpl;

            TemplateLayout templateLayout;
            // With no column file for this board and template, the columns become copies of the
            // template's columns. The edition is forced to BeginEdition so that the save below
            // runs and leaves it at 10001.
            if (!storage.TryLoad(layout.Board, sysTmpl.Id, out templateLayout))
            {
                layout.Grid.TemplateLayout.Edition = sysTmpl.Edition;
                layout.Columns =
                    sysTmpl.Columns.Select(x => new TemplateColumnItem(x)).ToList();
                layout.Edition = BeginEdition;
                TrySaveAccordingToEdition(layout);
                return;
            }
            layout.Grid.TemplateLayout = templateLayout;
            // A saved file for the new template is adopted. It is merged if its edition differs
            // from the template's, and otherwise just re-saved.
            if (layout.Grid.TemplateLayout.Edition != sysTmpl.Edition)
            {
                UpdateWithTwoAPolicy(layout, sysTmpl);
            }
            else
            {
                TrySaveAccordingToEdition(layout);
            }
        }

        private void TrySaveAccordingToEdition(LayoutItem layout)
        {
            // For example, edition 10000 becomes 10001, index columns are appended, and the layout
            // is saved. Virtual or restored-from-virtual layouts have negative editions and are
            // never saved here.
            if (layout.Edition > 0) //大于0的表示触发了用户保存事件，因此需要保存布局
            {
                layout.Edition++; //版本号加一
                //添加指数列
                MergerIndexPlotByAppend(layout.Board, layout.Grid);
                //保存到本地文件
                storage.Save(layout);
            }
        }

        private void UpdateWithTwoAPolicy(LayoutItem layout, SystemTemplateItem sysTmpl)
        {
            // The new list starts with fresh copies of the template's columns, deduplicated by Id
            // with the first one kept. Current index-quote columns with an unused Id follow, and
            // all other columns are dropped. For example, template [A, B] with layout [B, X(user),
            // I(index)] gives [A, B, I].
            var columns = new List<TemplateColumnItem>(layout.Columns.Count);
            var existed = new Dictionary<string, TemplateColumnItem>(layout.Columns.Count);
            foreach (var col in sysTmpl.Columns)
            {
                if (!existed.ContainsKey(col.Id))
                {
                    var newCol = new TemplateColumnItem(col);
                    existed.Add(newCol.Id, newCol);
                    columns.Add(newCol);
                }
            }
            foreach (var col in layout.Columns)
            {
                if (!existed.ContainsKey(col.Id) && col.Source == ColumnSource.IndexQuote)
                {
                    existed.Add(col.Id, col);
                    columns.Add(col);
                }
            }
            layout.Columns.Clear();
            layout.Columns.AddRange(columns);
            layout.Grid.TemplateLayout.SelfTidyColumns();
            // The grid is stamped with the template's edition before the save attempt.
            layout.Grid.TemplateLayout.Edition = sysTmpl.Edition;
            TrySaveAccordingToEdition(layout);
        }

        private void TemplateService_SystemTemplateSaved(object sender, SystemTemplateSaveMessage e)
        {
            // Nothing is cached, so the event is only logged.
            if (layouts.Count == 0)
            {
                Logger.Info(LogHeader + "未维护");
                return;
            }
            try
            {
                Logger.Info(LogHeader + "处理报价模板服务保存事件");
                var changedSysTmplIds = new HashSet<Guid>(e.ChangedTmpls.Select(x => x.Id));
                // Only layouts linked to a changed template are merged, each with that template's
                // current content. Any exception ends the loop for the remaining layouts and is
                // logged.
                foreach (var layout in layouts.Where(x => changedSysTmplIds.Contains(x.Link.Id)))
                {
                    var boardUniqueId = layout.Board.GetUniqueId();
                    Logger.Info(LogHeader + "更新板块`" + boardUniqueId + "`布局中");
                    var tmpId = layout.Link.Id;
                    SystemTemplateItem sysTmpl;
                    if (!templateService.TryGetTemplate(tmpId, out sysTmpl))
                    {
                        Logger.Warn(string.Format("{0}无法找到板块`{1}`关联的报价模板`{2}`", LogHeader, boardUniqueId, tmpId));
                        continue;
                    }
                    UpdateWithTwoAPolicy(layout, sysTmpl);
                    Logger.Info(LogHeader + "更新板块`" + boardUniqueId + "`布局成功");
                }
                Logger.Info(LogHeader + "处理报价模板服务保存事件结束");
            }
            catch (Exception ex)
            {
                Logger.Error(LogHeader + ex);
            }
        }

        public void Dispose()
        {
            // Only the event subscriptions are released; the cache and the shared instance stay.
            StopListenServiceEvents();
        }
    }
}
