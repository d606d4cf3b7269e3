/*
 * Starts the module as a standalone application. It composes MEF parts from this assembly and the
 * AppHelper assembly, exposes them through the service locator, loads templates and layouts,
 * registers page factories and opens the quote pages in a main window. The locator is set before
 * any later step can resolve through it, and the factories are registered before any page is
 * opened by module name.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Forms;
using BriviVik.Common;
using DalnoTia.Modules.Quote.Services;
using Microsoft.Practices.ServiceLocation;

namespace DalnoTia.Modules.Quote
{
    /// <summary>
    /// 启动：MEF 容器（本模块与宿主替身）、服务定位器、模板服务、宿主主窗口
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(Program).Assembly), new AssemblyCatalog(typeof(AppHelper).Assembly));
            var container = new CompositionContainer(catalog);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));

            SystemTemplateHelper.Init();
            // Blocks the STA thread until the layouts are loaded; GetResult rethrows a failure
            // directly rather than wrapped in an AggregateException.
            ServiceLoader.LoadLayoutServices().GetAwaiter().GetResult();

            ModuleService.CompositionCalcFactory = codeIds =>
            {
                var calc = new View.Option.CompositionCalc();
                calc.AddData(codeIds);
                return calc;
            };

            // Both the quote page and the plain quotes module create a Quotes view.
            CMainForm.ModuleFactories[ModuleItemConstant.FormQuotePage.ModuleName] = () => new View.Group.Quotes();
            CMainForm.ModuleFactories[ModuleItemConstant.Quotes.ModuleName] = () => new View.Group.Quotes();
            CMainForm.ModuleFactories[ModuleItemConstant.IndexQuotesGroup.ModuleName] = () => new View.Group.IndexQuotesGroup();
            AppHelper.CMainForm = new CMainForm();
            AppHelper.CMainForm.OpenPage(ModuleItemConstant.FormQuotePage);
            AppHelper.CMainForm.OpenPage(ModuleItemConstant.IndexQuotesGroup);
            AppHelper.CMainForm.OpenPage(new View.Group.OptionQuotesGroup(), ModuleItemConstant.OptionQuotesGroup.ModuleTitle);
            AppHelper.CMainForm.OpenPage(new View.Option.OptionQuotes(), ModuleItemConstant.OptionQuotes.ModuleTitle);
            // Uses the first child of the first top-level quote type; First throws if either list
            // is empty.
            var board = QuotesTypeHelper.GetChildQuotesTypes(QuotesTypeHelper.GetAllFirstStepQuoteTypes().First()).First();
            var futuresQuotes = new View.Future.FuturesQuotes(board);
            AppHelper.CMainForm.OpenPage(futuresQuotes, futuresQuotes.ModuleItemInfo.ModuleTitle);
            // 回到第一页（行情页）
            AppHelper.CMainForm.OpenPage(ModuleItemConstant.FormQuotePage);
            Application.Run(AppHelper.CMainForm);
        }
    }
}
