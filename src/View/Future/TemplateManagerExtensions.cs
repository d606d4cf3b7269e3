/*
 * Extension methods that open the template-related dialogs. The three service-backed dialogs first
 * wait for their service's load task, showing a wait form only while loading is still under way.
 * Each one then checks the service's load flag again before building a view model from a provider
 * that service creates. The index dialog returns its view model with IsOK set. The system template
 * dialog sets IsPressOK, and the board map dialog returns whether OK was pressed.
 */
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Services;
using BriviVik.Common;
using DalnoTia.Modules.Quote.ViewModel.Future;
using System.Threading.Tasks;
using System;
using System.Windows.Forms;
using System.Windows.Forms.Controls;
using DalnoTia.Modules.Quote.View.Future;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using DalnoTia.Modules.Quote.View.SubItems;
using BriviVik.Common.Interface;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.View.Future
{
    public static class TemplateManagerExtensions
    {
        /// <summary>
        /// 指标出参管理控件
        /// </summary>
        /// <returns></returns>
        public static IndexGroupViewModel ShowIndexConfigDialog(this IndexSettingProvider indexSettingProvider)
        {
            // IsOK records whether the dialog closed with OK; callers read it from the returned
            // view model.
            var vm = new IndexGroupViewModel(indexSettingProvider);

            var uc = new IndexGroupUC(vm);
            var diaalogResult = uc.CreateAndShowDialog( "指标详细设置");
            vm.IsOK = diaalogResult == DialogResult.OK;
            return vm;
        }

        public static async Task<SystemTemplateMgrViewModel> ShowSystemTemplateMgrView(this Control control, Guid selectId)
        {
            var templateService = SystemTemplateService.Instance;
            // The wait form is shown only while the load is still pending and is closed when the
            // using block ends.
            if(!templateService.LoadTaskCompleted)
            {
                using(WaitFormExtensions.ShowWaitForm(control,true, "报价模板管理器", "正在等待报价模板服务初始化中"))
                {
                    await templateService.LoadTask;
                }
            }

            // If the flag is still false after waiting, the manager is not opened and an exception
            // is thrown instead.
            if(!templateService.LoadTaskCompleted)
            {
                throw new ApplicationException("系统服务初始化失败，无法运行报价模板管理器");
            }

            // The using block disposes the view model before the caller receives it, so callers
            // read only the state it kept, such as IsPressOK.
            using(var viewModel = new SystemTemplateMgrViewModel(templateService.CreateTemplateManageProvider(), SystemTemplateNameResolver.Instance))
            {
                var result = new SystemTemplateMgrView(viewModel, selectId).ShowWrappedOkCancelDialog("报价模板设置(系统模板不可修改)");
                viewModel.IsPressOK = result.Ok;
                return viewModel;
            }
        }

        public static async Task<KChartTemplateMgrViewModel> ShowKChartTemplateMgrView(this Control control,Guid selectId)
        {
            var templateService = KChartTemplateService.Instance;
            if(!templateService.LoadTaskCompleted)
            {
                using(WaitFormExtensions.ShowWaitForm(control,true,"K线模板管理器", "正在等待报价模板服务初始化中"))
                {
                    await templateService.LoadTask;
                }
            }
            
            
            // Same check as for the system template manager; without a completed load the K-line
            // manager is not opened.
            if(!templateService.LoadTaskCompleted)
            {
                throw new ApplicationException("系统服务初始化失败，无法运行K线模板管理器");
            }

            using(var viewModel = new KChartTemplateMgrViewModel(templateService.CreateTemplateManageProvider(), KChartTemplateNameResolver.Instance))
            {
                var view = new KChartTemplateMgrView2(viewModel, selectId);
                var result = view.ShowWrappedOkCancelDialog("K线模板设置(系统模板仅可修改关联)");
                return viewModel;
            }
        }

        enum OpenMode
        {
            Manage,
            ChooseWithManage
        }

        /// <summary>
        /// Unlike the template managers, a board map service that failed to load is logged as fatal
        /// and yields false, not an exception. Otherwise the result is whether the dialog closed
        /// with OK.
        /// </summary>
        public static async Task<bool> ShowSystemBoardMapView(this Control control,QuotesType quotesType)
        {
            var boardMapService = SystemBoardMapService.Instance;
            if(!boardMapService.LoadTaskCompleted)
            {
                using(WaitFormExtensions.ShowWaitForm(control,true,"板块关联管理器", "正在等待板块关联服务初始化中"))
                {
                    await boardMapService.LoadTask;
                }
            }
            
            if(!boardMapService.LoadTaskCompleted)
            {
                TBUtils.Log.Logger.FatalError("板块关联服务初始化失败，无法运行板块关联管理器");
                return false;
            }

            using(var boardMapViewModel = new SystemBoardMapViewModel(boardMapService.CreateTemplateManageProvider(), SystemTemplateService.Instance,KChartTemplateService.Instance, quotesType))
            {
                var view = new SystemBoardMapView(boardMapViewModel);
                var result = view.ShowWrappedOkCancelDialog("板块关联设置");
                return result.Ok;
            }
        }
    }
}
