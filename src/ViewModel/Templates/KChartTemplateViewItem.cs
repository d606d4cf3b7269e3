/*
 * Editable view model for a K-chart template. Each constructor except the Null one builds its own
 * ItemData from the model's ItemData, edits go to that working object, and SaveChangeCore commits
 * it back, renames the model and raises its Edition. A shared Null instance with empty item data
 * stands for no template.
 */
namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    public class KChartTemplateViewItem : TemplateViewItemBase<Model.KChartTemplateItem>
    {
        public KChartTemplateViewItem(Model.KChartTemplateItem data) : base(data) { Initialize(); }

        public KChartTemplateViewItem(string name) : base(name) { Initialize(); }

        /// <summary>
        /// Builds a new model from the source's Data under the given name and marks the base
        /// operation as GotOneCopy.
        /// </summary>
        public KChartTemplateViewItem(KChartTemplateViewItem source, string name) :
            base(TemplateOp.GotOneCopy, new Model.KChartTemplateItem(source.Data, name), name)
        { Initialize(); }

        protected override bool SaveChangeCore()
        {
            Data.EditName(CacheName);

            Data.ItemData = new global::BriviVik.Modules.Model.Templates.KChartTemplateItemData(this.ItemData);
            // Edition goes up on every save, and the save is always reported as a change.
            Data.Edition++;

            return true;
        }

        /// <summary>
        /// NUll 对象
        /// </summary>
        public static readonly KChartTemplateViewItem Null = new KChartTemplateViewItem();

        /// <summary>
        /// Skips Initialize and starts from a newly constructed empty KChartTemplateItemData
        /// instead of reading the placeholder model's data.
        /// </summary>
        private KChartTemplateViewItem() : base(null, new Model.KChartTemplateItem(), Model.IndexTemplateItem.TryGetNameOrNull(null))
        {
            this.ItemData = new global::BriviVik.Modules.Model.Templates.KChartTemplateItemData();
        }

        /// <summary>
        /// 当前对象是否为 Null
        /// </summary>
        /// <param name="item">待判断对象</param>
        /// <returns></returns>
        public static bool IsNull(KChartTemplateViewItem item) { return item == null || item == Null; }

        private void Initialize()
        {
            this.ItemData = new global::BriviVik.Modules.Model.Templates.KChartTemplateItemData(Data.ItemData);
        }

        public global::BriviVik.Modules.Model.Templates.KChartTemplateItemData ItemData { get; set; }
    }
}
