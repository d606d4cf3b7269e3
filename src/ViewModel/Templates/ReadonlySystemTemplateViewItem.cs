/*
 * Read-only system template entry for display, carrying a sequence number that is shown with a B
 * prefix.
 */
using System;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    /// <summary>
    /// 不能对该对象作出修改，请使用 <see cref="SystemTemplateViewItem"/>
    /// </summary>
    public class ReadonlySystemTemplateViewItem : TemplateViewItemBase<Model.SystemTemplateItem>
    {
        public ReadonlySystemTemplateViewItem(Model.SystemTemplateItem data) : base(data) { }

        /// <summary>只读项不参与保存</summary>
        protected override bool SaveChangeCore() { return false; }

        private int itemseq;
        public int ItemSeq
        {
            get { return itemseq; }
            // Every set notifies SeqDesc, even when the value is unchanged; for example, ItemSeq =
            // 3 makes SeqDesc return "B3".
            set
            {
                itemseq = value;
                RaisePropertyChanged("SeqDesc");
            }
        }
        public string SeqDesc { get { return String.Format("B{0}", itemseq); } }

        /// <summary>
        /// Placeholder that wraps SystemTemplateItem.Null; its label stays "B0" until ItemSeq is
        /// set.
        /// </summary>
        public static readonly ReadonlySystemTemplateViewItem Null = new ReadonlySystemTemplateViewItem(Model.SystemTemplateItem.Null);
    }
}
