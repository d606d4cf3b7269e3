// Stand-in for the terminal's TBControls TableControl: a table on a virtual-mode DataGridView that shows its data source's
// rows in its columns, asks its owner for cell text, style and custom drawing, and sorts through the CustomSort event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TBControls.TableControl.Model;
using TBControls.TableControl.Utils;

namespace TBControls.TableControl.Element
{
    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far,
    }

    /// <summary>列的出处（与模块的列来源一一对应）</summary>
    public enum EColumnSource
    {
        SystemTemplate,
        TemplateCustom,
        BoardCustom,
        IndexQuote,
    }

    /// <summary>Default：按字段值；StringClamp：按显示文本；Custom：按排序信息的比较器；Fixed：按字段值</summary>
    public enum ColumnSortMode
    {
        Default,
        StringClamp,
        Custom,
        Fixed,
    }

    public class TableAppearance
    {
        public Font Font { get; set; } = Control.DefaultFont;

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Color BorderColor { get; set; }

        public Color FocusBackColor { get; set; }

        public Color FocusBorderColor { get; set; }

        public HorzAlignment HAlignment { get; set; }

        public int FormatFlags { get; set; }
    }

    public class TableColumn
    {
        private SortOrder sortOrder;
        private bool visible = true;
        private int width;

        internal TableControl Owner;
        internal DataGridViewColumn GridColumn;

        public TableColumn()
        {
        }

        public TableColumn(string caption)
        {
            ColumnText = caption;
        }

        public string ColumnText { get; set; }

        public string ColumnName { get; set; }

        public string FieldName { get; set; }

        public EColumnSource Source { get; set; }

        public int ColumnIndex { get; set; }

        /// <summary>显示位置（用户可拖动列）</summary>
        public int DisplayIndex => GridColumn != null ? GridColumn.DisplayIndex : ColumnIndex;

        public int ColumnWidth
        {
            get => GridColumn != null ? GridColumn.Width : width;
            set
            {
                width = value;
                if (GridColumn != null && value > 0)
                {
                    GridColumn.Width = value;
                }
            }
        }

        public int MaxColumnWidth { get; set; }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (GridColumn != null)
                {
                    GridColumn.Visible = value;
                }
            }
        }

        public bool AllowBestFit { get; set; } = true;

        public bool Frozen { get; set; }

        public ColumnSortMode SortMode { get; set; }

        public SortOrder SortOrder
        {
            get => sortOrder;
            set
            {
                sortOrder = value;
                Owner?.OnColumnSortOrderChanged(this);
            }
        }

        public TableAppearance AppearanceHeader { get; } = new TableAppearance();

        public TableAppearance AppearanceCell { get; } = new TableAppearance();

        public override string ToString() => ColumnText;
    }

    public class TableColumnSortInfo
    {
        public TableColumnSortInfo(TableColumn column, SortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }

        public TableColumn Column { get; }

        public SortOrder SortOrder { get; }
    }

    /// <summary>排序信息：加入即给列设上排序方向，清空即取消所有列的排序</summary>
    public class TableSortInfoCollection
    {
        private readonly TableControl owner;

        internal TableSortInfoCollection(TableControl owner)
        {
            this.owner = owner;
        }

        public void Clear() => owner.ClearSort();

        public void Add(TableColumnSortInfo info) => info.Column.SortOrder = info.SortOrder;
    }

    public class TableColumnCollection : Collection<TableColumn>
    {
        private readonly TableControl owner;

        internal TableColumnCollection(TableControl owner)
        {
            this.owner = owner;
        }

        public TableColumn this[string fieldName] => ColumnByFieldName(fieldName);

        public void AddRange(IEnumerable<TableColumn> columns)
        {
            foreach (var c in columns)
            {
                Items.Add(c);
            }
            owner.RebuildColumns();
        }

        public bool Exists(Predicate<TableColumn> match) => this.Any(x => match(x));

        public TableColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(x => x.FieldName == fieldName);

        /// <summary>按显示位置排列的列</summary>
        public List<TableColumn> GetSortColumnsByDisplayIndex() => this.OrderBy(x => x.DisplayIndex).ToList();

        protected override void InsertItem(int index, TableColumn item)
        {
            base.InsertItem(index, item);
            owner.RebuildColumns();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.RebuildColumns();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.RebuildColumns();
        }
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public int RowHandle { get; set; }

        public int ListSourceIndex { get; set; }

        public TableAppearance Appearance { get; set; }

        public bool Handled { get; set; }
    }

    public class CustomRowCellEventArgs : RowCellStyleEventArgs
    {
        public TableColumn Column { get; set; }
    }

    /// <summary>单元格绘制完后的自绘：画布、区域与显示值</summary>
    public class CustomDrawCellEventArgs : CustomRowCellEventArgs
    {
        public Graphics Graphics { get; set; }

        public Rectangle Bounds { get; set; }

        public object Value { get; set; }
    }

    public class CellFormattingDisplayTextEventArgs : EventArgs
    {
        public int ListSourceIndex { get; set; }

        public TableColumn Column { get; set; }

        public string DisplayText { get; set; }
    }

    public class RowChangedEventArgs : EventArgs
    {
        public int OldRowIndex { get; set; }

        public int NewRowIndex { get; set; }
    }

    public class ColumnEventArgs : EventArgs
    {
        public TableColumn Column { get; set; }
    }

    public class CustomSortEventArgs : EventArgs
    {
        /// <summary>排好序的行对象</summary>
        public IEnumerable SortedList { get; set; }
    }
}

