// Stand-in for the terminal's formula stock picker pieces (TBPlus tactic groups, the mark-symbol service and its setting
// editors): groups of formulas with one condition each, combined by a logical expression of group numbers, evaluated on
// the last daily bar of each contract of the quote source; the result marks the contracts or fills a custom board.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.Interface;
using BriviVik.Modules.KChart.Views;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.TradeUnit.Views.ScreenGoodsSubItems;
using tbnative;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces.TradeUnit;

namespace TBPlus.Modules.Entities.Tactic
{
    /// <summary>选股条件：某个公式输出在最后一根K线上的值与给定值比较</summary>
    public class ScreenTacticsCondition
    {
        public static readonly string[] Operators = { ">", ">=", "<", "<=", "=" };

        /// <summary>公式输出名（如 MA5、DIF）</summary>
        public string PlotName { get; set; }

        public string Operator { get; set; } = ">";

        public double Value { get; set; }

        public bool Check(double x)
        {
            switch (Operator)
            {
                case ">": return x > Value;
                case ">=": return x >= Value;
                case "<": return x < Value;
                case "<=": return x <= Value;
                default: return Math.Abs(x - Value) < 1e-9;
            }
        }

        public override string ToString() => $"{PlotName} {Operator} {Value.ToString(CultureInfo.InvariantCulture)}";
    }

    public class ScreenTacticsConditions : IEnumerable<ScreenTacticsCondition>
    {
        public List<ScreenTacticsCondition> ConditionList { get; set; } = new List<ScreenTacticsCondition>();

        public IEnumerator<ScreenTacticsCondition> GetEnumerator() => ConditionList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(ScreenTacticsCondition condition) => ConditionList.Add(condition);
    }

    /// <summary>组中的一个公式</summary>
    public class ScreenTacticsModel
    {
        public CTacticSetting TacticSetting { get; set; }

        public override string ToString() => TacticSetting?.Master?.Name + "(" + TacticSetting?.Master?.Code + ")";
    }

    /// <summary>一组公式与其条件；Seq 为逻辑表达式里的组号</summary>
    public class ScreenTacticsGroup
    {
        public int Seq { get; set; }

        public List<ScreenTacticsModel> Tactics { get; set; } = new List<ScreenTacticsModel>();

        public ScreenTacticsConditions Conditions { get; set; } = new ScreenTacticsConditions();

        public void Add(CTacticSetting setting) => Tactics.Add(new ScreenTacticsModel { TacticSetting = setting });

        public void Remove(ScreenTacticsModel model) => Tactics.Remove(model);

        public void Clear() => Tactics.Clear();

        public bool Exists(string code) => Tactics.Any(x => x.TacticSetting.Master.Code == code);

        public List<CTacticSetting> ReadTactcsList() => Tactics.Select(x => x.TacticSetting).ToList();

        /// <summary>组中公式按代码的索引；返回已有的公式代码</summary>
        public List<string> ReadStrategyKeyCollection(out Dictionary<string, ScreenTacticsModel> keyValues)
        {
            keyValues = Tactics.GroupBy(x => x.TacticSetting.Master.Code).ToDictionary(x => x.Key, x => x.First());
            return keyValues.Keys.ToList();
        }

        public override string ToString() => $"第{Seq}组：{string.Join("、", Tactics)} {string.Join(" ", Conditions)}";
    }

    /// <summary>全部公式组</summary>
    public class ScreenTactics
    {
        public List<ScreenTacticsGroup> Groups { get; set; } = new List<ScreenTacticsGroup>();

        [XmlIgnore]
        public int Count => Groups.Count;

        [XmlIgnore]
        public int MaxSeq => Groups.Count == 0 ? 0 : Groups.Max(x => x.Seq);

        [XmlIgnore]
        public Dictionary<int, ScreenTacticsGroup> TacticsGroupDict => Groups.ToDictionary(x => x.Seq);

        public ScreenTacticsGroup NewTacticsGroup(int seq)
        {
            var group = new ScreenTacticsGroup { Seq = seq };
            Groups.Add(group);
            return group;
        }

