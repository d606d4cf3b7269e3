/*
 * Calling the empty Init creates SystemTemplateService's instance and so starts its load task; the
 * next two lines read properties of two more services' instances and discard the values.
 */
using DevExpress.Mvvm;
using DalnoTia.Modules.Quote.Messages;
using TBUtils;
using DalnoTia.Modules.Quote.Model;
using BriviVik.Modules.Model;
using BriviVik.Common;
using TBControls.Native.Library.FileDefine;
using BriviVik.Services;
using BriviVik.Modules.Model.Templates;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Services
{
    public class SystemTemplateHelper
    {
        public static void Init()
        {
            SystemTemplateService.Instance.Init();
            _ = SystemBoardMapService.Instance.LoadTaskCompleted;
            _ = KChartRelationService.Instance.LoadTaskCompleted;
        }
    }
}
