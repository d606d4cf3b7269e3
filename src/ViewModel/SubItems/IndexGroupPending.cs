// TEMPORARY: IndexGroupViewModel.cs stays out of the build until QuoteFormulaIndexViewModel (issue 7) is in; these two
// placeholders let TemplateManagerExtensions.ShowIndexConfigDialog compile. Delete this file when they come in.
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
