// TEMPORARY (branch issue6 only): the index-setting providers and IndexGroupViewModel come with branch issue7; this file
// goes when issue7 is merged.
using System.Collections.Generic;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Model
{
    public abstract class IndexSettingProvider
    {
        protected readonly QuotesIndexSettingCluster cluster;

        protected IndexSettingProvider(QuotesIndexSettingCluster cluster) { this.cluster = cluster; }

        public IEnumerable<QuotesIndexSettingGroup> GetAllGroups() => cluster.Groups;

        public QuotesIndexSettingGroup AddGroup() { var g = new QuotesIndexSettingGroup { Name = "分组" + (cluster.Groups.Count + 1) }; cluster.Groups.Add(g); return g; }

        public void RemoveGroup(QuotesIndexSettingGroup g) => cluster.Groups.RemoveAll(x => x.Id == g.Id);

        public QuotesType BoardId => cluster.QuotesType;

        public abstract void Save();

        public abstract void SaveAsTempalte(string templateName);
    }

    public class TemplateIndexSettingProvider : IndexSettingProvider
    {
        public TemplateIndexSettingProvider(IndexTemplateItem item) : base(QuotesIndexSettingCluster.CreateFullCopy(item.Setting)) { }

        public override void Save() { }

        public override void SaveAsTempalte(string templateName) { }
    }
}

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public class IndexGroupViewModel
    {
        public IndexGroupViewModel(DalnoTia.Modules.Quote.Model.IndexSettingProvider manager) { }

        public bool IsOK { get; set; }
    }
}

namespace DalnoTia.Modules.Quote.View.SubItems
{
    public class IndexGroupUC : System.Windows.Forms.UserControl
    {
        public IndexGroupUC(DalnoTia.Modules.Quote.ViewModel.SubItems.IndexGroupViewModel vm) { }
    }
}

namespace tbnative
{
    public class NativePlotSetting
    {
        public string strName;
        public NativePlotType ePlotType;
    }
}
