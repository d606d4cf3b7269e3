/*
 * Builds the right-click menu for the quote grid's header area and handles the grid's toolbar
 * buttons, most of which pass straight to view-model commands or dialog helpers. The indicator
 * workflow snapshots the configured (tactic code, variable name) pairs before the add-indicator
 * dialog and compares them afterwards. Only when the pairs differ does it rebuild the indicator
 * columns in the default and current header templates, save the current template and restore the
 * grid from it. Other parts save and restore the default layout, sync industry base data for the
 * current quotes type, subscribe market data for visible codes, and push sort refreshes onto the
 * UI thread. State shared across these paths includes colFormulaIndex, mouseClickColumn,
 * ignoreSaveLayout, visibleCodeList, othersCodeList and isSubscribe.
 */
namespace DalnoTia.Modules.Quote.View.Future
{
	using DevExpress.Data;
	using DevExpress.Utils.Menu;
	using DevExpress.XtraBars;
	using DevExpress.XtraEditors;
	using DevExpress.XtraGrid;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Grid;
	using DevExpress.XtraGrid.Views.Grid.ViewInfo;
	using Microsoft.Practices.ServiceLocation;
	using Quote.Interface;
	using Quote.Model;
	using Quote.Properties;
	using Quote.ViewModel.Future;
	using Quote.ViewModel.SubItems;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using BriviVik.Common;
	using BriviVik.Common.Attributes;
	using BriviVik.Common.CustomQuote;
	using BriviVik.Common.Interface;
	using BriviVik.Common.Utils;
	using BriviVik.Entities;
	using BriviVik.Modules.Common;
	using BriviVik.Modules.Common.Forms;
	using BriviVik.Modules.Common.Model;
	using BriviVik.Modules.Entities;
	using BriviVik.Modules.Model;
	using BriviVik.Modules.Model.Quote;
	using BriviVik.Modules.Services;
	using BriviVik.Modules.Services.Futures;
	using BriviVik.Services;
	using BriviVik.Services.MarketData;
	using BriviVik.Utils;
	using TBPlus.Services;
	using DalnoTia.Modules.Quote.Common;
	using DalnoTia.Modules.Quote.Enums;
	using DalnoTia.Modules.Quote.View.SubItems;
	using TBUtils.Common;
	using tbnative;

	public partial class FuturesQuotes : BaseUserControl, IFuturesQuotesView, IUserControl
	{
		/// <summary>
		/// popuMenu弹出条件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
		{
			// The as-cast yields null rather than throwing when the sender is not a GridView,
			// which the next check handles.
			var gridView = sender as GridView;

			if (e.Menu == null || gridView == null)
			{
				return;
			}

			//首先清除原先的按钮
			( (DXSubMenuItem)e.Menu ).Items.Clear();
			//如果右击的位置在行上则直接退出（这样是右击行的时候就不会有自定义菜单弹出了）。
			if (e.HitInfo.InRow ||
				e.HitInfo.HitTest == (GridHitTest)19)
			{
				// Right-clicks on a row, or on hit-test value 19, stop here after the built-in
				// menu's items were already cleared, so no custom menu is built for them; only
				// other areas such as the header get it.
				return;
			}

			//获取原始的GridControl 进而去的BarManager
			var gridCtrl = gridView.GridControl.Tag as GridControlTag;
			// The BarManager is reached through two Tag links: the grid control's Tag must be a
			// GridControlTag, and that object's Tag must be the BarManager; if either link is
			// missing, no menu is shown.
			if (gridCtrl == null)
			{
				return;
			}

			var barManager = gridCtrl.Tag as BarManager;
			if (barManager == null)
			{
				return;
			}

			//创建一个PopupMenu对象
			var popupMenu = new PopupMenu
			{
				Manager = barManager
			};

			// Entries appear in the order they are added: template settings, the apply-template
			// submenu, column visibility, best fit, save default layout, then refresh.
			var bbiGridViewOptions = new BarButtonItem
			{
				Name = "bbiHeaderTemplateSettings",
				Caption = "模板设置"
			};

			bbiGridViewOptions.ItemClick += (s, x) => { ShowHeaderTemplateSettings(); };
			popupMenu.ItemLinks.Add(bbiGridViewOptions);

			//加载模板菜单
			this.LoadHeaderTemplateMenus(popupMenu);

			//添加列显示菜单
			DevWfHelper.AddGridViewPopupMenuShowColumns(gridView, popupMenu);
			// Best fit and save default layout act on the whole GridControl rather than on the
			// clicked view.
			DevWfHelper.AddGridViewPopupMenuBastFitAllColumn(gridView.GridControl, popupMenu, true);
			DevWfHelper.AddGridViewPopupMenuSaveDefLayout(gridView.GridControl, popupMenu);

			//添加刷新菜单
			this.CreateMainViewRefreahButton(popupMenu);

			//弹出菜单
			popupMenu.ShowPopup(gridView.GridControl.PointToScreen(e.Point));
		}

