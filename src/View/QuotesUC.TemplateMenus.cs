/*
 * Part of the QuotesUC control that builds strategy reports, fills the template context menus and
 * draws the third-level quote category bar. CreateReportData runs in a background task. It builds
 * one goods setting per code, groups them into trade units, then creates, starts and polls those
 * units through an IProgramTradeService taken from MEF. Once the units load, it hands the report
 * to the main form on the UI thread. The m_isCancelReportCrate flag is checked between stages, and
 * m_runningReportCount is lowered on exit. UpdateThirdQuotesType feeds LoadThirdQuotesTypeUI,
 * which rebuilds the buttons and calls ResetFirstBlockButtons to size the scroll panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;
using BriviVik.Modules.Entities;

using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.ViewModel;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.Model;

using TBUtils;
using TBUtils.Log;
using TBUtils.Common;

using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Threading.Tasks;
using TBPlus.Modules.Entities.TradeUnit;
using tbnative;
using TBPlus.Services;
using TBPlus.Services.Model.GoodsProperty;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.Rpt;
using TBPlus.Modules.Interfaces.TradeUnit;

namespace DalnoTia.Modules.Quote.View
{
	/// <summary>
	/// 行情报价界面
	/// </summary>
	public partial class QuotesUC : BaseUserControl, IFuturesQuotesView
	{
		#region 策略报告
		void CreateReportData(List<GoodsKey> codeIDs, List<CTacticSetting> lsNewTactics, IModuleService moduleService)
		{
			// With no report creator view model the method returns before any task starts or any
			// progress is reported.
			var vm = this.ViewModel.ReportCreatorVM;
			if (vm == null)
				return;

			// All report building runs on a thread pool task; the later UI work is sent to the
			// main form through Invoke.
			Task.Factory.StartNew(() =>
				{
					// batchNote only labels progress text: "叠加" when all goods share one unit,
					// "批量" when each code gets its own unit.
					string batchNote = vm.IsBatchLayer ? "叠加" : "批量";
					// Progress 0 with a message shows a status; progress 100 with an empty string
					// clears it, and every exit path below sends that.
					QuoteStrategyDataService.Instance.RefreshReportData(0, "【策略报告】单元(" + batchNote + ")创建中...");
					// Pushes the shared sample setting into its DataRange first, because that
					// DataRange is copied into every goods item below.
					vm.DataRangeSettingViewModel.DataRangeSetting.SampleSettingToDataRange(true);

					try
					{
						IGoodsSettingService svc = ServiceLocator.Current.GetInstance<IGoodsSettingService>();
						List<GoodsSettingModel> lsGoodsAll = new List<GoodsSettingModel>();
						foreach (var code in codeIDs)
						{
							// Each code starts from its default goods setting and is then
							// overwritten with the shared data range, trade setting and K-chart
							// options, so all goods in one report use the same settings.
							var goodsItem = svc.GetGoodsSettingModelFromDefault(code, false);

							goodsItem.DataRangeSetting.DataRange.CopyFrom(
								vm.DataRangeSettingViewModel.DataRangeSetting.DataRange,
								EDataRangeCopyFlag.DataRangeAll);
							// Rebuilds this goods item's sample setting from the range just
							// copied, the reverse of the earlier SampleSettingToDataRange call.
							goodsItem.DataRangeSetting.SampleSettingFromDataRange();

							goodsItem.TradeSetting.CopyFrom(
								vm.GoodsTradeSetting, false, true, true);

							goodsItem.KChartGoodsDataSetting.FormerRights = vm.DataRangeSettingViewModel.KChartGoodsDataSetting.FormerRights;
							goodsItem.KChartGoodsDataSetting.eKChartDataRange = vm.DataRangeSettingViewModel.KChartGoodsDataSetting.eKChartDataRange;

							lsGoodsAll.Add(goodsItem);
						}

						// The grouping sets the unit count. With IsBatchLayer, codes A, B and C
						// give one list of three and one trade unit. Otherwise they give three
						// one-item lists and three units.
						List<List<GoodsSettingModel>> lsCrateGoodsAll = vm.IsBatchLayer
							? new List<List<GoodsSettingModel>>() { lsGoodsAll }
							: lsGoodsAll.Select(c => { return new List<GoodsSettingModel>() { c }; }).ToList();


						if (this.m_isCancelReportCrate)
						{
							QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
							return;
						}
						List<TradeUnitModel> lsUnits = new List<TradeUnitModel>();
						// The service is taken as a MEF export so that the finally block can hand
						// it back with ReleaseExport.
						var vmLocator = ServiceLocator.Current.GetInstance<CompositionContainer>();
						var exportLazy = vmLocator.GetExport<IProgramTradeService>();
						IProgramTradeService programTradeService = exportLazy.Value;
						programTradeService.WorkSpaceName = "行情报价报告";
						try
						{
							foreach (var lsGoods in lsCrateGoodsAll)
							{
								// The unit name is built from the first goods code and its term
								// description.
								var unitName = programTradeService.NewTradeUnitName(
									lsGoods[0].GoodsCode + "_" + lsGoods[0].DataRangeSetting.DataRange.TermDescEx
									);
								var unit = programTradeService.CreateTradeUnit(string.Empty, unitName);
								lsUnits.Add(unit);

								programTradeService.AppendTradeGoodsItems(unit, lsGoods, true);
								programTradeService.AppendTradeFormulaItems(unit, lsNewTactics);
							}
							// One setting carrying only the initial capital is applied to every
							// unit. Each unit's resulting StrategyTradeSetting is then sent to the
							// service in a single list.
							NativeStrategyTradeSetting strategySetting = new NativeStrategyTradeSetting()
							{
								dInitCapital = vm.UnitTradeSetting.IniMargin
							};
							foreach (var unit in lsUnits)
							{
								unit.UpdateTradeSetting(strategySetting);
							}
							programTradeService.SetStrategySetting(lsUnits.Select(c => c.StrategyTradeSetting).ToList());

							if (this.m_isCancelReportCrate)
							{
								QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
								return;
							}

							// A null or empty StartTradeUnit result counts as started. Any other
							// string is shown as a warning, and that unit is left out of the
							// report.
							List<TradeUnitModel> lsSuccessUnit = new List<TradeUnitModel>();
							foreach (var unit in lsUnits)
							{
								if (m_isCancelReportCrate)
									break;
								var startResult = programTradeService.StartTradeUnit(unit);
								if (string.IsNullOrEmpty(startResult))
								{
									lsSuccessUnit.Add(unit);
								}
								else
								{
									ClientMessage.ShowMessage("报告单元启动失败",
									ENotifyMsgType.AppearMoment,
									ENotifyMsgLevel.Warn,
									startResult);
								}
							}
							if (lsSuccessUnit.Count > 0)
							{
								if (m_isCancelReportCrate)
								{
									QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
									return;
								}
								// Finds the first started unit that is neither loaded nor in
								// LS_Load. Each pass reports its name, its position such as (2/3),
								// its status and, while loading, its progress. It then sleeps 500
								// ms, refreshes the service and searches again. The loop has no
								// timeout and ends only when every unit is loaded or the cancel
								// flag is set.
								int idx = lsSuccessUnit.FindIndex(c => !c.IsStatuLoaded && c.NativeLoadStatus != NativeLoadStatus.LS_Load);
								while (idx >= 0)
								{
									var node = programTradeService.ReadGoodsModel(lsSuccessUnit[idx].ID) as TradeTreeUnitModel;
									QuoteStrategyDataService.Instance.RefreshReportData(0, string.Format("【策略报告】单元({0})加载完成进度：{1} {2}", batchNote, string.Format("{0}({1}/{2}) {3}", node?.GoodsAbbr, idx + 1, lsSuccessUnit.Count, node?.AutoTradeStatusNote), lsSuccessUnit[idx].IsStatuLoading ? node?.StatusProcess : string.Empty));

									Thread.Sleep(500);
									if (this.m_isCancelReportCrate)
									{
										break;
									}
									programTradeService.Refresh(false);
									idx = lsSuccessUnit.FindIndex(c => !c.IsStatuLoaded && c.NativeLoadStatus != NativeLoadStatus.LS_Load);
								}
								// Progress is cleared after the loop whether it ended by loading
								// or by cancellation.
								QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
								if (this.m_isCancelReportCrate)
								{
									return;
								}

								// Builds one data source per started unit, with its trade solution
								// and goods, for a LongLoad report in the same workspace.
								CombiRptLoadDataArgs args = new CombiRptLoadDataArgs()
								{
									ReportSource = EReportSource.LongLoad,
									WorkSpace = programTradeService.WorkSpaceName,
									ExInfos = lsSuccessUnit
											.Select(c => new CAddDataSrcArg(programTradeService.WorkSpaceName, c, programTradeService.ReadTradeSolution(c), c.Goods))
											.ToList()
								};

								// Without a main form whose handle exists, the report is not
								// shown, but the finally block still closes the service.
								if ((AppHelper.MainForm != null) && (AppHelper.MainForm.IsHandleCreated))
								{
									AppHelper.MainForm.Invoke((Action)(() =>
									{
										AppHelper.CMainForm?.OpenPage(ModuleItemConstant.CustomPage, false);
										moduleService.ShowOnlyPortfolioReport(args);
									}));
									// Blocks this background thread, polling every 500 ms, until
									// the report view sets IsAdded. The finally block closes the
									// service only after that.
									while (!args.IsAdded)
										Thread.Sleep(500);
								}
							}
							else
							{
								QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
							}
						}
						catch (Exception ex)
						{
							Logger.Info(ex.Message);
						}
						finally
						{
							// Closes the service and releases the export on every path. The
							// counter is lowered but never below zero.
							programTradeService.OnClose();
							vmLocator.ReleaseExport(exportLazy);
							exportLazy = null;
							programTradeService = null;

							QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
							if (m_runningReportCount > 0)
								m_runningReportCount--;
						}
					}
					catch
					{
						// Catches failures raised before the service is taken, such as in goods
						// setting lookup, and does the same progress and counter cleanup.
						QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
						if (m_runningReportCount > 0)
							m_runningReportCount--;
					}

				});
		}
		#endregion

		#region 行情模板关联

		/// <summary>
		/// Rebuilds the template submenu each time the menu opens, so it shows the current board's
		/// mapping.
		/// </summary>
		private void _onFuturesList_Opening(object sender, EventArgs e)
		{
			if (temputeMenuItem == null)
				return;
			var mapService = this.mapService;
			var currentBoard = this.currentBoard;
			if (currentBoard == null)
				return;

			// The two lookups play different roles: parentMapTmpl's template is labelled as coming
			// from mapTmpl's board, and mapTmpl's template is the checked one.
			var parentMapTmpl = mapService.GetMapTemplates(currentBoard);
			var mapTmpl = mapService.GetMapTemplates(currentBoard, false);
			if (parentMapTmpl == null || mapTmpl == null)
				return;
			bool ownTmpl = mapTmpl.TemplateSystemItem != null && mapTmpl.TemplateSystemItem.Id.Equals(currentBoard.Id);

			temputeMenuItem.DropDownItems.Clear();
			foreach (SystemTemplateItem tmpl in service.TemplateProvider.SystemTemplates)
			{
				Func<ToolStripMenuItem> createItem = () => new ToolStripMenuItem(
					tmpl.Id.Equals(parentMapTmpl.SystemTemplateId)
						? tmpl.Name + "(来源于 " + mapTmpl.Board.Title + ")"
						: tmpl.Name)
				{
					Checked = tmpl.Id.Equals(mapTmpl.SystemTemplateId)
				};
				var item = createItem();
				// Clicking the checked template does nothing unless ownTmpl is true. Choosing the
				// parent's template stores Guid.Empty instead of its id, and the quote template is
				// switched at once.
				item.Click += (sender_, e_) =>
				{
					if (!ownTmpl && tmpl.Id == mapTmpl.SystemTemplateId)
						return;
					mapService.UpdateRelation(currentBoard, tmpl.Id.Equals(parentMapTmpl.SystemTemplateId) ? Guid.Empty : tmpl.Id);
					this.SwitchQuoteTemplate(currentBoard);
				};
				temputeMenuItem.DropDownItems.Add(item);
			}

			temputeMenuItem.DropDownItems.Add(new ToolStripSeparator());
			// The last entry, after a separator, opens the board mapping dialog asynchronously.
			var mapItem = new ToolStripMenuItem("模板映射设置...");
			mapItem.Click += async (sender_, e_) =>
			{
				await this.ShowSystemBoardMapViewDlg(currentBoard);
			};
			temputeMenuItem.DropDownItems.Add(mapItem);
		}
		#endregion

		#region K线及分时模板设置
		/// <summary>
		/// Works like the quote list menu, but mapTmpl may be null here. In that case nothing is
		/// checked, the source label uses parentMapTmpl's board, and every click updates the
		/// relation.
		/// </summary>
		private void _onKChart_Opening(object sender, EventArgs e)
		{
			if (temputeMenuItem == null)
				return;
			var mapService = this.mapService;
			var currentBoard = this.currentBoard;
			if (currentBoard == null)
				return;
			var parentMapTmpl = mapService.GetMapTemplates(currentBoard);
			if (parentMapTmpl == null)
				return;
			var mapTmpl = mapService.GetMapTemplates(currentBoard, false);
			bool ownTmpl = mapTmpl != null && mapTmpl.TemplateKlineItem != null && mapTmpl.TemplateKlineItem.Id.Equals(currentBoard.Id);

			temputeMenuItem.DropDownItems.Clear();
			foreach (KChartTemplateItem tmpl in service.TemplateProvider.KChartTemplates)
			{
				Func<ToolStripMenuItem> createItem = () => new ToolStripMenuItem(
					tmpl.Id.Equals(parentMapTmpl.KChartTemplateId)
						? tmpl.Name + "(来源于 " + (mapTmpl ?? parentMapTmpl).Board.Title + ")"
						: tmpl.Name)
				{
					Checked = mapTmpl != null && tmpl.Id.Equals(mapTmpl.KChartTemplateId)
				};
				var item = createItem();
				item.Click += (sender_, e_) =>
				{
					if (!ownTmpl && mapTmpl != null && tmpl.Id == mapTmpl.KChartTemplateId)
						return;
					// Only the K-chart relation is stored; unlike the quote template menu, nothing
					// is switched here.
					mapService.UpdateKChartRelation(currentBoard, parentMapTmpl != null && tmpl.Id.Equals(parentMapTmpl.KChartTemplateId) ? Guid.Empty : tmpl.Id);
				};
				temputeMenuItem.DropDownItems.Add(item);
			}

			temputeMenuItem.DropDownItems.Add(new ToolStripSeparator());
			var mapItem = new ToolStripMenuItem("模板映射设置...");
			mapItem.Click += async (sender_, e_) =>
			{
				await this.ShowSystemBoardMapViewDlg(currentBoard);
			};
			temputeMenuItem.DropDownItems.Add(mapItem);
		}
		#endregion

		#region 行情分类
		/// <summary>
		/// Runs LoadThirdQuotesTypeUI synchronously when the handle exists. Otherwise it queues the
		/// call if reading Handle gives a non-zero value, and reading Handle makes WinForms create
		/// the handle.
		/// </summary>
		void UpdateThirdQuotesType()
		{
			if (currentMainTypeRes == null)
				return;
			Action uiChangeAct = () =>
			{
				LoadThirdQuotesTypeUI(currentMainTypeRes);
			};
			if (IsHandleCreated)
			{
				SuspendLayout();
				Invoke(uiChangeAct);
				ResumeLayout(false);
			}
			else if (!IntPtr.Zero.Equals(Handle))
			{
				SuspendLayout();
				BeginInvoke(uiChangeAct);
				ResumeLayout(false);
			}
		}

		void LoadThirdQuotesTypeUI(IEnumerable<TypeItemEntity> list)
		{
			// Any call from a worker thread is marshalled to the UI thread before the UI is
			// touched.
			if (InvokeRequired)
			{
				Invoke((Action)(() => LoadThirdQuotesTypeUI(list)));
				return;
			}
			Action uiChangeAct = () =>
			{
				// One button per type item. Ampersands are doubled so they show literally rather
				// than as mnemonics, and the tooltip keeps the original text.
				List<ToolStripItem> ls = new List<ToolStripItem>();
				foreach (var tie in list)
				{
					var btn = new ToolStripButton();
					btn.Margin = new Padding(1);
					btn.Text = tie.Text.Replace("&", "&&");
					btn.ToolTipText = tie.Text;
					btn.Tag = tie;
					btn.Click += (o, e) => CheckTypeEntityItem(tie, true);
					// The button is checked when its ID matches the selected category. With no
					// selection, the item whose ID is empty is checked.
					if (ViewModel != null && ViewModel.SelectedTypeCategory != null)
					{
						if (tie.ID == ViewModel.SelectedTypeCategory.ID)
							btn.Checked = true;
					}
					else if (tie.ID == string.Empty)
					{
						btn.Checked = true;
					}
					ls.Add(btn);
				}
				// All buttons are replaced at once before the scroll panel is resized.
				tsThirdBlocks.Items.Clear();
				tsThirdBlocks.Items.AddRange(ls.ToArray());
				ResetFirstBlockButtons();
			};
			Action uiVisisbleAct = () =>
			{
				// Custom index quotes hide the bottom panel. Otherwise it shows only when more
				// than one item has a non-empty ID: IDs "", "A", "B" give 2 and show it, while "",
				// "A" give 1 and hide it.
				if (ViewModel.IsCustomIndexQuote || ViewModel.IsUserCustomIndexQuote)
				{
					this.panelBottom.Visible = false;
				}
				else
				{
					var b = list.Where(it => !String.IsNullOrEmpty(it.ID)).Count() > 1;
					ShowBlock3Pane(b);
				}
			};

			// Buttons are built first, then visibility is set, then the selection is applied by
			// text, so the buttons exist when SelectTypeItem runs.
			if (IsHandleCreated)
			{
				SuspendLayout();
				Invoke(uiChangeAct);
				Invoke(uiVisisbleAct);
				if (ViewModel != null && ViewModel.SelectedTypeCategory != null)
				{
					SelectTypeItem(ViewModel.SelectedTypeCategory.Text);
				}
				ResumeLayout(false);
			}
			else if (!IntPtr.Zero.Equals(Handle))
			{
				SuspendLayout();
				BeginInvoke(uiChangeAct);
				BeginInvoke(uiVisisbleAct);

				if (ViewModel != null && ViewModel.SelectedTypeCategory != null)
				{
					// Checks SelectedTypeCategory again when the queued call runs, because it may
					// have been cleared in the meantime.
					void select()
					{
						if (ViewModel.SelectedTypeCategory != null)
							SelectTypeItem(ViewModel.SelectedTypeCategory.Text);
					}
					BeginInvoke((Action)select);
				}
				ResumeLayout(false);
			}
		}

		void ResetFirstBlockButtons()
		{
			int w = 0;
			foreach (ToolStripItem item in tsThirdBlocks.Items)
			{
				// Width estimate: each item's measured text width plus 8 px. For example, texts of
				// 40 and 60 px give 116.
				w += System.Windows.Forms.TextRenderer.MeasureText(item.Text, item.Font).Width + 8;
			}
			if (tsThirdBlocks.Items.Count < 2)
			{
				//当当前第三级分段只有0、1个时则不显示第三级分段工具条
				this.mainView.HorizontalScrollBarPanel.SetContent(null);
			}
			else
			{
				// With two or more items, the bottom panel becomes the scroll bar panel's content.
				this.mainView.HorizontalScrollBarPanel.SetContent(this.panelBottom);
			}
			// Adds the four navigation buttons and 2 px to the text total, so the scroll panel
			// knows when the strip overflows.
			this.mainView.HorizontalScrollBarPanel.ContentWidth = w + buttonDropDownL.Width + buttonDropDownR.Width + buttonLeft.Width + buttonRight.Width + 2;
		}
		#endregion

		#region 界面状态更替
		void ShowBlock3Pane(bool isShow)
		{
			// Only toggles visibility; the scroll panel content is set separately in
			// ResetFirstBlockButtons.
			this.panelBottom.Visible = isShow;
		}
		#endregion

	}
}
