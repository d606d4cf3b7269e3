// Stand-in for the terminal's TBControls panels and tab strips: a double-buffered panel, a themed tab control and a
// vertical tab label that shows and switches a tab control's pages; the code comments (ten marks per contract, in the
// user settings folder).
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

    /// <summary>终端的视图模型基类</summary>
    public abstract class TBViewModel : DevExpress.Mvvm.BindableBase
    {
    }

    /// <summary>树控件（勾选时不闪烁的双缓冲树）</summary>
    public class TreeViewEx : TreeView
    {
        public TreeViewEx()
        {
            DoubleBuffered = true;
        }

        /// <summary>自绘文字时按缺省样式画</summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }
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
            }
        }

        public Rectangle OffsetRect { get; set; }

        /// <summary>加第一页时选中它不算切换（Mono 在加页时发出切换事件，WinForms 不发）</summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (TabCount > 1)
            {
                base.OnSelectedIndexChanged(e);
            }
        }

        public void SetTheme(ThemeType themeType)
        {
        }
    }
}

namespace TBControls.Core
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>合约备注：每个合约 10 个标记位（1～10），存于用户设置目录的 CodeMarks.txt</summary>
    public class CodeComment
    {
        internal readonly string[] Marks = new string[11];

        /// <summary>备注：第一个有内容的标记</summary>
        public string Remark => Marks.FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? string.Empty;

        public string GetMarksDetails() => string.Join(" ", Enumerable.Range(1, 10).Where(i => !string.IsNullOrEmpty(Marks[i])).Select(i => $"标记{i}:{Marks[i]}"));
    }

    public static class CodeCommentManager
    {
        private static Dictionary<long, CodeComment> comments;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(BriviVik.Common.SystemConfig.TBUserSettingsFile, "CodeMarks.txt");

        private static Dictionary<long, CodeComment> Comments
        {
            get
            {
                if (comments == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    comments = new Dictionary<long, CodeComment>();
                    foreach (var parts in File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(x => x.Split('\t')) : Enumerable.Empty<string[]>())
                    {
                        var comment = comments[long.Parse(parts[0])] = new CodeComment();
                        for (int i = 1; i < parts.Length && i <= 10; i++)
                        {
                            comment.Marks[i] = parts[i].Length == 0 ? null : parts[i];
                        }
                    }
                }
                return comments;
            }
        }

        /// <summary>合约的备注（没有标记时为 null）</summary>
        public static CodeComment GetCodeComment(long codeId) => Comments.TryGetValue(codeId, out var c) && c.Remark.Length > 0 ? c : null;

        /// <summary>第 index 个标记（1～10）的内容</summary>
        public static string GetMark(long codeId, int index) => Comments.TryGetValue(codeId, out var c) && index > 0 && index <= 10 ? c.Marks[index] ?? string.Empty : string.Empty;

        /// <summary>设置第 index 个标记（1～10）的内容，空串为清除</summary>
        public static void SetMark(long codeId, int index, string content)
        {
            if (index < 1 || index > 10)
            {
                return;
            }
            if (!Comments.TryGetValue(codeId, out var c))
            {
                Comments[codeId] = c = new CodeComment();
            }
            c.Marks[index] = string.IsNullOrEmpty(content) ? null : content;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Comments.Select(x => x.Key + "\t" + string.Join("\t", x.Value.Marks.Skip(1).Select(m => m ?? string.Empty))));
        }
    }
}