		/// <summary>
		/// Adds an "apply template" submenu with one check item per Quote-type header template. An
		/// item is checked only when a current template exists and its TemplateName equals that
		/// template's name.
		/// </summary>
		private void LoadHeaderTemplateMenus(PopupMenu popupMenu)
		{
			var bbiApplyTemplates = new BarSubItem
			{
				Name = "bbiApplyHeaderTemplate",
				Caption = "应用模板"
			};

			foreach (var template in Setting.HeaderTemplateSettings.GetHeaderTemplates(EHeaderTemplateType.Quote))
			{
				// Item names are built from the template name, so a template named X becomes
				// "bbiHeaderTemplateX".
				var bbiTemplate = new BarCheckItem()
				{
					Name = string.Format("bbiHeaderTemplate{0}", template.TemplateName),
					Caption = template.TemplateTitle,
					Checked = CurrHeaderTemplate != null && template.TemplateName.Equals(this.CurrHeaderTemplate.TemplateName)
				};

				// Each click applies a Clone of its own template, cast to HeaderTemplateModel, and
				// then best-fits the grid columns.
				bbiTemplate.ItemClick += (o, e) =>
				{
					this.ApplyHeaderTemplate(template.Clone() as HeaderTemplateModel);
					this.GridControlBestFitColumns(true);
				};

				bbiApplyTemplates.ItemLinks.Add(bbiTemplate);
				// Besides being linked into the submenu, each item is also registered in the
				// manager's Items collection.
				popupMenu.Manager.Items.Add(bbiTemplate);
			}

			popupMenu.ItemLinks.Add(bbiApplyTemplates);
		}

		/// <summary>
		/// Opens the modal indicator dialog, preloaded with this workspace's indicators and the
		/// contracts of the current rows. After OK it restarts the refresh worker and rebuilds the
		/// columns only if the configured indicator names changed.
		/// </summary>
		private void BarButtonItemAddIndex_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Snapshot taken before the dialog opens, so IsSame can compare it with the saved
			// settings afterwards.
			var orgAllVarNames = GetAllQuoteIndexNames();
			var uc = new QuoteFormulaIndex();
			var items = ViewModel.TickDeepLevelList.Select(tick => tick.TickEntity.GetContractProperty());
			uc.ViewModel.LoadQuoteIndexs(this.WorkspaceName, ViewModel.ThirdQuotesType);
			uc.ViewModel.AddGoodsToList(items);
			// Fixed-size modal dialog, 20 pixels wider than the user control, that Escape does not
			// close.
			FormOptions formOptions = new FormOptions("添加行情指标")
			{
				ShowMaximizeBox = false,
				ShowMinimizeBox = false,
				PressEscKeyToClose = false,
				FormSize = new Size(uc.Width + 20, uc.Height),
				ShowDialog = true,
				NoResize = true,
				ShowInTaskbar = false
			};

