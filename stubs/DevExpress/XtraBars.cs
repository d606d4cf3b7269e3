// Stand-in for the DevExpress bars (XtraBars): bar items, tool bars on a WinForms ToolStrip and popup menus shown as a
// WinForms ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemLink
    {
        public BarItem Item { get; set; }

        public bool BeginGroup { get; set; }
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        public BarItemLink Add(BarItem item) => Add(item, false);

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            var link = new BarItemLink { Item = item, BeginGroup = beginGroup };
            Add(link);
            return link;
        }

        /// <summary>建菜单项</summary>
        internal void Fill(ToolStripItemCollection items)
        {
            foreach (var link in this)
            {
                if (link.BeginGroup && items.Count > 0)
                {
                    items.Add(new ToolStripSeparator());
                }
                items.Add(link.Item.CreateMenuItem());
            }
        }
    }

    public partial class BarItem : Component
    {
        private string caption;

        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnChanged();
            }
        }

        public string Name { get; set; }

        public object Tag { get; set; }

        public string ShortcutKeyDisplayString { get; set; }

        public event ItemClickEventHandler ItemClick;

        public virtual void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }

        internal virtual ToolStripItem CreateMenuItem()
        {
            var item = new ToolStripMenuItem(Caption) { ShortcutKeyDisplayString = ShortcutKeyDisplayString, Enabled = Enabled, Visible = Visibility != BarItemVisibility.Never };
            item.Click += (s, e) => PerformClick();
            return item;
        }
    }

    public class BarCheckItem : BarItem
    {
        internal BarItemLinkCollection Owner;

        public bool Checked { get; set; }

        public int GroupIndex { get; set; }

        /// <summary>点选：切换勾选（同组的单选），再发 ItemClick</summary>
        public override void PerformClick()
        {
            Checked = GroupIndex == 0 || !Checked ? !Checked : Checked;
            if (GroupIndex != 0 && Checked && Owner != null)
            {
                foreach (var other in Owner.Select(l => l.Item).OfType<BarCheckItem>().Where(x => x != this && x.GroupIndex == GroupIndex))
                {
                    other.Checked = false;
                }
            }
            base.PerformClick();
        }

        /// <summary>
        /// Only the menu form shows the tick: on a tool bar this item becomes the plain
        /// ToolStripButton from BarItem.CreateBarItem with no checked look, while a checked
        /// DevExpress BarCheckItem shows as pressed.
        /// </summary>
        internal override ToolStripItem CreateMenuItem()
        {
            var item = (ToolStripMenuItem)base.CreateMenuItem();
            item.Checked = Checked;
            return item;
        }
    }

    public partial class BarSubItem : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        internal override ToolStripItem CreateMenuItem()
        {
            GetItemData?.Invoke(this, EventArgs.Empty);
            var item = new ToolStripMenuItem(Caption);
            foreach (var check in ItemLinks.Select(l => l.Item).OfType<BarCheckItem>())
            {
                check.Owner = ItemLinks;
            }
            ItemLinks.Fill(item.DropDownItems);
            return item;
        }
    }

    public partial class BarManager : Component, ISupportInitialize
    {
        public BarManager()
        {
        }

        public BarManager(IContainer container)
        {
            container?.Add(this);
        }

        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();

        public Control Form { get; set; }

        public int MaxItemId { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            BuildBars();
        }
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    /// <summary>弹出菜单：显示时按 ItemLinks 建 ContextMenuStrip</summary>
    public partial class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu()
        {
        }

        public PopupMenu(IContainer container)
        {
            container?.Add(this);
        }

        public BarManager Manager { get; set; }

        public string Name { get; set; }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void ShowPopup(Point screenPoint)
        {
            var menu = new ContextMenuStrip();
            foreach (var check in ItemLinks.Select(l => l.Item).OfType<BarCheckItem>())
            {
                check.Owner = ItemLinks;
            }
            ItemLinks.Fill(menu.Items);
            menu.Closed += (s, e) =>
            {
                CloseUp?.Invoke(this, EventArgs.Empty);
                menu.BeginInvoke(new Action(menu.Dispose));
            };
            menu.Show(screenPoint);
        }
    }
}

