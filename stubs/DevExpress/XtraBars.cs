// Stand-in for the DevExpress bars (XtraBars): bar items and popup menus shown as a WinForms ContextMenuStrip.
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

    public class BarItem : Component
    {
        public string Caption { get; set; }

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
            var item = new ToolStripMenuItem(Caption) { ShortcutKeyDisplayString = ShortcutKeyDisplayString };
            item.Click += (s, e) => PerformClick();
            return item;
        }
    }

    public class BarButtonItem : BarItem
    {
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

        internal override ToolStripItem CreateMenuItem()
        {
            var item = (ToolStripMenuItem)base.CreateMenuItem();
            item.Checked = Checked;
            return item;
        }
    }

    public class BarSubItem : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        internal override ToolStripItem CreateMenuItem()
        {
            var item = new ToolStripMenuItem(Caption);
            foreach (var check in ItemLinks.Select(l => l.Item).OfType<BarCheckItem>())
            {
                check.Owner = ItemLinks;
            }
            ItemLinks.Fill(item.DropDownItems);
            return item;
        }
    }

    public class BarManager : Component, ISupportInitialize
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
        }
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    /// <summary>弹出菜单：显示时按 ItemLinks 建 ContextMenuStrip</summary>
    public class PopupMenu : Component, ISupportInitialize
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
            menu.Closed += (s, e) => menu.BeginInvoke(new Action(menu.Dispose));
            menu.Show(screenPoint);
        }
    }
}
