/*
 * Right-click menu handlers. The history-period entry opens a dialog on the DataCenter's
 * DatePeriodSetting. After OK, the setting is read back and applied according to its subscribe
 * type: a day range, a single section date, or back to real time. The remaining handlers export
 * the grid to CSV and run the zoom-window command.
 */
namespace DalnoTia.Modules.Quote.View.Future {
	using BriviVik.Common.Interface;
	using BriviVik.Modules.Services.Futures;

	/// <summary>
	/// 右键菜单
	/// </summary>
	public partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl {
		/// <summary>
		/// 是否实时行情
		/// </summary>
		private bool IsRealtimeQuote => DataManager.Instance.DataCenter.DatePeriodSetting.QuoteSubscribeType == BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.Real;

		#region 历史时期
		/// <summary>
		/// 右键菜单
		/// </summary>
		private void InitContextMenuOfHistoryPeriod() {
			DevExpress.XtraBars.BarButtonItem PeriodSettingButton = new DevExpress.XtraBars.BarButtonItem { Caption = Properties.Resource.PeriodSummaryString };
			PeriodSettingButton.ItemClick += MenuItemPeriodSetting_ItemClick;
			// true starts a new group in the popup menu.
			popupMenu.ItemLinks.Add(PeriodSettingButton, true);
		}

		/// <summary>
		/// 历史时期设置
		/// </summary>
		private void MenuItemPeriodSetting_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			//历史时期
			var dr = new Quote.View.SubItems.SetHistoryPeriodUC(Properties.Resource.PeriodSummaryString, DataManager.Instance.DataCenter.DatePeriodSetting).ShowDialog();
			// Only OK applies the setting: HistoricalDay passes the begin and end dates,
			// HistoricalDate re-applies SectionDate with offset 0, and Real clears the history
			// period.
			if (dr == System.Windows.Forms.DialogResult.OK) {
				var datePeriodSetting = DataManager.Instance.DataCenter.DatePeriodSetting;
				switch (datePeriodSetting.QuoteSubscribeType) {
					case BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.HistoricalDay:
						DataManager.Instance.SetHistoryPeriod(datePeriodSetting.BeginDate, datePeriodSetting.EndDate, 0, BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.HistoricalDay);
						break;
					case BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.HistoricalDate:
						DataManager.Instance.SetHistoryDate(datePeriodSetting.SectionDate, 0);
						break;
					case BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.Real:
						DataManager.Instance.ClearHistoryPeriod();
						break;
					default:
						break;
				}
			}

			// Set even when the dialog is cancelled.
			isSubscribe = true;

		}
		#endregion

		/// <summary>
		/// 导出到 CSV
		/// </summary>
		private void BarBtnExportCSVFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			ExportToCsvFile();
		}

		private void BarBtnZoomWindow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			ViewModel.ZoomWindowCmd.Execute(null);
		}
	}


}
