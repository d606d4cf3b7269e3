/*
 * Wraps formula results as comparable values so a grid column can mix numbers and text. Numbers
 * compare by value and show two decimals, while text and mixed pairs compare by their displayed
 * text. GoodsIndexResult carries one value together with the group, goods and formula it came
 * from.
 */
using System;
using System.Globalization;
using BriviVik.Modules.Model.Entities;
using TBPlus.Modules.Entities.TradeUnit;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 指标计算结果的一个值：显示为文字，可排序
    /// </summary>
    public interface IIndexValue : IComparable<IIndexValue>
    {
    }

    /// <summary>
    /// 数值结果；NaN（无值）显示为“-”，排在最小
    /// </summary>
    public sealed class NumberValue : IIndexValue
    {
        public NumberValue(double value, EPlotValueFormat format)
        {
            Value = value;
            Format = format;
        }

        public double Value { get; }

        public EPlotValueFormat Format { get; }

        public int CompareTo(IIndexValue other)
        {
            // Mixed pairs fall back to ordinal text order, where any text sorts above a null
            // other.
            return other is NumberValue n ? Value.CompareTo(n.Value) : string.CompareOrdinal(ToString(), other?.ToString());
        }

        public override string ToString()
        {
            // Two fixed decimals in invariant culture, so 3.14159 shows as 3.14 on any locale.
            return double.IsNaN(Value) ? "-" : Value.ToString("F2", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 文字结果
    /// </summary>
    public sealed class StringValue : IIndexValue
    {
        /// <summary>
        /// Shared empty result; it shows as "-", the same text as a NaN number.
        /// </summary>
        public static readonly StringValue Null = new StringValue(null);

        public StringValue(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public int CompareTo(IIndexValue other)
        {
            return string.CompareOrdinal(ToString(), other?.ToString());
        }

        public override string ToString()
        {
            return Value ?? "-";
        }
    }

    /// <summary>
    /// 一个品种的一个公式输出的计算结果
    /// </summary>
    public class GoodsIndexResult
    {
        public Guid GroupId { get; set; }

        public GoodsSettingModel Goods { get; set; }

        public string TacticCode { get; set; }

        public string TacticAuth { get; set; }

        public string Name { get; set; }

        public IIndexValue Value { get; set; }
    }
}
