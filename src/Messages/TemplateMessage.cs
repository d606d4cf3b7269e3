/*
 * Carries the result of a template save as three sequences: changed, added and removed templates.
 * The generic base fixes the element type, so the message class alone tells a receiver whether
 * index, system or KChart templates were saved. The three subclasses only forward their arguments
 * to the base.
 */
using System.Collections.Generic;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;

namespace DalnoTia.Modules.Quote.Messages
{
    public abstract class TemplateSaveMessageBase<T> where T : TemplateBase
    {
        /// <summary>
        /// Each sequence must be non-null but may be empty, and a null one throws
        /// ArgumentNullException. The sequences are stored as passed rather than copied, so later
        /// changes to an underlying list show through the message.
        /// </summary>
        public TemplateSaveMessageBase(IEnumerable<T> changedTmpls, IEnumerable<T> addedTmpls, IEnumerable<T> removedTmpls)
        {
            ChangedTmpls = changedTmpls ?? throw new System.ArgumentNullException(nameof(changedTmpls));
            AddedTmpls = addedTmpls ?? throw new System.ArgumentNullException(nameof(addedTmpls));
            RemovedTmpls = removedTmpls ?? throw new System.ArgumentNullException(nameof(removedTmpls));
        }

        /// <summary>
        /// 已保存的 增删改模板 列表
        /// </summary>
        public IEnumerable<T> ChangedTmpls { get; }

        public IEnumerable<T> AddedTmpls { get; }

        public IEnumerable<T> RemovedTmpls { get; }
    }

    public class IndexTemplateSaveMessage : TemplateSaveMessageBase<IndexTemplateItem>
    {
        public IndexTemplateSaveMessage(IEnumerable<IndexTemplateItem> changedTmpls, IEnumerable<IndexTemplateItem> addedTmpls, IEnumerable<IndexTemplateItem> removedTmpls) : base(changedTmpls, addedTmpls, removedTmpls)
        {
        }
    }

    public class SystemTemplateSaveMessage : TemplateSaveMessageBase<SystemTemplateItem>
    {
        public SystemTemplateSaveMessage(IEnumerable<SystemTemplateItem> changedTmpls, IEnumerable<SystemTemplateItem> addedTmpls, IEnumerable<SystemTemplateItem> removedTmpls) : base(changedTmpls, addedTmpls, removedTmpls)
        {
        }
    }

    public class KChartTemplateSaveMessage : TemplateSaveMessageBase<KChartTemplateItem>
    {
        public KChartTemplateSaveMessage(IEnumerable<KChartTemplateItem> changedTmpls, IEnumerable<KChartTemplateItem> addedTmpls, IEnumerable<KChartTemplateItem> removedTmpls) : base(changedTmpls, addedTmpls, removedTmpls)
        {
        }
    }
}
