/*
 * Edits an index template's settings through a full copy of its cluster, so changes reach the
 * template only when Save assigns the edited cluster back. SaveAsTempalte instead turns the
 * current groups into a new user-owned system template for the board. It saves that template,
 * empties the index template and points the board's relation at the new template.
 */
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Services.Model.GoodsProperty;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.Services.Layouts;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.Model
{
    public class TemplateIndexSettingProvider : IndexSettingProvider
    {
        private readonly IndexTemplateItem item;

        public TemplateIndexSettingProvider(IndexTemplateItem item) : base(QuotesIndexSettingCluster.CreateFullCopy(item.Setting))
        {
            this.item = item ?? throw new ArgumentNullException(nameof(item));
        }

        public override void Save()
        {
            item.Setting = _data.Cluster;
        }

        public override void SaveAsTempalte(string templateName)
        {
            var boardId = _data.Cluster.QuotesType;
            var afterFilename = _data.Cluster.AfterFileName;

            // Builds the new system template from the board's current template and grid setting,
            // with this provider's groups replacing the grid's index groups and their plots merged
            // in.
            var gridSetting = LayoutService.Instance.Get(boardId);
            var sysTemplate = new SystemTemplateItem(LayoutService.Instance.GetTemplate(boardId), templateName) { Owner = TemplateOwner.Own };
            gridSetting.IndexGroups.Clear();
            gridSetting.IndexGroups.AddRange(_data.Cluster.Groups);
            LayoutService.Instance.MergerIndexPlot(boardId, gridSetting, afterFilename);

            //重点  IndexWorkerID 模式改变
            foreach (var column in gridSetting.TemplateLayout.Columns)
            {
                // Columns that came from the index template are relabelled as board columns for
                // the new system template.
                if (column.Source == ColumnSource.TemplateCustom)
                {
                    column.Source = ColumnSource.BoardCustom;
                }
            }

            sysTemplate.Columns.Clear();
            sysTemplate.Columns.AddRange(gridSetting.TemplateLayout.Columns);
            // The resolver is seeded with the group names the copied template already has. If it
            // has any groups, each incoming group is renamed through New() so names resolve
            // against them; otherwise the groups are added with their names unchanged.
            var groupNameResolver = new IndexGroupNameResolver();
            foreach (var group in sysTemplate.Groups)
            {
                groupNameResolver.Cache(group.Name);
            }
            if (sysTemplate.Groups.Count > 0)
            {
                foreach (var group in _data.Cluster.Groups)
                {
                    group.Name = groupNameResolver.New();
                    QuotesIndexSettingGroup.CreateFullCopy(@group);

                    sysTemplate.Groups.Add(group);
                }
            }
            else
            {
                sysTemplate.Groups.AddRange(_data.Cluster.Groups);
            }

            //保存
            var changedData = new ChangeData<SystemTemplateItem>()
            {
                Add = new List<SystemTemplateItem> { sysTemplate },
                Existing = new List<SystemTemplateItem>(),
                Remove = new List<SystemTemplateItem>()
            };
            SystemTemplateService.Instance.CreateTemplateManageProvider().Save(changedData);

            // 当前指标视图也变成新的模板
            _data.Cluster.Groups.Clear();
            item.Setting = _data.Cluster;

            //关系      指标模板 也是有该关系的，添加即是更新 
            SystemBoardMapService.Instance.UpdateRelation(boardId, sysTemplate.Id);
        }
    }
}