namespace TBControls.TableControl.Model
{
    using TBControls.TableControl.Element;

    public enum HitTestType
    {
        None,
        Header,
        ScrollableCell,
        RowHeader,
        TN_HitTestType_COLUMN = Header,
    }

    public enum BarItemDrawStype
    {
        ImageAndText,
        Image,
        Text,
    }

    public class HitTestInfo
    {
        public HitTestType Type { get; set; }

        public int RowHandle { get; set; } = -1;

        public int ColHandle { get; set; } = -1;

        public Point HitPoint { get; set; }

        public bool InRow => RowHandle >= 0;
    }

    public class TableRow
    {
        public int ListSourceIndex { get; set; }
    }
}

namespace TBControls.TableControl.Utils
{
    using TBControls.TableControl.Element;

    public class CustomColumnSortInfo<T>
    {
        public TableColumn Column { get; set; }

        public IComparer<T> Comparer { get; set; }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public object Object { get; }

        public string Text { get; }
    }

    public class GetActiveObjectInfoEventArgs : EventArgs
    {
        public Control SelectedControl { get; set; }

        public Point ControlMousePosition { get; set; }

        public ToolTipControlInfo Info { get; set; }
    }

    /// <summary>悬停时向订阅者要提示文本</summary>
    public class TableToolTipController
    {
        private readonly ToolTip toolTip = new ToolTip();
        private string lastText;

        public event EventHandler<GetActiveObjectInfoEventArgs> GetActiveObjectInfo;

        internal void OnMouseMove(Control control, Point location)
        {
            var e = new GetActiveObjectInfoEventArgs { SelectedControl = control, ControlMousePosition = location };
            GetActiveObjectInfo?.Invoke(this, e);
            var text = e.Info?.Text;
            if (text != lastText)
            {
                lastText = text;
                toolTip.SetToolTip(control, text);
            }
        }
    }

    public static class TableSortExtensions
    {
        /// <summary>按排序信息依次排序（稳定）：有比较器的用比较器，其余按列的排序方式取值比较</summary>
        public static IEnumerable<T> OrderBy<T>(this IQueryable<T> source, List<CustomColumnSortInfo<T>> sortInfos)
        {
            IOrderedEnumerable<T> ordered = null;
            foreach (var info in sortInfos)
            {
                var column = info.Column;
                if (column == null || column.SortOrder == SortOrder.None)
                {
                    continue;
                }
                var comparer = info.Comparer ?? Comparer<T>.Create((a, b) => column.Owner.CompareCells(column, a, b));
                var desc = column.SortOrder == SortOrder.Descending;
                ordered = ordered == null
                    ? (desc ? source.AsEnumerable().OrderByDescending(x => x, comparer) : source.AsEnumerable().OrderBy(x => x, comparer))
                    : (desc ? ordered.ThenByDescending(x => x, comparer) : ordered.ThenBy(x => x, comparer));
            }
            return ordered ?? source.AsEnumerable();
        }
    }
}

namespace TBControls.TableControl
{
    using TBControls.TableControl.Element;

    public class TableAppearances
    {
        public TableAppearance Row { get; } = new TableAppearance();

        public TableAppearance RowHeaderCell { get; } = new TableAppearance();

        public TableAppearance HeaderColumn { get; } = new TableAppearance();

        public TableAppearance SelectedRow { get; } = new TableAppearance();

