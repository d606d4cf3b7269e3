using System.Collections.Generic;

namespace BriviVik.Modules.Model.Quote
{
    /// <summary>
    /// 行情板块导出设置
    /// </summary>
    public class QuoteBoardExportOption
    {
        /// <summary>
        /// 签名文件的备注，导入时据此识别行情板块文件
        /// </summary>
        public static readonly string QSTID = "QuoteBoard.qst";

        public List<QuotesType> CheckedQuotesTypeList { get; set; } = new List<QuotesType>();

        public string FileName { get; set; }

        public bool EnableExportTemplate { get; set; }

        public bool EnableExportTactics { get; set; }

        public bool CodeInvisible { get; set; }
    }

    /// <summary>
    /// 行情板块导入设置
    /// </summary>
    public class QuoteBoardImportOption
    {
        /// <summary>
        /// 每个导入文件中的板块 XML
        /// </summary>
        public List<string> BoardContentList { get; set; } = new List<string>();

        /// <summary>
        /// 同名板块：覆盖合约（否则追加）
        /// </summary>
        public bool OverrideOnGoods { get; set; }
    }

    public interface IQuoteBoardExportService
    {
        void Export(QuoteBoardExportOption quoteBoardExportSetting);
    }

    public interface IQuoteBoardImportService
    {
        void Import(QuoteBoardImportOption quoteBoardImportOption, out List<string> msgList);

        void ImportQuoteItem(CustomQuoteItem custBoard, bool overrideOnGoods);
    }
}
