/*
 * Turns a template owner into the short Chinese label shown in menus and template lists. Owners
 * not listed fall back to the custom label.
 */
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Services.Layouts
{
    public static class SystemLayoutGenUtil
    {
        /// <summary>
        /// 模板出处的中文说明（菜单与模板列表显示）
        /// </summary>
        public static string GetOwnerDescription(TemplateOwner owner)
        {
            switch (owner)
            {
                case TemplateOwner.System:
                    return "系统";
                case TemplateOwner.Product:
                    return "产品";
                case TemplateOwner.Group:
                    return "机构";
                case TemplateOwner.User:
                    return "用户";
                case TemplateOwner.Own:
                // Own and PersonalCode both show as personal.
                case TemplateOwner.PersonalCode:
                    return "个人";
                default:
                    return "自定义";
            }
        }
    }
}
