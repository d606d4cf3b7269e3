/*
 * Settings panel for timed base-data reading. The caller passes the enabled flag, the interval in
 * milliseconds and the boards now being read, then reads back Status, Rate in milliseconds and
 * CheckedQuotesTypes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>定时读取基础数据：开始或停止</summary>
    public enum EStartStatus
    {
        Start,
        Stop,
    }

    /// <summary>
    /// 定时读取基础数据设置：启停、读取间隔（秒）与要读取的板块
    /// </summary>
    public class FrmBaseDataInputRate : UserControl
    {
        private readonly RadioButton rbStart = new RadioButton { Text = "开始", Width = 64, Location = new Point(8, 8) };
        private readonly RadioButton rbStop = new RadioButton { Text = "停止", Width = 64, Location = new Point(80, 8) };
        private readonly NumericUpDown numRate = new NumericUpDown { Minimum = 1, Maximum = 86400, Location = new Point(230, 8), Width = 70 };
        private readonly QuotesTypesView quotesTypesView = new QuotesTypesView(false, true, null, null, null, true, true, true) { Dock = DockStyle.Fill };

        public FrmBaseDataInputRate(bool isEnable, int rate, List<BaseDataStatus> status)
        {
            rbStart.Checked = isEnable;
            rbStop.Checked = !isEnable;
            // rate is in milliseconds and becomes whole seconds, clamped to 1 to 86400. For
            // example, 2500 shows as 2 and Rate later returns 2000, while 0 shows as 1.
            numRate.Value = Math.Min(numRate.Maximum, Math.Max(numRate.Minimum, rate / 1000));
            // A null list counts as empty; boards from QuotesBlocksMerge.AllBoards are checked
            // when their TitleWithParent matches a given status.
            var titles = new HashSet<string>((status ?? new List<BaseDataStatus>()).Select(x => x.TitleWithParent));
            quotesTypesView.CheckQuotesType(QuotesBlocksMerge.AllBoards().Where(x => titles.Contains(x.TitleWithParent)));
            var top = new Panel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] { rbStart, rbStop, new Label { Text = "间隔(秒)", AutoSize = true, Location = new Point(160, 12) }, numRate });
            Controls.Add(quotesTypesView);
            Controls.Add(top);
            Size = new Size(320, 500);
        }

        /// <summary>读取间隔（毫秒）</summary>
        public int Rate => (int)numRate.Value * 1000;

        public EStartStatus Status => rbStart.Checked ? EStartStatus.Start : EStartStatus.Stop;

        public List<QuotesType> CheckedQuotesTypes => quotesTypesView.CheckedQuotesTypes;
    }
}
