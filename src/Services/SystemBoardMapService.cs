/*
 * Keeps, per board (QuotesType), a link to a quote-system template id and a K-line template id,
 * stored as the Maps list of the single item in SystemBoardMapStorage. The constructor starts a
 * load that waits for both template services, loads storage, then subscribes to their save events
 * so links to deleted templates are cleared. Lookups walk from a board up through its parents to a
 * root entry. Edits bump Edition and persist through AddOrEdit, and some of them announce changes
 * through MapRelationChanged and the DevExpress Messenger. TemplateManageProvider gives an editor
 * a copied snapshot and saves a replacement list with a diff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Messages;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.Model;
using Log = TBUtils.Log;



namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 板块关联服务，用于管理板块关联的报价模板或者K线模板
    /// </summary>
    public class SystemBoardMapService : IDisposable
    {
        private const string LogHeader = "板块关联管理服务：";
        private readonly SystemTemplateService templateService;
        private readonly KChartTemplateService kchartTemplateService;
        private readonly SystemBoardMapStorage storage;
        /// <summary>
        /// Started once by the constructor. GetAllMapRelations and CreateTemplateManageProvider
        /// throw until it has completed.
        /// </summary>
        public Task LoadTask { get; }

        public bool LoadTaskCompleted => LoadTask != null && LoadTask.IsCompleted;

        private SystemBoardMapService(SystemTemplateService templateService, KChartTemplateService kcharttemplateService,
            SystemBoardMapStorage storage)
        {
            this.templateService = templateService ?? throw new ArgumentNullException(nameof(templateService));
            kchartTemplateService = kcharttemplateService ?? throw new ArgumentNullException(nameof(kcharttemplateService));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            // The order matters: both template services must finish loading before storage loads,
            // and the save handlers are attached only afterwards, so they never act on unloaded
            // maps.
            LoadTask = Task.Run(async () =>
            {
                try
                {
                    Log.Logger.Info(LogHeader + "初始化任务开始执行");

                    if (!templateService.LoadTaskCompleted)
                    {
                        await templateService.LoadTask;
                    }

                    if (!kchartTemplateService.LoadTaskCompleted)
                    {
                        await kchartTemplateService.LoadTask;
                    }

                    await storage.LoadAllData();

                    ListenSystemServiceChangeEvent();
                    ListenKChartServiceChangeEvent();

                    Log.Logger.Info(LogHeader + "初始化任务执行结束");
                }
                catch(Exception ex)
                {
                    // Exceptions are logged and not rethrown, so LoadTask still completes and
                    // LoadTaskCompleted becomes true even when loading failed part way.
                    Log.Logger.FatalError(LogHeader + ex.ToString());
                }
            });
        }

        #region Interface

        /// <summary>
        /// Returns the Maps of the stored item directly, so callers see later edits to that list.
        /// </summary>
        public IEnumerable<MapRelationItem> GetAllMapRelations()
        {
            EnsureLoadTask();

            return storage.GetTheOnlyOne().Maps;
        }

        private void EnsureLoadTask()
        {
            if (!LoadTaskCompleted)
            {
                throw new ApplicationException("LoadTask is not completed yet");
            }
        }

        /// <summary>
        /// With getParent, the search climbs to the nearest ancestor that has a K-line id, falling
        /// back to the root entry. Without it, only the board's own entry counts, and Guid.Empty is
        /// returned for a null or invalid board or a board with no entry.
        /// </summary>
        public Guid GetMapKChartTemplateID(QuotesType board, bool getParent)
        {
            if (getParent)
            {
                return SafeGetRelation(board, ESearchMapWithTemplateType.KCHART_TEMPLATE_ID).KChartTemplateId;
            }
            else
            {
                if (board != null && QuotesType.IsValidQuoteType(board) 
                    && TryGetRelationDirect(GetAllMapRelations(), board, out var result))
                {
                    return result.KChartTemplateId;
                }

                return Guid.Empty;
            }
        }
        #endregion

        #region SystemBoardMap CRUD

        /// <summary>
        /// Resolves a board to the nearest entry that carries the requested template kind; if no
        /// ancestor matches, the first Level0 entry is returned whatever its ids are, and its
        /// absence throws.
        /// </summary>
        public MapRelationItem SafeGetRelation(QuotesType board, ESearchMapWithTemplateType templateType)
        {
            if (board == null)
            {
                throw new ArgumentNullException("board");
            }

            IEnumerable<MapRelationItem> maps = GetAllMapRelations();

            if (!TryGetRelationRecurseCore(maps, board, templateType, out var result))
            {
                var fallback = maps.FirstOrDefault(x => x.Board.Level == BoardLevel.Level0);
                if (fallback == null)
                {
                    throw new ApplicationException("板块关联管理服务：无法找到板块`" + board.GetUniqueId() + "`的关联关系，缺少板块根关联关系");
                }
                return fallback;
            }
            return result;
        }

        private bool TryGetRelationRecurseCore(IEnumerable<MapRelationItem> maps,
            QuotesType board, ESearchMapWithTemplateType templateType, out MapRelationItem map)
        {
            bool isMapHasTemplateType(MapRelationItem mapItem)
            {
                if (mapItem == null)
                {
                    return false;
                }
                switch (templateType)
                {
                    case ESearchMapWithTemplateType.SYSTEM_TEMPLATE_ID:
                        return mapItem.SystemTemplateId != Guid.Empty;
                    case ESearchMapWithTemplateType.KCHART_TEMPLATE_ID:
                        return mapItem.KChartTemplateId != Guid.Empty;
                    case ESearchMapWithTemplateType.BOTH:
                    default:
                        return true;
                }
            }

            // Walks up ParentID until the board is no longer valid. E.g. searching
            // KCHART_TEMPLATE_ID for board B (parent A), where B's entry has only a system id: B
            // is rejected and A is checked next. BOTH accepts the first entry found.
            while (QuotesType.IsValidQuoteType(board))
            {
                if (TryGetRelationDirect(maps, board, out var result) && isMapHasTemplateType(result))
                {
                    map = result;
                    return true;
                }
                board = board.ParentID;
            }
            map = null;
            return false;
        }

        /// <summary>
        /// Linear scan by Board.Equals; the first matching entry wins.
        /// </summary>
        private bool TryGetRelationDirect(IEnumerable<MapRelationItem> maps, QuotesType board, out MapRelationItem map)
        {
            foreach (var map_ in maps)
            {
                if (map_.Board.Equals(board))
                {
                    map = map_;
                    return true;
                }
            }
            map = null;
            return false;
        }
        #endregion

        /// <summary>
        /// Works as a toggle. Passing the id a board already has clears it, and a different id
        /// replaces it. An entry left with no template is removed. For a board without an entry,
        /// Guid.Empty does nothing and any other id adds a new entry.
        /// </summary>
        public void UpdateRelation(QuotesType board, Guid sysTmplId)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }

            var oneData = storage.GetTheOnlyOne();
            var realData = oneData.Maps;
            if (TryGetRelationDirect(realData, board, out var map))
            {
                if (map.SystemTemplateId == sysTmplId)
                {
                    map.SystemTemplateId = Guid.Empty;
                }
                else
                {
                    map.SystemTemplateId = sysTmplId;
                }

                if (map.IsAllTemplateEmpty())
                {
                    realData.Remove(map);
                }

                oneData.Edition++;
                storage.AddOrEdit(oneData);
                // The touched entry goes in the third slot, the one Save fills with
                // overlapChanges. It is sent even if it was just removed from the list.
                RaiseMapChanged(new SystemBoardMapChangeMessage(
                    Enumerable.Empty<MapRelationItem>(),
                    Enumerable.Empty<MapRelationItem>(),
                    EnumerableEx.Return(map)));
                return;
            }
            
            if(sysTmplId != Guid.Empty)
            {
                map = new MapRelationItem
                {
                    Board = board,
                    SystemTemplateId = sysTmplId,
                };
                
                realData.Add(map);
                oneData.Edition++;
                storage.AddOrEdit(oneData);
                // A brand-new entry goes in the first slot, the one Save fills with addedItems.
                RaiseMapChanged(new SystemBoardMapChangeMessage(
                    EnumerableEx.Return(map),
                    Enumerable.Empty<MapRelationItem>(),
                    Enumerable.Empty<MapRelationItem>()));
            }
        }

        /// <summary>
        /// 替换全部
        /// </summary>
        public void UpdateKChartRelations(Dictionary<QuotesType, Guid> dtBoardTmplIDs)
        {
            var tmpl = storage.GetTheOnlyOne();
            // ToList copies the list so entries can be removed from tmpl.Maps while it is being
            // enumerated.
            var maps = tmpl.Maps.ToList();
            maps.ForEach(x =>
            {
                x.KChartTemplateId = Guid.Empty;
                if (x.IsAllTemplateEmpty())
                {
                    tmpl.Maps.Remove(x);
                }
            });

            // Switches to the live list so entries added below are stored.
            maps = tmpl.Maps;

            // E.g. with [A: sys s1, k k1] and [B: k k2], the input {B: k3, C: k4} leaves A with s1
            // only. B is removed in the clearing pass and re-added with k3, and C is added. No
            // change event is raised.
            dtBoardTmplIDs.ForEach(x =>
            {
                if (TryGetRelationDirect(maps, x.Key, out MapRelationItem mapItem))
                {
                    mapItem.KChartTemplateId = x.Value;
                }
                else
                {
                    mapItem = new MapRelationItem
                    {
                        Board = x.Key,
                        KChartTemplateId = x.Value
                    };
                    maps.Add(mapItem);
                }
            });

            tmpl.Edition++;
            storage.AddOrEdit(tmpl);
        }

        /// <param name="kchartTmplId">传递Guid.Empty则是清除</param>
        public void UpdateKChartRelation(QuotesType board, Guid kchartTmplId)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }

            // Same toggle and cleanup rules as UpdateRelation, applied to the K-line id.
            var oneData = storage.GetTheOnlyOne();
            var realData = oneData.Maps;
            if (TryGetRelationDirect(realData, board, out var map))
            {
                if (map.KChartTemplateId == kchartTmplId)
                {
                    map.KChartTemplateId = Guid.Empty;
                }
                else
                {
                    map.KChartTemplateId = kchartTmplId;
                }

                if (map.IsAllTemplateEmpty())
                {
                    realData.Remove(map);
                }

                oneData.Edition++;
                storage.AddOrEdit(oneData);
                //这里不需要触发事件
                return;
            }

            if (kchartTmplId != Guid.Empty)
            {
                map = new MapRelationItem
                {
                    Board = board,
                    KChartTemplateId = kchartTmplId,
                };

                realData.Add(map);
                oneData.Edition++;
                storage.AddOrEdit(oneData);
            }
        }
        #region SystemBoardMapChange Messages

        /// <summary>
        /// Raised only by UpdateRelation, the quote-template save handler and
        /// TemplateManageProvider.Save; K-line edits do not raise it.
        /// </summary>
        public event EventHandler<SystemBoardMapChangeMessage> MapRelationChanged;

        private void RaiseMapChanged(SystemBoardMapChangeMessage msg)
        {
            MapRelationChanged?.Invoke(this, msg);

            // The same message also goes out through the global DevExpress messenger for listeners
            // without a direct reference to this service.
            Messenger.Default.Send(msg);
        }
        #endregion

        #region Logical
        #region SystemTemplateInterActive

        /// <summary>
        /// 工作集自动清除
        /// 报价模板被删除
        /// </summary>
        private void ListenSystemServiceChangeEvent()
        {
            templateService.SystemTemplateSaved += TemplateService_SystemTemplateSaved;
        }

        private void StopListenSystemServiceChangeEvent()
        {
            templateService.SystemTemplateSaved -= TemplateService_SystemTemplateSaved;
        }

        private void TemplateService_SystemTemplateSaved(object sender, SystemTemplateSaveMessage e)
        {
            try
            {
                Log.Logger.Info(LogHeader + "处理报价模板服务保存事件");

                // Only deletions matter; a save that removed no templates leaves the maps
                // untouched.
                if (e.RemovedTmpls.IsNullOrEmpty())
                {
                    return;
                }

                var removedHash = new HashSet<Guid>(e.RemovedTmpls.Select(x => x.Id));

                var tmpl = storage.GetTheOnlyOne();
                var maps = tmpl.Maps;

                // ToArray takes a snapshot first, so removing from maps does not change the
                // sequence being enumerated. Only the quote link goes; an entry that still links a
                // K-line template stays.
                var removedMaps = maps
                    .Where(x => removedHash.Contains(x.SystemTemplateId))
                    .ToArray();
                removedMaps.ForEach(x =>
                    {
                        x.SystemTemplateId = Guid.Empty;
                        if (x.IsAllTemplateEmpty())
                        {
                            maps.Remove(x);
                        }
                    });

                tmpl.Maps = maps;
                tmpl.Edition++;
                storage.AddOrEdit(tmpl);
                // The boards that lost their link now resolve to a parent's template.
                RaiseMapChanged(new SystemBoardMapChangeMessage(Enumerable.Empty<MapRelationItem>(), removedMaps, Enumerable.Empty<MapRelationItem>()));
                Log.Logger.Info(LogHeader + "处理报价模板服务保存事件结束");
            }
            catch(Exception ex)
            {
                Log.Logger.Error(LogHeader + ex.ToString());
            }
        }
        #endregion

        #region KChartTemplateInterActive

        /// <summary>
        /// 工作集自动清除
        /// K线模板被删除
        /// </summary>
        private void ListenKChartServiceChangeEvent()
        {
            kchartTemplateService.KChartTemplateSaved += TemplateService_KChartTemplateSaved;
        }

        private void StopListenKChartServiceChangeEvent()
        {
            kchartTemplateService.KChartTemplateSaved -= TemplateService_KChartTemplateSaved;
        }

        /// <summary>
        /// Mirrors the quote-template handler for K-line ids, but sends no change message.
        /// </summary>
        private void TemplateService_KChartTemplateSaved(object sender, KChartTemplateSaveMessage e)
        {
            try
            {
                Log.Logger.Info(LogHeader + "处理K线模板服务保存事件");

                if(e.RemovedTmpls.IsNullOrEmpty())
                {
                    return;
                }

                var removedHash = new HashSet<Guid>(e.RemovedTmpls.Select(x => x.Id));

                var tmpl = storage.GetTheOnlyOne();
                var maps = tmpl.Maps;

                maps
                    .Where(x => removedHash.Contains(x.KChartTemplateId))
                    .ToArray()
                    .ForEach(x => 
                    {
                        // Only the K-line link goes; an entry that still links a quote template stays.
                        x.KChartTemplateId = Guid.Empty;
                        if (x.IsAllTemplateEmpty())
                        {
                            maps.Remove(x);
                        }
                    });

                tmpl.Maps = maps;
                tmpl.Edition++;
                storage.AddOrEdit(tmpl);
                Log.Logger.Info(LogHeader + "处理K线模板服务保存事件结束");
            }
            catch(Exception ex)
            {
                Log.Logger.Error(LogHeader + ex.ToString());
            }
        }
        #endregion
        #endregion

        #region IDisposable

        /// <summary>
        /// Detaches both save handlers; they are attached only after a successful load.
        /// </summary>
        public void Dispose()
        {
            StopListenSystemServiceChangeEvent();
            StopListenKChartServiceChangeEvent();
        }
        #endregion

        #region Instance

        /// <summary>
        /// Created when the type is first used, which also starts LoadTask.
        /// </summary>
        public static readonly SystemBoardMapService Instance = new SystemBoardMapService(
                SystemTemplateService.Instance, 
                KChartTemplateService.Instance, 
                new SystemBoardMapStorage());
        #endregion

        #region TemplateManageProvider

        public TemplateManageProvider CreateTemplateManageProvider()
        {
            if (!LoadTaskCompleted)
            {
                throw new ApplicationException(LogHeader + "配置尚未加载完成，无法创建板块关联管理提供程序");
            }

            return new TemplateManageProvider(this);
        }
        /// <summary>
        /// Editing session: CachedMaps is the baseline, and Save compares a full replacement list
        /// against it.
        /// </summary>
        public class TemplateManageProvider
        {
            private readonly SystemBoardMapService host;
            private readonly SystemBoardMapItem tmpl;
            private SystemBoardMapStorage storage => host.storage;
            public MapRelationItem[] CachedMaps { get; }

            public TemplateManageProvider(SystemBoardMapService host)
            {
                this.host = host;

                tmpl = storage.GetTheOnlyOne();
                
                // Each entry is rebuilt through new MapRelationItem(x), giving objects separate
                // from the stored ones. CachedMaps is not refreshed after Save, so later saves
                // compare against this first snapshot.
                CachedMaps = tmpl.Maps.Select(x => new MapRelationItem(x)).ToArray();
            }

            public void Save(IEnumerable<MapRelationItem> newMaps)
            {
                if(newMaps == null)
                {
                    throw new ArgumentNullException("newMaps");
                }

                // Splits the baseline and the new list by board only into peralessItems,
                // addedItems and overlaps; the first two go to the message as the second and first
                // slots.
                EnumerableEx.GetSets(CachedMaps, newMaps, MapRelationItem.BoardEqualsComparer,
                        out IEnumerable<MapRelationItem> peralessItems,
                        out IEnumerable<MapRelationItem> addedItems,
                        out IEnumerable<MapRelationItem> overlaps);

                var overlapChanges = GetOverlapChanges();

                //数据项没有发生改变
                if (peralessItems.IsNullOrEmpty()
                    && addedItems.IsNullOrEmpty()
                    && overlapChanges.IsNullOrEmpty())
                {
                    // Nothing is written and no message is sent when no board was added or removed
                    // and no shared board changed.
                    return;
                }

                //持久化
                tmpl.Maps = newMaps.ToList();
                tmpl.Edition++;
                storage.AddOrEdit(tmpl);
                // Replaces the whole list, bumps Edition, persists and announces the diff.
                host.RaiseMapChanged(new SystemBoardMapChangeMessage(addedItems, peralessItems, overlapChanges));

                // Returns the new entries on shared boards that have no fully equal cached entry.
                // E.g. cached [A: s1] and new [A: s2]: A is in overlaps, A: s2 differs under
                // AllEqualsComparer, so A: s2 is returned.
                IEnumerable<MapRelationItem> GetOverlapChanges()
                {
                    if (overlaps.IsNullOrEmpty())
                    {
                        return Enumerable.Empty<MapRelationItem>();
                    }

                    var overlapsHash = new HashSet<MapRelationItem>(overlaps, MapRelationItem.BoardEqualsComparer);

                    // Only cached entries on shared boards are compared, using AllEqualsComparer
                    // so any differing field marks a change.
                    var overlapsOfCache = new HashSet<MapRelationItem>(
                        Filter(CachedMaps), 
                        MapRelationItem.AllEqualsComparer);

                    return Filter(newMaps).Where(x => !overlapsOfCache.Contains(x))
                        .ToArray();

                    IEnumerable<MapRelationItem> Filter(IEnumerable<MapRelationItem> sources)
                    {
                        return sources.Where(x => overlapsHash.Contains(x));
                    }
                }
            }
        }
        #endregion
    }
}
