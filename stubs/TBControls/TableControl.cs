// Stand-in for the terminal's TBControls TableControl: a table control with its columns and appearances.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TBControls.TableControl.Element
{
    public class TableAppearance
    {
        public Font Font { get; set; } = Control.DefaultFont;
    }

    public class TableColumn
    {
        public TableAppearance AppearanceCell { get; } = new TableAppearance();
    }
}

namespace TBControls.TableControl
{
    using TBControls.TableControl.Element;

    public class TableAppearances
    {
        public TableAppearance Row { get; } = new TableAppearance();
    }

    public class TableControl : Control
    {
        public TableAppearances Appearances { get; } = new TableAppearances();

        public List<TableColumn> Columns { get; } = new List<TableColumn>();

        public int ColumnHeadersHeight { get; set; }

        public int DataRowHeight { get; set; }
    }
}
