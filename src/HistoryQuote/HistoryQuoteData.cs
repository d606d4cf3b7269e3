/*
 * Keeps the latest depth-level tick entity per contract id in a concurrent dictionary and notifies
 * listeners once per batch. AddTickDeepLevel updates an existing entity in place, or builds a new
 * one from the contract property lookup. It then stores the entity and sets its custom type on the
 * shared market data, and after the whole batch it raises DataDeepLevelDataChanged asynchronously
 * with the stored entities. InitTickDeepLevelEntity seeds entries by sending ticks that carry only
 * an id through the same path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;

namespace DalnoTia.Modules.Quote.HistoryQuote
{
    /// <summary>
    /// 历史切片数据数据结构
    /// </summary>
    public class HistoryQuoteData : IDepthQuoteDataStore
    {
        public event EventHandler<DataDeepLevelDataArgs> DataDeepLevelDataChanged;

        /// <summary>
        /// Keyed by tick id, holding one entity per id that each incoming tick updates or replaces.
        /// </summary>
        ConcurrentDictionary<long, TickDeepLevelEntity> codeDics = new ConcurrentDictionary<long, TickDeepLevelEntity>();

        public List<TickDeepLevelEntity> GetTickDeepLevelEntityList()
        {
            // Builds a new list of the current entities, so ids added later are not in it.
            // Entities later updated through SetTick are the same objects, though, and do show the
            // change.
            return codeDics.Values.ToList();
        }

        public void InitTickDeepLevelEntity(IEnumerable<long> codeIds)
        {
            // Each id becomes a tick with only its id set, so an id without a contract property is
            // skipped, just as in any other batch.
            List<tbnative.NativeTickDeepLevel> newTickList = new List<tbnative.NativeTickDeepLevel>();
            codeIds.ForEach(x =>
            {
                newTickList.Add(new tbnative.NativeTickDeepLevel() {  id = x });
            });
            AddTickDeepLevel(newTickList);
        }

        public void AddTickDeepLevel(IEnumerable<tbnative.NativeTickDeepLevel> tickDeepLevels)
        {
            // Collects the entities stored during this call; listeners get this list only after
            // every tick in the batch is processed.
            List<TickDeepLevelEntity> tickEntities = new List<TickDeepLevelEntity>();
            void AddOrUpdateTickEntityToDic(tbnative.NativeTickDeepLevel tickDeepLevel)
            {
                TickDeepLevelEntity tickDeepLevelEntity = null;
                long id = tickDeepLevel.id;
                if (codeDics.ContainsKey(id))
                {
                    codeDics.TryGetValue(id, out tickDeepLevelEntity);
                }
                if (tickDeepLevelEntity == null)
                {
                    // If no contract property exists, the entity stays null and the tick is
                    // skipped.
                    var contractPropertyEntity = DataManager.Instance.DataCenter.ContractPropertyData.GetContractPropertyEntity(id, true, false);
                    if (contractPropertyEntity != null)
                    {
                        ContractPropertyEntity contractProperty = new ContractPropertyEntity(contractPropertyEntity.NativeCodeProperty);
                        tickDeepLevelEntity = new TickDeepLevelEntity(tickDeepLevel, contractProperty);
                    }
                }
                else
                {
                    // The existing entity is changed in place rather than rebuilt, so code already
                    // holding it sees the new tick.
                    tickDeepLevelEntity.SetTick(tickDeepLevel);
                }
                if (tickDeepLevelEntity == null)
                {
                    return;
                }
                // The update delegate returns the entity chosen above, so an entry added for the
                // same id by another thread after the lookup is overwritten.
                var entity = codeDics.AddOrUpdate(tickDeepLevel.id, tickDeepLevelEntity, (key, oldValue) =>
                {
                    return tickDeepLevelEntity;
                });

                DataManager.Instance.DataCenter.MarketDataDeepLevelData.SetTickCustomType(entity);

                tickEntities.Add(entity);
            }

            void OnDataDeepLevelDataChanged()
            {
                if (DataDeepLevelDataChanged != null)
                {
                    // Each handler is started with BeginInvoke, so this returns without waiting.
                    // All handlers get their own args object but share the same tickEntities list.
                    foreach (var dlg in DataDeepLevelDataChanged.GetInvocationList())
                    {
                        ((EventHandler<DataDeepLevelDataArgs>)dlg).BeginInvoke(this, new DataDeepLevelDataArgs()
                        {
                            TickEntitys = tickEntities
                        }, null, null);
                    }
                }
            }

            foreach (var tick in tickDeepLevels)
            {
                AddOrUpdateTickEntityToDic(tick);
            }

            // Raised even when no tick produced an entity, in which case listeners receive an
            // empty list.
            OnDataDeepLevelDataChanged();
        }
    }
}