        public void RemoveTacticsGroup(ScreenTacticsGroup group) => Groups.Remove(group);
    }

    public class CTacticTradeSetting
    {
    }

    /// <summary>公式参数设置：每个公式一行，可改参数值（名=值;...）</summary>
    public class TacticSettingUC : UserControl
    {
        public TacticSettingUC(bool x1, bool x2, bool x3)
        {
            Size = new Size(460, 300);
            var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            var ok = new Button { Text = "确定", Dock = DockStyle.Bottom };
            ok.Click += (s, e) =>
            {
                grid.EndEdit();
                if (ParentForm != null)
                {
                    ParentForm.DialogResult = DialogResult.OK;
                }
            };
            var model = new TacticSettingViewModel();
            model.Loaded += () => grid.DataSource = model.TacticParamItemsViewModel.Rows;
            ViewModel = model;
            Controls.Add(grid);
            Controls.Add(ok);
        }

        public object ViewModel { get; }
    }
}

namespace BriviVik.Modules.KChart.Views
{
    /// <summary>公式参数表：一个公式一行</summary>
    public class TacticParamItemsViewModel
    {
        public class Row
        {
            internal CTacticSetting Setting { get; set; }

            public string Formula => Setting.Master.Name;

            public string Parameters { get; set; }
        }

        public System.ComponentModel.BindingList<Row> Rows { get; } = new System.ComponentModel.BindingList<Row>();

        /// <summary>按表中的参数文字（名=值;...）改写各公式的参数</summary>
        public List<CTacticSetting> GetAllTacticSettings()
        {
            foreach (var row in Rows)
            {
                var values = (row.Parameters ?? string.Empty).Split(';').Select(x => x.Split('=')).Where(x => x.Length == 2).ToDictionary(x => x[0].Trim(), x => x[1].Trim());
                row.Setting.Parameters.ForEach(p => p.Value = values.TryGetValue(p.Name, out var v) ? v : p.Value);
            }
            return Rows.Select(x => x.Setting).ToList();
        }
    }

    public class TacticSettingViewModel
    {
        internal event Action Loaded;

        public TacticParamItemsViewModel TacticParamItemsViewModel { get; } = new TacticParamItemsViewModel();

        public void Reset(List<CTacticSetting> settings, CTacticTradeSetting tradeSetting, int x3, int x4, bool x5, bool x6, bool x7)
        {
            TacticParamItemsViewModel.Rows.Clear();
            foreach (var s in settings)
            {
                TacticParamItemsViewModel.Rows.Add(new TacticParamItemsViewModel.Row { Setting = s, Parameters = string.Join(";", s.Parameters.Select(p => p.Name + "=" + p.Value)) });
            }
            Loaded?.Invoke();
        }
    }

    /// <summary>条件设置：组中公式的某个输出、比较符与值</summary>
    public class ScreenGoodsAddConditionViewModel
    {
        public List<string> PlotNames { get; } = new List<string>();

        public ScreenTacticsCondition ScreenTacticsCondition { get; private set; } = new ScreenTacticsCondition();

        public void Init(ScreenTacticsGroup group)
        {
            PlotNames.Clear();
            PlotNames.AddRange(group.Tactics.SelectMany(x => x.TacticSetting.Master.NativeStrategy?.GetPlotInfo() ?? new NativePlotSetting[0])
                .Where(p => p.ePlotType == NativePlotType.NativePlotType_Number).Select(p => p.strName));
            ScreenTacticsCondition.PlotName = PlotNames.FirstOrDefault();
        }

        public void LoadSetting(ScreenTacticsCondition condition)
        {
            if (condition != null)
            {
                ScreenTacticsCondition = new ScreenTacticsCondition { PlotName = condition.PlotName, Operator = condition.Operator, Value = condition.Value };
            }
        }
    }
}

