// Stand-in for the DevExpress grid (XtraGrid): a grid view with its columns and appearances.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        public Font Font { get; set; } = Control.DefaultFont;
    }

    internal static class Control
    {
        public static Font DefaultFont => System.Windows.Forms.Control.DefaultFont;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public DevExpress.Utils.AppearanceObject AppearanceHeader { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class GridColumnCollection : List<GridColumn>
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Columns;

    public class GridViewAppearances
    {
        public DevExpress.Utils.AppearanceObject Row { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class GridView
    {
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public int ColumnPanelRowHeight { get; set; }

        public int RowHeight { get; set; }
    }
}