namespace DevExpress.XtraBars
{
    using DevExpress.Utils;

    public enum BarItemVisibility
    {
        Always,
        Never,
        OnlyInCustomizing,
        OnlyInRuntime,
    }

    public enum BarItemPaintStyle
    {
        Standard,
        Caption,
        CaptionGlyph,
        CaptionInMenu,
    }

    public enum BarButtonStyle
    {
        Default,
        Check,
        DropDown,
    }

    public enum BarItemLinkAlignment
    {
        Default,
        Left,
        Right,
    }

    public enum BarDockStyle
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Standalone,
    }

    public enum BarCanDockStyle
    {
        All,
        Top,
    }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
    }

    public class BarItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();

        public void SetFont(Font font) => Normal.Font = font;
    }

    public partial class BarItem
    {
        private string hint;
        private bool enabled = true;
        private BarItemVisibility visibility;

        /// <summary>显示属性改变（工具条上的按钮跟着改）</summary>
        internal event EventHandler Changed;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public string Hint
        {
            get => hint;
            set
            {
                hint = value;
                OnChanged();
            }
        }

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                OnChanged();
            }
        }

        public BarItemVisibility Visibility
        {
            get => visibility;
            set
            {
                visibility = value;
                OnChanged();
            }
        }

        public int Id { get; set; }

        public Size Size { get; set; }

        public BarItemPaintStyle PaintStyle { get; set; }

        public BarItemLinkAlignment Alignment { get; set; }

        /// <summary>
        /// ImageOptions and ItemAppearance are stored but never applied to the tool bar buttons or
        /// menu items built in this stub, while DevExpress draws the item's image and appearance
        /// font.
        /// </summary>
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();

        public BarItemAppearance ItemAppearance { get; } = new BarItemAppearance();

        public Font Font => ItemAppearance.Normal.Font;

        /// <summary>工具条上的按钮：无字时显示提示</summary>
        internal virtual ToolStripItem CreateBarItem()
        {
            var item = new ToolStripButton();
            item.Click += (s, e) => PerformClick();
            return Bind(item);
        }

        internal ToolStripItem Bind(ToolStripItem item)
        {
            void Update()
            {
                // A button with no caption shows its Hint as its text here, because no image is
                // drawn, while DevExpress shows only the glyph and keeps the hint for the tooltip.
                item.Text = string.IsNullOrEmpty(Caption) ? Hint : Caption;
                item.ToolTipText = Hint;
                item.Enabled = Enabled;
                // Only Never hides the item here, so OnlyInCustomizing still shows it, while
                // DevExpress hides such an item at run time.
                item.Visible = Visibility != BarItemVisibility.Never;
                item.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
                item.Name = Name;
            }
            Update();
            Changed += (s, e) => Update();
            return item;
        }
    }

    public class BarButtonItem : BarItem
    {
        public bool ActAsDropDown { get; set; }

        public BarButtonStyle ButtonStyle { get; set; }
    }

    public class BarStaticItem : BarItem
    {
        public DevExpress.XtraEditors.Controls.BorderStyles Border { get; set; }

        internal override ToolStripItem CreateBarItem() => Bind(new ToolStripLabel());
    }

    /// <summary>菜单里的勾选编辑项：EditValue 为是否勾选</summary>
    public class BarEditItem : BarItem
    {
        public object EditValue { get; set; }

        /// <summary>
        /// In menus this stub shows a BarEditItem as a menu item that is ticked only when EditValue
        /// is true, and a click never changes EditValue, while DevExpress hosts the item's editor
        /// there.
        /// </summary>
        internal override ToolStripItem CreateMenuItem()
        {
            var item = (ToolStripMenuItem)base.CreateMenuItem();
            item.Checked = EditValue as bool? ?? false;
            return item;
        }
    }

    public partial class BarSubItem
    {
        public event EventHandler GetItemData;

        public LinkPersistInfoCollection LinksPersistInfo { get; }

        public DefaultBoolean AllowDrawArrow { get; set; }

        public BarSubItem()
        {
            LinksPersistInfo = new LinkPersistInfoCollection(ItemLinks);
        }

        /// <summary>工具条上的下拉按钮：打开时按 ItemLinks 建下拉项</summary>
        internal override ToolStripItem CreateBarItem()
        {
            var item = new ToolStripDropDownButton();
            item.DropDownOpening += (s, e) =>
            {
                item.DropDownItems.Clear();
                var menu = (ToolStripMenuItem)CreateMenuItem();
                foreach (var sub in menu.DropDownItems.Cast<ToolStripItem>().ToList())
                {
                    item.DropDownItems.Add(sub);
                }
            };
            item.DropDownItems.Add(new ToolStripSeparator());
            return Bind(item);
        }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item, bool beginGroup = false)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; }

        public bool BeginGroup { get; }
    }

    public class LinkPersistInfoCollection
    {
        private readonly BarItemLinkCollection links;

        internal LinkPersistInfoCollection(BarItemLinkCollection links)
        {
            this.links = links;
        }

        public void AddRange(LinkPersistInfo[] infos)
        {
            foreach (var info in infos)
            {
                links.Add(info.Item, info.BeginGroup);
            }
        }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DisableClose { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool RotateWhenVertical { get; set; }
    }

    /// <summary>一条工具条：停靠在表单上沿，按 ItemLinks 放按钮</summary>
    public class Bar
    {
        private bool visible = true;

        public Bar()
        {
            LinksPersistInfo = new LinkPersistInfoCollection(ItemLinks);
        }

        internal ToolStrip Strip;

        public string BarName { get; set; }

        public string Text { get; set; }

        public int DockCol { get; set; }

        public int DockRow { get; set; }

        public int Offset { get; set; }

        public BarDockStyle DockStyle { get; set; }

        public BarCanDockStyle CanDockStyle { get; set; }

        public DefaultBoolean HideWhenMerging { get; set; }

        public BarOptions OptionsBar { get; } = new BarOptions();

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        public LinkPersistInfoCollection LinksPersistInfo { get; }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (Strip != null)
                {
                    Strip.Visible = value;
                }
            }
        }
    }

    public partial class BarManager
    {
        public bool AllowCustomization { get; set; }

        public List<Bar> Bars { get; } = new List<Bar>();

        public List<BarItem> Items { get; } = new List<BarItem>();

        public object Images { get; set; }

        public Bar MainMenu { get; set; }

        /// <summary>上沿的工具条放进上沿的停靠控件（有偏移的靠右）</summary>
        private void BuildBars()
        {
            var top = DockControls.FirstOrDefault(d => d.Dock == DockStyle.Top);
            if (top == null)
            {
                return;
            }
            // Only bars docked at the top are built, once at EndInit, into ToolStrips in the first
            // top BarDockControl. Other dock styles, later ItemLinks changes and a manager with no
            // top dock control show no bar, while DevExpress paints bars on every side and keeps
            // them updated.
            foreach (var bar in Bars.Where(b => b.DockStyle == BarDockStyle.Top).OrderByDescending(b => b.DockCol))
            {
                // Offset works only as a switch here: a positive value docks the bar to the right
                // at its natural width, otherwise the bar fills the row. DockRow is ignored, while
                // DevExpress places bars by row and by an Offset in pixels.
                var strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false, Dock = bar.Offset > 0 ? DockStyle.Right : DockStyle.Fill, AutoSize = bar.Offset > 0, Visible = bar.Visible };
                foreach (var link in bar.ItemLinks)
                {
                    if (link.BeginGroup && strip.Items.Count > 0)
                    {
                        strip.Items.Add(new ToolStripSeparator());
                    }
                    strip.Items.Add(link.Item.CreateBarItem());
                }
                bar.Strip = strip;
                top.Controls.Add(strip);
            }
        }
    }

    public partial class PopupMenu
    {
        public event EventHandler CloseUp;
    }
}
