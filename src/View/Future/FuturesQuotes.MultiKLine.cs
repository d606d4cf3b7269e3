/*
 * Builds the multi K-line submenu in the grid popup. Each MultiKLineSub pair becomes a button
 * whose count is stored in Tag. Clicking a button opens the module service's multi-chart view over
 * all filtered and sorted rows, starting at the focused row, with a page size capped by the count
 * and by the rows left.
 */
namespace DalnoTia.Modules.Quote.View.Future {
    using System;
    using System.Linq;

    /// <summary>
    /// FuturesQuotes
    /// </summary>
    public partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl {
		/// <summary>
		/// InitContextMenuOfMultiKLine
		/// </summary>
		private void InitContextMenuOfMultiKLine(bool beginGroup) {
			var multiKLineBtn = BriviVik.Modules.Common.DevWfHelper.CreateBarSubMenuItem(Properties.Resource.MultiKLineString);
			PopupAddLink(this.popupMenu, multiKLineBtn, beginGroup);

			// Each (count, caption) pair becomes one button under the submenu.
			Array.ForEach(MultiKLineSub, item => SubAddItem(this.popupMenu, multiKLineBtn, this.CreateIndexButtonItem(item.Item1, item.Item2)));
		}

		/// <summary>
		/// CreateIndexButtonItem
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem CreateIndexButtonItem(int count, string caption) {
			var button = BriviVik.Modules.Common.DevWfHelper.CreateBarButtonMenuItem(caption, null, null);
			this.SetCount(button, count);
			button.ItemClick += this.MultiKLine_ItemClick;

			return button;
		}

		/// <summary>
		/// SetCount
		/// </summary>
		private void SetCount(DevExpress.XtraBars.BarButtonItem button, int count) {
			// Tag carries the page count that GetCount casts back to int.
			button.Tag = count;
		}

		/// <summary>
		/// GetCount
		/// </summary>
		/// <param name="button"></param>
		/// <returns></returns>
		private int GetCount(DevExpress.XtraBars.BarButtonItem button) => (int)button.Tag;

		#region other

		private static void PopupAddLink(DevExpress.XtraBars.PopupMenu pop, DevExpress.XtraBars.BarItem item, bool beginGroup = false) {
			pop.ItemLinks.Add(item, beginGroup);
		}

		private static void SubAddItem(DevExpress.XtraBars.PopupMenu pop, DevExpress.XtraBars.BarSubItem sub, DevExpress.XtraBars.BarButtonItem item, bool beginGroup = false) {
			// The button is registered with the menu's bar manager before it is linked under the
			// submenu.
			pop.Manager.Items.Add(item);
			sub.ItemLinks.Add(item, beginGroup);
		}
		#endregion

		/// <summary>
		/// ModuleService
		/// </summary>
		private BriviVik.Common.Interface.IModuleService moduleService => moduleService_ ?? (moduleService_ = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<BriviVik.Common.Interface.IModuleService>());

		/// <summary>
		/// MultiKLine_ItemClick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MultiKLine_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			if (this.ViewModel == null) {
				return;
			}

			// The wait form is closed in finally, and exceptions are logged but not rethrown.
			BriviVik.Common.AppHelper.CMainForm.ShowWaitForm(false);
			try {
				// The focused row handle is used directly as the start position within the
				// filtered-and-sorted array.
				var startIndex = mainView.FocusedRowHandle; // UserRow Index
				var items = mainView.DataController.GetAllFilteredAndSortedRows().OfType<BriviVik.Modules.Entities.TickDeepLevelModel>().ToArray();

				var fac = new SuperChartFactory(items, this.ViewModel.QuotesType, base.WorkspaceName);
				var count = items.Length;

				int pageMax = this.GetCount((DevExpress.XtraBars.BarButtonItem)e.Item);

				// For example, with pageMax 9, 20 rows and a start of 15, the page size is min(9,
				// 5) = 5.
				int GetPageMax() => Math.Min(pageMax, count - startIndex);

				moduleService.ShowMultiKLine(BriviVik.Common.ModuleItemConstant.SuperChart, fac, count, startIndex, GetPageMax());
			}
			catch(Exception ex) {
				CyvaNix.Log.Logger.Error("FuturesQuotes.MultiKLine.MultiKLine_ItemClick 发生异常:", ex);
			}
			finally {
				BriviVik.Common.AppHelper.CMainForm.CloseWaitForm(false);
			}
		}
	}
}
