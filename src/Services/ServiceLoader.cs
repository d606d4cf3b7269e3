/*
 * Waits in turn for the system template, K-line template, board map and layout services to finish
 * loading, logging before and after; if any load task faults, awaiting it rethrows and the end
 * message is not logged.
 */
using System;
using System.Threading.Tasks;

namespace DalnoTia.Modules.Quote.Services
{
    public static class ServiceLoader
    {
        public static async Task LoadLayoutServices()
        {
            TBUtils.Log.Logger.Info("开始加载行情报价模板服务");

            await SystemTemplateService.Instance.LoadTask;
            await KChartTemplateService.Instance.LoadTask;
            await SystemBoardMapService.Instance.LoadTask;
            await Layouts.LayoutService.Instance.LoadTask;

            TBUtils.Log.Logger.Info("行情报价模板服务加载结束"); 
        }
    }
}
