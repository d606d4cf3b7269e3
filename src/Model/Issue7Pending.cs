// TEMPORARY (branch issue6 only): IndexGroupViewModel needs QuoteFormulaIndexViewModel, which is not in the build yet;
// this file goes when it is.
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
