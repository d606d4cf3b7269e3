/*
 * Edits K-chart templates and their relations as unsaved copies. Items wraps the provider's
 * template backup, and Relations copies the relation maps cached by KChartRelationService. The
 * constructor blocks until the relation service has finished loading. Removing a template also
 * drops its relations, and AddRelations replaces any relation covering the same scope. Save writes
 * the relations and then the changed templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.Templates;

namespace DalnoTia.Modules.Quote.ViewModel.Future
{
    /// <summary>
    /// K线模板管理：新建、复制、改名、删除模板（系统模板只读），以及模板按品种大类、交易所、分类的关联
    /// </summary>
    public class KChartTemplateMgrViewModel : IDisposable
    {
        private readonly KChartTemplateService.TemplateManageProvider provider;
        private readonly KChartRelationService.TemplateManageProvider relationProvider;

        public KChartTemplateMgrViewModel(KChartTemplateService.TemplateManageProvider provider, KChartTemplateNameResolver nameResolver)
        {
            // The provider is required because Items and Save both depend on it.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            Items = new KChartViewItems(provider.TemplatesBackup, nameResolver);

            var relationService = KChartRelationService.Instance;
            if (!relationService.LoadTaskCompleted)
            {
                // Blocks the calling thread until the relation load finishes; if the load task
                // faulted, its exception is thrown here wrapped in an AggregateException.
                relationService.LoadTask.Wait();
            }
            relationProvider = relationService.CreateTemplateManageProvider();
            // Edits go to this BindingList of copies; the provider's cache is only written by
            // Save.
            Relations = new BindingList<KChartRelationItem>(relationProvider.CachedMaps.Select(x => new KChartRelationItem(x)).ToList());
        }

        public KChartViewItems Items { get; }

        /// <summary>
        /// 全部关联（未保存的副本）
        /// </summary>
        public BindingList<KChartRelationItem> Relations { get; }

        public KChartTemplateViewItem AddItem() => Items.AddItem();

        public KChartTemplateViewItem CopyItem(KChartTemplateViewItem item) => Items.CopyItem(item);

        /// <summary>
        /// 系统模板不可删除；删除的模板的关联一并去掉。返回原位置
        /// </summary>
        public int RemoveItem(KChartTemplateViewItem item)
        {
            // The check comes first, so a system template's relations and row are left untouched
            // when it throws.
            if (!item.CanOperate)
            {
                throw new ApplicationException($"系统模板`{item.CacheName}`不可删除");
            }
            // ToArray takes a snapshot first because removing from Relations while the Where query
            // is still enumerating it would modify the collection during enumeration.
            GetRelations(item).ToArray().ForEach(x => Relations.Remove(x));
            return Items.RemoveItem(item);
        }

        public IEnumerable<KChartRelationItem> GetRelations(KChartTemplateViewItem item)
        {
            return Relations.Where(x => x.KChartTemplateId == item.Id);
        }

        /// <summary>
        /// 把选中的范围关联到模板；同一范围原有的关联改指此模板
        /// </summary>
        public void AddRelations(KChartTemplateViewItem item, AddKChartRelationViewModel choice)
        {
            foreach (var relation in choice.CreateRelations(item.Id))
            {
                // A relation that CategoryEqualsComparer counts as equal is removed first, so the
                // new relation takes its place at the end of the list instead of being added
                // twice.
                var existing = Relations.FirstOrDefault(x => KChartRelationItem.CategoryEqualsComparer.Equals(x, relation));
                if (existing != null)
                {
                    Relations.Remove(existing);
                }
                Relations.Add(relation);
            }
        }

        public void RemoveRelation(KChartRelationItem relation)
        {
            Relations.Remove(relation);
        }

        /// <summary>
        /// 先校验模板名称（不通过时抛出 ApplicationException，什么也不保存），再保存关联与模板
        /// </summary>
        public void Save()
        {
            // Changes are collected before anything is written, so if collecting them throws,
            // neither relations nor templates are saved.
            var changeData = Items.GetItemsHaveChanges();
            // Relations are written on every save, even when they are unchanged; templates are
            // written only when there is something to add, change or remove.
            relationProvider.Save(Relations.ToArray());
            if (changeData.Add.Any() || changeData.Existing.Any() || changeData.Remove.Any())
            {
                provider.Save(changeData);
            }
        }

        public void Dispose()
        {
        }
    }
}
