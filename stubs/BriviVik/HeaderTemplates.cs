// Stand-in for the terminal's quote header template files: the template kinds and where each kind's templates (one XML
// file per template) and the saved default layout live under the user-data root.
using System;
using System.IO;
using DalnoTia.Modules.Quote.View.SubItems;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>表头模板的种类（各存一个目录）</summary>
    public enum EHeaderTemplateType
    {
        Quote,
        Stock,
    }
}

namespace BriviVik.Common
{
    /// <summary>表头模板与默认布局的文件位置</summary>
    public static partial class SystemConfig
    {
        public const string SysFuturesHeaderTemplate = "SysFutures";
        public const string SysStockHeaderTemplate = "SysStock";
        public const string SysOptionHeaderTemplate = "SysOption";
        public const string SysIndexHeaderTemplate = "SysIndex";

        /// <summary>用户的某类表头模板目录（用户数据根下 HeaderTemplates/类型，没有时建出）</summary>
        public static string GetHeaderTemplateTypePath(EHeaderTemplateType type) => Directory.CreateDirectory(Path.Combine(Base.CommonWorkDatas.Root, "HeaderTemplates", type.ToString())).FullName;

        /// <summary>随程序带的某类默认表头模板目录</summary>
        public static string GetDefaultHeaderTemplatePath(EHeaderTemplateType type) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HeaderTemplates", type.ToString());

        public static string GetHeaderTemplateTypeFile(EHeaderTemplateType type, string templateName) => Path.Combine(GetHeaderTemplateTypePath(type), templateName + ".xml");

        public static string GetDefaultHeaderTemplateFile(EHeaderTemplateType type, string templateName) => Path.Combine(GetDefaultHeaderTemplatePath(type), templateName + ".xml");

        /// <summary>保存的缺省表格布局</summary>
        public static string DefFuturesGridLayoutFile => Path.Combine(UserLayoutFilePath, "DefFuturesGrid.layout");

        /// <summary>保存的缺省行情设置</summary>
        public static string DefQuoteSettingFile => Path.Combine(TBUserSettingsFile, "DefQuoteSetting.xml");
    }

    public static partial class CommonHelper
    {
        public static string GetTemplateFilePath(string templateName, EHeaderTemplateType type = EHeaderTemplateType.Quote) => SystemConfig.GetHeaderTemplateTypeFile(type, templateName);
    }
}
