/*
 * Hooks a DataGridView's row pre-paint so rows bound to system-owned template view items become
 * read-only.
 */
using System;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.ViewModel.Templates;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.View.Future
{
    public static class SystemOwnerTemplateExtensions
    {
        public static void SetRowToReadonlyIfSYSTemplate<T>(this DataGridView dgv) where T : TemplateBase, new()
        {
            if (dgv == null) { throw new ArgumentNullException("dgv"); }
            // Runs on every row repaint; this handler only ever sets ReadOnly to true, so a locked
            // row stays locked.
            dgv.RowPrePaint += (sender, e) =>
            {
                var row = dgv.Rows[e.RowIndex];
                // Rows with no bound item or another item type give null here and are left
                // editable.
                var model = row.DataBoundItem as TemplateViewItemBase<T>;
                if (model != null && model.Owner == TemplateOwner.System)
                {
                    row.ReadOnly = true;
                }
            };
        }
    }
}
