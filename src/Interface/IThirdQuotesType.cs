/*
 * Lets an implementer report which QuotesType of third-party quotes it uses.
 */
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.Interface
{
    public interface IThirdQuotesType
    {
        /// <summary>
        /// 使用第三方行情的类型
        /// </summary>
        QuotesType ThirdQuotesType { get; }
    }
}
