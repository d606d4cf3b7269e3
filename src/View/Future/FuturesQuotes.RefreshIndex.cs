/*
 * Adds index commands to a popup menu, but only when a RefreshWorker has been assigned. It builds
 * an add-index button and a refresh submenu holding a real-time refresher button, whose caption is
 * reset when the menu closes, and a periodic-refresh item, whose caption depends on
 * RefreshItemRangeLimit. The period dialog edits the worker's view-model setting, which is saved
 * back only when Succeed is set.
 */
namespace DalnoTia.Modules.Quote.View.Future {
	using BriviVik.Common.Interface;

	/// <summary>
	/// 指数刷新控制
	/// </summary>
	public partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl {
		/// <summary>
		/// 指数刷新服务控制实例
		/// </summary>
		internal DalnoTia.Modules.Quote.ViewModel.SubItems.IndexAutoRefreshWorker RefreshWorker { get; set; }

		private void CreateMainViewRefreahButton(DevExpress.XtraBars.PopupMenu pop) {
			// Without a worker, none of these menu entries are added.
			if (this.RefreshWorker == null) {
				return;
			}

			DevExpress.XtraBars.BarButtonItem bbiSetting = new DevExpress.XtraBars.BarButtonItem() { Name = "bbiAddIndex", Caption = "指标添加" };
			bbiSetting.ItemClick += BarButtonItemAddIndex_ItemClick;
			PopupAddLink(pop, bbiSetting, true);

			var sub = new DevExpress.XtraBars.BarSubItem() { Caption = Properties.Resource.IndexRefreshingString, Name = "subRefreshIndex" };
			PopupAddLink(pop, sub);

			var refreshButtoner = new PopupButtonRealTimeRefresher(currentQuotesType, this.RefreshWorker, this);
			// Each time the popup closes, the refresher button's caption is reset.
			pop.CloseUp += (sender, e) => refreshButtoner.ResetButtonCaption();
			SubAddItem(pop, sub, refreshButtoner.CreateButton());

			DevExpress.XtraBars.BarButtonItem itemSetting = new DevExpress.XtraBars.BarButtonItem() { Caption = RefreshItemRangeLimit() ? Properties.Resource.RefreshPeriodically1String : Properties.Resource.RefreshPeriodically2String, Name = "refreshIndexPeriod" };
			itemSetting.ItemClick += this.RefreshIndexPeriod_ItemClick;
			SubAddItem(pop, sub, itemSetting);
		}

		/// <summary>
		/// currentQuotesType
		/// </summary>
		private BriviVik.Modules.Model.QuotesType currentQuotesType => this.ViewModel.ThirdQuotesType;

		/// <summary>
		/// RefreshIndexPeriod
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RefreshIndexPeriod_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {

			var indexSetting = Quote.View.SubItems.QuoteFormulaIndexSettingViewModel.GetAllQuotesIndexSettings(this.WorkspaceName);

			var vmSetting = this.RefreshWorker.GetViewModelSetting();
			new Quote.View.SubItems.IndexRefreshSettingUC(indexSetting, vmSetting).ShowDialog(Properties.Resource.IndexRefreshTimeIntervalSettingString);
			// A cancelled dialog leaves the worker's saved setting untouched.
			if (vmSetting.Succeed) {
				this.RefreshWorker.SaveViewModelSetting(vmSetting);
			}
		}
	}
}