namespace BriviVik.Modules.TradeUnit.Views.ScreenGoodsSubItems
{
    public enum EBatchNewUnitFlag
    {
        Effective,
        NotEffective,
    }

    public enum ScreenResultOutMode
    {
        Enter,
        Mark,
    }

    public enum ScreenResultCustQuoteDataAddMode
    {
        Append,
        Cover,
    }

    public class ScreenGoodsAddConditionUC : UserControl
    {
        private readonly ComboBox plot = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 10), Width = 100 };
        private readonly ComboBox op = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(116, 10), Width = 50 };
        private readonly TextBox value = new TextBox { Location = new Point(172, 10), Width = 80 };

        public ScreenGoodsAddConditionUC()
        {
            Size = new Size(270, 80);
            op.Items.AddRange(ScreenTacticsCondition.Operators);
            var ok = new Button { Text = "确定", Location = new Point(178, 44) };
            ok.Click += (s, e) =>
            {
                var condition = ControlModel.ScreenTacticsCondition;
                condition.PlotName = plot.SelectedItem as string;
                condition.Operator = op.SelectedItem as string ?? ">";
                condition.Value = double.TryParse(value.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
                if (ParentForm != null)
                {
                    ParentForm.DialogResult = DialogResult.OK;
                }
            };
            Controls.AddRange(new Control[] { plot, op, value, ok });
        }

        public ScreenGoodsAddConditionViewModel ControlModel { get; } = new ScreenGoodsAddConditionViewModel();

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            plot.Items.AddRange(ControlModel.PlotNames.ToArray());
            plot.SelectedItem = ControlModel.ScreenTacticsCondition.PlotName;
            op.SelectedItem = ControlModel.ScreenTacticsCondition.Operator;
            value.Text = ControlModel.ScreenTacticsCondition.Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace TBPlus.Modules.Interfaces.TradeUnit
{
    /// <summary>公式选股的设置与数据源（可存为 XML）</summary>
    public class QuoteMarkSymbolInfo
    {
        public string Name { get; set; }

        [XmlIgnore]
        public List<NativeCodeID> ListCodeID { get; set; }

        public ScreenTactics Tactics { get; set; } = new ScreenTactics();

        public string LogicalOperator { get; set; }

        public string RemarkDesc { get; set; }

        public ECodeMarkID RemarkID { get; set; } = ECodeMarkID.Mark1;

        public EBatchNewUnitFlag NewUnitFlag { get; set; }

        public ScreenResultOutMode ScreenResultOutMode { get; set; } = ScreenResultOutMode.Mark;

        public ScreenResultCustQuoteDataAddMode CustQuoteDataAddMode { get; set; }

        public QuotesType SelectedCustQuoteType { get; set; }

        public GoodsSettingModel GoodsSetting { get; set; }

        /// <summary>复制设置（公式组经 XML 深拷贝）；数据源与名称不复制</summary>
        public void CopyFrom(QuoteMarkSymbolInfo src, bool x2)
        {
            Tactics = Serializer.XmlDeserializer<ScreenTactics>(Serializer.XmlSerializer(src.Tactics));
            LogicalOperator = src.LogicalOperator;
            RemarkDesc = src.RemarkDesc;
            RemarkID = src.RemarkID;
            NewUnitFlag = src.NewUnitFlag;
            ScreenResultOutMode = src.ScreenResultOutMode;
            CustQuoteDataAddMode = src.CustQuoteDataAddMode;
            SelectedCustQuoteType = src.SelectedCustQuoteType;
            GoodsSetting = src.GoodsSetting;
        }
    }
}

namespace BriviVik.Modules.Services
{
    public interface IMarkSymbolService
    {
        void Exec(QuoteMarkSymbolInfo info);

        bool Exists(QuoteMarkSymbolInfo info);

        void Remove(QuoteMarkSymbolInfo info);
    }

    /// <summary>公式选股：逐个合约取日线，算各组公式，按逻辑表达式（组号、&amp;、|、括号）选出合约</summary>
    [Export(typeof(IMarkSymbolService))]
    public class MarkSymbolService : IMarkSymbolService
    {
        private readonly List<QuoteMarkSymbolInfo> running = new List<QuoteMarkSymbolInfo>();

        /// <summary>最近一次选出的合约</summary>
        public List<NativeCodeID> LastResult { get; private set; } = new List<NativeCodeID>();

        public bool Exists(QuoteMarkSymbolInfo info)
        {
            lock (running)
            {
                return info != null && running.Contains(info);
            }
        }

        public void Remove(QuoteMarkSymbolInfo info)
        {
            lock (running)
            {
                running.Remove(info);
            }
        }

        public void Exec(QuoteMarkSymbolInfo info)
        {
            lock (running)
            {
                running.Add(info);
            }
            var bars = info.GoodsSetting?.DataRangeSetting?.DataRange?.BarCount ?? 100;
            var result = new List<NativeCodeID>();
            foreach (var codeId in info.ListCodeID)
            {
                if (!Exists(info))
                {
                    return;
                }
                var history = NativeQuoteSource.GetHistoryBars(codeId.id, bars);
                if (history.Count > 0 && Evaluate(info.LogicalOperator, seq => GroupPasses(info.Tactics.Groups.FirstOrDefault(g => g.Seq == seq), history)))
                {
                    result.Add(codeId);
                }
            }
            if (info.ScreenResultOutMode == ScreenResultOutMode.Mark)
            {
                result.ForEach(c => TBControls.Core.CodeCommentManager.SetMark(c.id, (int)info.RemarkID, info.RemarkDesc));
            }
            else if (info.SelectedCustQuoteType != null)
            {
                CustomQuoteHelper.AddToCustomQuoteGroupEx(info.SelectedCustQuoteType.CustomQuotesID, result, info.CustQuoteDataAddMode == ScreenResultCustQuoteDataAddMode.Cover, false);
            }
            LastResult = result;
            Remove(info);
        }

        /// <summary>组中各公式算出的输出满足组的全部条件</summary>
        private static bool GroupPasses(ScreenTacticsGroup group, IList<NativeBar> bars)
        {
            if (group == null)
            {
                return false;
            }
            var values = new Dictionary<string, double>();
            foreach (var tactic in group.Tactics.Select(x => x.TacticSetting))
            {
                var strategy = tactic.Master.NativeStrategy;
                if (strategy == null)
                {
                    continue;
                }
                var output = CNativeStrategy.Calc(strategy.Code, bars, tactic.Parameters.Select(p => p.ConvertToDPR().value).ToArray());
                var plots = strategy.GetPlotInfo();
                for (var i = 0; i < plots.Length && i < output.Length; i++)
                {
                    if (output[i] is double d)
                    {
                        values[plots[i].strName] = d;
                    }
                }
            }
            return group.Conditions.All(c => values.TryGetValue(c.PlotName ?? string.Empty, out var v) && c.Check(v));
        }

        /// <summary>算逻辑表达式：组号、&amp;（且）、|（或）与括号；空表达式为假</summary>
        public static bool Evaluate(string expression, Func<int, bool> group)
        {
            var tokens = System.Text.RegularExpressions.Regex.Matches(expression ?? string.Empty, @"\d+|[&|()]").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToList();
            var pos = 0;
            bool Or()
            {
                var v = And();
                while (pos < tokens.Count && tokens[pos] == "|")
                {
                    pos++;
                    v = And() | v;
                }
                return v;
            }
            bool And()
            {
                var v = Atom();
                while (pos < tokens.Count && tokens[pos] == "&")
                {
                    pos++;
                    v = Atom() & v;
                }
                return v;
            }
            bool Atom()
            {
                if (pos >= tokens.Count)
                {
                    throw new FormatException("逻辑表达式不完整：" + expression);
                }
                var t = tokens[pos++];
                if (t == "(")
                {
                    var v = Or();
                    pos++;
                    return v;
                }
                return group(int.Parse(t));
            }
            return tokens.Count > 0 && Or();
        }
    }
}