			var retObj = ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(uc, formOptions);
			if (retObj.DialogResult == DialogResult.OK)
			{
				// The null-conditional call skips the restart when no refresh worker exists.
				RefreshWorker?.Begin(this.currentQuotesType);

				// Records the header position that was clicked, so CreateQuoteIndexColumns inserts
				// new indicator columns after it instead of at the end.
				if (mouseClickColumn != null)
				{
					colFormulaIndex = mouseClickColumn.VisibleIndex;
				}

				// The flags passed here ask ApplyQuoteIndexColumns to save the current template as
				// well as restore the grid.
				if (!IsSame(orgAllVarNames))
				{
					this.ApplyQuoteIndexColumns(true, true);
				}
			}
		}

		/// <summary>
		/// 判断是否相同
		/// </summary>
		/// <param name="orgAllVarNames"></param>
		/// <returns></returns>
		private bool IsSame(List<string[]> orgAllVarNames)
		{
			// Counts must match, and each original pair must find a current entry of equal length,
			// at least two elements and the same first two values. For example, [["T1","MA"]]
			// against [["T1","EMA"]] gives false. Matching is done per entry, so one current entry
			// can satisfy several identical originals.
			var allVarNames = GetAllQuoteIndexNames();
			if (orgAllVarNames.Count != allVarNames.Count)
			{
				return false;
			}

			for (int i = 0; i < orgAllVarNames.Count; i++)
			{
				var varNames1 = orgAllVarNames[i];
				var varNames2 = allVarNames.Find(it => it.Count() == varNames1.Count() && it.Count() > 1 && it[0] == varNames1[0] && it[1] == varNames1[1]);
				if (varNames2 == null)
				{
					return false;
				}
			}

			return true;
		}

		private void SaveCurrHeaderTemplate()
		{
			// The template is reset and then serialized to a file whose path comes from its name
			// and the Quote template type; CurrHeaderTemplate must not be null here.
			CurrHeaderTemplate.ResetIndex();
			var templateFilePath = CommonHelper.GetTemplateFilePath(this.CurrHeaderTemplate.TemplateName, EHeaderTemplateType.Quote);
			Serializer.XmlSerializerToFile(CurrHeaderTemplate, templateFilePath);
		}

		/// <summary>
		/// 应用行情指标设置
		/// </summary>
		/// <param name="isSaveTemplate">是否保存模板</param>
		/// <param name="ignoreRestoreGrid">是否忽略还原grid</param>
		private void ApplyQuoteIndexColumns(bool isSaveTemplate = false, bool ignoreRestoreGrid = false)
		{
			// Order matters: the templates are updated first, so the saved file and the restore
			// that follows both include the new indicator items.
			this.CreateQuoteIndexColumns();

			if (isSaveTemplate)
			{
				this.SaveCurrHeaderTemplate();
			}

			RestoreGridControlByTemplate();
			this.RestoreGridControlLayout();
		}

		/// <summary>
		/// 创建行情指标数据列
		/// </summary>
		/// <param name="isRequireDel">是否需要删除</param>
		private void CreateQuoteIndexColumns(bool isRequireDel = true)
		{
			var allVarNames = GetAllQuoteIndexNames();

			if (isRequireDel)
			{
				// Stale indicator columns are removed first, so only configured pairs remain
				// before new ones are added.
				DelQuoteIndexColumns(allVarNames);
			}

			// ignoreSaveLayout stays true while the templates are being edited and is cleared
			// after ResetIndex.
			ignoreSaveLayout = true;

			// The insert position starts at the remembered column position, or at the column count
			// when that position is negative. It is raised by one before each insert and capped at
			// the template's item count. With position 3 and 10 items, two new indicators land at
			// 4 and 5.
			var index = colFormulaIndex < 0 ? mainView.Columns.Count : colFormulaIndex;
			// Indicators that already have a grid column are skipped, so only new pairs are added
			// to the templates.
			var headerItems = mainView.Columns.Where(it => it.FieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.IndexData_Prefix)).ToList();
			//把行情指标列加入到表头模板中
			foreach (var varNames in allVarNames)
			{
				if (varNames.Length >= 2)
				{
					// The field name is the prefix, then the tactic code, a dot and the variable
					// name; "T1" and "MA" give prefix + "T1.MA".
					var fieldName = string.Format("{0}{1}.{2}", AllHeaderItemConstant.IndexData_Prefix, varNames[0], varNames[1]);
					if (headerItems.FindIndex(it => it.FieldName == fieldName) < 0)
					{
						// New indicator items are centered, not fixed, and 200 wide, with the
						// variable name as the caption.
						var headerItem = new HeaderItemModel(varNames[1], fieldName, null, 0, EHeaderHorzAlignment.Center, EFixedStyle.None, true, 200);
						// Duplicate field names are never added to either template.
						if (!DefaultHeaderTemplate.HeaderItems.Any(it => it.FieldName == fieldName))
						{
							DefaultHeaderTemplate.HeaderItems.Add(headerItem);
						}

						if (this.CurrHeaderTemplate != null && !this.CurrHeaderTemplate.HeaderItems.Any(it => it.FieldName == fieldName))
						{
							index++;
							index = Math.Min(CurrHeaderTemplate.HeaderItems.Count, index);
							CurrHeaderTemplate.HeaderItems.Insert(index, headerItem);
						}
					}
				}
			}

