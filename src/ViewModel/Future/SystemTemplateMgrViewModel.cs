/*
 * Edits quote templates on top of the provider's backup through SystemViewItems. System templates
 * are refused by EnsureCanOperate, both when removing and, for callers, before column or
 * index-group edits. Save writes to the provider only when GetItemsHaveChanges reports an
 * addition, change or removal.
 */
using System;
using System.Linq;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.Templates;

namespace DalnoTia.Modules.Quote.ViewModel.Future
{
    /// <summary>
    /// 报价模板管理：新建、复制、改名、删除模板（系统模板只读），编辑模板的应用列与指标组
    /// </summary>
    public class SystemTemplateMgrViewModel : IDisposable
    {
        private readonly SystemTemplateService.TemplateManageProvider provider;

        public SystemTemplateMgrViewModel(SystemTemplateService.TemplateManageProvider provider, SystemTemplateNameResolver nameResolver)
        {
            // The provider is required because Items and Save both depend on it.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            Items = new SystemViewItems(provider.TemplatesBackup, nameResolver);
        }

        public SystemViewItems Items { get; }

        /// <summary>
        /// 对话框是否以“确定”关闭
        /// </summary>
        public bool IsPressOK { get; set; }

        public SystemTemplateViewItem AddItem() => Items.AddItem();

        public SystemTemplateViewItem CopyItem(SystemTemplateViewItem item) => Items.CopyItem(item);

        /// <summary>
        /// 系统模板不可删除。返回原位置
        /// </summary>
        public int RemoveItem(SystemTemplateViewItem item)
        {
            // Throws before removal, so the list stays unchanged for a system template.
            EnsureCanOperate(item);
            return Items.RemoveItem(item);
        }

        /// <summary>
        /// 系统模板的列与指标组不可修改
        /// </summary>
        public void EnsureCanOperate(SystemTemplateViewItem item)
        {
            if (!item.CanOperate)
            {
                throw new ApplicationException($"系统模板`{item.CacheName}`不可修改");
            }
        }

        /// <summary>
        /// 校验（不通过时抛出 ApplicationException，什么也不保存）后保存有改动的模板
        /// </summary>
        public void Save()
        {
            // Changes are collected before anything is written, so if collecting them throws,
            // nothing is saved.
            var changeData = Items.GetItemsHaveChanges();
            // When there are no additions, changes or removals, nothing is written to the
            // provider.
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
