/*
 * Read-only K-chart template entry for display, carrying a sequence number that is shown with a K
 * prefix.
 */
using System;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    /// <summary>
    /// 不能对该对象作出修改，请使用 <see cref="KChartTemplateViewItem"/>
    /// </summary>
    public class ReadonlyKChartTemplateViewItem : TemplateViewItemBase<Model.KChartTemplateItem>
    {
        public ReadonlyKChartTemplateViewItem(Model.KChartTemplateItem data) : base(data) { }

        /// <summary>只读项不参与保存</summary>
        protected override bool SaveChangeCore() { return false; }

        private int itemseq;
        public int ItemSeq
        {
            get { return itemseq; }
            // Every set notifies SeqDesc, even when the value is unchanged; for example, ItemSeq =
            // 2 makes SeqDesc return "K2".
            set
            {
                itemseq = value;
                RaisePropertyChanged("SeqDesc");
            }
        }
        public string SeqDesc { get { return String.Format("K{0}", itemseq); } }

        /// <summary>
        /// Placeholder that wraps KChartTemplateItem.Null; its label stays "K0" until ItemSeq is
        /// set.
        /// </summary>
        public static readonly ReadonlyKChartTemplateViewItem Null = new ReadonlyKChartTemplateViewItem(Model.KChartTemplateItem.Null);
    }
}
