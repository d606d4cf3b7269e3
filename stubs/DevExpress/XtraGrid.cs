// Stand-in for the DevExpress grid (XtraGrid): a WinForms grid control that shows its data source's rows in the view's
// columns (dotted field paths), sorts, selects, edits check/combo/spin/date cells in place and raises the view's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default,
    }

    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far,
    }

    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom,
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }

        public string FormatString { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public partial class AppearanceObject
    {
        public Font Font { get; set; } = System.Windows.Forms.Control.DefaultFont;

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public TextOptions TextOptions { get; } = new TextOptions();

        /// <summary>
        /// Only the font, the two colors and the horizontal alignment are copied, so the Use* flags
        /// in Options on the copy stay false. The DevExpress Clone copies the whole appearance,
        /// including its options.
        /// </summary>
        public AppearanceObject Clone()
        {
            var a = new AppearanceObject { Font = Font, BackColor = BackColor, ForeColor = ForeColor };
            a.TextOptions.HAlignment = TextOptions.HAlignment;
            return a;
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState
    {
        Normal,
        Hot,
        Pressed,
    }

    /// <summary>绘图缓存：包着 Graphics</summary>
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; }

        public void FillRectangle(Color color, Rectangle rect)
        {
            using (var b = new SolidBrush(color))
            {
                Graphics.FillRectangle(b, rect);
            }
        }
    }

    public class ObjectPainter
    {
        public AppearanceObject DefaultAppearance { get; } = new AppearanceObject();

        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs info)
        {
            if (info?.Text != null)
            {
                using (var b = new SolidBrush(painter.DefaultAppearance.ForeColor))
                {
                    cache.Graphics.DrawString(info.Text, System.Windows.Forms.Control.DefaultFont, b, info.Bounds.Location);
                }
            }
        }
    }

    public class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }

        public string Text { get; set; }
    }

    /// <summary>列头里的附加元素（排序标记）</summary>
    public class DrawElementInfo
    {
        public bool Visible { get; set; } = true;

        public ObjectPainter ElementPainter { get; } = new ObjectPainter();

        public ObjectInfoArgs ElementInfo { get; set; }
    }

    public class HeaderObjectInfoArgs
    {
        public ObjectState State { get; set; }

        public string Caption { get; set; }

        public Rectangle CaptionRect { get; set; }

        public List<DrawElementInfo> InnerElements { get; } = new List<DrawElementInfo>();
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending,
    }

    public enum SummaryItemType
    {
        Sum,
        Custom,
        None,
    }

    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize,
    }

    public class CustomSummaryEventArgs : EventArgs
    {
        public bool IsTotalSummary { get; set; }

        public CustomSummaryProcess SummaryProcess { get; set; }

        public object Item { get; set; }

        public object TotalValue { get; set; }
    }

    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.XtraGrid
{
    public class GridSummaryItem
    {
        public GridSummaryItem(SummaryItemType summaryType = SummaryItemType.None, string fieldName = null, string displayFormat = null)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            DisplayFormat = displayFormat;
        }

        public SummaryItemType SummaryType { get; set; }

        public string FieldName { get; set; }

        public string DisplayFormat { get; set; }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName = null, string displayFormat = null)
            : base(summaryType, fieldName, displayFormat)
        {
        }
    }

    /// <summary>排序列：改动后视图重排</summary>
    public class GridColumnSortInfoCollection : IEnumerable<GridColumnSortInfo>
    {
        private readonly List<GridColumnSortInfo> items = new List<GridColumnSortInfo>();
        private readonly GridView view;

        internal GridColumnSortInfoCollection(GridView view)
        {
            this.view = view;
        }

        public int Count => items.Count;

        public void Clear()
        {
            foreach (var i in items)
            {
                i.Column.sortOrder = ColumnSortOrder.None;
            }
            items.Clear();
            view.OnSortChanged();
        }

        public void Add(GridColumn column, ColumnSortOrder order) => Add(new GridColumnSortInfo(column, order));

        public void Add(GridColumnSortInfo info)
        {
            AddRange(new[] { info });
        }

        public void AddRange(GridColumnSortInfo[] infos)
        {
            foreach (var info in infos)
            {
                items.RemoveAll(x => x.Column == info.Column);
                if (info.SortOrder != ColumnSortOrder.None)
                {
                    items.Add(info);
                }
                info.Column.sortOrder = info.SortOrder;
            }
            view.OnSortChanged();
        }

        internal void Set(GridColumn column, ColumnSortOrder order)
        {
            items.RemoveAll(x => x.Column == column);
            if (order != ColumnSortOrder.None)
            {
                items.Add(new GridColumnSortInfo(column, order));
            }
            view.OnSortChanged();
        }

        public IEnumerator<GridColumnSortInfo> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// 表格控件：主视图画出数据源的行，鼠标与键盘交给视图处理。
    /// </summary>
    public partial class GridControl : System.Windows.Forms.Control, ISupportInitialize
    {
        private object dataSource;
        private GridView mainView;

        public GridControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = Color.Black;
        }

        public GridView MainView
        {
            get => mainView;
            set
            {
                mainView = value;
                if (value != null)
                {
                    value.GridControl = this;
                }
            }
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        /// <summary>数据源：IList（BindingList 的改动自动重画）</summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is IBindingList old)
                {
                    old.ListChanged -= OnListChanged;
                }
                dataSource = value;
                if (dataSource is IBindingList list)
                {
                    list.ListChanged += OnListChanged;
                }
                // Setting a data source here only re-reads rows and raises DataSourceChanged.
                // Columns are never created, even though OptionsBehavior.AutoPopulateColumns
                // defaults to true, so PopulateColumns must be called explicitly. DevExpress
                // generates columns automatically for an empty column set when that option is on.
                mainView?.RefreshData();
                mainView?.RaiseDataSourceChanged();
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && mainView != null && !mainView.OptionsBehavior.ImmediateUpdateRowPosition)
            {
                mainView.Invalidate();
                return;
            }
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action(() => OnListChanged(sender, e)));
                }
                return;
            }
            // 整表重置（重新加载）后，原先选中的行不再选中
            if (e.ListChangedType == ListChangedType.Reset)
            {
                mainView?.ClearSelection();
            }
            mainView?.RefreshData();
        }

        /// <summary>
        /// Empty in this stub, and EndInit is empty too. DevExpress holds back layout and data
        /// loading between BeginInit and EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            mainView?.Draw(e.Graphics, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            mainView?.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mainView?.OnMouseUp(e);
        }

        /// <summary>成批改动期间不重画</summary>
        public void BeginUpdate() => SuspendLayout();

        /// <summary>
        /// BeginUpdate above only calls SuspendLayout, which does not stop painting, so the grid
        /// can still repaint in the middle of a batch. EndUpdate then resumes layout and re-sorts
        /// the data. DevExpress instead locks repainting from BeginUpdate until the matching
        /// EndUpdate.
        /// </summary>
        public void EndUpdate()
        {
            ResumeLayout();
            mainView?.RefreshData();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (mainView != null)
            {
                mainView.TopRowIndex -= Math.Sign(e.Delta) * 3;
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            var key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || key == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            mainView?.OnKeyDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }

        public GridColumn Column { get; }

        public ColumnSortOrder SortOrder { get; }
    }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    }

    public partial class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    public partial class GridColumn
    {
        internal GridView view;
        internal ColumnSortOrder sortOrder;
        private int visibleIndex = -1;

        public string Caption { get; set; }

        public string FieldName { get; set; }

        public string Name { get; set; }

        /// <summary>列值的类型（PopulateColumns 由数据源得出）</summary>
        public Type ColumnType { get; set; } = typeof(object);

        /// <summary>固定在左或右（此表格只记下，不分区绘制）</summary>
        public FixedStyle Fixed { get; set; }

        public int Width { get; set; } = 75;

        public RepositoryItem ColumnEdit { get; set; }

        public ShowButtonModeEnum ShowButtonMode { get; set; }

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public List<GridSummaryItem> Summary { get; } = new List<GridSummaryItem>();

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        /// <summary>在视图列集合中的位置（设计器顺序）</summary>
        public int AbsoluteIndex => view?.Columns.IndexOf(this) ?? -1;

        public bool Visible
        {
            get => visibleIndex >= 0;
            set
            {
                if (value != Visible)
                {
                    VisibleIndex = value ? int.MaxValue : -1;
                }
            }
        }

        /// <summary>可见列中的位置；负值隐藏；设值时其它可见列顺延</summary>
        public int VisibleIndex
        {
            get => visibleIndex;
            set
            {
                if (view == null)
                {
                    visibleIndex = value;
                    return;
                }
                view.MoveColumn(this, value);
            }
        }

        internal void SetVisibleIndex(int index) => visibleIndex = index;

        public ColumnSortOrder SortOrder
        {
            get => sortOrder;
            set
            {
                sortOrder = value;
                view?.SortInfo.Set(this, value);
            }
        }

        public void BestFit()
        {
            view?.BestFit(this);
        }
    }

    public partial class GridColumnCollection : List<GridColumn>
    {
        private readonly GridView view;

        public GridColumnCollection()
        {
        }

        internal GridColumnCollection(GridView view)
        {
            this.view = view;
        }

        public new void AddRange(IEnumerable<GridColumn> columns)
        {
            foreach (var c in columns)
            {
                Add(c);
            }
        }

        public new void Add(GridColumn column)
        {
            base.Add(column);
            if (view == null)
            {
                return;
            }
            var index = column.VisibleIndex;
            column.SetVisibleIndex(-1);
            column.view = view;
            if (index >= 0)
            {
                view.MoveColumn(column, index, false);
            }
        }

        public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum
    {
        Default,
        ShowAlways,
        ShowForFocusedCell,
        ShowOnlyInEditor,
    }

    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }

        public int ListSourceRowIndex { get; set; }

        public object Value { get; set; }

        public string DisplayText { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class ColumnEventArgs : EventArgs
    {
        public ColumnEventArgs(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; }
    }

    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; }

        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; set; }

        public GridColumn Column { get; set; }

        public GraphicsCache Cache { get; set; }

        public Graphics Graphics => Cache.Graphics;

        public Rectangle Bounds { get; set; }

        public AppearanceObject Appearance { get; set; }

        public object CellValue { get; set; }

        public string DisplayText { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest
    {
        None,
        Column,
        RowCell,
        RowIndicator,
        EmptyRow,
        Footer,
    }

    public partial class GridHitInfo
    {
        public GridHitTest HitTest { get; set; }

        public int RowHandle { get; set; } = int.MinValue;

        public GridColumn Column { get; set; }

        public bool InRow => HitTest == GridHitTest.RowCell;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject { BackColor = Color.Black, ForeColor = Color.White };
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject { BackColor = Color.FromArgb(32, 48, 64), ForeColor = Color.White };
        public AppearanceObject FocusedRow { get; } = new AppearanceObject { BackColor = Color.FromArgb(32, 48, 64), ForeColor = Color.White };
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject VertLine { get; } = new AppearanceObject();
        public AppearanceObject FixedLine { get; } = new AppearanceObject();
        public AppearanceObject Preview { get; } = new AppearanceObject();
    }

    public class GridOptionsView
    {
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool RowAutoHeight { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowFooter { get; set; }
        public int BestFitMaxRowCount { get; set; } = -1;
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool KeepFocusedRowOnUpdate { get; set; } = true;
        public bool ImmediateUpdateRowPosition { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
    }

    public enum GridMultiSelectMode
    {
        RowSelect,
    }

    /// <summary>主从表：不支持，只记下设置</summary>
    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        /// <summary>只支持整行选择</summary>
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public int RowHandle { get; set; }

        public GridColumn Column { get; set; }

        public object CellValue { get; set; }

        public int ListSourceIndex { get; set; }

        public AppearanceObject Appearance { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellClickEventArgs : EventArgs
    {
        public MouseButtons Button { get; set; }

        public int Clicks { get; set; }

        public GridColumn Column { get; set; }

        public int RowHandle { get; set; }
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class ColumnHeaderCustomDrawEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }

        public GraphicsCache Cache { get; set; }

        public Graphics Graphics => Cache.Graphics;

        public Rectangle Bounds { get; set; }

        public AppearanceObject Appearance { get; set; }

        public HeaderObjectInfoArgs Info { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);

    /// <summary>表格自带的右键菜单</summary>
    public class GridViewMenu : DevExpress.Utils.Menu.DXSubMenuItem
    {
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public GridViewMenu Menu { get; set; }

        public GridHitInfo HitInfo { get; set; }

        public Point Point { get; set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>
    /// 表格视图：列、行（数据源按排序列排好的顺序，行句柄即显示位置）、焦点与选择、单元格编辑和绘制。
    /// </summary>
    public partial class GridView : BaseView
    {
        private readonly List<int> order = new List<int>();
        private int rowCount;
        private readonly HashSet<int> selected = new HashSet<int>();
        private int focusedRowHandle = int.MinValue;
        private int topRowIndex;
        private GridColumn focusedColumn;
        private int editRow = int.MinValue;
        private GridColumn editColumn;
        private object editValue;
        private System.Windows.Forms.Control editor;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo = new GridColumnSortInfoCollection(this);
        }

        public GridControl GridControl { get; set; }

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();

        public GridColumnCollection Columns { get; }

        public GridColumnSortInfoCollection SortInfo { get; }

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();

        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();

        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();

        public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();

        public BorderStyles BorderStyle { get; set; }

        public int FixedLineWidth { get; set; }

        public int ColumnPanelRowHeight { get; set; }

        public int RowHeight { get; set; }

        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;
        public event EventHandler ColumnPositionChanged;
        public event ColumnEventHandler ColumnWidthChanged;
        public event EventHandler EndSorting;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CellValueChangedEventHandler CellValueChanged;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;
        public event CustomSummaryEventHandler CustomSummaryCalculate;
        public event EventHandler ShownEditor;
        public event MouseEventHandler MouseDown;
        public event KeyEventHandler KeyDown;

        public event EventHandler RowCountChanged;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;
        public event RowCellClickEventHandler RowCellClick;
        public event MouseEventHandler MouseUp;


        public int BestFitMaxRowCount { get => OptionsView.BestFitMaxRowCount; set => OptionsView.BestFitMaxRowCount = value; }

        private IList List => GridControl?.DataSource is IListSource source ? source.GetList() : GridControl?.DataSource as IList;

        /// <summary>按数据源建列：DataTable 的列或行类型的属性</summary>
        public void PopulateColumns()
        {
            Columns.Clear();
            var list = List;
            var properties = list is ITypedList typed ? typed.GetItemProperties(null) : list != null && list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : null;
            foreach (PropertyDescriptor p in properties ?? new PropertyDescriptorCollection(null))
            {
                Columns.Add(new GridColumn { FieldName = p.Name, Caption = p.DisplayName, ColumnType = p.PropertyType, Visible = true });
            }
        }

        /// <summary>DataTable 数据源的行</summary>
        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row;

        public int RowCount => order.Count;

        public int DataRowCount => order.Count;

        public List<GridColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();

        public List<GridColumn> SortedColumns => SortInfo.Select(s => s.Column).ToList();

        public GridColumn FocusedColumn
        {
            get => focusedColumn ?? VisibleColumns.FirstOrDefault();
            set => focusedColumn = value;
        }

        public int FocusedRowHandle
        {
            get => focusedRowHandle;
            set
            {
                var handle = order.Count == 0 ? int.MinValue : Math.Max(0, Math.Min(value, order.Count - 1));
                if (handle == focusedRowHandle)
                {
                    return;
                }
                CloseEditor();
                var prev = focusedRowHandle;
                focusedRowHandle = handle;
                if (!OptionsSelection.MultiSelect || selected.Count <= 1)
                {
                    selected.Clear();
                    if (handle >= 0)
                    {
                        selected.Add(handle);
                    }
                }
                MakeRowVisible(handle);
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, handle));
                RaiseSelectionChanged();
                Invalidate();
            }
        }

        public int TopRowIndex
        {
            get => topRowIndex;
            set
            {
                var top = Math.Max(0, Math.Min(value, Math.Max(0, order.Count - VisibleRowCapacity)));
                var changed = top != topRowIndex;
                topRowIndex = top;
                Invalidate();
                if (changed)
                {
                    TopRowChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public System.Windows.Forms.Control ActiveEditor => editor;

        private int HeaderHeight => ColumnPanelRowHeight > 0 ? ColumnPanelRowHeight : Appearance.Row.Font.Height + 10;

        private int RowPixelHeight => RowHeight > 0 ? RowHeight : Appearance.Row.Font.Height + 8;

        private int FooterHeight => OptionsView.ShowFooter ? RowPixelHeight : 0;

        private int VisibleRowCapacity => GridControl == null ? 1 : Math.Max(1, (GridControl.ClientSize.Height - HeaderHeight - FooterHeight) / RowPixelHeight);

        #region 行

        public object GetRow(int rowHandle)
        {
            var list = List;
            if (list == null || rowHandle < 0 || rowHandle >= order.Count || order[rowHandle] >= list.Count)
            {
                return null;
            }
            return list[order[rowHandle]];
        }

        public object GetFocusedRow() => GetRow(focusedRowHandle);

        public int GetDataSourceRowIndex(int rowHandle) => rowHandle >= 0 && rowHandle < order.Count ? order[rowHandle] : -1;
        /// <summary>
        /// When the data source index is not in the current order, this returns -1 from
        /// List.IndexOf. DevExpress returns GridControl.InvalidRowHandle (int.MinValue) instead, so
        /// callers comparing against that constant will not see a miss here.
        /// </summary>
        public int GetRowHandle(int dataSourceIndex) => order.IndexOf(dataSourceIndex);

        public object GetRowCellValue(int rowHandle, GridColumn column) => GetValue(GetRow(rowHandle), column?.FieldName);

        private static object GetValue(object row, string path)
        {
            if (row == null || string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (row is DataRowView view)
            {
                return view.Row.Table.Columns.Contains(path) && view[path] != DBNull.Value ? view[path] : null;
            }
            foreach (var name in path.Split('.'))
            {
                var p = row.GetType().GetProperty(name);
                if (p == null)
                {
                    return null;
                }
                row = p.GetValue(row);
                if (row == null)
                {
                    return null;
                }
            }
            return row;
        }

        private static void SetValue(object row, string path, object value)
        {
            var names = path.Split('.');
            var owner = GetValue(row, string.Join(".", names.Take(names.Length - 1)));
            owner = names.Length == 1 ? row : owner;
            var p = owner?.GetType().GetProperty(names.Last());
            if (p == null || !p.CanWrite)
            {
                return;
            }
            var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
            }
            p.SetValue(owner, value);
        }

        /// <summary>重读数据源并按排序列重排</summary>
        public void RefreshData()
        {
            var list = List;
            order.Clear();
            if (list != null)
            {
                var rows = Enumerable.Range(0, list.Count);
                var sorts = SortInfo.ToList();
                if (sorts.Count > 0)
                {
                    IOrderedEnumerable<int> sorted = null;
                    foreach (var s in sorts)
                    {
                        var custom = s.Column.SortMode == ColumnSortMode.Custom && CustomColumnSort != null;
                        Func<int, object> key = i => custom ? list[i] : GetValue(list[i], s.Column.FieldName);
                        var comparer = Comparer<object>.Create(custom ? (Comparison<object>)((a, b) => CompareCustom(s, a, b)) : CompareValues);
                        sorted = sorted == null
                            ? (s.SortOrder == ColumnSortOrder.Descending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer))
                            : (s.SortOrder == ColumnSortOrder.Descending ? sorted.ThenByDescending(key, comparer) : sorted.ThenBy(key, comparer));
                    }
                    rows = sorted;
                }
                order.AddRange(rows);
            }
            if (order.Count != rowCount)
            {
                rowCount = order.Count;
                RowCountChanged?.Invoke(this, EventArgs.Empty);
            }
            selected.RemoveWhere(h => h >= order.Count);
            if (order.Count == 0)
            {
                focusedRowHandle = int.MinValue;
            }
            else if (focusedRowHandle < 0 || focusedRowHandle >= order.Count)
            {
                focusedRowHandle = Math.Min(Math.Max(focusedRowHandle, 0), order.Count - 1);
            }
            topRowIndex = Math.Max(0, Math.Min(topRowIndex, order.Count - 1));
            Invalidate();
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            return a is IComparable ca && a.GetType() == b.GetType() ? ca.CompareTo(b) : string.CompareOrdinal(a.ToString(), b.ToString());
        }

        internal void OnSortChanged()
        {
            RefreshData();
        }

        public void ClearSorting()
        {
            SortInfo.Clear();
        }

        public void SelectRow(int rowHandle)
        {
            if (rowHandle >= 0 && rowHandle < order.Count)
            {
                selected.Add(rowHandle);
                RaiseSelectionChanged();
                Invalidate();
            }
        }

        private void RaiseSelectionChanged() => SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs());

        /// <summary>
        /// Every row is selected whether or not OptionsSelection.MultiSelect is on. DevExpress
        /// ignores SelectAll when multiple selection is disabled.
        /// </summary>
        public void SelectAll()
        {
            selected.UnionWith(Enumerable.Range(0, order.Count));
            RaiseSelectionChanged();
            Invalidate();
        }

        public void ClearSelection()
        {
            selected.Clear();
            RaiseSelectionChanged();
            Invalidate();
        }

        public int[] GetSelectedRows() => selected.OrderBy(x => x).ToArray();

        public void MakeRowVisible(int rowHandle)
        {
            if (rowHandle < 0)
            {
                return;
            }
            if (rowHandle < topRowIndex)
            {
                topRowIndex = rowHandle;
            }
            else if (rowHandle >= topRowIndex + VisibleRowCapacity)
            {
                topRowIndex = rowHandle - VisibleRowCapacity + 1;
            }
        }

        public void Invalidate()
        {
            GridControl?.Invalidate();
        }

        public void InvalidateRowCell(int rowHandle, GridColumn column)
        {
            Invalidate();
        }

        /// <summary>
        /// Only repaints. The footer value still comes solely from the CustomSummaryCalculate
        /// handler at draw time, whereas DevExpress recalculates the total summaries here.
        /// </summary>
        public void UpdateTotalSummary()
        {
            Invalidate();
        }

        #endregion

        #region 列

        /// <summary>移列或隐藏列；位置变了时如库一样以该列为 sender 触发 ColumnPositionChanged（加入列集合时不触发）</summary>
        internal void MoveColumn(GridColumn column, int index, bool raise = true)
        {
            var old = column.VisibleIndex;
            var visible = VisibleColumns;
            visible.Remove(column);
            if (index >= 0)
            {
                visible.Insert(Math.Min(index, visible.Count), column);
            }
            else
            {
                column.SetVisibleIndex(-1);
            }
            for (var i = 0; i < visible.Count; i++)
            {
                visible[i].SetVisibleIndex(i);
            }
            Invalidate();
            if (raise && column.VisibleIndex != old)
            {
                ColumnPositionChanged?.Invoke(column, EventArgs.Empty);
            }
        }

        public void BestFitColumns()
        {
            foreach (var c in VisibleColumns)
            {
                BestFit(c);
            }
            Invalidate();
        }

        internal void BestFit(GridColumn column)
        {
            if (!column.OptionsColumn.AllowSize && column.Width > 0)
            {
                return;
            }
            var font = Appearance.Row.Font;
            var width = TextRenderer.MeasureText(column.Caption ?? string.Empty, column.AppearanceHeader.Font ?? font).Width + 14;
            var rows = OptionsView.BestFitMaxRowCount > 0 ? Math.Min(OptionsView.BestFitMaxRowCount, order.Count) : order.Count;
            for (var i = 0; i < rows; i++)
            {
                width = Math.Max(width, TextRenderer.MeasureText(GetDisplayText(i, column) ?? string.Empty, font).Width + 10);
            }
            if (column.Width != width)
            {
                column.Width = width;
                ColumnWidthChanged?.Invoke(this, new ColumnEventArgs(column));
            }
        }

        #endregion

        #region 文本与绘制

        /// <summary>单元格文本：格式化值，经编辑器与 CustomColumnDisplayText 定稿</summary>
        public string GetDisplayText(int rowHandle, GridColumn column)
        {
            var value = GetRowCellValue(rowHandle, column);
            string text;
            if (value is IFormattable f && !string.IsNullOrEmpty(column.DisplayFormat.FormatString))
            {
                text = f.ToString(column.DisplayFormat.FormatString, null);
            }
            else
            {
                // Dates with no format string are always shown as yyyy-MM-dd. DevExpress uses the
                // current culture's short date pattern by default.
                text = value is DateTime d ? d.ToString("yyyy-MM-dd") : value?.ToString() ?? string.Empty;
            }
            if (column.ColumnEdit != null && value != null)
            {
                text = column.ColumnEdit.GetDisplayText(value, text);
            }
            var e = new CustomColumnDisplayTextEventArgs { Column = column, ListSourceRowIndex = GetDataSourceRowIndex(rowHandle), Value = value, DisplayText = text };
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }


        private IEnumerable<Tuple<GridColumn, Rectangle>> ColumnBounds(int y, int height)
        {
            var x = IndicatorOffset;
            foreach (var c in VisibleColumns)
            {
                yield return Tuple.Create(c, new Rectangle(x, y, c.Width, height));
                x += c.Width;
            }
        }

        internal void Draw(Graphics g, Rectangle client)
        {
            var cache = new GraphicsCache(g);
            using (var back = new SolidBrush(Appearance.Empty.BackColor.IsEmpty ? Appearance.Row.BackColor : Appearance.Empty.BackColor))
            {
                g.FillRectangle(back, client);
            }
            foreach (var cb in ColumnBounds(0, HeaderHeight))
            {
                DrawHeader(cache, cb.Item1, cb.Item2);
            }
            var y = HeaderHeight;
            for (var h = topRowIndex; h < order.Count && y < client.Height - FooterHeight; h++, y += RowPixelHeight)
            {
                DrawRowIndicator(cache, h, new Rectangle(0, y, IndicatorOffset, RowPixelHeight));
                foreach (var cb in ColumnBounds(y, RowPixelHeight))
                {
                    if (cb.Item2.Left < client.Right)
                    {
                        DrawCell(cache, h, cb.Item1, cb.Item2);
                    }
                }
            }
            if (OptionsView.ShowFooter)
            {
                DrawFooter(cache, client.Height - FooterHeight);
            }
        }

        private void DrawHeader(GraphicsCache cache, GridColumn column, Rectangle bounds)
        {
            var info = new HeaderObjectInfoArgs { Caption = column.Caption ?? string.Empty, CaptionRect = Rectangle.Inflate(bounds, -3, -3) };
            if (column.SortOrder != ColumnSortOrder.None)
            {
                info.InnerElements.Add(new DrawElementInfo
                {
                    ElementInfo = new ObjectInfoArgs { Text = column.SortOrder == ColumnSortOrder.Ascending ? "▲" : "▼", Bounds = new Rectangle(bounds.Right - 14, bounds.Top + 3, 12, bounds.Height - 6) },
                });
            }
            var appearance = column.AppearanceHeader.Clone();
            var e = new ColumnHeaderCustomDrawEventArgs { Column = column, Cache = cache, Bounds = bounds, Appearance = appearance, Info = info };
            CustomDrawColumnHeader?.Invoke(this, e);
            if (!e.Handled)
            {
                cache.FillRectangle(Color.FromArgb(40, 40, 40), bounds);
                TextRenderer.DrawText(cache.Graphics, info.Caption, appearance.Font, bounds, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
        }

        private void DrawCell(GraphicsCache cache, int rowHandle, GridColumn column, Rectangle bounds)
        {
            var isSelected = selected.Contains(rowHandle);
            var appearance = column.AppearanceCell.Clone();
            var row = isSelected ? (rowHandle == focusedRowHandle ? Appearance.FocusedRow : Appearance.SelectedRow) : Appearance.Row;
            appearance.Font = Appearance.Row.Font;
            appearance.BackColor = row.BackColor;
            appearance.ForeColor = row.ForeColor.IsEmpty ? Appearance.Row.ForeColor : row.ForeColor;
            var value = GetRowCellValue(rowHandle, column);
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs { RowHandle = rowHandle, Column = column, CellValue = value, ListSourceIndex = GetDataSourceRowIndex(rowHandle), Appearance = appearance });
            var filled = appearance.BackColor;
            cache.FillRectangle(filled, bounds);
            var e = new RowCellCustomDrawEventArgs { RowHandle = rowHandle, Column = column, Cache = cache, Bounds = bounds, Appearance = appearance, CellValue = value, DisplayText = GetDisplayText(rowHandle, column) };
            CustomDrawCell?.Invoke(this, e);
            if (e.Handled)
            {
                return;
            }
            if (appearance.BackColor != filled)
            {
                cache.FillRectangle(appearance.BackColor, bounds);
            }
            if (value is bool b && !(column.ColumnEdit is RepositoryItemComboBox))
            {
                var box = new Rectangle(bounds.X + (bounds.Width - 13) / 2, bounds.Y + (bounds.Height - 13) / 2, 13, 13);
                ControlPaint.DrawCheckBox(cache.Graphics, box, b ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                return;
            }
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
            flags |= appearance.TextOptions.HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter
                : appearance.TextOptions.HAlignment == HorzAlignment.Far ? TextFormatFlags.Right
                : appearance.TextOptions.HAlignment == HorzAlignment.Near ? TextFormatFlags.Left
                : value is string || value == null && column.ColumnEdit == null ? TextFormatFlags.Left : TextFormatFlags.Right;
            TextRenderer.DrawText(cache.Graphics, e.DisplayText, appearance.Font, Rectangle.Inflate(bounds, -3, 0), appearance.ForeColor, flags);
        }

        private void DrawFooter(GraphicsCache cache, int y)
        {
            foreach (var cb in ColumnBounds(y, FooterHeight))
            {
                cache.FillRectangle(Color.FromArgb(30, 30, 30), cb.Item2);
                var item = cb.Item1.Summary.FirstOrDefault(s => s.SummaryType != SummaryItemType.None && s.FieldName != null);
                if (item == null)
                {
                    continue;
                }
                // Only the Finalize stage is raised, once per footer cell, with no Start or
                // Calculate passes over the rows. Sum summaries are also never computed, so a
                // footer cell stays blank unless the handler sets TotalValue. DevExpress computes
                // Sum itself and runs all three stages for Custom summaries.
                var e = new CustomSummaryEventArgs { IsTotalSummary = true, SummaryProcess = CustomSummaryProcess.Finalize, Item = item };
                CustomSummaryCalculate?.Invoke(this, e);
                var text = e.TotalValue == null ? string.Empty : string.Format(item.DisplayFormat ?? "{0}", e.TotalValue);
                TextRenderer.DrawText(cache.Graphics, text, Appearance.Row.Font, Rectangle.Inflate(cb.Item2, -3, 0), Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
        }

        #endregion

        #region 鼠标、键盘与编辑

        public GridHitInfo CalcHitInfo(Point pt)
        {
            var hit = new GridHitInfo { HitPoint = pt };
            var x = IndicatorOffset;
            foreach (var c in VisibleColumns)
            {
                if (pt.X >= x && pt.X < x + c.Width)
                {
                    hit.Column = c;
                }
                x += c.Width;
            }
            if (pt.Y < HeaderHeight)
            {
                hit.HitTest = hit.Column != null ? GridHitTest.Column : GridHitTest.None;
            }
            else if (OptionsView.ShowFooter && GridControl != null && pt.Y >= GridControl.ClientSize.Height - FooterHeight)
            {
                hit.HitTest = GridHitTest.Footer;
            }
            else
            {
                var handle = topRowIndex + (pt.Y - HeaderHeight) / RowPixelHeight;
                if (handle < order.Count && pt.X < IndicatorOffset)
                {
                    hit.HitTest = GridHitTest.RowIndicator;
                    hit.RowHandle = handle;
                }
                else if (handle < order.Count && hit.Column != null)
                {
                    hit.HitTest = GridHitTest.RowCell;
                    hit.RowHandle = handle;
                }
                else
                {
                    hit.HitTest = GridHitTest.EmptyRow;
                }
            }
            return hit;
        }

        internal void OnMouseDown(MouseEventArgs e)
        {
            var hit = CalcHitInfo(e.Location);
            if (hit.HitTest == GridHitTest.Column)
            {
                if (e.Button == MouseButtons.Right)
                {
                    // The menu is raised only for right-clicks on a column header, and the
                    // GridViewMenu is always empty. DevExpress also raises PopupMenuShowing for
                    // rows and other areas, and fills header menus with its own sort and column
                    // items.
                    PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs { Menu = new GridViewMenu(), HitInfo = hit, Point = e.Location });
                }
                else if (hit.Column.OptionsColumn.AllowSort != DefaultBoolean.False)
                {
                    // Any header click replaces all sorting with this one column, so Shift or Ctrl
                    // multi-column sorting is not available. An unsorted or ascending column
                    // becomes descending, and only a descending column becomes ascending. For
                    // example, the first click on a new column sorts it descending, while
                    // DevExpress starts with ascending.
                    var next = hit.Column.SortOrder == ColumnSortOrder.Descending ? ColumnSortOrder.Ascending : ColumnSortOrder.Descending;
                    CloseEditor();
                    StartSorting?.Invoke(this, EventArgs.Empty);
                    SortInfo.Clear();
                    SortInfo.Add(new GridColumnSortInfo(hit.Column, next));
                    EndSorting?.Invoke(this, EventArgs.Empty);
                }
                return;
            }
            if (hit.InRow)
            {
                CloseEditor();
                if (OptionsSelection.MultiSelect && (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0)
                {
                    selected.Add(hit.RowHandle);
                }
                else
                {
                    selected.Clear();
                    selected.Add(hit.RowHandle);
                }
                if (hit.Column.OptionsColumn.AllowFocus)
                {
                    focusedColumn = hit.Column;
                }
                FocusedRowHandle = hit.RowHandle;
                RaiseSelectionChanged();
                Invalidate();
            }
            MouseDown?.Invoke(this, e);
            if (hit.InRow)
            {
                RowCellClick?.Invoke(this, new RowCellClickEventArgs { Button = e.Button, Clicks = e.Clicks, Column = hit.Column, RowHandle = hit.RowHandle });
            }
            if (hit.InRow && e.Button == MouseButtons.Left && GetRow(hit.RowHandle) != null)
            {
                ShowEditor(hit.RowHandle, hit.Column);
            }
        }

        internal void OnMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);

        internal void OnKeyDown(KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
            if (e.Handled || e.Modifiers != Keys.None)
            {
                return;
            }
            var visible = VisibleColumns;
            // Only the four arrow keys move focus here. Page Up, Page Down, Home, End and Tab do
            // nothing, unlike DevExpress, where they navigate rows and cells.
            switch (e.KeyCode)
            {
                case Keys.Up:
                    FocusedRowHandle = focusedRowHandle - 1;
                    break;
                case Keys.Down:
                    FocusedRowHandle = focusedRowHandle + 1;
                    break;
                case Keys.Left:
                case Keys.Right:
                    var i = visible.IndexOf(FocusedColumn) + (e.KeyCode == Keys.Left ? -1 : 1);
                    if (i >= 0 && i < visible.Count)
                    {
                        focusedColumn = visible[i];
                        Invalidate();
                    }
                    break;
            }
        }

        /// <summary>在单元格上打开编辑：勾选框直接切换，其它按列的编辑器放一个 WinForms 编辑控件</summary>
        private void ShowEditor(int rowHandle, GridColumn column)
        {
            // A column whose editor is a RepositoryItemButtonEdit never opens an in-place editor
            // in this stub. In DevExpress, a button edit opens like any other editor.
            if (!OptionsBehavior.Editable || OptionsBehavior.ReadOnly || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly
                || column.ColumnEdit is RepositoryItemButtonEdit)
            {
                return;
            }
            var value = GetRowCellValue(rowHandle, column);
            editRow = rowHandle;
            editColumn = column;
            editValue = value;
            if (value is bool || column.ColumnEdit is RepositoryItemCheckEdit)
            {
                var isChecked = !(value as bool? ?? false);
                OnEditValueChanging(isChecked);
                (column.ColumnEdit as RepositoryItemCheckEdit)?.RaiseCheckedChanged(this);
                CloseEditor();
                return;
            }
            var bounds = ColumnBounds(HeaderHeight + (rowHandle - topRowIndex) * RowPixelHeight, RowPixelHeight).First(x => x.Item1 == column).Item2;
            editor = column.ColumnEdit?.CreateEditor(value, OnEditValueChanging, CloseEditor) ?? new TextBox { Text = value?.ToString() };
            if (editor is TextBox text)
            {
                text.KeyDown += (s, k) =>
                {
                    if (k.KeyCode == Keys.Enter)
                    {
                        OnEditValueChanging(text.Text);
                        CloseEditor();
                    }
                };
            }
            editor.Bounds = bounds;
            GridControl.Controls.Add(editor);
            editor.Focus();
            ShownEditor?.Invoke(this, EventArgs.Empty);
            (editor as DateEdit)?.ApplyProperties();
        }

        private void OnEditValueChanging(object value)
        {
            if (editColumn == null)
            {
                return;
            }
            editValue = value;
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(editRow, editColumn, value));
        }

        /// <summary>结束编辑：把编辑值写回行并通知</summary>
        public void CloseEditor()
        {
            if (editColumn == null)
            {
                return;
            }
            var column = editColumn;
            var row = GetRow(editRow);
            var handle = editRow;
            editColumn = null;
            if (editor != null)
            {
                var e = editor;
                editor = null;
                GridControl?.Controls.Remove(e);
                e.Dispose();
            }
            if (row == null)
            {
                return;
            }
            try
            {
                SetValue(row, column.FieldName, editValue);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return;
            }
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(handle, column, editValue));
            Invalidate();
        }

        #endregion
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>带子项的菜单项</summary>
    public class DXSubMenuItem
    {
        public List<object> Items { get; } = new List<object>();
    }
}

namespace DevExpress.Utils
{
    public enum ToolTipType
    {
        Default,
        Standard,
        SuperTip,
    }

    public partial class AppearanceObject
    {
        public void DrawBackground(GraphicsCache cache, Rectangle bounds) => cache.FillRectangle(BackColor, bounds);

        public void DrawString(GraphicsCache cache, string text, Rectangle bounds, Brush brush, StringFormat format) => cache.Graphics.DrawString(text, Font, brush, bounds, format);
    }

    public class SuperToolTipSetupArgs
    {
        public ToolTipItemContents Contents { get; } = new ToolTipItemContents();
    }

    public class ToolTipItemContents
    {
        public string Text { get; set; }
    }

    public class SuperToolTip
    {
        public string Text { get; private set; }

        public void Setup(SuperToolTipSetupArgs args) => Text = args.Contents.Text;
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

        public ToolTipType ToolTipType { get; set; }

        public SuperToolTip SuperTip { get; set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public System.Windows.Forms.Control SelectedControl { get; set; }

        public Point ControlMousePosition { get; set; }

        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>悬停提示：固定提示或按鼠标位置问出的提示（对象变了才换）</summary>
    public partial class ToolTipController
    {
        private object shownObject;

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        internal void Attach(System.Windows.Forms.Control control)
        {
            control.MouseMove += (s, e) =>
            {
                var args = new ToolTipControllerGetActiveObjectInfoEventArgs { SelectedControl = control, ControlMousePosition = e.Location };
                GetActiveObjectInfo?.Invoke(this, args);
                if (!Equals(args.Info?.Object, shownObject))
                {
                    shownObject = args.Info?.Object;
                    toolTip.SetToolTip(control, args.Info?.SuperTip?.Text ?? args.Info?.Text);
                }
            };
        }
    }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        DateTime,
        String,
        Boolean,
        Object,
    }
}

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default,
        Value,
        DisplayText,
        Custom,
    }

    public partial class GridControl
    {
        private DevExpress.Utils.ToolTipController toolTipController;

        public DevExpress.Utils.ToolTipController ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController = value;
                value?.Attach(this);
            }
        }

        public bool IsFocused => Focused;

        /// <summary>
        /// The point is ignored and MainView is always returned. DevExpress resolves the view under
        /// the point, which can be a detail view rather than the main one.
        /// </summary>
        public BaseView GetViewAt(Point pt) => MainView;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle
    {
        None,
        Left,
        Right,
    }

    public enum AutoFilterCondition
    {
        Default,
        Like,
        Equals,
        Contains,
    }

    public enum FilterPopupMode
    {
        Default,
        List,
        CheckedList,
    }

    public partial class OptionsColumnFilter
    {
        public AutoFilterCondition AutoFilterCondition { get; set; }

        public FilterPopupMode FilterPopupMode { get; set; }
    }

    public partial class GridColumn
    {
        public int MaxWidth { get; set; }

        public int MinWidth { get; set; }

        public string ToolTip { get; set; }

        public UnboundColumnType UnboundType { get; set; }

        public ColumnSortMode SortMode { get; set; }
    }

    public partial class GridColumnCollection
    {
        /// <summary>按字段名取列</summary>
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class CustomColumnSortEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }

        public object RowObject1 { get; set; }

        public object RowObject2 { get; set; }

        public ColumnSortOrder SortOrder { get; set; }

        public int Result { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public partial class GridHitInfo
    {
        public Point HitPoint { get; set; }

        public bool InColumnPanel => HitTest == GridHitTest.Column;
    }

    public class IndicatorObjectInfoArgs
    {
        public bool IsRowIndicator { get; set; }

        public string DisplayText { get; set; }

        public AppearanceObject Appearance { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    public enum RowVisibleState
    {
        Hidden,
        Visible,
        Partially,
    }

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; set; }

        public GraphicsCache Cache { get; set; }

        public Rectangle Bounds { get; set; }

        public IndicatorObjectInfoArgs Info { get; set; }

        public AppearanceObject Appearance => Info.Appearance;

        public bool Handled { get; set; }
    }

    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    /// <summary>视图的数据：按当前排序的行</summary>
    public class GridDataController
    {
        private readonly GridView view;

        internal GridDataController(GridView view)
        {
            this.view = view;
        }

        public IList GetAllFilteredAndSortedRows() => Enumerable.Range(0, view.RowCount).Select(view.GetRow).ToList();
    }

    public partial class GridView
    {
        private int updateLock;

        public event EventHandler TopRowChanged;
        public event EventHandler ColumnFilterChanged;
        public event EventHandler DataSourceChanged;
        public event EventHandler StartSorting;
        public event CustomColumnSortEventHandler CustomColumnSort;

        /// <summary>行号列的宽（大于 0 且 ShowIndicator 时画出）</summary>
        public int IndicatorWidth { get; set; }

        private int IndicatorOffset => OptionsView.ShowIndicator && IndicatorWidth > 0 ? IndicatorWidth : 0;

        public GridDataController DataController => new GridDataController(this);

        internal void RaiseDataSourceChanged() => DataSourceChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>自定义排序：事件没给结果时按值比较</summary>
        private int CompareCustom(GridColumnSortInfo sort, object row1, object row2)
        {
            var e = new CustomColumnSortEventArgs { Column = sort.Column, RowObject1 = row1, RowObject2 = row2, SortOrder = sort.SortOrder };
            CustomColumnSort(this, e);
            return e.Handled ? e.Result : CompareValues(GetValue(row1, sort.Column.FieldName), GetValue(row2, sort.Column.FieldName));
        }

        private void DrawRowIndicator(GraphicsCache cache, int rowHandle, Rectangle bounds)
        {
            if (bounds.Width <= 0)
            {
                return;
            }
            var e = new RowIndicatorCustomDrawEventArgs { RowHandle = rowHandle, Cache = cache, Bounds = bounds, Info = new IndicatorObjectInfoArgs { IsRowIndicator = true, Appearance = Appearance.HeaderPanel.Clone() } };
            CustomDrawRowIndicator?.Invoke(this, e);
            if (!e.Handled)
            {
                cache.FillRectangle(Color.FromArgb(40, 40, 40), bounds);
            }
        }

        /// <summary>
        /// Partially is never returned. VisibleRowCapacity rounds down, so a row cut off at the
        /// bottom counts as Hidden. DevExpress reports such a row as Partially.
        /// </summary>
        public RowVisibleState IsRowVisible(int rowHandle) => rowHandle >= topRowIndex && rowHandle < topRowIndex + VisibleRowCapacity ? RowVisibleState.Visible : RowVisibleState.Hidden;

        /// <summary>
        /// Empty in this stub, so no horizontal scrolling happens. DevExpress scrolls the view so
        /// the given column comes into sight.
        /// </summary>
        public void MakeColumnVisible(GridColumn column)
        {
        }

        /// <summary>某列等于给出值的第一行</summary>
        public int LocateByValue(string fieldName, object value)
        {
            for (var i = 0; i < order.Count; i++)
            {
                if (Equals(GetValue(GetRow(i), fieldName), value))
                {
                    return i;
                }
            }
            return int.MinValue;
        }

        public void RefreshRow(int rowHandle) => Invalidate();

        /// <summary>
        /// Only a counter is kept, and no drawing code reads it, so the grid keeps repainting
        /// during an update. DevExpress suppresses repainting until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() => updateLock++;

        public void EndUpdate()
        {
            updateLock = Math.Max(0, updateLock - 1);
            Invalidate();
        }

        public void Focus() => GridControl?.Focus();
    }
}
