/*
 * Runs index calculation for one workspace on the calling thread. It collects the template groups
 * for the quotes type, adds the board's own index setting as one more group, queues all of them on
 * the workspace's worker queue, then drains that queue one worker at a time. Each executor writes
 * into the workspace's shared results dictionary. Cancellation is checked between workers and is
 * also passed to the executor that is currently running.
 */
using System;
using System.Linq;
using System.Threading;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.ViewModel.SubItems;

namespace DalnoTia.Modules.Quote.ViewModel.Future
{
    public partial class FuturesQuotesViewModel
    {
        /// <summary>
        /// 计算板块的全部指标分组（系统模板的与用户的），结果存入工作区的结果字典；取消时停止正在计算的分组并跳过其余的
        /// </summary>
        public static void ExecuteHandler(string workspaceName, QuotesType quotesType, CancellationToken token)
        {
            var workers = IndexCalcService.WorkersOf(workspaceName);
            var results = IndexCalcService.ResultsOf(workspaceName);
            // 板块自己的行情指标（指标添加）也作为一组计算，其结果按“公式.指标”供 FuturesQuotes 的指标列读取
            var own = View.SubItems.QuoteFormulaIndexSettingViewModel.LoadQuotesIndexSetting(workspaceName, quotesType);
            var groups = IndexCalcService.GroupsOf(quotesType).ToList();
            if (own != null)
            {
                // Guid.Empty marks this group as the board's own settings rather than a template's
                // group.
                groups.Add(new QuotesIndexSettingGroup { Id = Guid.Empty, Name = "行情指标", IndexSetting = own });
            }
            foreach (var group in groups)
            {
                workers.Enqueue(IndexWorkerIdentityExtensions.Convert(quotesType, group), group);
            }
            while (!token.IsCancellationRequested && workers.TryDequeue(out var worker))
            {
                // Workers already flagged as cancelled are marked Complete without being run.
                if (worker.IsCancel)
                {
                    worker.Status = EWorkerStatus.Complete;
                    continue;
                }
                var exector = new IndexCalcExector(worker, results);
                // The registration is disposed once Run returns, so a later cancel no longer
                // reaches an executor that has finished.
                using (token.Register(exector.Cancel))
                {
                    exector.Run();
                }
            }
        }
    }
}
