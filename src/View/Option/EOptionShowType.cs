namespace DalnoTia.Modules.Quote.View.Option
{
    /// <summary>
    /// 期权报价的显示方式；前四个值依次是期权分组的标签页（看盘、组合交易、自定义、组合计算）。
    /// 自定义页显示的就是自定义T型报价列表，故 CustomQuote 与 Custom 同值。
    /// </summary>
    public enum EOptionShowType
    {
        Trade,
        Composition,
        Custom,
        CompCalc,
        SearchResult,
        CustomQuote = Custom,
    }
}
