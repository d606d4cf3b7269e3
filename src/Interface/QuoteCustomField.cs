/*
 * The numbers 1 to 3 match the CustomField1 to CustomField3 suffixes of the TickEntity column
 * fields.
 */
namespace DalnoTia.Modules.Quote.Interface
{
    /// <summary>
    /// 自定义分类列（TickEntity.CustomField1～3），值为分类编号 QuoteFieldName.FieldID
    /// </summary>
    public enum QuoteCustomField
    {
        CustomField1 = 1,
        CustomField2 = 2,
        CustomField3 = 3,
    }
}
