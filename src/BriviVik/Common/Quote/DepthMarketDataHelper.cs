/*
 * Runs one refresh pass at a time. Each call cancels the previous pass, then walks the list on a
 * thread-pool task and copies the latest NativeQuoteSource tick into each TickEntity.
 * ProgressChanged is raised on that background thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BriviVik.Modules.Entities;
using tbnative;

namespace BriviVik.Common.Quote
{
    /// <summary>
    /// 取一批合约的最新快照（排序、导出前用），在后台逐个更新并报告进度（0～1，完成时为 1）
    /// </summary>
    public class DepthMarketDataHelper : IDisposable
    {
        private CancellationTokenSource cancel = new CancellationTokenSource();

        public Action<double> ProgressChanged { get; set; }

        public void RefreshLastMarketDatas(List<TickDeepLevelModel> items)
        {
            // Cancelling first makes an older pass stop at its next item check instead of running
            // alongside the new one.
            cancel.Cancel();
            cancel = new CancellationTokenSource();
            var token = cancel.Token;
            Task.Run(() =>
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    var entity = items[i].TickEntity;
                    var tick = entity == null ? null : NativeQuoteSource.GetTick(entity.CodeID.id);
                    if (tick != null)
                    {
                        entity.SetTick(tick);
                    }
                    // Intermediate reports stay below 1, and the final 1 comes once. For 4 items
                    // the values are 0.25, 0.5, 0.75, then 1. An empty list reports 1 at once; a
                    // cancelled pass reports nothing more.
                    if (i + 1 < items.Count)
                    {
                        ProgressChanged?.Invoke((i + 1.0) / items.Count);
                    }
                }
                ProgressChanged?.Invoke(1);
            }, token);
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