        public TableAppearance FocusedRow { get; } = new TableAppearance();

        public TableAppearance LeftTopCell { get; } = new TableAppearance();

        public Color BorderColor { get; set; }
    }

    public class ScrollBarButton
    {
        public SolidBrush ArrowBrush { get; } = new SolidBrush(Color.Black);

        public SolidBrush ArrowBrushBack { get; } = new SolidBrush(Color.Transparent);
    }

    public class TableScrollBar
    {
        public Color BackColor { get; set; }

        public Color ThumbColor { get; set; }

        public Color HoverThumbColor { get; set; }

        public ScrollBarButton LeftButton { get; } = new ScrollBarButton();

        public ScrollBarButton RightButton { get; } = new ScrollBarButton();
    }

    /// <summary>表格底部的横向滚动条区：可放入一个内容控件（如三级板块栏）</summary>
    public class HorizontalScrollBarPanel : Panel
    {
        public HorizontalScrollBarPanel()
        {
            Dock = DockStyle.Bottom;
            Visible = false;
        }

        public int FixBarPanelHeight { get; set; }

        public TableScrollBar HorizontalScrollBar { get; } = new TableScrollBar();

        public void SetContent(Control content)
        {
            content.Dock = DockStyle.Fill;
            Controls.Add(content);
            Visible = true;
        }
    }

    /// <summary>
    /// 表格：以虚模式的 DataGridView 显示数据源的行；行柄为显示位置，数据源下标经排序映射得到。
    /// </summary>
    public class TableControl : Control
    {
        private readonly DataGridView grid;
        private readonly List<int> rows = new List<int>();
        private readonly List<TableColumn> sortedColumns = new List<TableColumn>();
        private readonly Dictionary<string, Func<object, object>> getters = new Dictionary<string, Func<object, object>>();
        private IList dataSource;
        private int updateCount;
        private bool rebuilding;
        private int focusedBeforeRebuild = -1;
        private int topRowIndex;

        public event EventHandler<CellFormattingDisplayTextEventArgs> CellFormattingDisplayText;
        public event EventHandler<RowCellStyleEventArgs> RowCellStyle;
        public event EventHandler<RowCellStyleEventArgs> CustomDrawCell;
        public event EventHandler<RowChangedEventArgs> TopRowChanged;
        public event EventHandler<RowChangedEventArgs> FocusedRowChanged;
        public event EventHandler<CustomSortEventArgs> CustomSort;
        public event EventHandler StartSorting;
        public event EventHandler EndSorting;
        public event EventHandler EscSorting;
        public event EventHandler<ColumnEventArgs> ManualColumnWidthChanged;
        public event EventHandler ManualColumnPositionChanged;

        public TableControl()
        {
            Columns = new TableColumnCollection(this);
            SortInfo = new TableSortInfoCollection(this);
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AllowUserToOrderColumns = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                RowHeadersWidth = 40,
                BorderStyle = BorderStyle.None,
                EnableHeadersVisualStyles = false,
            };
            grid.CellValueNeeded += (s, e) => e.Value = GetDisplayText(e.RowIndex, e.ColumnIndex);
            grid.CellPainting += Grid_CellPainting;
            grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            grid.Scroll += (s, e) =>
            {
                // Mono 纵向滚动也报 HorizontalScroll：按滚动后的顶行判断
                var top = TopRowIndex;
                if (top != topRowIndex)
                {
                    var old = topRowIndex;
                    topRowIndex = top;
                    TopRowChanged?.Invoke(this, new RowChangedEventArgs { OldRowIndex = old, NewRowIndex = top });
                }
            };
            grid.CurrentCellChanged += (s, e) =>
            {
                if (!rebuilding)
                {
                    FocusedRowChanged?.Invoke(this, new RowChangedEventArgs { NewRowIndex = FocusedRowHandle });
                }
            };
            grid.ColumnWidthChanged += (s, e) =>
            {
                if (!rebuilding)
                {
                    ManualColumnWidthChanged?.Invoke(this, new ColumnEventArgs { Column = e.Column.Tag as TableColumn });
                }
            };
            grid.ColumnDisplayIndexChanged += (s, e) =>
            {
                if (!rebuilding)
                {
                    ManualColumnPositionChanged?.Invoke(this, EventArgs.Empty);
                }
            };
            grid.MouseDown += (s, e) => OnMouseDown(e);
            grid.MouseUp += (s, e) => OnMouseUp(e);
            grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            grid.MouseMove += (s, e) =>
            {
                OnMouseMove(e);
                ToolTipController.OnMouseMove(this, e.Location);
            };
            grid.DragOver += (s, e) => OnDragOver(e);
            grid.DragDrop += (s, e) => OnDragDrop(e);
            grid.KeyDown += (s, e) =>
            {
                if (DisableKeyDown)
                {
                    OnKeyDown(e);
                }
            };
            grid.KeyPress += (s, e) => OnKeyPress(e);
            grid.KeyUp += (s, e) => OnKeyUp(e);
            Controls.Add(grid);
            Controls.Add(HorizontalScrollBarPanel);
        }

