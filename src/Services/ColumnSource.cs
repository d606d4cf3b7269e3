/*
 * Lists where a template column came from; IndexQuote marks index columns.
 */
namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 列的出处
    /// </summary>
    public enum ColumnSource
    {
        SystemTemplate,
        TemplateCustom,
        BoardCustom,
        IndexQuote,
    }
}
