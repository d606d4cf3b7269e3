/*
 * Chooses which template a board relation must have. The alias names share values with
 * SYSTEM_TEMPLATE_ID or KCHART_TEMPLATE_ID and compare equal to them.
 */
namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 查找板块关联时要求具备的模板
    /// </summary>
    public enum ESearchMapWithTemplateType
    {
        BOTH,
        SYSTEM_TEMPLATE_ID,
        KCHART_TEMPLATE_ID,
        Quote = SYSTEM_TEMPLATE_ID,
        SystemTemplate = SYSTEM_TEMPLATE_ID,
        KChartTemplate = KCHART_TEMPLATE_ID,
        KChart = KCHART_TEMPLATE_ID,
    }
}
