/*
 * Imports custom quote boards from XML export strings into the global custom quote list. For each
 * exported board it merges the board into its group, saves its template if that Id is not known
 * yet, links the board to that template, and then rewrites the board's layout columns and index
 * groups before saving the layout. HandleQuoteItem runs first because it can change the board ID
 * that the quote type, template link and layout are built from. Boards whose layout cannot be read
 * are reported in msgList and skipped, and importing continues with the next board.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BriviVik.Modules.Interfaces;
using BriviVik.Modules.Model;

using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// Exported through MEF, and one shared instance serves all importers.
    /// </summary>
    [Export(typeof(IQuoteBoardImportService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class QuoteBoardImportService : IQuoteBoardImportService
    {
        public void Import(QuoteBoardImportOption quoteBoardImportOption, out List<string> msgList)
        {
            msgList = new List<string>();
            // This list is the Add set of the change data below, so filling it and then calling
            // Save adds those templates.
            var addTemplateList = new List<SystemTemplateItem>();

            //导出数据行情报价如果模板缺失 TA就用系统来
            var systemTemplateChangeData = new ChangeData<SystemTemplateItem>()
            {
                Add = addTemplateList,
                Existing = new List<SystemTemplateItem>(),
                Remove = new List<SystemTemplateItem>()
            };

            var templateMgrProvider = SystemTemplateService.Instance.CreateTemplateManageProvider();

            foreach (var boardContent in quoteBoardImportOption.BoardContentList)
            {
                // Each string in BoardContentList is one serialized QuoteBoardExportModel that may
                // hold several boards.
                var model = BriviVik.Common.Serializer.XmlDeserializer<QuoteBoardExportModel>(boardContent);
                foreach (var custquote in model.CustQuoteBoardExportList)
                {
                    HandleQuoteItem(custquote.CustBoard, quoteBoardImportOption.OverrideOnGoods);
                    // Built after HandleQuoteItem so it carries the final board ID, whether a
                    // fresh GUID or the ID of the board it merged into.
                    var quoteType = CreateQuotesType(custquote.CustBoard);
                    SystemTemplateItem systemTemplate;
                     if(custquote.Template != null && !SystemTemplateService.Instance.TryGetTemplate(custquote.Template.Id, out systemTemplate))
                     {
                         addTemplateList.Add(custquote.Template);
                     }
                    // The list holds at most this board's template; it is cleared after saving so
                    // the next Save does not add it again.
                    if(addTemplateList.Count > 0)
                    {
                        templateMgrProvider.Save(systemTemplateChangeData);
                        addTemplateList.Clear();
                    }
                    if(custquote.Template != null && !SystemBoardMapService.Instance.GetAllMapRelations().Any(x => x.Board.Equals(quoteType) && x.SystemTemplateId == custquote.Template.Id))
                    {
                        // The board is linked to the template by Id whether the template was newly
                        // added or already present; a board linked to it already is left as it is
                        // (UpdateRelation would toggle the link off).
                        SystemBoardMapService.Instance.UpdateRelation(quoteType, custquote.Template.Id);
                    }


                    var layoutModel = LayoutService.Instance.Get(quoteType);

                    if (layoutModel == null)
                    {
                        msgList.Add($"读取自定义行情板块:{quoteType.FullTitle}({quoteType.CustomQuotesID}) 布局出错! 跳过相应布局恢复");
                        continue;
                    }

                    // The layout's columns are replaced outright by the imported ones.
                    layoutModel.TemplateLayout.Columns.Clear();
                    layoutModel.TemplateLayout.Columns.AddRange(custquote.Columns);
                    if (custquote.IndexGroups.Count > 0)
                    {
                        foreach (QuotesIndexSettingGroup indexSettingGroup in custquote.IndexGroups)
                        {
                            // Index groups are matched by Id: a match only has its IndexSetting
                            // replaced and keeps its other properties, while an unmatched group is
                            // appended.
                            var quotesIndexSetting = layoutModel.IndexGroups.FindIndex(c => c.Id == indexSettingGroup.Id);
                            if(quotesIndexSetting != -1)
                            {
                                layoutModel.IndexGroups[quotesIndexSetting].IndexSetting = indexSettingGroup.IndexSetting;
                            }
                            else
                            {
                                layoutModel.IndexGroups.Add(indexSettingGroup);
                            }
                        }
                    }
                    // Saved for every board that has a layout, even when it has no index groups.
                    LayoutService.Instance.Save(quoteType, layoutModel);
                }
            }
        }

        /// <summary>
        /// Merges a single board into the global list the same way Import does, with no template,
        /// link or layout work.
        /// </summary>
        public void ImportQuoteItem(CustomQuoteItem custBoard,bool overrideOnGoods)
        {
            HandleQuoteItem(custBoard, overrideOnGoods);
        }

        /// <summary>
        /// Builds a three-level custom type: the root titled "自定义", then the group, then the board
        /// carrying its ID as CustomQuotesID.
        /// </summary>
        QuotesType CreateQuotesType(CustomQuoteItem customQuoteItem)
        {
            return new QuotesType()
            {
                CustomGroup = customQuoteItem.GroupName,
                Type = EQuotesType.Custom,
                CustomQuotesID = customQuoteItem.ID,
                Title = customQuoteItem.Title,
                ParentID = new QuotesType()
                {
                    Type = EQuotesType.Custom,
                    Title = customQuoteItem.GroupName,
                    CustomGroup = customQuoteItem.GroupName,
                    ParentID = new QuotesType()
                    {
                        Type = EQuotesType.Custom,
                        Title = "自定义"
                    }
                }
            };
        }


        void HandleQuoteItem(CustomQuoteItem custBoard,bool overrideOnGoods)
        {
            // A board whose ID is already used anywhere gets a fresh GUID so IDs stay unique; a
            // board merged into an existing one takes that board's ID below.
            if(BriviVik.Common.SysGlobals.CustomQuoteList.TryGetQuoteItem(custBoard.ID,out var foundItem))
            {
                custBoard.ID = Guid.NewGuid().ToString();
            }
            // Groups are found by name. Inside a group, a board matches on Title and GroupName
            // through string.Compare, which is case-sensitive.
            if(BriviVik.Common.SysGlobals.CustomQuoteList.TryGet(custBoard.GroupName, out var foundCustomquoteGroup))
            {
                    int boradIndex = foundCustomquoteGroup.CustomQuoteItems
                        .FindIndex(c => string.Compare(c.Title, custBoard.Title) == 0 && string.Compare(c.GroupName,custBoard.GroupName) == 0);


                    // With no matching board, the imported board is appended and keeps its ID,
                    // which may be the fresh GUID.
                    if(boradIndex == -1)
                    {
                        foundCustomquoteGroup.CustomQuoteItems.Add(custBoard);
                        return;
                    }
                    var quoteItem = foundCustomquoteGroup.CustomQuoteItems[boradIndex];
                    // The merged board takes the existing ID, so the template link and layout go
                    // to the board that is already there.
                    custBoard.ID = quoteItem.ID;
                    // When overriding, the existing codes are replaced. Otherwise only codes with
                    // new ids are added: existing {A,B} plus imported {B,C} gives {A,B,C}.
                    if(overrideOnGoods)
                    {
                        quoteItem.CodeList.Clear();
                        quoteItem.CodeList.AddRange(custBoard.CodeList);
                    }
                    else
                    {
                        var dict = quoteItem.CodeList.ToDictionary(c => c.id);
                        foreach (var code in custBoard.CodeList)
                        {
                            if(!dict.ContainsKey(code.id))
                            {
                                quoteItem.CodeList.Add(code);
                            }
                        }
                    }
            }
            else
            {
                // With no group of that name, a new group is created that holds just this board.
                var group = new CustomQuoteGroup(custBoard.GroupName);
                group.CustomQuoteItems.Add(custBoard);
                BriviVik.Common.SysGlobals.CustomQuoteList.Add(group);
            }
        }
        
        /// <summary>
        /// Maps each group name to a dictionary from board ID to board. Groups sharing a name share
        /// one inner dictionary, and a later board with the same ID overwrites the earlier one.
        /// </summary>
        private Dictionary<string, Dictionary<string,CustomQuoteItem>> ReadCustomQuoteItemDic()
        {
            var result = new Dictionary<string, Dictionary<string, CustomQuoteItem>>(BriviVik.Common.SysGlobals.CustomQuoteList.Count);

            foreach (var customQuoteGroup in BriviVik.Common.SysGlobals.CustomQuoteList)
            {
                Dictionary< string, CustomQuoteItem> dict = null;
                if (result.ContainsKey(customQuoteGroup.Name))
                {
                   dict = result[customQuoteGroup.Name];
                }
                else
                {
                     dict = new Dictionary<string, CustomQuoteItem>();
                     result.Add(customQuoteGroup.Name, dict);
                }

                foreach (var customQuoteItem in customQuoteGroup.CustomQuoteItems)
                {
                    dict[customQuoteItem.ID] = customQuoteItem;
                }
            }

            return result;
        }
    }
}
