/*
 * Keeps one stored record that maps instrument keys (category, exchange, classify, owner) to
 * K-chart template ids, and answers lookups against it. Construction starts a background load that
 * first waits for the template service, then loads storage, then subscribes to its save event.
 * Every read, and the management provider, requires that load to have completed. Lookups try the
 * Product owner before PersonalCode, widening from the exact key to one without classify and then
 * to category only. Each write changes the single record from GetTheOnlyOne, increments its
 * Edition and hands it to AddOrEdit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Messages;
using DalnoTia.Modules.Quote.Model;
using Log = TBUtils.Log;

namespace DalnoTia.Modules.Quote.Services
{
    public class KChartRelationService: IDisposable
    {
        /// <summary>
        /// Created during type initialization, so the background load begins the first time this
        /// type is touched.
        /// </summary>
        public static readonly KChartRelationService Instance = new KChartRelationService(KChartTemplateService.Instance,new KChartRelationStorage());
        private const string LogHeader = "K线模板关联服务：";
        /// <summary>
        /// 加载任务
        /// </summary>
        public Task LoadTask { get; }
        /// <summary>
        /// 是否已完成加载任务
        /// </summary>
        public bool LoadTaskCompleted => LoadTask is not null && LoadTask.IsCompleted;
        private readonly KChartTemplateService kchartTemplateService;
        private readonly KChartRelationStorage storage;

        private KChartRelationService(KChartTemplateService kcharttemplateService, KChartRelationStorage storage)
        {
            kchartTemplateService= kcharttemplateService ?? throw new ArgumentNullException(nameof(kcharttemplateService));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            // Exceptions are caught inside the delegate, so LoadTask finishes without fault even
            // when loading fails, and LoadTaskCompleted becomes true either way.
            LoadTask = Task.Run(async () =>
            {
                try
                {
                    Log.Logger.Info(LogHeader + "初始化任务开始执行");
                    //改为要加载和应用K线模板才加载关联信息（这样就必须先完成模板服务的初始化）
                    if (!kchartTemplateService.LoadTaskCompleted)
                    {
                        await kchartTemplateService.LoadTask;
                    }
                    await storage.LoadAllData();
                    // Subscribing comes after LoadAllData because the handler reads and edits the
                    // stored record.
                    ListenKChartServiceChangeEvent();
                    Log.Logger.Info(LogHeader + "初始化任务执行结束");
                }
                catch (Exception ex)
                {
                    Log.Logger.FatalError(LogHeader + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获取所有关联关系
        /// </summary>
        /// <returns>返回MapRelation的集合</returns>
        public IEnumerable<KChartRelationItem> GetAllMapRelations()
        {
            EnsureLoadTask();
            // The result is the Relations of the single record returned by GetTheOnlyOne.
            return storage.GetTheOnlyOne().Relations;
        }

        private void EnsureLoadTask()
        {
            if (!LoadTaskCompleted)
            {
                // Precondition shared by the lookup path: callers must wait for LoadTask, or check
                // LoadTaskCompleted, before reading relations.
                throw new ApplicationException("LoadTask is not completed yet");
            }
        }


       /// <summary>
       /// 安全返回K线map记录
       /// getParent是否获取父类，如果为true，则将先精确获取，
       /// 如果为空，则去掉品种分类再查找，
       /// 如果仍为空，则再查找只有品种的记录
       /// </summary>
       /// <param name="category">品种</param>
       /// <param name="exchange">交易所</param>
       /// <param name="classify">品种分类</param>
       /// <param name="getParent">是否获取父类</param>
       /// <returns>K线map记录</returns>
        public KChartRelationItem SafeGetRelation(tbnative.NativeCategory category,
            tbnative.NativeExchange exchange, string classify, bool getParent = true)
        {
            // UnKnown is the only category value rejected, and it is reported as
            // ArgumentNullException.
            if (category == tbnative.NativeCategory.UnKnown)
            {
                throw new ArgumentNullException(nameof(category));
            }
            var maps = GetAllMapRelations();
            // PersonalCode is searched only when the whole Product search, fallbacks included,
            // finds nothing. A hit is passed to the KChartRelationItem constructor, so the caller
            // gets a new instance rather than the listed one.
            if (TryGetRelationRecurseCore(maps, category, exchange,
                    classify, TemplateOwner.Product, getParent, out var mapped) ||
                TryGetRelationRecurseCore(maps, category, exchange,
                    classify, TemplateOwner.PersonalCode, getParent, out mapped))
                return new KChartRelationItem(mapped);
            // Null means neither owner produced an entry with a non-empty template id.
            return null;
        }

        /// <summary>
        /// 若直接匹配成功,返回true, 否则进行递归匹配逻辑
        /// </summary>
        /// <param name="maps"></param>
        /// <param name="category"></param>
        /// <param name="exchange"></param>
        /// <param name="classify"></param>
        /// <param name="owner"></param>
        /// <param name="getParent"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        public bool TryGetRelationRecurseCore(IEnumerable<KChartRelationItem> maps,
            tbnative.NativeCategory category, tbnative.NativeExchange exchange, string classify, TemplateOwner owner,
            bool getParent, out KChartRelationItem map)
        {
            // An entry whose template id is Guid.Empty does not count as a match, so the search
            // falls through to the broader keys.
            bool isMapHasTemplateType(KChartRelationItem mapItem)
            {
                return mapItem != null && mapItem.KChartTemplateId != Guid.Empty;
            }
            KChartRelationItem localCache = null;
            
            if (TryGetRelationDirect(maps,
                category, exchange, classify, owner, out localCache) && isMapHasTemplateType(localCache))
            {
                map = localCache;
                return true;
            }
            //如果递归查询参数被指定为false，则表示不进行递归查询
            if (!getParent)
            {
                // With getParent false, only the exact key is tried.
                map = null;
                return false;
            }
            //如果没找到，则递归往父类去找
            //如果品种分类存在，则去掉品种分类并重新匹配
            if (!string.IsNullOrEmpty(classify) && TryGetRelationDirect(maps,
                category, exchange, String.Empty, owner, out localCache) && isMapHasTemplateType(localCache))
            {
                map = localCache;
                return true;
            }
            // This last fallback is skipped when the exchange is already UnKnown. It also drops
            // classify, so it matches only the category-wide entry.
            if (exchange != tbnative.NativeExchange.UnKnown &&
                TryGetRelationDirect(maps,
                    category, tbnative.NativeExchange.UnKnown, String.Empty, owner, out localCache)
                && isMapHasTemplateType(localCache)
                )
            {
                map = localCache;
                return true;
            }
            map = null;
            return false;
        }

    private bool TryGetRelationDirect(IEnumerable<KChartRelationItem> maps, tbnative.NativeCategory category,
            tbnative.NativeExchange exchange, string classify, TemplateOwner owner, out KChartRelationItem map)
        {
            // The scan is linear and the first entry with an equal key wins, so a duplicate key
            // later in the list is never returned.
            var queryKey = KChartRelationItem.GetKey(category, exchange, classify, owner);
            foreach (var rItem in maps)
            {
                if (queryKey.Equals(rItem.GetKey()))
                {
                    map = rItem;
                    return true;
                }
            }
            map = null;
            return false;
        }

        /// <summary>
        /// 更新关联列表
        /// </summary>
        /// <param name="relationItems"></param>
        public void UpdateRelations(List<KChartRelationItem> relationItems)
        {
            // An empty list is rejected just like null, so this method cannot clear all relations.
            if (relationItems is null || relationItems.Count==0)
            {
                throw new ArgumentNullException(nameof(relationItems));
            }
            var tmpl = storage.GetTheOnlyOne();
            tmpl.Relations = relationItems;
            // Edition is incremented before every AddOrEdit call in this class, so each saved
            // change carries a higher Edition.
            tmpl.Edition++;
            storage.AddOrEdit(tmpl);
        }

        /// <summary>
        /// 更新K线模板配置中心关联
        /// </summary>
        /// <param name="category">品种</param>
        /// <param name="exchange">交易所</param>
        /// <param name="classify">品种类别\分类</param>
        /// <param name="classifyName">品种分类名称</param>
        /// <param name="kchartTmplId">K线模板Id</param>
        public void UpdateKChartRelation(tbnative.NativeCategory category, tbnative.NativeExchange exchange,
            string classify, string classifyName, Guid kchartTmplId)
        {
            if (category == tbnative.NativeCategory.UnKnown)
            {
                throw new ArgumentNullException(nameof(category));
            }
            var tmpl = storage.GetTheOnlyOne();
            var relations = tmpl.Relations;
            // Only the Product-owner entry is looked up here.
            if (TryGetRelationDirect(relations, category,
                    exchange, classify, TemplateOwner.Product, out KChartRelationItem mapItem))
            {
                // Assigning the same template id returns early, without writing or changing
                // Edition.
                if (mapItem.KChartTemplateId==kchartTmplId)
                {
                    return;
                }
                // The entry is edited in place inside the stored list. If IsTemplateEmpty reports
                // true after the assignment, the entry is removed instead of kept.
                mapItem.KChartTemplateId = kchartTmplId;
                if (mapItem.IsTemplateEmpty())
                {
                    relations.Remove(mapItem);
                }
                tmpl.Edition++;
                storage.AddOrEdit(tmpl);
            }
            else
            {
                // With no existing entry, an empty template id stores nothing.
                if (kchartTmplId != Guid.Empty)
                {
                    mapItem = new KChartRelationItem()
                    {
                        Category = category,
                        Exchange = exchange,
                        ClassifyID = classify,
                        ClassifyName = classifyName,
                        KChartTemplateId = kchartTmplId
                    };
                    relations.Add(mapItem);
                    tmpl.Edition++;
                    storage.AddOrEdit(tmpl);
                }
            }
        }

        private void ListenKChartServiceChangeEvent()
        {
            //当关联的模板删除，需要删除关联
            kchartTemplateService.KChartTemplateSaved += TemplateService_KChartTemplateSaved;
        }
        private void StopListenKChartServiceChangeEvent()
        {
            kchartTemplateService.KChartTemplateSaved -= TemplateService_KChartTemplateSaved;
        }

        private void TemplateService_KChartTemplateSaved(object sender, KChartTemplateSaveMessage e)
        {
            try
            {
                Log.Logger.Info(LogHeader + "处理K线模板关联服务保存事件");
                // Only removals are handled; saves that remove no templates leave the relations
                // unchanged.
                if (e.RemovedTmpls.IsNullOrEmpty())
                {
                    return;
                }
                // Example: relations pointing to templates A, B, A with A removed leave only the B
                // entry. ToArray takes a snapshot first, because removing from maps while Where is
                // still enumerating it would invalidate the enumeration.
                var ids = new HashSet<Guid>(e.RemovedTmpls.Select(x => x.Id));
                var tmpl = storage.GetTheOnlyOne();
                var maps = tmpl.Relations;
                maps.Where(x => ids.Contains(x.KChartTemplateId))
                    .ToArray()
                    .ForEach(x => maps.Remove(x));
                //监听删除只对已经存在的K线模板服务有效
                //如：1.MA在小铜下面存在关联,-》然后删除了此MA，则这个小铜下面的MA配置要被删除
                //之后再次增加MA，对之前删除的MA无任何影响
                tmpl.Relations = maps;
                tmpl.Edition++;
                // Once any template was removed, the record is saved and Edition is incremented
                // even if no relation referred to it.
                storage.AddOrEdit(tmpl);
                Log.Logger.Info(LogHeader + "处理K线模板关联服务保存事件结束");
            }
            catch (Exception ex)
            {
                Log.Logger.Error(LogHeader+ex.ToString());
            }
        }

        public void Dispose()
        {
            // Dispose only detaches the save handler; the storage and the loaded relations are
            // left as they are.
            StopListenKChartServiceChangeEvent();
        }


        /// <summary>
        /// 创建关联模板管理服务
        /// </summary>
        /// <returns></returns>
        public TemplateManageProvider CreateTemplateManageProvider() 
        {
            // Same load precondition as EnsureLoadTask, so a provider never snapshots relations
            // that are not yet loaded.
            if (!LoadTaskCompleted)
            {
                throw new ApplicationException(LogHeader + "配置尚未加载完成，无法创建K线模板关联管理提供程序");
            }
            return new TemplateManageProvider(this);
        }

        /// <summary>
        /// K线模板关联管理提供程序
        /// </summary>
        public class TemplateManageProvider
        {
            private readonly KChartRelationService host;
            private readonly KChartTemplateRelation tmpl;
            private KChartRelationStorage storage => host.storage;
            /// <summary>
            /// 缓存的映射关系集合
            /// </summary>
            public KChartRelationItem[] CachedMaps { get;}
            /// <summary>
            /// The snapshot is taken once. tmpl is the record fetched now, and Save writes to that
            /// same instance. CachedMaps holds new KChartRelationItem instances built from the
            /// stored ones, kept as the baseline for comparison.
            /// </summary>
            public TemplateManageProvider(KChartRelationService host)
            {
                this.host = host;
                tmpl = storage.GetTheOnlyOne();
                CachedMaps = tmpl.Relations.Select(x=>new KChartRelationItem(x)).ToArray();
            }
            /// <summary>
            /// 保存更改
            /// </summary>
            /// <param name="newMaps">新的映射关系集合</param>
            public void Save(IEnumerable<KChartRelationItem> newMaps)
            {
                if (newMaps == null)
                {
                    throw new ArgumentNullException(nameof(newMaps));
                }
                // GetSets compares the snapshot with newMaps under the category comparer and
                // yields the removed, added and overlapping sets used below.
                CachedMaps.GetSets(newMaps, KChartRelationItem.CategoryEqualsComparer,
                    out var removed, out var addItems, out var overlaps);
                // Overlap changes are entries whose key exists on both sides but whose full
                // contents differ.
                var overlapChanges = GetOverlapChanges();
                if (addItems.IsNullOrEmpty() && removed.IsNullOrEmpty() && overlapChanges.IsNullOrEmpty())
                {
                    //没有任何更改
                    return;
                }
                // The whole list is replaced by newMaps, not merged with the old one.
                tmpl.Relations = newMaps.ToList();
                tmpl.Edition++;
                storage.AddOrEdit(tmpl);

                // Example: the cache holds key K with template A and newMaps holds K with template
                // B. The category comparer puts K in overlaps, while overlapsOfCache, under
                // AllEqualsComparer, holds only K with A. So K with B is not found there and
                // counts as a change, whereas an unchanged K would not.
                IEnumerable<KChartRelationItem> GetOverlapChanges()
                {
                    if (overlaps.IsNullOrEmpty())
                    {
                        return Enumerable.Empty<KChartRelationItem>();
                    }
                    var overlapsHash = new HashSet<KChartRelationItem>(overlaps, KChartRelationItem.CategoryEqualsComparer);
                    var overlapsOfCache= new HashSet<KChartRelationItem>(GetWhereFromHash(CachedMaps), KChartRelationItem.AllEqualsComparer);
                    return GetWhereFromHash(newMaps).Where(x =>
                    {
                        return !overlapsOfCache.Contains(x);
                    }).ToArray();
                    IEnumerable<KChartRelationItem> GetWhereFromHash(IEnumerable<KChartRelationItem> sources) =>
                        sources.Where(x => overlapsHash.Contains(x));
                }
            }
        }
    }
}
