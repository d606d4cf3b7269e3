// Stand-in for the TB.TradeChart chart renderer: a plain WinForms chart that stacks its divs and draws, per div, the
// points set on its shapes (lines over a shared X axis), the breakeven marks and the last-price line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Entities.Enums;
using BriviVik.Modules.KChart.Modules.Common.Providers;
using TB.TradeChart.Common;
using TB.TradeChart.DefinedShape;

namespace BriviVik.Entities.Enums
{
    public enum ECoordinateType
    {
        Linear,
    }
}

namespace TB.TradeChart.Common
{
    public class ChartScale
    {
        public bool Visible { get; set; } = true;

        public string Format { get; set; }

        public double PercentBaseValue { get; set; }
    }

    /// <summary>图的一个分区</summary>
    public class ChartDiv
    {
        public int DivID { get; set; }

        public int HeightPercent { get; set; }

        public ChartDivType DivType { get; set; }

        public bool IsMain { get; set; }

        public int Precision { get; set; } = 2;

        public ChartScale XScale { get; } = new ChartScale();

        public ChartScale LeftYScale { get; } = new ChartScale();

        public List<double> MaxValue { get; } = new List<double>();

        public List<double> MinValue { get; } = new List<double>();
    }
}

namespace TB.TradeChart.DefinedShape
{
    public class LineShape
    {
        public string Name { get; set; }

        public int DivID { get; set; }

        public string Title { get; set; }

        public Color LineColor { get; set; } = Color.Yellow;

        public bool IsVisible { get; set; } = true;

        internal readonly SortedDictionary<double, double> Values = new SortedDictionary<double, double>();
    }

    /// <summary>带标记点（盈亏平衡点）与最新价的线</summary>
    public class ProfitShape : LineShape
    {
        public double LastPrice { get; set; }

        public Dictionary<double, EquiPoint> EquiPointDic { get; } = new Dictionary<double, EquiPoint>();
    }

    public class ProbabilityShape : ProfitShape
    {
    }
}

namespace TB.Controls
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace TB.ComponentModel
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace TB.TradeChart.Drawing
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace TB.TradeChart.Enums
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BriviVik.Modules.KChart.Modules.Common.Providers
{
    /// <summary>盈亏图的坐标：记下概率线与盈亏线</summary>
    public class ProfitScaleProvider
    {
        public ProfitScaleProvider(TB.TradeChart.TradeChart chart)
        {
        }

        public ProbabilityShape ProbabilityShape { get; set; }

        public ProfitShape ProfitShape { get; set; }
    }
}

namespace TB.TradeChart
{
    public enum TradeChartType
    {
        Line,
    }

    /// <summary>图表：分区自上而下按高度百分比排列，各线按 X 画出</summary>
    public class TradeChart : Control
    {
        private readonly List<ChartDiv> divs = new List<ChartDiv>();
        private readonly List<LineShape> shapes = new List<LineShape>();
        private Color back = Color.Black;
        private Color fore = Color.FromArgb(200, 200, 200);

        public TradeChart()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public bool AllowZoom { get; set; }
        public bool AllowResample { get; set; }
        public bool IsShowAllDataRange { get; set; }
        public ProfitScaleProvider ScaleProvider { get; set; }
        public int SpacePixel { get; set; }
        public bool ShowHScrollBar { get; set; }
        public bool CanMoveShape { get; set; }
        public int XScalePixel { get; set; }
        public TradeChartType ChartType { get; set; }
        public ECoordinateType LeftCoordinateType { get; set; }
        public string XScaleField { get; private set; }

        public void SetXScaleField(string field, XScaleType type) => XScaleField = field;

        public ChartDiv AddChartDiv(int id, bool x, int heightPercent)
        {
            var div = new ChartDiv { DivID = id, HeightPercent = heightPercent };
            divs.Add(div);
            return div;
        }

        private T Add<T>(T shape, string name, int divId) where T : LineShape
        {
            shape.Name = name;
            shape.DivID = divId;
            shapes.Add(shape);
            return shape;
        }

        public ProbabilityShape AddProbabilityLine(string name, int divId) => Add(new ProbabilityShape { LineColor = Color.DeepSkyBlue }, name, divId);

        public ProfitShape AddProfitLine(string name, int divId) => Add(new ProfitShape { LineColor = Color.Yellow }, name, divId);

        public LineShape AddLine(string name, int divId) => Add(new LineShape(), name, divId);

        public void ClearGraph(bool x)
        {
            foreach (var s in shapes)
            {
                s.Values.Clear();
            }
        }

