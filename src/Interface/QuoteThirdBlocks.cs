/*
 * Shows a title above a scrolling flow of toggle-style buttons, one per block. InitBlocksData sets
 * the title and the selection, then builds the buttons. A click records the block, closes the
 * hosting drop-down and raises SelectedItemChanged. GetContentSize measures the built buttons to
 * size the drop-down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.Interface
{
    /// <summary>
    /// 三级板块的弹出选择面板：每个三级板块一个按钮，点选即切换；溢出到工具条之外的板块也在这里。
    /// </summary>
    public class QuoteThirdBlocks : UserControl
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(4) };
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        private List<TypeItemEntity> typeItemList = new List<TypeItemEntity>();

        public QuoteThirdBlocks()
        {
            // WinForms docks the last-added control first, so the Fill panel is added before the
            // Top title. In the other order the panel would fill the whole area and the title
            // would overlap it.
            Controls.Add(panel);
            Controls.Add(title);
        }

        /// <summary>
        /// 弹出框按内容算出的宽度；为 0 时下次重新计算
        /// </summary>
        public static int CorrectWidth { get; set; }

        public event EventHandler SelectedItemChanged;

        public TypeItemEntity SelectedTypeItem { get; set; }

        public List<TypeItemEntity> TypeItemList
        {
            set
            {
                // A null list is treated as empty, and old buttons are removed before the new ones
                // are built.
                typeItemList = value ?? new List<TypeItemEntity>();
                panel.Controls.Clear();
                foreach (var item in typeItemList)
                {
                    // Checked is set by reference against SelectedTypeItem at build time, so the
                    // selection must be set before the list, as InitBlocksData does. Blocks with
                    // IsVisible false get a bold font.
                    var button = new CheckBox
                    {
                        Appearance = Appearance.Button,
                        AutoSize = true,
                        Text = item.Text,
                        Tag = item,
                        Checked = item == SelectedTypeItem,
                        Font = item.IsVisible ? Font : new Font(Font, FontStyle.Bold),
                    };
                    button.Click += (s, e) =>
                    {
                        // Stores the clicked block, then closes the drop-down whether it hosts
                        // this control directly or through one wrapper, and only after that raises
                        // SelectedItemChanged.
                        SelectedTypeItem = (TypeItemEntity)((Control)s).Tag;
                        (Parent as ToolStripDropDown ?? Parent?.Parent as ToolStripDropDown)?.Close();
                        SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                    };
                    panel.Controls.Add(button);
                }
            }
        }

        /// <summary>
        /// 载入二级板块下的三级板块（工具条上放不下的以粗体显示）
        /// </summary>
        public void InitBlocksData(string fullTitle, List<TypeItemEntity> items, TypeItemEntity selectedItem)
        {
            title.Text = fullTitle;
            SelectedTypeItem = selectedItem;
            TypeItemList = items;
        }

        /// <summary>
        /// 内容所需大小：按钮排成最多 8 列
        /// </summary>
        public Size GetContentSize()
        {
            var buttons = panel.Controls.Cast<Control>().ToList();
            var itemWidth = buttons.Count == 0 ? 60 : buttons.Max(x => x.PreferredSize.Width) + 6;
            var itemHeight = buttons.Count == 0 ? 24 : buttons.Max(x => x.PreferredSize.Height) + 6;
            // Columns are the button count clamped to 1..8, and rows round up. Ten buttons of 54
            // by 20 px give items of 60 by 26, 8 columns and 2 rows: width 492, height 22 + 52 +
            // 12 = 86, unless MinimumSize is larger.
            var columns = Math.Max(1, Math.Min(8, buttons.Count));
            var rows = (buttons.Count + columns - 1) / Math.Max(1, columns);
            var width = Math.Max(MinimumSize.Width, columns * itemWidth + 12);
            // The property is static, so every instance sees the last measured width.
            CorrectWidth = width;
            return new Size(width, Math.Max(MinimumSize.Height, title.Height + rows * itemHeight + 12));
        }
    }

    /// <summary>
    /// 表格列的比较器
    /// </summary>
    public interface ITableColumnCompare<T> : IComparer<T>
    {
    }
}
