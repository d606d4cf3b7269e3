/*
 * Wraps template data in view items that each record one pending operation, and keeps those items
 * in bindable lists for an editing screen. A view item's Op only moves to a higher-priority
 * TemplateOp. For that reason an added or copied item stays Add or GotOneCopy when renamed, and
 * any item becomes Remove when it is removed. ViewItemsBase loads existing items with no pending
 * operation, names new and copied items through a sub-scope of its name resolver, and marks
 * removed items before dropping them. GetItemsHaveChanges validates the changed items, runs each
 * item's save step and returns the data grouped as added, existing and removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BriviVik.Base;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using BriviVik.Extensions;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.ViewModel.Templates {
    /// <summary>
    /// Loaded templates are wrapped through the data constructor; new and copied ones come from the
    /// two overrides below.
    /// </summary>
    public class KChartViewItems : ViewItemsBase<KChartTemplateViewItem, KChartTemplateItem> {
        public KChartViewItems(IEnumerable<DalnoTia.Modules.Quote.Model.KChartTemplateItem> items, KChartTemplateNameResolver nameResolver)
            : base(items, nameResolver, x => CreateViewItemFromExistingData(x)) { }

        private static KChartTemplateViewItem CreateViewItemFromExistingData(DalnoTia.Modules.Quote.Model.KChartTemplateItem data) => new KChartTemplateViewItem(data);

        protected override KChartTemplateViewItem CreateViewItemWhenNew(string name) => new KChartTemplateViewItem(name);

        protected override KChartTemplateViewItem CreateViewItemWhenCopy(KChartTemplateViewItem viewItem, string name) => new KChartTemplateViewItem(viewItem, name);
        #region public KChartTemplateViewItem FindItemsBoundToIndexTemplate(Guid indexTemplateId)
        public KChartTemplateViewItem[] FindItemsBoundToIndexTemplate(Guid indexTemplateId) => null;
        #endregion
    }

    /// <summary>
    /// Follows the same pattern as KChartViewItems for system templates, whose view items also
    /// carry the applied columns that are checked at save.
    /// </summary>
    public class SystemViewItems : ViewItemsBase<SystemTemplateViewItem, SystemTemplateItem> {

        public SystemViewItems(IEnumerable<DalnoTia.Modules.Quote.Model.SystemTemplateItem> items, SystemTemplateNameResolver nameResolver)
            : base(items, nameResolver, x => CreateViewItemFromExistingData(x)) { }

        private static SystemTemplateViewItem CreateViewItemFromExistingData(DalnoTia.Modules.Quote.Model.SystemTemplateItem data) => new SystemTemplateViewItem(data);

        protected override SystemTemplateViewItem CreateViewItemWhenNew(string name) => new SystemTemplateViewItem(name);

        protected override SystemTemplateViewItem CreateViewItemWhenCopy(SystemTemplateViewItem viewItem, string name) => new SystemTemplateViewItem(viewItem, name);
        #region public SystemTemplateViewItem FindItemsBoundToIndexTemplate(Guid indexTemplateId)
        public SystemTemplateViewItem[] FindItemsBoundToIndexTemplate(Guid indexTemplateId) => null;
        #endregion
    }

    /// <summary>
    /// Operations are compared by reference, so only these five instances count. Priority decides
    /// which one wins in TemplateViewItemBase.Op: EditDetail and EditName share 1000 and never
    /// replace each other, Add and GotOneCopy share 2000, and Remove at 10000 replaces any of them.
    /// </summary>
    public class TemplateOp {
        public static readonly TemplateOp EditDetail = new TemplateOp(1000);
        public static readonly TemplateOp EditName = new TemplateOp(1000);
        public static readonly TemplateOp Add = new TemplateOp(2000);
        public static readonly TemplateOp GotOneCopy = new TemplateOp(2000);
        public static readonly TemplateOp Remove = new TemplateOp(10000);

        public int Priority { get; }

        private TemplateOp(int priority) { Priority = priority; }
    }

    public abstract class TemplateViewItemBase<T> : BindableBase2 where T : TemplateBase, new() {
        public T Data { get; }

        public TemplateOwner Owner => Data.Owner;

        /// <summary>
        /// System-owned templates never join a save, whatever their changes.
        /// </summary>
        public bool CanOperate => Owner != TemplateOwner.System;

        private string cacheName;
        private TemplateOp op;
        /// <summary>
        /// A null op means no pending change; name also becomes the first CacheName and must not be
        /// blank.
        /// </summary>
        protected TemplateViewItemBase(TemplateOp op, T data, string name) {
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentException("name must not be empty", nameof(name));
            }

            this.op = op;
            Data = data ?? throw new ArgumentNullException(nameof(data));
            cacheName = name;
        }

        /// <summary>
        /// 新建模板：数据只带名称，记为 Add
        /// </summary>
        protected TemplateViewItemBase(string name) : this(TemplateOp.Add, new T { Name = name }, name) { }

        /// <summary>
        /// ！！！有种特色，这个构造器还要用于创建Nul
        /// </summary>
        /// <param name="data"></param>
        public TemplateViewItemBase(T data) : this(null, data, data.Name) { }

        public Guid Id => Data.Id;

        public string CacheName {
            get => cacheName;

            // The callback records EditName. Example: a loaded item with no op becomes EditName,
            // while an item marked Add (2000) stays Add because 1000 is not higher.
            set => SetProperty(ref cacheName, value, () => Op = TemplateOp.EditName, nameof(CacheName));
        }

        /// <summary>
        /// Changes the name without touching Op, so the item does not count as changed.
        /// </summary>
        public void ResetCacheName(string name) {
            cacheName = name;
            RaisePropertyChanged(nameof(CacheName));
        }

        public string GetDefaultCacheName() => Data.Name;

        /// <summary>
        /// Gives the name used by the duplicate check in GetItemsHaveChanges: the stored name for
        /// system templates and the edited name for all others.
        /// </summary>
        public string GetOrginalName() => Owner == TemplateOwner.System ? Data.Name : CacheName;

        public bool HasChange => op != null;

        public TemplateOp Op {
            get => op;
            // Example: with op EditName (1000), Remove (10000) or Add (2000) replaces it, while
            // EditDetail (1000) is ignored because an equal priority does not win. A null op
            // accepts any value.
            set {
                if (op != null) {
                    if (value.Priority <= op.Priority) {
                        return;
                    }
                }

                op = value;
            }
        }

        /// <summary>
        /// Only operable items with a recorded operation reach the checks and the save step in
        /// GetItemsHaveChanges.
        /// </summary>
        public bool NeedJoinSave => CanOperate && HasChange;

        /// <summary>
        /// SaveChangeCore runs only when NeedJoinSave is true; its result decides whether the
        /// item's data is grouped into the change set.
        /// </summary>
        public bool PrepareToSave() => NeedJoinSave && SaveChangeCore();

        protected abstract bool SaveChangeCore();
    }

    public class IndexTemplateViewItem : TemplateViewItemBase<IndexTemplateItem> {
        public IndexTemplateViewItem(IndexTemplateItem data) : base(data) { }

        public IndexTemplateViewItem(string name) : base(name) { }

        /// <summary>
        /// A copy starts as GotOneCopy, with new data built from the source's data and the given
        /// name.
        /// </summary>
        public IndexTemplateViewItem(IndexTemplateViewItem source, string name, IndexGroupNameResolver groupNameResolver)
            : base(TemplateOp.GotOneCopy, new IndexTemplateItem(source.Data, name, groupNameResolver), name) { }

        protected override bool SaveChangeCore() {
            //NOTE:  XX名称尽量在保存前做检查.
            Data.EditName(CacheName);//数据集和缓存名称在这里做同步,所以界面和服务是不想工事一起来做保存，只能分开时间点.
            Data.Edition++;//保存需要做旧数据维护, 要先名称应用, 再处理Edition.
            return true;
        }

        /// <summary>
        /// Shared placeholder built from IndexTemplateItem.Null through the data constructor, so it
        /// carries no operation; that data's Name must not be blank or the base constructor throws.
        /// </summary>
        public static readonly IndexTemplateViewItem Null = new IndexTemplateViewItem(IndexTemplateItem.Null);
    }

    public abstract class ViewItemsBase<TViewItem, TItem> : BindingList<TViewItem>
        where TViewItem : TemplateViewItemBase<TItem>
        where TItem : TemplateBase, new() {
        /// <summary>
        /// The sequence given to the constructor, kept as-is so that it can be compared with the
        /// current data at save time to find removed templates.
        /// </summary>
        private readonly IEnumerable<TItem> oldCaches;
        private readonly NameResolverBase nameResolver;
        /// <summary>
        /// A separate scope used only to name new and copied items; the names are registered in the
        /// main resolver only when saved.
        /// </summary>
        private readonly NameResolverBase nameResolver4NewOrCopy;

        public ViewItemsBase(IEnumerable<TItem> items, NameResolverBase nameResolver, Func<TItem, TViewItem> existingCreator) {
            // Not an iterator: it runs at once in the constructor and adds one view item per item
            // in the order OrderByTemplateOwner gives. It returns the original items, or an empty
            // sequence when IsNullOrEmpty is true.
            IEnumerable<TItem> ValidItems() {
                if (items.IsNullOrEmpty()) {
                    return Enumerable.Empty<TItem>();
                }

                items.OrderByTemplateOwner().ForEach(x => Add(existingCreator(x)));
                return items;
            }

            this.nameResolver = nameResolver ?? throw new ArgumentNullException(nameof(nameResolver));
            this.nameResolver4NewOrCopy = this.nameResolver.CreateSubScope4NewOrCopy();
            this.oldCaches = ValidItems();
        }

        public TViewItem AddItem() {
            string name = nameResolver4NewOrCopy.New();

            TViewItem viewItem = CreateViewItemWhenNew(name);

            Add(viewItem);

            return viewItem;
        }

        public TViewItem CopyItem(TViewItem item) {
            if (item == null) {
                throw new ArgumentNullException(nameof(item));
            }

            string origen = item.CacheName;

            // The copy's name is derived from the source's current, possibly unsaved, name.
            string name = nameResolver4NewOrCopy.Base(origen);

            TViewItem viewItem = CreateViewItemWhenCopy(item, name);

            Add(viewItem);

            return viewItem;
        }

        protected abstract TViewItem CreateViewItemWhenNew(string name);

        protected abstract TViewItem CreateViewItemWhenCopy(TViewItem viewItem, string name);

        /// <summary>
        /// 返回-1，表示未找到
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int RemoveItem(TViewItem item) {
            if (item == null) {
                throw new ArgumentNullException(nameof(item));
            }

            int index = IndexOf(item);

            if (index < 0) {
                return -1;
            }

            // Removed items leave Items, so GetItemsHaveChanges never sees them; they are found as
            // removed by comparing oldCaches with the remaining data at its end.
            item.Op = TemplateOp.Remove;

            RemoveAt(index);

            return index;
        }

        public ChangeData<TItem> GetItemsHaveChanges() {
            // Taken once at the start, so the checks and the grouping below work on the same
            // items.
            TViewItem[] joinSaveItems = Items.Where(x => x.NeedJoinSave).ToArray();

            void EnsureCanSave() {
                foreach (var item in joinSaveItems) {
                    string name = item.CacheName;
                    if (!NameValidator.IsValid(name)) {
                        throw new ApplicationException("模板名称不能为空，且必须是字母、数字或中文的组合");
                    }
                    // Another item whose original name equals this one blocks the save. Example:
                    // with two new items both named A, the check on the first finds the second, so
                    // the method throws before any data is changed.
                    if (Items.FindIndex(cq => cq != item && cq.GetOrginalName().Equals(name)) >= 0) {
                        throw new ApplicationException($"模板名称 `{name}` 已存在，不可重复");
                    }

                    if (item is SystemTemplateViewItem systemItem) {
                        //模板没有应用列了魔女落
                        if (systemItem.AppliedColumns.Count == 0)
                            throw new ApplicationException($"模板:`{name}`，请选择应用列.");
                    }
                }
            }

            EnsureCanSave();

            var add = new List<TItem>();
            var existing = new List<TItem>();

            foreach (var item in joinSaveItems) {
                // Registers every saved name with the main resolver, even for items whose
                // PrepareToSave returns false.
                nameResolver.Cache(item.CacheName);

                if (item.PrepareToSave()) {
                    var data = item.Data;
                    var op = item.Op;//只是为了代码简洁，包裹了一个短变量.

                    // Items whose PrepareToSave returns false are skipped; the rest go to existing
                    // for edits or to add for new and copied items, and a Remove op adds nothing
                    // here.
                    if (op != null) {
                        if (op == TemplateOp.EditDetail || op == TemplateOp.EditName) {
                            existing.Add(data);
                            continue;
                        } else if (op == TemplateOp.Add || op == TemplateOp.GotOneCopy) {
                            add.Add(data);
                            continue;
                        } else if (op == TemplateOp.Remove) {
                            continue;
                        }
                    }

                    // Reached by any op other than the five static instances.
                    throw new NotSupportedException("未识别的类型：" + typeof(TemplateOp).FullName);
                }
            }

            // GetSets compares the original items with the current data by Id; its first output
            // becomes Remove and the other two are discarded.
            oldCaches.GetSets(Items.Select(x => x.Data).ToArray(), EqualityComparerExtensions.Create<TItem, Guid>(x => x.Id), out var remove, out var _, out var _);

            var changeData = new ChangeData<TItem> { Add = add, Existing = existing, Remove = remove };

            return changeData;
        }
    }
}
