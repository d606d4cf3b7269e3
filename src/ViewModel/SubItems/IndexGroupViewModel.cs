/*
 * Edits the index setting groups held by an IndexSettingProvider, wrapping each group in a
 * GroupTableItem row for binding. Adds and removes go to the provider first and then to the bound
 * list, which keeps the two in step. Save and SaveAsTemplate both first run a validation pass over
 * every row, and only if it passes do they call the provider and set Saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View.SubItems;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public class IndexGroupViewModel
    {
        private readonly IndexSettingProvider manager;

        public IndexGroupViewModel(IndexSettingProvider manager)
        {
            this.manager = manager ?? throw new ArgumentNullException(nameof(manager));
            // The list is built once from the provider's groups. After that, only AddItem and
            // RemoveItem change it, and each updates the provider as well.
            this.Items = new BindingList<GroupTableItem>(manager.GetAllGroups().Select(x => new GroupTableItem(x)).ToList());
        }

        public bool IsOK { get; set; }
        
        public BindingList<GroupTableItem> Items { get; }

        public void AddItem()
        {
            var item = manager.AddGroup();
            this.Items.Add(new GroupTableItem(item));
        }

        /// <summary>
        /// Returns the index to select after removal, or -1 when the item is not in the list. For
        /// example, removing index 2 of three rows leaves Count 2, so Min(1, 2) gives 1. Removing
        /// the only row gives Min(-1, 0), which is -1.
        /// </summary>
        public int RemoveItem(GroupTableItem item)
        {
            int index = this.Items.IndexOf(item);
            if (index == -1) { return -1; }
            var group = item.Group;
            manager.RemoveGroup(group);
            this.Items.RemoveAt(index);
            return Math.Min(this.Items.Count - 1, index);
        }

        public bool Saved { get; private set; }

        public IEnumerable<QuotesIndexSettingGroup> GetUpdatedGroups()
        {
            return this.Items.Select(x => x.Group).ToArray();
        }

        public void Save()
        {
            this.EnsureBeforeSave();
            this.manager.Save();
            this.Saved = true;
        }

        void EnsureBeforeSave()
        {
            // Names are compared ordinally, so names that differ only in case count as distinct.
            // The first blank or repeated name throws ApplicationException, which stops the save
            // before the provider is touched.
            var nameHash = new HashSet<string>(StringComparer.Ordinal);
            foreach (var item in this.Items)
            {
                void CheckName()
                {
                    string name = item.Name;
                    if (string.IsNullOrWhiteSpace(name)) { throw new ApplicationException("存在空名称组"); }
                    if (nameHash.Contains(name)) { throw new ApplicationException("重复名称：" + name); }
                    nameHash.Add(name);
                }
                CheckName();
                // Pushes each row's settings view-model state into its group, so the provider
                // saves the edited values.
                item.EnsureBeforeSave();
            }
        }

        /// <summary>
        /// 保存为模板
        /// </summary>
        public bool SaveAsTemplate()
        {
            this.EnsureBeforeSave();
            var view = new AskTemplateNameUC();
            var vm = view.ViewModel;
            // The current board template's name seeds the dialog as the suggested template name.
            var currentTemplateItem = LayoutService.Instance.GetTemplate(manager.BoardId) as SystemTemplateItem;

            vm.Init(currentTemplateItem.Name);

            var dialogOptions = new FormOptions("设定模板名称", view.Size, true, null);
            var moduleService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IModuleService>();
            // If the dialog is not confirmed with OK, nothing is saved and Saved keeps its
            // previous value.
            if (moduleService.DialogUserControl(view, dialogOptions) != System.Windows.Forms.DialogResult.OK) { return false; }

            this.manager.SaveAsTempalte(vm.TemplateName);
            this.Saved = true;
            return true;
        }
    }

    #region GroupTableItem

    public class GroupTableItem : BindableBase2
    {
        private string _name;

        public QuotesIndexSettingGroup Group { get; }

        public GroupTableItem(QuotesIndexSettingGroup setting)
        {
            this.Group = setting;

            this.SettingVm = new QuoteFormulaIndexViewModel(setting.IndexSetting, setting.IndexCalcType);
            _name = setting.Name;
        }

        public string Name
        {
            get => _name;
            // The callback copies the new name into Group, so GetUpdatedGroups and the provider
            // see the edited name.
            set => this.SetProperty(ref _name, value, () => { Group.Name = value; });
        }

        public QuoteFormulaIndexViewModel SettingVm { get; }

        /// <summary>
        /// 对数据进行一次确认
        /// </summary>
        public void EnsureBeforeSave() => this.SettingVm.EnsureSettingBeforeSave();
    }

    #endregion

}
