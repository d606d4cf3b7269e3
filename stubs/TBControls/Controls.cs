// Stand-in for the terminal's TBControls panels and tab strips: a double-buffered panel, a themed tab control and a
// vertical tab label that shows and switches a tab control's pages.
using System;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Common;

namespace TBControls
{
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            DoubleBuffered = true;
        }

        /// <summary>不自动调整大小时，首选大小就是设定的大小（表格布局的自动行按它排）</summary>
        public override Size GetPreferredSize(Size proposedSize) => AutoSize ? base.GetPreferredSize(proposedSize) : Size;
    }

    /// <summary>竖排的标签条：画出所连 TabControl 的页名，点击切页</summary>
    public class TabLabel : Control
    {
        private TabControl tabControl;

        public TabLabel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.FromArgb(30, 30, 30);
        }

        public TabControl TabControl
        {
            set
            {
                tabControl = value;
                tabControl.SelectedIndexChanged += (s, e) => Invalidate();
            }
        }

        private int PageHeight => tabControl == null || tabControl.TabCount == 0 ? 0 : Math.Min(90, Height / tabControl.TabCount);

        public void SetTheme(ThemeType themeType)
        {
            BackColor = themeType == ThemeType.Light || themeType == ThemeType.White ? Color.FromArgb(230, 230, 230) : Color.FromArgb(30, 30, 30);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (tabControl == null)
            {
                return;
            }
            for (var i = 0; i < tabControl.TabCount; i++)
            {
                var rect = new Rectangle(0, i * PageHeight, Width, PageHeight - 2);
                using (var b = new SolidBrush(i == tabControl.SelectedIndex ? Color.FromArgb(25, 55, 85) : Color.FromArgb(60, 60, 60)))
                {
                    e.Graphics.FillRectangle(b, rect);
                }
                // 竖排：一字一行（libgdiplus 的 DirectionVertical 不出字）
                using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    e.Graphics.DrawString(string.Join("\n", tabControl.TabPages[i].Text.ToCharArray()), Font, Brushes.White, rect, sf);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (tabControl != null && PageHeight > 0 && e.Y / PageHeight < tabControl.TabCount)
            {
                tabControl.SelectedIndex = e.Y / PageHeight;
            }
        }
    }
}

namespace TBControls.Common
{
    /// <summary>可换主题的标签页控件；isShowHeader 为 false 时不画页头（由 TabLabel 之类的标签条切页）</summary>
    public class TabControlEx : TabControl
    {
        public TabControlEx(bool isShowHeader)
        {
            if (!isShowHeader)
            {
                Appearance = TabAppearance.FlatButtons;
                SizeMode = TabSizeMode.Fixed;
            }
        }

        public Rectangle OffsetRect { get; set; }

        public void SetTheme(ThemeType themeType)
        {
        }
    }
}