        public TableAppearances Appearances { get; } = new TableAppearances();

        public TableColumnCollection Columns { get; }

        public TableSortInfoCollection SortInfo { get; }

        public TableToolTipController ToolTipController { get; } = new TableToolTipController();

        public HorizontalScrollBarPanel HorizontalScrollBarPanel { get; } = new HorizontalScrollBarPanel();

        public TableScrollBar VerticalScrollBar { get; } = new TableScrollBar();

        public Color BackgroundColor
        {
            get => grid.BackgroundColor;
            set => grid.BackgroundColor = value;
        }

        public int ColumnHeadersHeight
        {
            get => grid.ColumnHeadersHeight;
            set
            {
                if (value > 0)
                {
                    grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                    grid.ColumnHeadersHeight = value;
                }
            }
        }

        public int DataRowHeight
        {
            get => grid.RowTemplate.Height;
            set
            {
                if (value > 0)
                {
                    grid.RowTemplate.Height = value;
                    foreach (DataGridViewRow r in grid.Rows)
                    {
                        r.Height = value;
                    }
                }
            }
        }

        public int RowHeadersWidth
        {
            get => grid.RowHeadersWidth;
            set => grid.RowHeadersWidth = Math.Max(4, value);
        }

        public bool MultiSelect
        {
            get => grid.MultiSelect;
            set => grid.MultiSelect = value;
        }

        /// <summary>为 true 时键盘事件交给宿主处理（经 OnKeyDown 转出）</summary>
        public bool DisableKeyDown { get; set; }

        public bool DrawColumnHeaderLine { get; set; } = true;

        public override bool Focused => grid.Focused || base.Focused;

        public new bool Focus() => grid.Focus();

        public override bool AllowDrop
        {
            get => grid.AllowDrop;
            set => grid.AllowDrop = value;
        }

