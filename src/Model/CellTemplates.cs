namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 合约乘数列的单元格模板
    /// </summary>
    public class 合约乘数单元格模板
    {
    }

    /// <summary>
    /// 持仓手数列的单元格模板
    /// </summary>
    public class 持仓手数单元格模板
    {
    }
}
