/*
 * Holds the template state that a trading board shows in the template mapping view: the system
 * template and the K-chart template the board has of its own, and the ones it inherits from a
 * parent board. The two info view models have the same shape, and each one raises change notices
 * for its derived name and visibility properties when the backing values change. BoardMapViewItem
 * pairs one of each with the board's MapRelationItem, and PreSave writes the chosen own template
 * ids back into that item. The extension methods set up inheritance between items and look up the
 * sequence labels shown for own templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    /// <summary>
    /// 包含模板继承信息的控制视图模型
    /// </summary>
    public class BoardSystemTemplateInfoView : BindableBase2
    {
        private BoardLevel inheritBoardLevel;
        /// <summary>
        /// The setter is private, so only InheritFrom and the Null initializer change it; each
        /// change also notifies InheritBoardLevelName, which is derived from this value.
        /// </summary>
        public BoardLevel InheritBoardLevel
        {
            get => inheritBoardLevel;
            private set => SetProperty(ref inheritBoardLevel, value, () => { RaisePropertyChanged("InheritBoardLevelName"); }, nameof(InheritBoardLevel));
        }
        public string InheritBoardTitle { get; set; }

        /// <summary>
        /// Falls back to BoardLevel.Null when the field is unset, so a view built with the
        /// parameterless constructor still yields a name here.
        /// </summary>
        public string InheritBoardLevelName => (inheritBoardLevel ?? BoardLevel.Null).Name;

        private SystemTemplateItem inheritSystemTemplate;
        public SystemTemplateItem InheritSystemTemplate
        {
            get => inheritSystemTemplate;
            private set => SetProperty(ref inheritSystemTemplate, value, () => { RaisePropertyChanged("InheritSystemTemplateName"); }, nameof(InheritSystemTemplate));
        }
        public string InheritSystemTemplateName => (inheritSystemTemplate ?? SystemTemplateItem.Null).Name;
        /// <summary>
        /// Records the parent board's level, title and template. boardLevel must not be null, so
        /// callers pass BoardLevel.Null when there is no parent, as InheritFromNullParent does.
        /// InheritBoardTitle is a plain auto property and raises no notice.
        /// </summary>
        public void InheritFrom(BoardLevel boardLevel, string boardTitle, SystemTemplateItem inheritTmpl)
        {
            InheritBoardLevel = boardLevel ?? throw new ArgumentNullException(nameof(boardLevel));
            InheritBoardTitle = boardTitle;
            InheritSystemTemplate = inheritTmpl;

            // Raises ShowInheritInfo once more after the inherited values are replaced, so
            // bindings refresh together with them.
            RaiseShowInheritInfoMayChange();
        }

        /// <summary>
        /// True only when the board has no own template (null or the Null item) and this is not the
        /// shared Null instance; for example, setting OwnSystemTemplate to SystemTemplateItem.Null
        /// on a regular view turns it true.
        /// </summary>
        public bool ShowInheritInfo => SystemTemplateItem.IsNull(OwnSystemTemplate) && this != Null;

        private void RaiseShowInheritInfoMayChange() { RaisePropertyChanged(nameof(ShowInheritInfo)); }

        public bool HasOwnSystemTemplate => !SystemTemplateItem.IsNull(OwnSystemTemplate);

        private SystemTemplateItem ownSystemTemplate;
        public SystemTemplateItem OwnSystemTemplate
        {
            get => ownSystemTemplate;
            // Changing the own template can flip ShowInheritInfo, so the callback raises a notice
            // for it.
            set
                => SetProperty(ref ownSystemTemplate, value,
                    () => { RaiseShowInheritInfoMayChange(); }, nameof(OwnSystemTemplate));
        }


        /// <summary>
        /// Leaves both inherited values null; the Name properties then fall back to the Null items.
        /// </summary>
        public BoardSystemTemplateInfoView() { isActive = true; }

        /// <summary>
        /// Fields are assigned directly, so no change notices are raised. The inherited values
        /// start as the Null items until InheritFrom is called, and boards owned by a Group start
        /// inactive.
        /// </summary>
        public BoardSystemTemplateInfoView(SystemTemplateItem own, TemplateOwner owner)
        {
            ownSystemTemplate = own ?? throw new ArgumentNullException(nameof(own));
            isActive = !(owner == TemplateOwner.Group);
            inheritBoardLevel = BoardLevel.Null;
            inheritSystemTemplate = SystemTemplateItem.Null;
        }

        private bool isActive;

        public bool IsActive
        {
            get => isActive;
            private set => SetProperty(ref isActive, value, nameof(IsActive));
        }

        /// <summary>
        /// Shared placeholder for no board. Its object initializer may use the private setters
        /// because it is declared inside the class, and ShowInheritInfo is always false for it
        /// because of the this != Null test.
        /// </summary>
        public static readonly BoardSystemTemplateInfoView Null = new BoardSystemTemplateInfoView()
        {
            IsActive = false,
            InheritBoardLevel = BoardLevel.Null,
            InheritSystemTemplate = SystemTemplateItem.Null,
            OwnSystemTemplate = SystemTemplateItem.Null,
        };
    }

    /// <summary>
    /// 包含模板继承信息的控制视图模型
    /// </summary>
    public class BoardKChartTemplateInfoView : BindableBase2
    {
        private BoardLevel inheritBoardLevel;
        public BoardLevel InheritBoardLevel
        {
            get => inheritBoardLevel;
            private set => SetProperty(ref inheritBoardLevel, value, () => { RaisePropertyChanged("InheritBoardLevelName"); }, nameof(InheritBoardLevel));
        }
        public string InheritBoardTitle { get; set; }

        public string InheritBoardLevelName => (inheritBoardLevel ?? BoardLevel.Null).Name;

        private KChartTemplateItem inheritSystemTemplate;
        public KChartTemplateItem InheritSystemTemplate
        {
            get => inheritSystemTemplate;
            private set => SetProperty(ref inheritSystemTemplate, value, () => { RaisePropertyChanged("InheritSystemTemplateName"); }, nameof(InheritSystemTemplate));
        }
        /// <summary>
        /// Reads Name through DataBase, and falls back to KChartTemplateItem.Null when no template
        /// is inherited.
        /// </summary>
        public string InheritSystemTemplateName => ((DataBase)inheritSystemTemplate ?? KChartTemplateItem.Null).Name;
        public void InheritFrom(BoardLevel boardLevel, string boardTitle, KChartTemplateItem inheritTmpl)
        {
            InheritBoardLevel = boardLevel ?? throw new ArgumentNullException(nameof(boardLevel));
            InheritBoardTitle = boardTitle;
            InheritSystemTemplate = inheritTmpl;

            RaiseShowInheritInfoMayChange();
        }

        public bool ShowInheritInfo => KChartTemplateItem.IsNull(OwnSystemTemplate) && this != Null;

        private void RaiseShowInheritInfoMayChange() { RaisePropertyChanged(nameof(ShowInheritInfo)); }

        public bool HasOwnSystemTemplate => !KChartTemplateItem.IsNull(OwnSystemTemplate);

        private KChartTemplateItem ownSystemTemplate;
        public KChartTemplateItem OwnSystemTemplate
        {
            get => ownSystemTemplate;
            set
                => SetProperty(ref ownSystemTemplate, value,
                    () => { RaiseShowInheritInfoMayChange(); }, nameof(OwnSystemTemplate));
        }

        public BoardKChartTemplateInfoView() { isActive = true; }

        /// <summary>
        /// Mirrors the system-template constructor, but this view starts active whatever owner is
        /// passed.
        /// </summary>
        public BoardKChartTemplateInfoView(KChartTemplateItem own, TemplateOwner owner)
        {
            ownSystemTemplate = own ?? throw new ArgumentNullException(nameof(own));
            isActive = true;
            inheritBoardLevel = BoardLevel.Null;
            inheritSystemTemplate = KChartTemplateItem.Null;
        }

        private bool isActive;

        public bool IsActive
        {
            get => isActive;
            private set => SetProperty(ref isActive, value, nameof(IsActive));
        }

        public static readonly BoardKChartTemplateInfoView Null = new BoardKChartTemplateInfoView()
        {
            IsActive = false,
            InheritBoardLevel = BoardLevel.Null,
            InheritSystemTemplate = KChartTemplateItem.Null,
            OwnSystemTemplate = KChartTemplateItem.Null,
        };


    }

    /// <summary>
    /// 交易板块的模板数据包装器
    /// </summary>
    public class BoardMapViewItem : BindableBase2
    {
        /// <summary>
        /// The mapping row for the board; PreSave writes the selected template ids into it.
        /// </summary>
        public MapRelationItem Data { get; }
  
        public BoardSystemTemplateInfoView SysTmplViewInfo { get; }

        public BoardKChartTemplateInfoView KChartTmplViewInfo { get; }

        public QuotesType Board => Data.Board;

        /// <summary>
        /// All three arguments are required, because Board and the extension methods read through
        /// them without null checks.
        /// </summary>
        public BoardMapViewItem(MapRelationItem data, BoardSystemTemplateInfoView sysTmplViewInfo, BoardKChartTemplateInfoView kchartTmplViewInfo)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            SysTmplViewInfo = sysTmplViewInfo ?? throw new ArgumentNullException(nameof(sysTmplViewInfo));
            KChartTmplViewInfo = kchartTmplViewInfo ?? throw new ArgumentNullException(nameof(kchartTmplViewInfo));
        }

        /// <summary>
        /// 准备保存
        /// </summary>
        /// <returns>数据是否变更</returns>
        public bool PreSave()
        {
            // Each template id is compared and written back on its own, so the result is true if
            // either one changed. For example, an unchanged system id with a new K-chart id
            // returns true and updates only KChartTemplateId.
            bool toSave = false;

            // A Null or absent own template is turned into Guid.Empty by TryGetIdOrNull, so
            // clearing a template also counts as a change.
            Guid newSysTmplId = SystemTemplateItem.TryGetIdOrNull(SysTmplViewInfo.OwnSystemTemplate);
            if (newSysTmplId != Data.SystemTemplateId)
            {
                Data.SystemTemplateId = newSysTmplId;
                toSave = true;
            }

            Guid newKChartTmplId = KChartTemplateItem.TryGetIdOrNull(KChartTmplViewInfo.OwnSystemTemplate);
            if (newKChartTmplId != Data.KChartTemplateId)
            {
                Data.KChartTemplateId = newKChartTmplId;
                toSave = true;
            }

            return toSave;
        }
    }
    public static class BoardMapExtensions
    {
        public static void InheritFromNullParent(this BoardSystemTemplateInfoView vi)
        {
            if (vi == null) { throw new ArgumentNullException(nameof(vi)); }
            // BoardLevel.Null passes InheritFrom's null check, so this call resets inheritance to
            // the placeholder values with an empty title.
            vi.InheritFrom(BoardLevel.Null, string.Empty, SystemTemplateItem.Null);
        }

        public static void InheritFromNullParent(this BoardKChartTemplateInfoView vi)
        {
            if (vi == null) { throw new ArgumentNullException(nameof(vi)); }
            vi.InheritFrom(BoardLevel.Null, string.Empty, KChartTemplateItem.Null);
        }

        public static void InheritFrom(this BoardSystemTemplateInfoView vi, BoardMapViewItem itemToInherit)
        {
            if (vi == null) { throw new ArgumentNullException(nameof(vi)); }
            if (itemToInherit == null) { throw new ArgumentNullException(nameof(itemToInherit)); }

            // Takes the level and title from the parent's board and uses the parent's own
            // template, which may itself be a Null item.
            vi.InheritFrom(itemToInherit.Board.Level, itemToInherit.Board.Title, itemToInherit.GetOwnSystemTemplate());
        }

        public static void InheritFrom(this BoardKChartTemplateInfoView vi, BoardMapViewItem itemToInherit)
        {
            if (vi == null) { throw new ArgumentNullException(nameof(vi)); }
            if (itemToInherit == null) { throw new ArgumentNullException(nameof(itemToInherit)); }

            vi.InheritFrom(itemToInherit.Board.Level, itemToInherit.Board.Title, itemToInherit.GetOwnKChartTemplate());
        }
        public static SystemTemplateItem GetOwnSystemTemplate(this BoardMapViewItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }
            return item.SysTmplViewInfo.OwnSystemTemplate;
        }

        public static KChartTemplateItem GetOwnKChartTemplate(this BoardMapViewItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }
            return item.KChartTmplViewInfo.OwnSystemTemplate;
        }

        public static bool HasOwnSystemTemplate(this BoardMapViewItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }
            return item.SysTmplViewInfo.HasOwnSystemTemplate;
        }

        /// <summary>
        /// Returns the SeqDesc, such as "B3", of the read-only item whose Data.Id matches the
        /// board's own template. It returns null when no item matches and an empty string when the
        /// board has no own template.
        /// </summary>
        public static string GetOwnSystemTemplateSeqDesc(this BoardMapViewItem item, IEnumerable<ReadonlySystemTemplateViewItem> items)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }

            if (item.SysTmplViewInfo.HasOwnSystemTemplate)
            {
                return items
                    .FirstOrDefault(c => c.Data.Id.Equals(item.SysTmplViewInfo.OwnSystemTemplate.Id))
                    ?.SeqDesc;
            }
            return String.Empty;
        }

        public static bool HasOwnKChartTemplate(this BoardMapViewItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }
            return item.KChartTmplViewInfo.HasOwnSystemTemplate;
        }
        /// <summary>
        /// Does the same lookup over the K-chart items, giving labels such as "K2".
        /// </summary>
        public static string GetOwnKChartTemplateSeqDesc(this BoardMapViewItem item, IEnumerable<ReadonlyKChartTemplateViewItem> items)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }

            if (item.KChartTmplViewInfo.HasOwnSystemTemplate)
            {
                return items
                    .FirstOrDefault(c => c.Data.Id.Equals(item.KChartTmplViewInfo.OwnSystemTemplate.Id))
                    ?.SeqDesc;
            }
            return String.Empty;
        }
    }
}