        /// <summary>数据源（IList）；源内容增减后下次访问时同步行数</summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value as IList;
                ResetRows();
                if (sortedColumns.Count > 0)
                {
                    RefreshSort();
                }
            }
        }

        public int RowCount
        {
            get
            {
                SyncRows();
                return rows.Count;
            }
        }

        public IList<TableRow> Rows
        {
            get
            {
                SyncRows();
                return rows.Select(x => new TableRow { ListSourceIndex = x }).ToList();
            }
        }

        public IEnumerable<TableColumn> SortedColumns => sortedColumns.ToList();

        public int DisplayRowCount => grid.DisplayedRowCount(false);

        /// <summary>顶行：按纵向滚动条的滚动量算（Mono 的 FirstDisplayedScrollingRowIndex 总是 0）</summary>
        public int TopRowIndex
        {
            get => Math.Max(0, Math.Min(grid.RowCount - 1, grid.VerticalScrollingOffset / Math.Max(1, grid.RowTemplate.Height)));
            set
            {
                SyncRows();
                if (value >= 0 && value < grid.RowCount)
                {
                    try
                    {
                        grid.FirstDisplayedScrollingRowIndex = value;
                    }
                    catch (InvalidOperationException)
                    {
                        // 未显示时不能滚动
                    }
                }
            }
        }

        public int FocusedRowHandle
        {
            get => grid.CurrentCell?.RowIndex ?? -1;
            set
            {
                SyncRows();
                if (value < 0 || value >= grid.RowCount)
                {
                    return;
                }
                var col = grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible);
                if (col != null)
                {
                    try
                    {
                        grid.CurrentCell = grid[col.Index, value];
                    }
                    catch (InvalidOperationException)
                    {
                        // 未显示时不能设当前单元格
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Mono：表格还放不下一行时滚到该行越界（当前单元格已设好）
                    }
                }
            }
        }

        #region 行与数据源

        private int SourceCount => dataSource?.Count ?? 0;

        private void ResetRows()
        {
            rows.Clear();
            rows.AddRange(Enumerable.Range(0, SourceCount));
            ApplyRowCount();
        }

        private void ApplyRowCount() => ApplyRowCount(FocusedRowHandle);

        private void ApplyRowCount(int focused)
        {
            KeepFocus(focused, () =>
            {
                // 没有列时不能设行数（列建好后再设）
                if (grid.ColumnCount > 0 && grid.RowCount != rows.Count)
                {
                    grid.RowCount = rows.Count;
                }
            });
            grid.Invalidate();
        }

        /// <summary>
        /// 改动表格（设行数、重建列、Mono 无数据源时的重绑）时不报其间的焦点变化，之后回到原焦点行；
        /// 焦点行仍变了（如首次有行时落到第 1 行）则与用户移动焦点一样通知
        /// </summary>
        private void KeepFocus(int focused, Action change)
        {
            rebuilding = true;
            try
            {
                change();
                if (focused >= 0 && focused < grid.RowCount && FocusedRowHandle != focused)
                {
                    FocusedRowHandle = focused;
                }
            }
            finally
            {
                rebuilding = false;
            }
            if (FocusedRowHandle >= 0 && FocusedRowHandle != focused)
            {
                FocusedRowChanged?.Invoke(this, new RowChangedEventArgs { NewRowIndex = FocusedRowHandle });
            }
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            KeepFocus(FocusedRowHandle, () => base.OnBindingContextChanged(e));
        }

        /// <summary>数据源条数变了：按源顺序重排，有排序则重新排序</summary>
        private void SyncRows()
        {
            if (rows.Count == SourceCount)
            {
                return;
            }
            ResetRows();
            if (sortedColumns.Count > 0)
            {
                ApplySort();
            }
        }

        public object GetRow(int rowHandle)
        {
            SyncRows();
            return rowHandle >= 0 && rowHandle < rows.Count ? dataSource[rows[rowHandle]] : null;
        }

        public int GetListSourceIndex(int rowHandle)
        {
            SyncRows();
            return rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : -1;
        }

        /// <summary>数据源下标对应的行柄</summary>
        public int GetDataRowIndex(int listSourceIndex)
        {
            SyncRows();
            return rows.IndexOf(listSourceIndex);
        }

        /// <summary>文本（行对象的 ToString）对应的行柄</summary>
        public int GetDataRowIndex(string key)
        {
            SyncRows();
            for (int i = 0; i < rows.Count; i++)
            {
                if (dataSource[rows[i]]?.ToString() == key)
                {
                    return i;
                }
            }
            return -1;
        }

        public int[] GetSelectedRows()
        {
            return grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(x => x).ToArray();
        }

        public int[] GetVisibleRows()
        {
            SyncRows();
            var top = TopRowIndex;
            var count = Math.Min(rows.Count - top, DisplayRowCount + 1);
            return count <= 0 ? new int[0] : Enumerable.Range(top, count).ToArray();
        }

        public void SelectRow(int rowHandle)
        {
            SyncRows();
            if (rowHandle >= 0 && rowHandle < grid.RowCount)
            {
                grid.Rows[rowHandle].Selected = true;
            }
        }

        public void SelectRows(int[] rowHandles)
        {
            grid.ClearSelection();
            foreach (var r in rowHandles ?? new int[0])
            {
                SelectRow(r);
            }
        }

        public void SelectAll() => grid.SelectAll();

        public void ScrollViewToRow(int rowHandle)
        {
            FocusedRowHandle = rowHandle;
            TopRowIndex = Math.Max(0, rowHandle - DisplayRowCount / 2);
        }

        #endregion

        #region 单元格取值、文本与绘制

        private Func<object, object> Getter(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return x => null;
            }
            if (!getters.TryGetValue(fieldName, out var getter))
            {
                getter = row =>
                {
                    object value = row;
                    foreach (var part in fieldName.Split('.'))
                    {
                        if (value == null)
                        {
                            return null;
                        }
                        var type = value.GetType();
                        var p = type.GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                        if (p != null)
                        {
                            value = p.GetValue(value, null);
                            continue;
                        }
                        var f = type.GetField(part, BindingFlags.Public | BindingFlags.Instance);
                        if (f == null)
                        {
                            return null;
                        }
                        value = f.GetValue(value);
                    }
                    return value;
                };
                getters[fieldName] = getter;
            }
            return getter;
        }

        private string GetDisplayText(int rowHandle, int gridColumnIndex)
        {
            var column = grid.Columns[gridColumnIndex].Tag as TableColumn;
            var listIndex = GetListSourceIndex(rowHandle);
            if (column == null || listIndex < 0)
            {
                return string.Empty;
            }
            return GetDisplayText(listIndex, column);
        }

        internal string GetDisplayText(int listSourceIndex, TableColumn column)
        {
            var e = new CellFormattingDisplayTextEventArgs
            {
                ListSourceIndex = listSourceIndex,
                Column = column,
                DisplayText = Convert.ToString(Getter(column.FieldName)(dataSource[listSourceIndex])),
            };
            CellFormattingDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        /// <summary>无比较器的列：StringClamp 比较显示文本，其余比较字段值</summary>
        internal int CompareCells(TableColumn column, object a, object b)
        {
            if (column.SortMode == ColumnSortMode.StringClamp)
            {
                return string.CompareOrdinal(GetDisplayText(dataSource.IndexOf(a), column), GetDisplayText(dataSource.IndexOf(b), column));
            }
            var getter = Getter(column.FieldName);
            return Comparer<object>.Default.Compare(getter(a), getter(b));
        }

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            var column = grid.Columns[e.ColumnIndex].Tag as TableColumn;
            var listIndex = GetListSourceIndex(e.RowIndex);
            if (column == null || listIndex < 0)
            {
                return;
            }
            var args = new CustomDrawCellEventArgs
            {
                RowHandle = e.RowIndex,
                ListSourceIndex = listIndex,
                Column = column,
                Appearance = new TableAppearance
                {
                    Font = column.AppearanceCell.Font ?? Appearances.Row.Font,
                    ForeColor = e.CellStyle.ForeColor,
                    BackColor = Color.Transparent,
                    HAlignment = column.AppearanceCell.HAlignment,
                },
                Graphics = e.Graphics,
                Bounds = e.CellBounds,
                Value = e.FormattedValue,
            };
            RowCellStyle?.Invoke(this, args);
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            if (!selected && args.Appearance.BackColor != Color.Transparent && !args.Appearance.BackColor.IsEmpty)
            {
                e.CellStyle.BackColor = args.Appearance.BackColor;
            }
            else if (selected && !Appearances.SelectedRow.BackColor.IsEmpty)
            {
                e.CellStyle.SelectionBackColor = Appearances.SelectedRow.BackColor;
            }
            if (!args.Appearance.ForeColor.IsEmpty)
            {
                e.CellStyle.ForeColor = args.Appearance.ForeColor;
                e.CellStyle.SelectionForeColor = args.Appearance.ForeColor;
            }
            e.CellStyle.Font = args.Appearance.Font;
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            args.Handled = false;
            CustomDrawCell?.Invoke(this, args);
            e.Handled = true;
        }

        #endregion

        #region 列

        internal void RebuildColumns()
        {
            // 清列时丢了当前单元格：记下清列前的焦点行，列建好后回到该行
            if (grid.ColumnCount > 0)
            {
                focusedBeforeRebuild = FocusedRowHandle;
            }
            rebuilding = true;
            try
            {
                foreach (var old in sortedColumns.ToList())
                {
                    if (!Columns.Contains(old))
                    {
                        sortedColumns.Remove(old);
                    }
                }
                grid.Columns.Clear();
                foreach (var c in Columns.OrderBy(x => x.ColumnIndex))
                {
                    c.Owner = this;
                    var gc = new DataGridViewTextBoxColumn
                    {
                        HeaderText = c.ColumnText,
                        Name = c.ColumnName ?? c.FieldName,
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        Visible = c.Visible,
                        Frozen = false,
                        Tag = c,
                    };
                    if (c.ColumnWidth > 0)
                    {
                        gc.Width = c.ColumnWidth;
                    }
                    gc.DefaultCellStyle.Alignment = c.AppearanceCell.HAlignment == HorzAlignment.Near ? DataGridViewContentAlignment.MiddleLeft
                        : c.AppearanceCell.HAlignment == HorzAlignment.Center ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleRight;
                    c.GridColumn = gc;
                    grid.Columns.Add(gc);
                    if (c.SortOrder != SortOrder.None && !sortedColumns.Contains(c))
                    {
                        sortedColumns.Add(c);
                    }
                }
                UpdateSortGlyphs();
            }
            finally
            {
                rebuilding = false;
            }
            ApplyRowCount(focusedBeforeRebuild);
        }

        internal void OnColumnSortOrderChanged(TableColumn column)
        {
            if (column.SortOrder == SortOrder.None)
            {
                sortedColumns.Remove(column);
            }
            else if (!sortedColumns.Contains(column))
            {
                sortedColumns.Add(column);
            }
            UpdateSortGlyphs();
        }

        private void UpdateSortGlyphs()
        {
            foreach (DataGridViewColumn gc in grid.Columns)
            {
                gc.HeaderCell.SortGlyphDirection = (gc.Tag as TableColumn)?.SortOrder ?? SortOrder.None;
            }
        }

        /// <summary>按内容与表头文本调整列宽，每列另加 addWidth</summary>
        public void BestFitAllColumns(int addWidth)
        {
            rebuilding = true;
            try
            {
                foreach (DataGridViewColumn gc in grid.Columns)
                {
                    var c = (TableColumn)gc.Tag;
                    if (!gc.Visible || !c.AllowBestFit)
                    {
                        continue;
                    }
                    var width = PreferredWidth(gc) + addWidth;
                    gc.Width = c.MaxColumnWidth > 0 ? Math.Min(width, c.MaxColumnWidth) : width;
                }
            }
            finally
            {
                rebuilding = false;
            }
        }

        public void BestFitColumns() => BestFitAllColumns(0);

        /// <summary>列头与各行显示文本中最宽者的宽度</summary>
        private int PreferredWidth(DataGridViewColumn gc)
        {
            var font = ((TableColumn)gc.Tag).AppearanceCell.Font ?? Appearances.Row.Font;
            return Enumerable.Range(0, RowCount).Select(r => TextRenderer.MeasureText(GetDisplayText(r, gc.Index) ?? string.Empty, font).Width)
                .Concat(new[] { TextRenderer.MeasureText(gc.HeaderText, grid.ColumnHeadersDefaultCellStyle.Font ?? font).Width }).Max() + 12;
        }

        public void BestFitColumns(bool onlyVisibleRows, bool onlyWider) => BestFitAllColumns(0);

        /// <summary>内容比列宽宽时加宽该列；有列被加宽时返回 true</summary>
        public bool BestFitColumnsContentWidth()
        {
            var changed = false;
            foreach (DataGridViewColumn gc in grid.Columns)
            {
                var c = (TableColumn)gc.Tag;
                if (!gc.Visible || !c.AllowBestFit)
                {
                    continue;
                }
                var width = PreferredWidth(gc);
                if (c.MaxColumnWidth > 0)
                {
                    width = Math.Min(width, c.MaxColumnWidth);
                }
                if (width > gc.Width)
                {
                    rebuilding = true;
                    gc.Width = width;
                    rebuilding = false;
                    changed = true;
                }
            }
            return changed;
        }

        #endregion

        #region 排序

        public void ClearSort()
        {
            foreach (var c in sortedColumns.ToList())
            {
                c.SortOrder = SortOrder.None;
            }
        }

        /// <summary>按当前排序列重排（行对象不变，行柄随之改变）</summary>
        public void RefreshSort()
        {
            SyncRows();
            StartSorting?.Invoke(this, EventArgs.Empty);
            ApplySort();
            EndSorting?.Invoke(this, EventArgs.Empty);
        }

        private void ApplySort()
        {
            rows.Clear();
            rows.AddRange(Enumerable.Range(0, SourceCount));
            if (sortedColumns.Count > 0 && dataSource != null)
            {
                IEnumerable sorted;
                if (CustomSort != null)
                {
                    var e = new CustomSortEventArgs();
                    CustomSort(this, e);
                    sorted = e.SortedList;
                }
                else
                {
                    var infos = sortedColumns.Select(c => new CustomColumnSortInfo<object> { Column = c }).ToList();
                    sorted = dataSource.Cast<object>().AsQueryable().OrderBy(infos);
                }
                if (sorted != null)
                {
                    var index = new Dictionary<object, int>(new ReferenceComparer());
                    for (int i = 0; i < dataSource.Count; i++)
                    {
                        if (dataSource[i] != null && !index.ContainsKey(dataSource[i]))
                        {
                            index.Add(dataSource[i], i);
                        }
                    }
                    var order = sorted.Cast<object>().Where(x => x != null && index.ContainsKey(x)).Select(x => index[x]).ToList();
                    if (order.Count == rows.Count)
                    {
                        rows.Clear();
                        rows.AddRange(order);
                    }
                }
            }
            ApplyRowCount();
        }

        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !(grid.Columns[e.ColumnIndex].Tag is TableColumn column))
            {
                return;
            }
            if (ModifierKeys == Keys.Control)
            {
                column.SortOrder = SortOrder.None;
                RefreshSort();
                EscSorting?.Invoke(this, EventArgs.Empty);
                return;
            }
            var order = column.SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            if (ModifierKeys != Keys.Shift)
            {
                ClearSort();
            }
            column.SortOrder = order;
            RefreshSort();
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }

        #endregion

        #region 键盘、命中与刷新

        /// <summary>表格自身的按键（翻页、首尾）；处理了返回 true</summary>
        public bool ProcessKeyDown(KeyEventArgs e)
        {
            if (e.Modifiers != Keys.None)
            {
                return false;
            }
            switch (e.KeyCode)
            {
                case Keys.PageDown:
                case Keys.PageUp:
                case Keys.Home:
                case Keys.End:
                    ProcessTableKey(e.KeyCode);
                    e.Handled = true;
                    return true;
            }
            return false;
        }

        /// <summary>移动焦点行</summary>
        public void ProcessTableKey(Keys key)
        {
            var count = RowCount;
            if (count == 0)
            {
                return;
            }
            var row = FocusedRowHandle;
            switch (key)
            {
                case Keys.Down: row++; break;
                case Keys.Up: row--; break;
                case Keys.PageDown: row += Math.Max(1, DisplayRowCount); break;
                case Keys.PageUp: row -= Math.Max(1, DisplayRowCount); break;
                case Keys.Home: row = 0; break;
                case Keys.End: row = count - 1; break;
            }
            row = Math.Max(0, Math.Min(count - 1, row));
            grid.ClearSelection();
            FocusedRowHandle = row;
            SelectRow(row);
        }

        public HitTestInfo CalcHitInfo(Point pt)
        {
            var h = grid.HitTest(pt.X, pt.Y);
            var info = new HitTestInfo { HitPoint = pt };
            switch (h.Type)
            {
                case DataGridViewHitTestType.ColumnHeader:
                    info.Type = HitTestType.Header;
                    info.ColHandle = Columns.IndexOf(grid.Columns[h.ColumnIndex].Tag as TableColumn);
                    break;
                case DataGridViewHitTestType.Cell:
                    info.Type = HitTestType.ScrollableCell;
                    info.RowHandle = h.RowIndex;
                    info.ColHandle = Columns.IndexOf(grid.Columns[h.ColumnIndex].Tag as TableColumn);
                    break;
                case DataGridViewHitTestType.RowHeader:
                    info.Type = HitTestType.RowHeader;
                    info.RowHandle = h.RowIndex;
                    break;
            }
            return info;
        }

        public void BeginUpdate() => updateCount++;

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
            {
                ApplyAppearances();
            }
        }

        private void ApplyAppearances()
        {
            grid.DefaultCellStyle.Font = Appearances.Row.Font;
            grid.ColumnHeadersDefaultCellStyle.Font = Columns.FirstOrDefault()?.AppearanceHeader.Font ?? Appearances.Row.Font;
            if (!Appearances.Row.BackColor.IsEmpty)
            {
                grid.DefaultCellStyle.BackColor = Appearances.Row.BackColor;
            }
            if (!Appearances.HeaderColumn.BackColor.IsEmpty)
            {
                grid.ColumnHeadersDefaultCellStyle.BackColor = Appearances.HeaderColumn.BackColor;
            }
            if (!Appearances.HeaderColumn.ForeColor.IsEmpty)
            {
                grid.ColumnHeadersDefaultCellStyle.ForeColor = Appearances.HeaderColumn.ForeColor;
            }
            if (!Appearances.RowHeaderCell.BackColor.IsEmpty)
            {
                grid.RowHeadersDefaultCellStyle.BackColor = Appearances.RowHeaderCell.BackColor;
            }
            grid.Invalidate();
        }

        /// <summary>行情变动后请求重绘</summary>
        public void RequireInvalidate()
        {
            SyncRows();
            grid.Invalidate();
        }

        public override void Refresh()
        {
            SyncRows();
            ApplyAppearances();
            base.Refresh();
        }

        public new DragDropEffects DoDragDrop(object data, DragDropEffects allowedEffects) => grid.DoDragDrop(data, allowedEffects);

        public new Point PointToClient(Point p) => grid.PointToClient(p);

        #endregion
    }
}
