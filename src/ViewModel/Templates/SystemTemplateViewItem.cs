/*
 * Presents a system quote template for editing as three bindable lists: index-group rows with plot
 * columns, predefined columns, and the columns actually applied to the template. On construction
 * the nested map loads the saved columns and groups, reconciles the applied list against group
 * plot columns and predefined columns by Id, and only then subscribes to Applied changes on both
 * source lists. After that, toggling a source item's Applied flag adds or removes the matching
 * applied column and marks the template as detail-edited. Removing from the applied side clears
 * the source flag with its handler briefly detached, so the change is not echoed back.
 * SaveChangeCore writes the lists back into the template data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using BriviVik.Collections;
using BriviVik.Modules.Model.Quote;
using tbnative;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model.Entities;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    public class SystemTemplateViewItem : TemplateViewItemBase<SystemTemplateItem>
    {
        #region Handler

        /// <summary>
        /// Keeps the applied column list in step with the group and predefined lists, working on
        /// the host's three collections through the properties below.
        /// </summary>
        private class ThressMap
        {
            private SystemTemplateViewItem host;

            private AppliedColumns_ appliedColumns
            {
                get { return this.host.appliedColumns; }
            }

            private PredefinedColumns_ predefinedColumns
            {
                get { return this.host.predefinedColumns; }
            }

            private AppliedGroups_ appliedGroups
            {
                get { return this.host.appliedGroups; }
            }

            /// <summary>
            /// Order matters: applied columns load first so they can be compared with the sources,
            /// and the AppliedChanged handlers are attached last. Any Applied flags set during the
            /// sync therefore raise no collection events, which is why new applied columns are
            /// added with AddData by hand.
            /// </summary>
            public void Initialize(SystemTemplateViewItem host)
            {
                this.host = host;
                IndexTemplateItem indexTempalte = new IndexTemplateItem();
                indexTempalte.Setting.Groups.AddRange(host.Data.Groups);
                // The provider works on a fresh IndexTemplateItem whose group list holds the
                // template's groups, and later AddGroup and RemoveGroup calls go through it.
                this.host.GroupProvider = new TemplateIndexSettingProvider(indexTempalte);
                this.appliedColumns.Initialize(host.Data.Columns);
                {  // 与指标组同步
                    this.appliedGroups.Initialize(this.host.Data.Groups);
                    // Only applied columns with IsIndex set take part in this comparison;
                    // predefined ones are handled in the next block.
                    AppliedColumn[] indies = this.appliedColumns.GetIndies();
                    IEnumerable<IHasColumn>[] sets = new IEnumerable<IHasColumn>[3];
                    // Plot columns from group rows and applied index columns are compared by Id
                    // only, so two different objects with the same Id count as one match.
                    EnumerableEx.GetSets<IHasColumn>(this.appliedGroups.Where(c => c.PlotColumn != null).Select(c => c.PlotColumn), indies,
                        EqualityComparerExtensions.Create<IHasColumn, string>(x => x.Id), out sets[0], out sets[1], out sets[2]);
                    // 删除应用列中已经废弃的指标组
                    sets[1].ForEach(x => this.appliedColumns.RemoveWhenInitialize(x));
                    // A template that held deprecated columns comes out of loading already marked
                    // as detail-edited.
                    if (sets[1].IsNotEmpty())
                    {
                        this.host.MarkDetailChanged(DetailChangeType.DeprecateApplied);
                    }

                    // 将指标组中有但是指标列表中没有的列反应到列表中
                    sets[0].ForEach(x => this.appliedGroups.publicUnapply(x));
                    sets[2].ForEach(x => this.appliedGroups.publicApply(x));
                }

                {  // 与预定义列同步
                    // Each predefined column starts as a new item, so this comparison decides its
                    // initial Applied state from what the template's saved columns contain.
                    this.predefinedColumns.Initialize(PredefinedTemplateColumnItems.Items);
                    AppliedColumn[] predefineds = this.appliedColumns.GetPredefineds();
                    IEnumerable<IHasColumn>[] sets = new IEnumerable<IHasColumn>[3];
                    EnumerableEx.GetSets<IHasColumn>(this.predefinedColumns, predefineds,
                        EqualityComparerExtensions.Create<IHasColumn, string>(x => x.Id), out sets[0], out sets[1], out sets[2]);
                    // 删除应用列中已经废弃的预定义
                    sets[1].ForEach(x => this.appliedColumns.RemoveWhenInitialize(x));
                    if (sets[1].IsNotEmpty())
                    {
                        this.host.MarkDetailChanged(DetailChangeType.DeprecateApplied);
                    }

                    // As the property below stands this condition is false, so predefined columns
                    // in the first set get Applied cleared. Any MarkDetailChanged above has also
                    // already switched Op from Add to EditDetail by this point.
                    if (this.ApplyAllPredefinedColumnsWhenNewTemplate && this.host.Op == TemplateOp.Add)
                    {
                        sets[0].ForEach(x => ((ICanApply)x).Applied = true);
                        sets[0].ForEach(x => this.appliedColumns.AddData(x));
                    }
                    else
                    {
                        sets[0].ForEach(x => ((ICanApply)x).Applied = false);
                    }

                    // These are still unhooked from the map, so setting the flag adds nothing to
                    // the applied list, which already holds the column.
                    sets[2].ForEach(x => this.predefinedColumns.publicApply(x));
                }
                // 添加应用事件
                this.appliedGroups.AppliedChanged += this.SourceColumns_AppliedChanged;
                this.predefinedColumns.AppliedChanged += this.SourceColumns_AppliedChanged;
            }

            /// <summary>
            /// Runs when the user toggles a source item. The column is added or removed by Id, and
            /// the change type is picked by whether the item is an IndexColumn, e.g. an IndexColumn
            /// turning on gives ApplyIndex.
            /// </summary>
            private void SourceColumns_AppliedChanged(object sender, ICanApply e)
            {
                if (e.Applied)
                {
                    this.appliedColumns.AddData(e);
                    this.host.MarkDetailChanged(e is IndexColumn ? DetailChangeType.ApplyIndex : DetailChangeType.ApplyPredefined);
                }
                else
                {
                    this.appliedColumns.RemoveData(e);
                    this.host.MarkDetailChanged(e is IndexColumn ? DetailChangeType.UnapplyIndex : DetailChangeType.UnapplyPredefined);
                }
            }

            /// <summary>
            /// Used when a column is removed from the applied side. The source flag is cleared
            /// through publicUnapply, which detaches the item's handler while it changes, so
            /// SourceColumns_AppliedChanged does not fire and try to remove the column a second
            /// time.
            /// </summary>
            public void Unapply(AppliedColumn column)
            {
                this.appliedColumns.Unapply(column);
                if (column.IsIndex)
                {
                    this.appliedGroups.publicUnapply(column);
                    this.host.MarkDetailChanged(DetailChangeType.UnapplyIndex);

                    // Looks for the group row that owns this plot column, then its parent row
                    // through ParentID; if that parent's Tag is a TacticIndex, formula variables
                    // named after the plot are dropped.
                    var findPlot = this.appliedGroups.FirstOrDefault(c => c.PlotColumn != null && c.PlotColumn.Id == column.Id);
                    if (findPlot != null)
                    {
                        TacticIndex tacticIndex = this.appliedGroups.FirstOrDefault(c => c.ID == findPlot.ParentID)?.Tag as TacticIndex;
                        tacticIndex?.Vars.RemoveAll(c => c.Name.Equals(findPlot.PlotName));
                    }
                }
                else
                {
                    this.predefinedColumns.publicUnapply(column);
                    this.host.MarkDetailChanged(DetailChangeType.UnapplyPredefined);
                }
            }

            private Boolean ApplyAllPredefinedColumnsWhenNewTemplate
            {
                get
                {
                    return false;
                }
            }

            private Boolean ApplyIndexColumnWhenAddToLinkedIndexTemplate
            {
                get
                {
                    return SystemTemplateService.ApplyIndexColumnWhenAddToLinkedIndexTemplate;
                }
            }

            private Boolean ApplyIndexColumnsWhenLinkingIndexTemplate
            {
                get
                {
                    return SystemTemplateService.ApplyIndexColumnsWhenLinkingIndexTemplate;
                }
            }

            public void ResetIndexTemplate(IndexTemplateItem indexTemplate)
            {
            }
        }

        #endregion

        /// <summary>
        /// Shared sentinel built by the private constructor, which skips Initialize, so its lists
        /// stay empty and its GroupProvider stays null.
        /// </summary>
        public static readonly SystemTemplateViewItem Null = new SystemTemplateViewItem();

        /// <summary>
        /// Field initializers run before any constructor body, so all three lists exist when
        /// Initialize hands the host to this map.
        /// </summary>
        private readonly ThressMap thressMap = new ThressMap();

        private PredefinedColumns_ predefinedColumns = new PredefinedColumns_();

        private AppliedGroups_ appliedGroups = new AppliedGroups_();

        private AppliedColumns_ appliedColumns = new AppliedColumns_();



        public SystemTemplateViewItem(SystemTemplateItem data) : base(data)
        {
            this.Initialize();
        }

        public SystemTemplateViewItem(String name)
            : base(name)
        {
            this.Initialize();
        }

        /// <summary>
        /// Builds the copy from a new SystemTemplateItem made from the source's data under the new
        /// name, marked with the GotOneCopy op.
        /// </summary>
        public SystemTemplateViewItem(SystemTemplateViewItem source, String name) :
            base(TemplateOp.GotOneCopy, new SystemTemplateItem(source.Data, name), name)
        {
            this.Initialize();
        }

        /// <summary>
        /// Writes the edit state back into Data. Groups are rebuilt only from header rows whose Tag
        /// is a QuotesIndexSettingGroup (others become null through the as cast), and columns are
        /// saved in list order.
        /// </summary>
        protected override Boolean SaveChangeCore()
        {
            this.Data.EditName(CacheName);

            this.Data.Groups =
                this.appliedGroups.Where(c => c.ItemType == EQuoteIndexGroupItemType.SettingGroup).
                Select(c => c.Tag as QuotesIndexSettingGroup).
                ToList();

            // VisibleIndex is renumbered from list position, e.g. three applied columns get 0, 1
            // and 2, so MoveUp and MoveDown orderings are saved.
            Int32 startIndex = 0;
            this.appliedColumns.ForEach(c => c.Data.VisibleIndex = startIndex++);
            this.Data.Columns = this.appliedColumns.Select(x => x.Data).ToList();
            // Each save raises Edition by one, and the method always reports success.
            ++this.Data.Edition;
            return true;
        }

        /// <summary>
        /// Every change type except None has the same effect, setting Op to EditDetail; which type
        /// was passed is not stored.
        /// </summary>
        public void MarkDetailChanged(DetailChangeType detailChange)
        {
            if (detailChange != DetailChangeType.None)
            {
                this.Op = TemplateOp.EditDetail;
            }
        }

        #region Methods

        private SystemTemplateViewItem() : base(null, new SystemTemplateItem(), IndexTemplateItem.TryGetNameOrNull(null))
        { 
        }

        /// <summary>
        /// Treats both a null reference and the shared sentinel as no template.
        /// </summary>
        public static Boolean IsNull(SystemTemplateViewItem item)
        {
            return item == null || item == Null;
        }

        private void Initialize()
        {
            this.thressMap.Initialize(this);
        }

        public void ResetIndexTemplate(IndexTemplateItem indexTemplate)
        {
            this.thressMap.ResetIndexTemplate(indexTemplate);
        }

        #endregion

        #region PredefinedColumns_

        /// <summary>
        /// Bindable list of predefined columns that forwards each item's Applied changes as one
        /// collection-level AppliedChanged event carrying the item.
        /// </summary>
        private class PredefinedColumns_ : BindingList<PredefinedColumn>, ICanApply2
        {
            public void publicApply(IHasColumn data)
            {
                this.publicApplyCore(data, true);
            }

            public void publicUnapply(IHasColumn data)
            {
                this.publicApplyCore(data, false);
            }

            /// <summary>
            /// Changes an item's flag without forwarding the change: the handler is detached around
            /// the assignment. An Id with no matching item is ignored.
            /// </summary>
            private void publicApplyCore(IHasColumn data, Boolean apply)
            {
                PredefinedColumn _item = this.Items.FirstOrDefault(x => x.Id == data.Id);
                if (_item != null)
                {
                    this.UnhookAppliedChanged(_item);
                    _item.Applied = apply;
                    this.HookAppliedChanged(_item);
                }
            }

            /// <summary>
            /// Each entry is wrapped in a new TemplateColumnItem built from it, and adding through
            /// Add hooks its AppliedChanged handler.
            /// </summary>
            public void Initialize(IEnumerable<TemplateColumnItem> predefinedColumns)
            {
                predefinedColumns.ForEach(x =>
                {
                    PredefinedColumn _column = new PredefinedColumn(new TemplateColumnItem(x));
                    this.Add(_column);
                });
            }


            /// <summary>
            /// These overrides keep exactly one handler per item in the list: inserting hooks,
            /// removing or clearing unhooks, and replacing unhooks the old item before hooking the
            /// new one.
            /// </summary>
            protected override void InsertItem(Int32 index, PredefinedColumn item)
            {
                base.InsertItem(index, item);

                this.HookAppliedChanged(item);
            }

            protected override void RemoveItem(Int32 index)
            {
                this.UnhookAppliedChanged(this[index]);
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (var item in this.Items)
                {
                    this.UnhookAppliedChanged(item);
                }
                base.ClearItems();
            }
            protected override void SetItem(Int32 index, PredefinedColumn item)
            {
                this.UnhookAppliedChanged(this[index]);
                base.SetItem(index, item);
                this.HookAppliedChanged(item);
            }

            private void HookAppliedChanged(ICanApply item)
            {
                item.AppliedChanged += this.Item_AppliedChanged;
            }

            private void UnhookAppliedChanged(ICanApply item)
            {
                item.AppliedChanged -= this.Item_AppliedChanged;
            }

            void Item_AppliedChanged(object sender, bool e)
            {
                this.RaiseAppliedChanged((ICanApply)sender);
            }

            public event EventHandler<ICanApply> AppliedChanged;

            /// <summary>
            /// The delegate is read into a local first so the null check and the call use the same
            /// value.
            /// </summary>
            private void RaiseAppliedChanged(ICanApply column)
            {
                EventHandler<ICanApply> appliedChanged = this.AppliedChanged;
                appliedChanged?.Invoke(this, column);
            }
        }

        #endregion

        #region BindingList<QuoteIndexGroupItem>

        /// <summary>
        /// Bindable list of index-group rows. Header rows stand for a setting group and other rows
        /// may carry a plot column, whose Applied changes are forwarded as a collection event.
        /// </summary>
        private class AppliedGroups_ : BindingList<QuoteIndexGroupItem>, ICanApply2
        {
            public AppliedGroups_()
            {
            }

            public void Initialize(IEnumerable<QuotesIndexSettingGroup> datas)
            {
                if (datas == null)
                {
                    throw new ArgumentNullException(nameof(datas));
                }
                datas.ForEach(x => { this.AddDataCore(x); });
            }

            /// <summary>
            /// The flag passed to GetItems is true when the list already holds rows before this
            /// group is added.
            /// </summary>
            public void AddDataCore(QuotesIndexSettingGroup data)
            {
                Boolean hasItems = this.Count > 0;
                foreach (QuoteIndexGroupItem item in QuoteIndexGroupItem.GetItems(data, hasItems))
                {
                    this.Add(item);
                }
            }

            /// <summary>
            /// Walks backwards so RemoveAt does not shift rows still to be visited, and removes
            /// every row of the group. Clearing Applied while the row is still hooked raises
            /// AppliedChanged, so the map also drops the matching applied column.
            /// </summary>
            public void RemoveWithIdCore(Guid id)
            {
                for (Int32 i = this.Count - 1; i >= 0; --i)
                {
                    QuoteIndexGroupItem item = this[i];
                    if (item.SettingGroup.Id == id)
                    {
                        if (item.PlotColumn != null && item.PlotColumn.Applied)
                        {
                            item.PlotColumn.Applied = false;
                        }
                        this.RemoveAt(i);
                    }
                }
            }

            /// <summary>
            /// With onlyDesc set, only the group's header row has its description reset, at the
            /// first header met walking backwards. Otherwise every non-header row of the group is
            /// removed, and its applied plot column is cleared first so the applied list follows,
            /// before new rows are built.
            /// </summary>
            public void RefreshGroup(QuotesIndexSettingGroup data, Boolean onlyDesc)
            {
                QuoteIndexGroupItem groupItem = null;

                for (Int32 i = this.Count - 1; i >= 0; --i)
                {
                    QuoteIndexGroupItem _item = this[i];
                    if (_item.SettingGroup.Id != data.Id)
                        continue;
                    if (_item.ItemType == EQuoteIndexGroupItemType.SettingGroup)
                    {
                        groupItem = _item;
                        _item.ResetGroupRefreshDesc();
                        if (onlyDesc)
                        {
                            return;
                        }
                        continue;
                    }

                    if (!onlyDesc)
                    {
                        if (_item.PlotColumn != null && _item.PlotColumn.Applied)
                        {
                            _item.PlotColumn.Applied = false;
                        }
                        this.RemoveAt(i);
                    }
                }

                if (onlyDesc)
                {
                    return;
                }

                // The refreshed group's own header row is still in the list, so the count must
                // exceed one for another group's header to be present.
                Boolean hasItems = this.Count(c => c.ItemType == EQuoteIndexGroupItemType.SettingGroup) > 1;
                // The kept header row, or null if none was found, goes to GetItems. Applied flags
                // on new rows were set before the rows were hooked, so applied plot columns are
                // forwarded by hand to put them into the applied list.
                foreach (QuoteIndexGroupItem item in
                    QuoteIndexGroupItem.GetItems(data, hasItems, groupItem))
                {
                    this.Add(item);
                    if (item.PlotColumn != null && item.PlotColumn.Applied)
                    {
                        this.Item_AppliedChanged(item.PlotColumn, item.PlotColumn.Applied);
                    }
                }
            }

            public void publicApply(IHasColumn data)
            {
                this.publicApplyCore(data, true);
            }

            public void publicUnapply(IHasColumn data)
            {
                this.publicApplyCore(data, false);
            }

            /// <summary>
            /// Finds the row whose plot column has this Id and sets its flag with the handler
            /// detached, so no collection event is raised. The parent row's TacticIndex, if any, is
            /// kept in step: unapplying drops variables named after the plot, and applying adds one
            /// unless that name already exists.
            /// </summary>
            private void publicApplyCore(IHasColumn data, Boolean apply)
            {
                QuoteIndexGroupItem item = this.Items.FirstOrDefault(x => x.PlotColumn != null && x.PlotColumn.Id == data.Id);
                if (item != null)
                {
                    this.UnhookAppliedChanged(item.PlotColumn);
                    item.PlotColumn.Applied = apply;
                    this.HookAppliedChanged(item.PlotColumn);

                    TacticIndex tacticIndex = this.Items.FirstOrDefault(c => c.ID == item.ParentID)?.Tag as TacticIndex;
                    if (tacticIndex != null)
                    {
                        if (apply == false)
                        {
                            tacticIndex.Vars.RemoveAll(c => c.Name.Equals(item.PlotName));
                        }
                        else
                        {
                            if (tacticIndex.Vars.Exists(c => c.Name.Equals(item.PlotName)) == false)
                            {
                                // The new variable takes its plot type from the row's Tag, which
                                // must be a NativePlotSetting here, and uses the FIXED2 value
                                // format.
                                tacticIndex.Vars.Add(new FormulaVarItem(item.PlotName, (item.Tag as NativePlotSetting).ePlotType, EPlotValueFormat.FIXED2));
                            }

                        }
                        
                    }
                }
            }

            protected override void InsertItem(Int32 index, QuoteIndexGroupItem item)
            {
                base.InsertItem(index, item);

                this.HookAppliedChanged(item.PlotColumn);
            }

            protected override void RemoveItem(Int32 index)
            {
                this.UnhookAppliedChanged(this[index].PlotColumn);
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (QuoteIndexGroupItem item in this.Items)
                {
                    this.UnhookAppliedChanged(item.PlotColumn);
                }
                base.ClearItems();
            }
            protected override void SetItem(Int32 index, QuoteIndexGroupItem item)
            {
                this.UnhookAppliedChanged(this[index].PlotColumn);
                base.SetItem(index, item);
                this.HookAppliedChanged(item.PlotColumn);
            }

            /// <summary>
            /// Header rows and other rows without a plot column have a null PlotColumn, so hooking
            /// and unhooking skip null.
            /// </summary>
            private void HookAppliedChanged(ICanApply item)
            {
                if (item != null)
                {
                    item.AppliedChanged += this.Item_AppliedChanged;
                }
            }

            private void UnhookAppliedChanged(ICanApply item)
            {
                if (item != null)
                {
                    item.AppliedChanged -= this.Item_AppliedChanged;
                }
            }

            void Item_AppliedChanged(object sender, bool e)
            {
                this.RaiseAppliedChanged((ICanApply)sender);
            }

            public event EventHandler<ICanApply> AppliedChanged;

            private void RaiseAppliedChanged(ICanApply column)
            {
                EventHandler<ICanApply> appliedChanged = this.AppliedChanged;
                appliedChanged?.Invoke(this, column);
            }
        }

        #endregion

        #region BindingList<AppliedColumn>

        /// <summary>
        /// Bindable list of the columns shown in the template, in display order; each entry wraps a
        /// TemplateColumnItem.
        /// </summary>
        private class AppliedColumns_ : BindingList<AppliedColumn>
        {
            public AppliedColumns_()
            {
            }

            public void Initialize(IEnumerable<TemplateColumnItem> datas)
            {
                if (datas == null)
                {
                    throw new ArgumentNullException(nameof(datas));
                }
                datas.ForEach(x => { this.AddDataCore(x); });
            }

            private void AddDataCore(TemplateColumnItem data)
            {
                this.Add(new AppliedColumn(data));
            }

            public void AddData(IHasColumn item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException(nameof(item));
                }
                this.AddDataCore(item.Data);
            }

            /// <summary>
            /// Removes only the last entry with this Id, so if the Id appears twice one entry
            /// remains; an Id that is absent changes nothing.
            /// </summary>
            private void RemoveWithIdCore(String id)
            {
                for (Int32 i = this.Count - 1; i >= 0; --i)
                {
                    if (this[i].Id == id)
                    {
                        this.RemoveAt(i);
                        break;
                    }
                }
            }

            public void RemoveData(IHasColumn item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException(nameof(item));
                }
                this.RemoveWithIdCore(item.Id);
            }

            public void RemoveWhenInitialize(IHasColumn data)
            {
                this.RemoveWithIdCore(data.Id);
            }

            public void Unapply(AppliedColumn column)
            {
                if (column == null)
                {
                    throw new ArgumentNullException(nameof(column));
                }
                this.RemoveWithIdCore(column.Id);
            }

            /// <summary>
            /// Returns the column's index after the move. A column not in the list or already first
            /// returns 0 without moving; e.g. a column at index 3 swaps with index 2 and returns 2.
            /// Each swap goes through SetItem, so bound views are told of both slots.
            /// </summary>
            public Int32 MoveUp(AppliedColumn column)
            {
                if (column == null)
                {
                    throw new ArgumentNullException(nameof(column));
                }
                Int32 index = this.IndexOf(column);
                if (index < 0 || index == 0)
                {
                    return 0;
                }
                AppliedColumn temp = this[index];
                this[index] = this[index - 1];
                this[index - 1] = temp;

                return index - 1;
            }

            /// <summary>
            /// Returns the index after the move; a column not in the list or already last returns
            /// Count - 1 unchanged, e.g. index 1 of 4 becomes 2.
            /// </summary>
            public Int32 MoveDown(AppliedColumn column)
            {
                if (column == null)
                {
                    throw new ArgumentNullException(nameof(column));
                }
                Int32 index = this.IndexOf(column);
                if (index < 0 || index == this.Count - 1)
                {
                    return this.Count - 1;
                }
                AppliedColumn temp = this[index];
                this[index] = this[index + 1];
                this[index + 1] = temp;
                return index + 1;
            }

            /// <summary>
            /// Both split the list by IsIndex into a new array, so later changes to the list do not
            /// affect the result.
            /// </summary>
            public AppliedColumn[] GetIndies()
            {
                return this.Where(x => x.IsIndex).ToArray();
            }

            public AppliedColumn[] GetPredefineds()
            {
                return this.Where(x => !x.IsIndex).ToArray();
            }
        }

        #endregion

        #region Properties

        public BindingList<PredefinedColumn> PredefinedColumns
        {
            get
            {
                return this.predefinedColumns;
            }
        }

        /// <summary>
        /// Set while the map initializes; it stays null on the shared Null sentinel, where AddGroup
        /// and RemoveGroup cannot be used.
        /// </summary>
        public IndexSettingProvider GroupProvider
        {
            get;
            set;
        }

        /// <summary>
        /// The provider creates the group, and its rows are appended to the group list.
        /// </summary>
        public void AddGroup()
        {
            this.appliedGroups.AddDataCore(GroupProvider.AddGroup());
        }

        /// <summary>
        /// The provider drops the group first; removing its rows then unapplies their plot columns,
        /// which removes the matching applied columns through the map's handler.
        /// </summary>
        public void RemoveGroup(QuotesIndexSettingGroup group)
        {
            GroupProvider.RemoveGroup(group);
            this.appliedGroups.RemoveWithIdCore(group.Id);
        }

        public void RefreshGroup(QuotesIndexSettingGroup group, Boolean onlyDesc)
        {
            this.appliedGroups.RefreshGroup(group, onlyDesc);
        }

        public BindingList<QuoteIndexGroupItem> AppliedGroups
        {
            get
            {
                return this.appliedGroups;
            }
        }

        public enum DetailChangeType
        {
            None = 0,
            ApplyPredefined,
            UnapplyPredefined,
            ApplyIndex,
            UnapplyIndex,
            ChangeIndexTemplate,
            MoveUpApplied,
            MoveDownApplied,
            DeprecateApplied,
            ChangedApplied
        }

        /// <summary>
        /// Also clears the source item's flag and, for index columns, the related formula
        /// variables.
        /// </summary>
        public void Unapply(AppliedColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }
            this.thressMap.Unapply(column);

        }

        /// <summary>
        /// The template is marked edited before the move, even when the column is already first or
        /// is not in the list.
        /// </summary>
        public Int32 MoveUpApplied(AppliedColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }
            this.MarkDetailChanged(DetailChangeType.MoveUpApplied);
            return this.appliedColumns.MoveUp(column);
        }

        public Int32 MoveDownApplied(AppliedColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }
            this.MarkDetailChanged(DetailChangeType.MoveDownApplied);
            return this.appliedColumns.MoveDown(column);
        }

        /// <summary>
        /// Only marks the template as detail-edited; the column itself is not touched here.
        /// </summary>
        public void ChangedApplied(AppliedColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }
            this.MarkDetailChanged(DetailChangeType.ChangedApplied);
        }

        public BindingList<AppliedColumn> AppliedColumns
        {
            get
            {
                return this.appliedColumns;
            }
        }
        #endregion



    }
}
