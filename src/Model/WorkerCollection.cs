/*
 * Schedules index workers, one per identity. indexWorkerDic keeps every worker ever created,
 * indexWorkerPrepareQueue holds workers in arrival order, and indexWorkerPrepareDic marks those
 * queued but not yet taken, so repeated Enqueue calls for a pending identity do not queue it
 * twice. Enqueue adds or revives a worker, and TryDequeue hands out the oldest one and clears its
 * pending mark. Remove cancels a pending worker by flag instead of taking it out of the queue.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Model
{
    public class WorkerCollection
    {
        private ConcurrentDictionary<IndexWorkerIdentity, QuoteTypeIndexWorker> indexWorkerDic = new ConcurrentDictionary<IndexWorkerIdentity, QuoteTypeIndexWorker>();
        private ConcurrentQueue<QuoteTypeIndexWorker> indexWorkerPrepareQueue = new ConcurrentQueue<QuoteTypeIndexWorker>();
        private ConcurrentDictionary<IndexWorkerIdentity, QuoteTypeIndexWorker> indexWorkerPrepareDic = new ConcurrentDictionary<IndexWorkerIdentity, QuoteTypeIndexWorker>();

        /// <summary>
        /// Reports only pending workers, not ones already dequeued.
        /// </summary>
        public bool Contain(IndexWorkerIdentity workerIdentity)
        {
            return indexWorkerPrepareDic.ContainsKey(workerIdentity);
        }

        public bool ReadIndexWorker(IndexWorkerIdentity workerIdentity, out QuoteTypeIndexWorker indexWorker)
        {
            return indexWorkerDic.TryGetValue(workerIdentity, out indexWorker);
        }

        /// <summary>
        /// Scans a snapshot of all known workers and reports the board of the first uncancelled one
        /// marked Running; quotesType is null when there is none. This class never sets Running
        /// itself.
        /// </summary>
        public bool CheckRunning(out QuotesType quotesType)
        {
            foreach (var item in indexWorkerDic.Values.ToList())
            {
                if (!item.IsCancel && item.Status == EWorkerStatus.Running)
                {
                    quotesType = item.WorkerIdentity.QuotesType;
                    return true;
                }
            }
            quotesType = null;
            return false;
        }

        /// <summary>
        /// Ignores an identity that is already pending and uncancelled (a cancelled pending one is
        /// uncancelled with the new settings), and a known worker that is still running;
        /// otherwise the worker is reset to Waiting, uncancelled, and queued again with its own
        /// copy of the settings.
        /// </summary>
        public void Enqueue(IndexWorkerIdentity workerIdentity, QuotesIndexSettingGroup indexSettingGroup)
        {
            if (indexWorkerPrepareDic.TryGetValue(workerIdentity, out var pendingWorker))
            {
                if (pendingWorker.IsCancel)
                {
                    // The copy keeps later edits to the caller's group from reaching the worker.
                    pendingWorker.IndexSettingGroup = QuotesIndexSettingGroup.CreateFullCopy(indexSettingGroup);
                    pendingWorker.IsCancel = false;
                }
                return;
            }

            if (indexWorkerDic.TryGetValue(workerIdentity, out var indexWorker))
            {
                if (indexWorker.Status == EWorkerStatus.Running)
                    return;
                indexWorker.Status = EWorkerStatus.Waiting;
                indexWorker.IsCancel = false;
                indexWorker.IndexSettingGroup = QuotesIndexSettingGroup.CreateFullCopy(indexSettingGroup);
                indexWorkerPrepareDic.TryAdd(workerIdentity, indexWorker);
            }
            else
            {
                indexWorker = new QuoteTypeIndexWorker
                {
                    WorkerIdentity = workerIdentity,
                    IndexSettingGroup = QuotesIndexSettingGroup.CreateFullCopy(indexSettingGroup)
                };
                indexWorkerDic.TryAdd(workerIdentity, indexWorker);
                indexWorkerPrepareDic.TryAdd(workerIdentity, indexWorker);
            }
            indexWorkerPrepareQueue.Enqueue(indexWorker);
        }

        /// <summary>
        /// A worker is returned even when Remove has cancelled it, so the caller reads IsCancel to
        /// skip it. The IsEmpty check is only a shortcut; TryDequeue can still fail if another
        /// thread took the last item.
        /// </summary>
        public bool TryDequeue(out QuoteTypeIndexWorker result)
        {
            if (indexWorkerPrepareQueue.IsEmpty)
            {
                result = null;
                return false;
            }

            if (indexWorkerPrepareQueue.TryDequeue(out result))
            {
                // Clearing the pending mark lets the next Enqueue for this identity queue it
                // again.
                indexWorkerPrepareDic.TryRemove(result.WorkerIdentity, out var removeResult);
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Marks a pending worker cancelled and returns true. A dequeued or unknown identity
        /// returns false and is left alone. A cancelled worker stays in the queue.
        /// </summary>
        public bool Remove(IndexWorkerIdentity workerIdentity)
        {
            if (indexWorkerPrepareDic.TryGetValue(workerIdentity, out var result))
            {
                result.IsCancel = true;
                return true;
            }
            return false;
        }

    }

}
