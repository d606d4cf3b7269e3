// Stand-in for the DevExpress export options (XtraPrinting): the CSV export options whose CustomizeCell event lets the caller
// replace a cell's value.
using System;

namespace DevExpress.XtraPrinting
{
    public enum SheetAreaType
    {
        Header,
        DataArea,
    }

    public class CustomizeCellEventArgs : EventArgs
    {
        public SheetAreaType AreaType { get; set; }

        public int RowHandle { get; set; }

        public string ColumnFieldName { get; set; }

        public object Value { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void CustomizeCellEventHandler(CustomizeCellEventArgs e);

    public class CsvExportOptionsEx
    {
        public event CustomizeCellEventHandler CustomizeCell;

        public void RaiseCustomizeCell(CustomizeCellEventArgs e) => CustomizeCell?.Invoke(e);
    }
}
