// Stand-in for the terminal's TBControls: the extended tool bar and its items, the tab strip, the popup host, the tool-strip
// renderer and the menu-item helpers, all on WinForms ToolStrip/ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TBControls.TableControl.Model;

namespace TBControls
{
    public static class ControlHelper
    {
        public static ToolStripMenuItem CreateMenuItem(string text, string shortcut = null, string toolTip = null, bool isChecked = false, object tag = null)
        {
            var item = new ToolStripMenuItem(text) { ShortcutKeyDisplayString = shortcut, ToolTipText = toolTip, Checked = isChecked, Tag = tag };
            return item;
        }

        public static ToolStripMenuItem CreateSubMenuItem(string text) => new ToolStripMenuItem(text);

        public static ToolStripSeparator CreateSeparatorItem() => new ToolStripSeparator();
    }

    /// <summary>可设选中与悬停画刷的渲染器</summary>
    public class ToolStripRender : ToolStripProfessionalRenderer
    {
        public SolidBrush ChkBrush { get; } = new SolidBrush(Color.FromArgb(96, 96, 96));

        public SolidBrush SelBrush { get; } = new SolidBrush(Color.FromArgb(197, 197, 197));

        public Color ItemForeColor { get; set; } = Color.Black;

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            var button = e.Item as ToolStripButton;
            if (button != null && (button.Checked || button.Selected))
            {
                e.Graphics.FillRectangle(button.Checked ? ChkBrush : SelBrush, new Rectangle(Point.Empty, e.Item.Size));
                return;
            }
            base.OnRenderButtonBackground(e);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            e.TextColor = e.Item is ToolStripButton b && b.Checked ? Color.White : ItemForeColor;
            base.OnRenderItemText(e);
        }
    }

    public enum TabStripStyle
    {
        Rectangle,
        VS,
    }

    public class TabItem
    {
        public TabItem(int index, string text)
        {
            Index = index;
            Text = text;
        }

        public int Index { get; set; }

        public string Text { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>标签条：VS 风格竖排（一级板块），Rectangle 风格横排（二级板块）</summary>
    public class TabStrip : Control
    {
        private TabItem selectedTab;

        public TabStrip()
        {
            Dock = DockStyle.Fill;
            DoubleBuffered = true;
        }

        public event EventHandler SelectedIndexChanged;

        public List<TabItem> TabItems { get; } = new List<TabItem>();

        public TabStripStyle TabStyle { get; set; }

        public Color TextColor { get; set; } = Color.Black;

        public Color TabColor { get; set; } = Color.FromArgb(240, 240, 240);

        public Color SelectedColor { get; set; } = Color.FromArgb(96, 96, 96);

        public Color SelectedTextColor { get; set; } = Color.White;

        public Color HoverColor { get; set; }

        public Color BorderColor { get; set; } = Color.Gray;

        public TabItem SelectedTab
        {
            get => selectedTab;
            set
            {
                if (selectedTab == value)
                {
                    return;
                }
                selectedTab = value;
                Invalidate();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SelectFirst() => SelectedTab = TabItems.FirstOrDefault();

        public void SelectTabByTag(object tag)
        {
            var item = TabItems.FirstOrDefault(x => Equals(x.Tag, tag));
            if (item != null)
            {
                SelectedTab = item;
            }
        }

        private IEnumerable<Tuple<TabItem, Rectangle>> Layout(Graphics g)
        {
            var pos = 0;
            foreach (var item in TabItems)
            {
                var size = TextRenderer.MeasureText(g, item.Text, Font);
                Rectangle r;
                if (TabStyle == TabStripStyle.VS)
                {
                    var h = size.Height * Math.Max(1, item.Text.Length) / 1 + 8;
                    h = Math.Max(h, 24);
                    r = new Rectangle(0, pos, Width - 1, Math.Min(h, size.Width + 16));
                    pos += r.Height;
                }
                else
                {
                    r = new Rectangle(pos, 0, size.Width + 16, Height - 1);
                    pos += r.Width;
                }
                yield return Tuple.Create(item, r);
            }
        }

        /// <summary>点到哪个标签</summary>
        public TabItem HitTest(Point p)
        {
            using (var g = CreateGraphics())
            {
                return Layout(g).FirstOrDefault(x => x.Item2.Contains(p))?.Item1;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var item = HitTest(e.Location);
            if (item != null)
            {
                SelectedTab = item;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(TabColor);
            foreach (var t in Layout(e.Graphics))
            {
                var selected = t.Item1 == selectedTab;
                using (var back = new SolidBrush(selected ? SelectedColor : TabColor))
                using (var border = new Pen(BorderColor))
                {
                    e.Graphics.FillRectangle(back, t.Item2);
                    e.Graphics.DrawRectangle(border, t.Item2);
                }
                var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
                var text = TabStyle == TabStripStyle.VS ? string.Join("\n", t.Item1.Text.ToCharArray()) : t.Item1.Text;
                TextRenderer.DrawText(e.Graphics, text, Font, t.Item2, selected ? SelectedTextColor : TextColor, flags);
            }
        }
    }
}

namespace TBControls.Common
{
    /// <summary>承载一个控件的弹出框</summary>
    public class Popup : ToolStripDropDown
    {
        public Popup(Control content)
        {
            AutoSize = false;
            Padding = Padding.Empty;
            // 控件贴左上角：Mono 按控件改尺寸前的高度居中，会把它放到弹出框下方
            Items.Add(new ToolStripControlHost(content) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty, ControlAlign = ContentAlignment.TopLeft });
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Items.Count > 0)
            {
                Items[0].Size = Size;
            }
        }
    }
}

namespace TBControls.ExtendToolBar
{
    public enum MoreItemType
    {
        DownArrow,
        RightArrow,
    }

    public class BarItemClickEventArgs : EventArgs
    {
        public BarItemClickEventArgs(BarItemBase item)
        {
            Item = item;
        }

        public BarItemBase Item { get; }
    }

    /// <summary>工具条项：一个 ToolStripItem 及其配色</summary>
    public abstract class BarItemBase
    {
        protected BarItemBase(ToolStripItem item)
        {
            ToolItem = item;
            ToolItem.Tag = this;
        }

        public ToolStripItem ToolItem { get; }

        public List<BarItemBase> Items { get; } = new List<BarItemBase>();

        public string Caption
        {
            get => ToolItem.Text;
            set => ToolItem.Text = value;
        }

        public string Hint
        {
            get => ToolItem.ToolTipText;
            set => ToolItem.ToolTipText = value;
        }

        public Image Image
        {
            get => ToolItem.Image;
            set => ToolItem.Image = value;
        }

        public bool Visible
        {
            get => ToolItem.Available;
            set => ToolItem.Available = value;
        }

        public Font Font => ToolItem.Font;

        public void SetFont(Font font) => ToolItem.Font = font;

        public Color BackColor
        {
            get => ToolItem.BackColor;
            set => ToolItem.BackColor = value;
        }

        public Color ForeColor
        {
            get => ToolItem.ForeColor;
            set => ToolItem.ForeColor = value;
        }

        public Color BorderColor { get; set; }

        public int BorderWidth { get; set; }

        public Color HoverBackColor { get; set; }

        public Color HoverForeColor { get; set; }

        public Color PressBackColor { get; set; }

        public Color PressForeColor { get; set; }

        public BarItemDrawStype PaintStyle
        {
            get => ToolItem.DisplayStyle == ToolStripItemDisplayStyle.Image ? BarItemDrawStype.Image : BarItemDrawStype.ImageAndText;
            set => ToolItem.DisplayStyle = value == BarItemDrawStype.Image ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
        }

        /// <summary>下拉菜单的弹出位置（工具条坐标）</summary>
        public Point DropDownLocation => new Point(ToolItem.Bounds.Left, ToolItem.Bounds.Bottom);
    }

    public class ButtonBarItem : BarItemBase
    {
        public ButtonBarItem(string caption) : base(new ToolStripButton(caption))
        {
        }
    }

    public class DropDownBarItem : BarItemBase
    {
        public DropDownBarItem(string caption) : base(new ToolStripButton(caption))
        {
        }
    }

    public class LabelBarItem : BarItemBase
    {
        public LabelBarItem(string caption) : base(new ToolStripLabel(caption))
        {
            ToolItem.DoubleClickEnabled = true;
            ToolItem.DoubleClick += (s, e) => ItemDoubleClick?.Invoke(this, new BarItemClickEventArgs(this));
        }

        public event EventHandler<BarItemClickEventArgs> ItemDoubleClick;
    }

    /// <summary>一组工具条项：加入即放进工具条（右侧组靠右）</summary>
    public class BarItemCollection : List<BarItemBase>
    {
        private readonly ToolStrip strip;
        private readonly bool right;
        private bool visible = true;

        internal BarItemCollection(ToolStrip strip, bool right)
        {
            this.strip = strip;
            this.right = right;
        }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                ForEach(x => x.ToolItem.Visible = value && x.Visible);
            }
        }

        public new void AddRange(IEnumerable<BarItemBase> items)
        {
            foreach (var item in items.ToList())
            {
                Add(item);
                item.ToolItem.Alignment = right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
                strip.Items.Add(item.ToolItem);
            }
        }

        public new void Clear()
        {
            ForEach(x => strip.Items.Remove(x.ToolItem));
            base.Clear();
        }
    }

    /// <summary>工具条</summary>
    public class TBToolBar : ToolStrip
    {
        public TBToolBar()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            Dock = DockStyle.Top;
            Items = new BarItemCollection(this, false);
            RightItems = new BarItemCollection(this, true);
        }

        public new BarItemCollection Items { get; }

        public BarItemCollection RightItems { get; }

        public ButtonBarItem MoreBarItems { get; } = new ButtonBarItem("»");

        public MoreItemType ButtonType { get; set; }

        public Color BorderColor { get; set; }

        public int BorderWidth { get; set; }

        public Color CheckedForeColor { get; set; }

        public Color CheckedBorderColor { get; set; }
    }
}
