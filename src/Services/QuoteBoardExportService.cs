/*
 * Exports the chosen custom quote boards into one signed file. Each board carries its column
 * layout and index groups, and optionally its quote template and the strategies those refer to.
 * Export looks up each checked board in the global custom quote list and in LayoutService, and
 * serialises the collected boards to XML as extra info. It gathers the referenced strategies into
 * a key-deduplicated dictionary, turns them into strategy keys through CKChartCopyHelper, and
 * hands everything to TacticService to write the file. CreateSignedFile returns an error text or
 * nothing; on error Export logs the text and deletes the file. QuoteBoardExportModel and
 * CustQuoteBoardExportData give the XML shape of the extra info.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.Composition;

using TBUtils;
using TBUtils.Common;
using Microsoft.Practices.ServiceLocation;

using BriviVik.Common;
using BriviVik.Common.Quote;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;

using BriviVik.Modules.Model;
using BriviVik.Modules.KChart.Services;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Interfaces;

using TBPlus.Services.Tactic;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Interfaces.Tactic;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// Exported through MEF as a single shared instance within its container.
    /// </summary>
    [Export(typeof(IQuoteBoardExportService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class QuoteBoardExportService : IQuoteBoardExportService
    {
        public void Export(QuoteBoardExportOption quoteBoardExportSetting)
        {
            // Rebuilt on every export, so it reflects the custom quote list as it is now.
            Dictionary<string, CustomQuoteItem> dicCustomQuoteItem = ReadCustomQuoteItemDic();

            QuoteBoardExportModel exportData = new QuoteBoardExportModel() { CustQuoteBoardExportList = new List<CustQuoteBoardExportData>() };

            foreach (QuotesType quoteType in quoteBoardExportSetting.CheckedQuotesTypeList)
            {
                // A checked type is skipped when it has no custom board id, when that id is not in
                // the current list, or when LayoutService has no template for it; skipped types
                // leave nothing in the file.
                if (quoteType.CustomQuotesID != null && dicCustomQuoteItem.ContainsKey(quoteType.CustomQuotesID))
                {
                    GridSetting gridSetting = LayoutService.Instance.Get(quoteType);
                    SystemTemplateItem sysTemplate = LayoutService.Instance.GetTemplate(quoteType);
                    if (sysTemplate != null)
                    {
                        CustQuoteBoardExportData sigleData = new CustQuoteBoardExportData() { CustBoard = dicCustomQuoteItem[quoteType.CustomQuotesID], Template = sysTemplate };
                        // Columns and index groups come from the layout's grid setting, not from
                        // the template.
                        sigleData.Columns.AddRange(gridSetting.TemplateLayout.Columns);
                        sigleData.IndexGroups.AddRange(gridSetting.IndexGroups);

                        exportData.CustQuoteBoardExportList.Add(sigleData);
                    }
                }
            }

            // Keyed with CNativeStrategyKeyComparer, so a strategy met in several boards or groups
            // is collected once.
            Dictionary<tbnative.CNativeStrategyKey, CTacticSetting> dicTacticSetting = new Dictionary<tbnative.CNativeStrategyKey, CTacticSetting>(new CNativeStrategyKeyComparer());

            //是否导出模板指标
            if (!quoteBoardExportSetting.EnableExportTemplate)
            {
                // Template is null after this loop, which is why template strategies are read only
                // in the else branch.
                foreach (var item in exportData.CustQuoteBoardExportList)
                {
                    item.Template = null;
                }
            }
            else
            {
                if (quoteBoardExportSetting.EnableExportTactics)
                {
                    foreach (CustQuoteBoardExportData item in exportData.CustQuoteBoardExportList)
                    {
                        // Template strategies are collected only when both templates and tactics
                        // are exported.
                        ReadTacticsListOnIndexGroup(item.Template.Groups, ref dicTacticSetting);
                    }
                }
            }

            //是否导出已订阅
            if (quoteBoardExportSetting.EnableExportTactics)
            {
                foreach (CustQuoteBoardExportData item in exportData.CustQuoteBoardExportList)
                {
                    // Strategies from the board's own index groups are collected whenever tactics
                    // are exported, with or without the template.
                    ReadTacticsListOnIndexGroup(item.IndexGroups, ref dicTacticSetting);
                }
            }

            // Serialised after the Template choice above, so a board exported without its template
            // carries none in the XML.
            string extInfo = Serializer.XmlSerializer(exportData);

            List<CTacticSetting> listCTactic = dicTacticSetting.Values.ToList();
            // These three collections go in empty and are not read again in this method.
            StrategyKeyCollection listAll = new StrategyKeyCollection();
            StrategyKeyCollection listRealTime = new StrategyKeyCollection();
            StrategyKeyCollection listEODtime = new StrategyKeyCollection();
            List<tbnative.CNativeStrategyKey> listFormularID = CKChartCopyHelper.Instance.ReadUserTacticIDList(listCTactic, false, listAll, listRealTime, listEODtime);

            // A failure is logged and leaves no file, so a caller that looks for the file sees it.
            string operateResult = CreateSignedFile(quoteBoardExportSetting, listFormularID, extInfo, QuoteBoardExportOption.QSTID);
            if (!string.IsNullOrEmpty(operateResult))
            {
                TBUtils.Log.Logger.Error(operateResult);
                FileHelper.DeleteFile(quoteBoardExportSetting.FileName);
            }
        }

        private Dictionary<string, CustomQuoteItem> ReadCustomQuoteItemDic()
        {
            // Capacity assumes eight items per group, so 3 groups start with room for 24 entries;
            // a duplicate item ID overwrites the earlier one, so the last group holding it wins.
            Dictionary<string, CustomQuoteItem> dicCustomQuoteItem = new Dictionary<string, CustomQuoteItem>(SysGlobals.CustomQuoteList.Count * 8);

            foreach (var group in SysGlobals.CustomQuoteList)
            {
                foreach (var item in group.CustomQuoteItems)
                {
                    dicCustomQuoteItem[item.ID] = item;
                }
            }

            return dicCustomQuoteItem;
        }

        private void ReadTacticsListOnIndexGroup(List<QuotesIndexSettingGroup> indexSettingGroups, ref Dictionary<tbnative.CNativeStrategyKey, CTacticSetting> tacticSettingDic)
        {
            // Resolved once per call, not once per indicator.
            ITacticManagerService barTypeVMService = ServiceLocator.Current.GetInstance<ITacticManagerService>();

            foreach (var indexGroup in indexSettingGroups)
            {
                foreach (TacticIndex item in indexGroup.IndexSetting.TacticIndexs)
                {
                    // Indicators whose strategy GetStrategy can't resolve are left out of the
                    // export without any log entry.
                    CFuncModel tactic = barTypeVMService.GetStrategy(item.TacticCode, true, item.TacticAuth);
                    if (tactic != null)
                    {
                        // First occurrence wins; later indicators with the same strategy key add
                        // nothing.
                        if (!tacticSettingDic.ContainsKey(tactic.NativeStrategyKey))
                        {
                            tacticSettingDic.Add(tactic.NativeStrategyKey, new CTacticSetting(tactic, true));
                        }
                    }
                }
            }
        }

        private string CreateSignedFile(QuoteBoardExportOption quoteBoardExportSetting, List<tbnative.CNativeStrategyKey> listFormularID, string extInfo, string remark)
        {
            string fileName = quoteBoardExportSetting.FileName;
            string operateResult = string.Empty;
            try
            {
                // Any earlier file at this path is removed before the native export writes a new
                // one.
                FileHelper.DeleteFile(fileName);
                tbnative.NativeOptionExportType nativeOption = tbnative.NativeOptionExportType.None;

                if (quoteBoardExportSetting.CodeInvisible)
                {
                    // Options combine by bitwise OR; with CodeInvisible unset the value stays
                    // None.
                    nativeOption |= tbnative.NativeOptionExportType.CodeInvisibleSec;
                }

                // The second argument is the file name without its extension; Export treats any
                // non-empty returned text as the error message.
                operateResult = TacticService.Instance.ExportStrategyToSignedFile(fileName, Path.GetFileNameWithoutExtension(fileName), listFormularID, extInfo, nativeOption, remark);
            }
            catch (System.Exception ex)
            {
                // An exception becomes returned error text, so Export logs and cleans up exactly
                // as it does for an error from the native call.
                operateResult = "内核生成行情板块导出文件时，发生异常:" + ex.Message;
                FileHelper.DeleteFile(fileName);
            }
            return operateResult;
        }
    }

    /// <summary>
    /// 行情板块导出模型
    /// </summary>
    public class QuoteBoardExportModel
    {
        /// <summary>
        /// These names shape the extra-info XML: the board list is written as Boards with Board
        /// items, and below, columns as Columns/C and groups as Groups/G.
        /// </summary>
        [XmlArray("Boards"), XmlArrayItem("Board")]
        public List<CustQuoteBoardExportData> CustQuoteBoardExportList { get; set; } = new List<CustQuoteBoardExportData>();
    }

    /// <summary>
    /// 导出数据的一行
    /// </summary>
    public class CustQuoteBoardExportData
    {
        /// <summary>
        /// 自定义行情对象
        /// </summary>
        public CustomQuoteItem CustBoard { get; set; }

        /// <summary>
        /// 报价模板
        /// </summary>
        public SystemTemplateItem Template { get; set; }

        /// <summary>
        /// 指标列
        /// </summary>
        [XmlArray("Columns"), XmlArrayItem("C")]
        public List<TemplateColumnItem> Columns { get; set; } = new List<TemplateColumnItem>();

        /// <summary>
        /// 指标分组
        /// </summary>
        [XmlArray("Groups"), XmlArrayItem("G")]
        public List<QuotesIndexSettingGroup> IndexGroups { get; set; } = new List<QuotesIndexSettingGroup>();
    }
}
