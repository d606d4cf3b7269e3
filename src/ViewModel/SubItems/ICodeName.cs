/*
 * Exposes a code, an Auth value and a variable name for an item.
 */
namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public interface ICodeName
    {
        string Code { get; }
        string Auth { get; }
        string VarName { get; }
    }
}