        /// <summary>给线在 x 处设值；值可为数或标记点（取其 YVal）</summary>
        public void SetValue(string name, object value, double x)
        {
            var shape = shapes.FirstOrDefault(s => s.Name == name);
            if (shape != null)
            {
                shape.Values[x] = value is EquiPoint ep ? ep.YVal : Convert.ToDouble(value);
            }
        }

        private List<double> Records => shapes.SelectMany(s => s.Values.Keys).Distinct().OrderBy(x => x).ToList();

        /// <summary>离 x 最近的记录序号（从 1 起）</summary>
        public int GetRecordByXValue(double x)
        {
            var records = Records;
            if (records.Count == 0)
            {
                return 0;
            }
            var nearest = records.Select((v, i) => new { d = Math.Abs(v - x), i }).OrderBy(a => a.d).First();
            return nearest.i + 1;
        }

        public void RefreshGraph()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Invalidate));
                return;
            }
            Invalidate();
        }

        public void SetTheme(ThemeType themeType)
        {
            var light = themeType == ThemeType.Light || themeType == ThemeType.White;
            back = light ? Color.White : Color.Black;
            fore = light ? Color.FromArgb(60, 60, 60) : Color.FromArgb(200, 200, 200);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(back);
            var records = Records;
            if (records.Count < 2 || divs.Count == 0)
            {
                return;
            }
            double minX = records.First(), maxX = records.Last();
            const int left = 60, bottom = 18;
            var total = divs.Sum(d => d.HeightPercent);
            var top = 0;
            using (var pen = new Pen(fore) { DashStyle = DashStyle.Dot })
            using (var brush = new SolidBrush(fore))
            {
                foreach (var div in divs)
                {
                    var h = (ClientSize.Height - bottom) * div.HeightPercent / Math.Max(total, 1);
                    var area = new Rectangle(left, top + 4, Math.Max(1, ClientSize.Width - left - 8), Math.Max(1, h - 8));
                    var inDiv = shapes.Where(s => s.DivID == div.DivID && s.IsVisible && s.Values.Count > 0).ToList();
                    var ys = inDiv.SelectMany(s => s.Values.Values).DefaultIfEmpty(0).ToList();
                    double minY = Math.Min(ys.Min(), 0), maxY = Math.Max(ys.Max(), 0);
                    if (maxY - minY < 1e-12)
                    {
                        maxY = minY + 1;
                    }
                    Func<double, float> px = x => (float)(area.Left + (x - minX) / (maxX - minX) * area.Width);
                    Func<double, float> py = y => (float)(area.Bottom - (y - minY) / (maxY - minY) * area.Height);
                    g.DrawRectangle(pen, area);
                    g.DrawLine(pen, area.Left, py(0), area.Right, py(0));
                    var fmt = "F" + div.Precision;
                    g.DrawString(maxY.ToString(div.DivType == ChartDivType.Probability ? "0.####" : fmt), Font, brush, 2, area.Top);
                    g.DrawString(minY.ToString(div.DivType == ChartDivType.Probability ? "0.####" : fmt), Font, brush, 2, area.Bottom - Font.Height);
                    foreach (var s in inDiv)
                    {
                        var pts = s.Values.Select(v => new PointF(px(v.Key), py(v.Value))).ToArray();
                        using (var line = new Pen(s.LineColor, 1.5f))
                        {
                            g.DrawLines(line, pts);
                        }
                        if (s is ProfitShape ps)
                        {
                            foreach (var ep in ps.EquiPointDic.Values)
                            {
                                g.DrawLine(Pens.Orange, px(ep.XVal), area.Top, px(ep.XVal), area.Bottom);
                                var text = div.DivType == ChartDivType.Probability ? ep.Percent.ToString("P1") : ep.XVal.ToString(div.XScale.Format ?? "0.00");
                                g.DrawString(text, Font, Brushes.Orange, px(ep.XVal) + 2, area.Top + 2);
                            }
                            if (ps.LastPrice >= minX && ps.LastPrice <= maxX)
                            {
                                g.DrawLine(Pens.White, px(ps.LastPrice), area.Top, px(ps.LastPrice), area.Bottom);
                            }
                        }
                    }
                    if (div.XScale.Visible)
                    {
                        for (var i = 0; i <= 4; i++)
                        {
                            var x = minX + (maxX - minX) * i / 4;
                            g.DrawString(x.ToString(div.XScale.Format ?? "0.00"), Font, brush, px(x) - 20, area.Bottom + 2);
                        }
                    }
                    top += h;
                }
            }
        }
    }
}