			this.CurrHeaderTemplate.ResetIndex();
			ignoreSaveLayout = false;
		}

		/// <summary>
		/// 删除行情指标数据列
		/// </summary>
		/// <param name="allVarNames"></param>
		private void DelQuoteIndexColumns(List<string[]> allVarNames)
		{
			// Columns are collected first and removed in a second loop, so the column collection
			// is not changed while it is being enumerated.
			var delList = new List<GridColumn>();
			foreach (GridColumn column in mainView.Columns)
			{
				if (column.FieldName.StartsWith(AllHeaderItemConstant.IndexData_Prefix))
				{
					// A prefixed column is kept only when some configured pair with at least two
					// names builds exactly its field name.
					if (allVarNames.FindIndex(it => it.Length >= 2 && string.Compare(string.Format("{0}{1}.{2}", AllHeaderItemConstant.IndexData_Prefix, it[0], it[1]), column.FieldName) == 0) < 0)
					{
						delList.Add(column);
					}
				}
			}

			foreach (var column in delList)
			{
				mainView.Columns.Remove(column);

				//清楚行情指标缺省模板设置数据
				var headerItem = DefaultHeaderTemplate.HeaderItems.Where(it => it.FieldName == column.FieldName);
				// Only the first item with a matching field name is removed from each template.
				if (headerItem != null && headerItem.Count() > 0)
				{
					DefaultHeaderTemplate.HeaderItems.Remove(headerItem.FirstOrDefault());
				}

				var headerItem1 = this.CurrHeaderTemplate.HeaderItems.Where(it => it.FieldName == column.FieldName);
				if (headerItem1 != null && headerItem1.Count() > 0)
				{
					this.CurrHeaderTemplate.HeaderItems.Remove(headerItem1.FirstOrDefault());
				}
			}
		}

		/// <summary>
		/// 获取配置的所有指标名称
		/// </summary>
		/// <returns></returns>
		private List<string[]> GetAllQuoteIndexNames()
		{
			// Flattens the saved settings into two-element arrays: tactic "T1" with variables MA
			// and EMA gives ["T1","MA"] and ["T1","EMA"]. It returns an empty list when no
			// settings load.
			var list = new List<string[]>();

			var quotesIndexSet = QuoteFormulaIndexSettingViewModel.LoadQuotesIndexSetting(this.WorkspaceName, this.ViewModel.ThirdQuotesType);
			if (quotesIndexSet == null)
			{
				return list;
			}

			foreach (var item in quotesIndexSet.TacticIndexs)
			{
				foreach (var item2 in item.VarNames)
				{
					list.Add(new string[] { item.TacticCode, item2 });
				}
			}

			return list;
		}

		/// <summary>
		/// 保存持仓显示设置
		/// </summary>
		private void SaveShowPostionSumSettings()
		{
			// Only custom quote views persist the position-sum setting.
			if (!this.ViewModel.IsCustomQuote)
			{
				return;
			}

			this.EndSorting();
			SysGlobals.GlSysSettings.SysQuoteSettings.IsShowPositionSum = GetIsShowPositionSumByColumn();
			SysGlobals.SaveSysQuoteSettings();
		}

		/// <summary>
		/// 持仓显示列按钮是否显示持仓统计
		/// </summary>
		/// <returns></returns>
		private bool GetIsShowPositionSumByColumn()
		{
			// Returns true as soon as any field in postionFieldNames has a visible column. Field
			// names with no column are ignored, and an empty list gives false.
			var isShowPositionSum = false;
			foreach (var fieldName in (this.postionFieldNames))
			{
				var col = mainView.Columns[fieldName];
				if (col != null && col.Visible)
				{
					isShowPositionSum = true;
					break;
				}
			}

			return isShowPositionSum;
		}

		/// <summary>
		/// 更新数据排序索引
		/// </summary>
		public void UpdateDataIndex(bool isUpdateSortIndex = true)
		{
			// Rows are read by row handle from 0 to RowCount-1, so the list follows the view's
			// current display order. Rows that are not TickDeepLevelModel are skipped before the
			// order is passed to the view model.
			if (this.ViewModel == null)
			{
				return;
			}

			var list = new List<TickDeepLevelModel>();
			for (int index = 0; index < mainView.RowCount; index++)
			{
				var tickDeep = mainView.GetRow(index) as TickDeepLevelModel;
				if (tickDeep != null)
				{
					list.Add(tickDeep);
				}
			}

			this.ViewModel.UpdateSortIndex(list, isUpdateSortIndex);
		}

		/// <summary>
		/// 打开自定义行情分组窗口
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void barBtnCustomQuotes_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.ViewModel.ShowCustomQuotesCmd.Execute(null);
		}

		/// <summary>
		/// 自定义字段设置
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BarBtnCustomFieldSettings_ItemClick(object sender, ItemClickEventArgs e)
		{
			ShowCustomFieldSettings();
		}

		/// <summary>
		/// 颜色变化设置
		/// </summary>
		private void BarBtnColor_ItemClick(object sender, ItemClickEventArgs e)
		{
			ShowColorFontSettings();
		}

		private void BarBtnStockPicker_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.FormulaStockPicker();
		}

		private void BarBtnMergeQuotesType_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.MergeQuotesType();
		}

		/// <summary>
		/// 置顶
		/// </summary>
		private void BarBtnTop_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.TopItem();
		}

		/// <summary>
		/// 恢复缺省布局
		/// </summary>
		private void barBtnResoreDefLayout_ItemClick(object sender, ItemClickEventArgs e)
		{
			RestoreDefLayout();
		}

		/// <summary>
		/// 保存缺省布局
		/// </summary>
		private void barBtnSaveDefLayout_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveDefLayout();
		}

		/// <summary>
		/// 保存缺省布局
		/// </summary>
		private void SaveDefLayout()
		{
			// Writes two files: the grid layout, and a QuotesSetting holding a single UI setting
			// taken from this view.
			var quotesSetting = new QuotesSetting();
			quotesSetting.QuotesUISettings = new List<QuotesUISetting>();
			quotesSetting.QuotesUISettings.Add(this.GetQuotesUISetting());
			DevWfHelper.SaveGridControlLayout(this.devDgQuote, SystemConfig.DefFuturesGridLayoutFile);
			Serializer.XmlSerializerToFile(quotesSetting, SystemConfig.DefQuoteSettingFile);
		}

		/// <summary>
		/// 恢复缺省布局
		/// </summary>
		private void RestoreDefLayout()
		{
			// If the settings file yields nothing, the method returns before the grid layout is
			// touched.
			var quotesSetting = Serializer.XmlDeserializerFromFile<QuotesSetting>(SystemConfig.DefQuoteSettingFile);
			if (quotesSetting == null)
			{
				return;
			}

			DevWfHelper.RestoreGridControlLayout(this.devDgQuote, SystemConfig.DefFuturesGridLayoutFile, string.Empty);
			quotesSetting.GetQuotesUISetting(GetQuotesID());
			this.InitColVisible();
		}

		/// <summary>
		/// 显示平仓
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void barBtnShowCover_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.ViewModel.ShowCoverPositionCmd.Execute(null);
		}

		/// <summary>
		/// 显示下单
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void barBtnShowPlaceOrder_ItemClick(object sender, ItemClickEventArgs e)
		{
			ShowPlaceOrder();
		}

		/// <summary>
		/// 添加到批量指令
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void barBtnAddToBatchOrder_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.ViewModel.AddToBatchOrderCmd.Execute(null);
		}

		private void barBtnShowKline_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.ViewModel.KlineWindowCmd.Execute(null);
		}

		private void barBtnShowTimeSale_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.ViewModel.TimeSharingWindowCmd.Execute(null);
		}

		/// <summary>
		/// Stores the codes of the current rows under the quotes type's TitleWithParent through
		/// FinanceInfoService; it does nothing without a view model, row list or quotes type.
		/// </summary>
		private void GenerateBaseData()
		{
			if (this.ViewModel == null)
			{
				return;
			}

			if (this.ViewModel.TickDeepLevelList == null)
			{
				return;
			}

			if (this.ViewModel.ThirdQuotesType == null)
			{
				return;
			}

			var curCode = this.ViewModel?.ThirdQuotesType?.TitleWithParent ?? string.Empty;
			var codes = this.ViewModel.TickDeepLevelList.Select(it => it.TickEntity.CodeID).ToList();

			FinanceInfoService.Instance.WriteUserIndustry(curCode, codes);
		}

		private void ConfigBaseData()
		{
			// The dialog opens with the current enable flag, read rate and saved list of checked
			// quotes types.
			var uc = new FrmBaseDataInputRate(SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData, SysGlobals.GlSysSettings.SysQuoteSettings.ReadBaseDataRate, CommonHelper.LoadBaseDataStatus());
			var form = FormHelper.CreateUserControlForm(uc, this.FindForm(), true);
			form.Height = 500;
			form.Width = 100;
			form.Text = "定时读取基础数据设置";
			form.ShowInTaskbar = false;

			// On OK, the rate is applied to both the setting and the shared timer interval, and
			// the checked types are saved, with null stored as an empty list.
			if (form.ShowDialog() == DialogResult.OK)
			{
				SysGlobals.GlSysSettings.SysQuoteSettings.ReadBaseDataRate = uc.Rate;
				SysGlobals.RefreshBaseDataTimer.Interval = uc.Rate;
				CommonHelper.SaveBaseDataStatus(uc.CheckedQuotesTypes ?? new List<QuotesType>());

				// Start sets the enable flag and starts the timer; Stop only clears the flag;
				// other statuses leave the flag unchanged.
				switch (uc.Status)
				{
					case EStartStatus.Start:
						SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData = true;
						SysGlobals.RefreshBaseDataTimer.Start();
						break;
					case EStartStatus.Stop:
						SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData = false;
						break;
				}

				SysGlobals.SaveSysQuoteSettings();

				// Runs after the settings are saved, so it reads the checked types just written.
				RefreshBaseData();
			}
		}

		/// <summary>
		/// Acts only when reading is enabled and the current quotes type is among the saved checked
		/// types. It then replaces the rows of the custom group with the stored industry list when
		/// that list differs from what is shown.
		/// </summary>
		private void RefreshBaseData()
		{
			if (this.ViewModel == null)
			{
				return;
			}

			if (!SysGlobals.GlSysSettings.SysQuoteSettings.IsEnableReadBaseData)
			{
				return;
			}

			var quotesTypes = CommonHelper.LoadBaseDataStatus();
			if (quotesTypes == null)
			{
				return;
			}

			//判断当前的类型是否需要读取行业基础数据！
			var curCode = this.ViewModel?.ThirdQuotesType?.TitleWithParent ?? string.Empty;
			var curQuotesType = quotesTypes.Find(it => it.TitleWithParent == curCode);
			if (curQuotesType != null)
			{
				var list = FinanceInfoService.Instance.ReadUserIndustry(curQuotesType.TitleWithParent);

				if (IsRequreReadBaseData(list))
				{
					this.ViewModel.TickDeepLevelList?.Clear();
					CustomQuoteHelper.AddToCustomQuoteGroup(this.ViewModel.CurCustomQuoteID, list, true, false, default(NativeCodeID));
				}
			}
		}

		/// <summary>
		/// Returns true for a null list, a different count, a row without TickEntity, or any code
		/// that differs at the same position. Order matters: rows [A,B] against list [B,A] gives
		/// true, while an equal list gives false.
		/// </summary>
		private bool IsRequreReadBaseData(List<NativeCodeID> list)
		{
			if (list == null)
			{
				return true;
			}

			var count = this.ViewModel.TickDeepLevelList.Count;
			var curCount = list.Count;
			if (curCount != count)
			{
				return true;
			}

			for (int i = 0; i < count; i++)
			{
				if (this.ViewModel.TickDeepLevelList[i].TickEntity == null)
				{
					return true;
				}

				var tick = this.ViewModel.TickDeepLevelList[i].TickEntity.CodeID;
				var curTick = list[i];
				if (!tick.Equals(curTick))
				{
					return true;
				}
			}

			return false;
		}

		private void InvokeSubscribeVisibleCodes()
		{
			// BeginInvoke posts the subscription to the control's UI thread and returns without
			// waiting.
			BeginInvoke(new Action(() => { SubscribeVisibleCodesSync(); }));
		}

		/// <summary>
		/// Recomputes the visible and other code lists, then subscribes on the calling thread.
		/// </summary>
		public void SubscribeVisibleCodes()
		{
			GetSubscribeCodes(out visibleCodeList, out othersCodeList);
			SubscribeVisibleCodesSync();
		}

		private void CheckSubscribeVisibleCodes()
		{
			// Work is done only once per set flag: the code lists are captured now, subscription
			// is deferred to the UI thread, and the flag is cleared.
			if (isSubscribe)
			{
				GetSubscribeCodes(out visibleCodeList, out othersCodeList);
				InvokeSubscribeVisibleCodes();

				isSubscribe = false;
			}
		}

		private void SubscribeVisibleCodesSync()
		{
			// Nothing is subscribed while the control is hidden or has no view model.
			if (!this.IsVisible)
			{
				return;
			}

			if (this.ViewModel == null)
			{
				return;
			}

			// Financial data is only for stock contracts, keyed as code, a dot and the exchange
			// name.
			var visibleStocks = visibleCodeList.Where(codeId => DataManager.Instance.DataCenter.ContractPropertyData.IsStockContract(codeId)).Select(codeId => codeId.code + "." + CNativeEnumConvert.ConvertToName(codeId.exch)).ToArray();
			var otherStocks = othersCodeList.Where(codeId => DataManager.Instance.DataCenter.ContractPropertyData.IsStockContract(codeId)).Select(codeId => codeId.code + "." + CNativeEnumConvert.ConvertToName(codeId.exch)).ToArray();

			if (IsRealtimeQuote)
			{
				// The control's hash code is the subscription id, the same id
				// UnSubscribeVisibleCodes releases. In snapshot mode every row's code is
				// requested, not only the visible ones.
				var id = this.GetHashCode();
				SubscribeHelper.SubscribeMarketData(visibleCodeList, id);
			}
			else
			{
				SubscribeHelper.SubscribeSnapshot(this.ViewModel?.TickDeepLevelList?.Select(x => x.TickEntity.CodeID)?.ToList());
			}

			// In both modes, financial data is requested for visible stocks and cancelled for the
			// others.
			FinanceInfoService.Instance.ReqStockFinancialData(visibleStocks);
			FinanceInfoService.Instance.CancelReqStockFinancialData(otherStocks);
		}

		public void UnSubscribeVisibleCodes()
		{
			SubscribeHelper.UnSubscribeQuote(this.GetHashCode());
		}

		public void RefreshSort()
		{
			// Skips the refresh once the control is disposed, has no window handle or is cleared.
			// Calls from other threads are posted to the UI thread without waiting.
			if (IsDisposed || !IsHandleCreated || this.IsCleared)
			{
				return;
			}

			if (InvokeRequired)
			{
				BeginInvoke(new Action(() => { this.RefreshSortInfo(); }));
			}
			else
			{
				this.RefreshSortInfo();
			}
		}
	}
}
