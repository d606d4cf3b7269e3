/*
 * Supports the futures quote grid control in several ways. A "sort by mark" context submenu is
 * built once, with one button per ECodeMarkID value; AddContextMenuOfSortByMark builds it, then
 * ResetMarkSortMenuItems refreshes each button's caption and enabled state from the grid's current
 * sort and columns. Static helpers set cell colors during row styling. SuperChartFactory builds a
 * chart per model index, loading a per-category K-line template file. A nested refresher polls a
 * worker every 100 ms to keep a popup button in sync, and CacheGridColumn snapshots and restores a
 * column's visibility and position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Timers;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Theme;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Definition;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Entities;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Properties;
using BriviVik.Modules.Services.Futures;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBUtils.Common;

using tbnative;

namespace DalnoTia.Modules.Quote.View.Future
{
	/// <summary>
	/// 用于展示期货行情信息
	/// </summary>
	public partial class FuturesQuotes : BaseUserControl, Interface.IFuturesQuotesView
	{
		#region IFuturesQuotesView 成员

		/// <summary>
		/// Explicit interface implementation that forwards to the control's own IsDisposed, so the
		/// view interface reports the control's disposal state.
		/// </summary>
		bool Interface.IFuturesQuotesView.IsDisposed
		{
			get { return IsDisposed; }
		}

		#endregion
	}

	public partial class FuturesQuotes
	{
		#region Sort By Mark

		/// <summary>
		///     在右键菜单中添加"标记排序"SubItem
		/// </summary>
		private void AddContextMenuOfSortByMark()
		{
			// Init returns early once subItemMarkSort exists, so the submenu and its mark buttons
			// are created only on the first call and reused afterwards.
			InitContextMenuOfSortByMark();
			//添加至右键菜单
			popupMenu.ItemLinks.Add(subItemMarkSort);
			popupMenu.Manager.Items.Add(subItemMarkSort);
			// The clear button is put first in the submenu; the mark buttons are linked after it
			// by ResetMarkSortMenuItems.
			subItemMarkSort.ItemLinks.Clear();
			subItemMarkSort.ItemLinks.Add(bbiClearMarkSort);
			popupMenu.Manager.Items.Add(bbiClearMarkSort);

			ResetMarkSortMenuItems();
		}

		/// <summary>
		///     初始化右键菜单中的 标记排序 菜单项
		/// </summary>
		private void InitContextMenuOfSortByMark()
		{
			if (subItemMarkSort != null)
			{
				return;
			}
			//标记ID
			subItemMarkSort = new BarSubItem
			{
				Caption = "标记排序"
			};
			bbiClearMarkSort = new BarButtonItem
			{
				Caption = "清除标记排序"
			};
			// The clear button calls RestoreOriginalSort directly and does not go through
			// SortByMark.
			bbiClearMarkSort.ItemClick += (c, e) =>
			{
				RestoreOriginalSort();
			};
			// Keyed by mark ID so ResetMarkSortMenuItems can find each button again and refresh
			// it.
			markMenuItmes = new Dictionary<ECodeMarkID, BarButtonItem>();
			foreach (var item in NormalCommon.ToList(typeof(ECodeMarkID)))
			{
				string markItemFieleName;
				string caption;
				bool isEnable;
				// The field name is stored in the button's Tag, which BbiMarkSort_ItemClick reads
				// back to know which column to sort.
				GetMarkIDMenuItemStatus((ECodeMarkID)item.Key, out markItemFieleName, out caption, out isEnable);
				BarButtonItem itemSort = new BarButtonItem
				{
					Caption = caption,
                    Tag = markItemFieleName,
					Enabled = isEnable
				};
				itemSort.ItemClick += BbiMarkSort_ItemClick;
				subItemMarkSort.ItemLinks.Add(itemSort);
				popupMenu.Manager.Items.Add(itemSort);
				markMenuItmes[(ECodeMarkID)item.Key] = itemSort;
			}

		}

		/// <summary>
		///     获取 标记排序菜单项 状态
		/// </summary>
		private void GetMarkIDMenuItemStatus(ECodeMarkID markId, out string maskFieldName, out string caption, out bool isEnable)
		{
			// The mark column is matched by comparing the grid column FieldName with the enum
			// member's name.
			var fieldName = markId.ToString();
			var existingCol = mainView.SortedColumns.FirstOrDefault(it => it.FieldName == fieldName);
			caption = NormalCommon.GetDesciption(markId);
			// A direction suffix is appended only when the column is in the sorted columns with a
			// real direction: "(升序)" for ascending, "(降序)" for descending.
			if (existingCol != null && existingCol.SortOrder != ColumnSortOrder.None)
			{
				caption = caption + (existingCol.SortOrder == ColumnSortOrder.Ascending ? "(升序)" : "(降序)");
			}
			// The button is disabled when the grid has no column with this field name, so only
			// marks shown as columns can be sorted.
			isEnable = mainView.Columns.FirstOrDefault(it => it.FieldName == fieldName) != null;
			maskFieldName = fieldName;
		}

		/// <summary>
		///     "标记排序"SubItems 排序操作单击事件
		/// </summary>
		private void BbiMarkSort_ItemClick(object sender, ItemClickEventArgs e)
		{
			// fieldName stays null when the event or item is missing, and SortByMark then returns
			// without changing the sort.
			string fieldName = null;
			if(e != null)
			{
				var btnMarkSort = e.Item as BarButtonItem;
				if(btnMarkSort != null)
				{
					// Interpolation turns a null Tag into an empty string, which SortByMark also
					// ignores.
					fieldName = $"{btnMarkSort.Tag}";
				}
			}
			SortByMark(fieldName);
		}

		/// <summary>
		///     重设标记菜单项状态
		/// </summary>
		private void ResetMarkSortMenuItems()
		{
			// Re-reads each mark's status so captions show the current sort direction and enabled
			// state match the current columns.
			foreach (var markId in markMenuItmes.Keys)
			{
				string fieldName;
				string caption;
				bool isEnable;
				GetMarkIDMenuItemStatus(markId, out fieldName, out caption, out isEnable);
				var itemSort = markMenuItmes[markId];
				itemSort.Caption = caption;
				itemSort.Enabled = isEnable;
				subItemMarkSort.ItemLinks.Add(itemSort);
				popupMenu.Manager.Items.Add(itemSort);
			}
		}

		/// <summary>
		///     标记排序
		/// </summary>
		/// <param name="fieldName">排序字段名称  null 或者空白 表示恢复原始顺序</param>
		private void SortByMark(string fieldName)
		{
			// Null or blank names return at once and leave the existing sort untouched.
			if (string.IsNullOrWhiteSpace(fieldName))
			{
				return;
			}
			//清除当前的排序信息
			GridColumn findCol = null;
			ColumnSortOrder sortOrder = ColumnSortOrder.None;
			foreach (GridColumn col in mainView.Columns)
			{
				if (col.FieldName != fieldName)
				{
					continue;
				}
				findCol = col;
				// Each click cycles the column's order None → Descending → Ascending → None; for
				// example, a column now descending becomes ascending.
				switch (col.SortOrder)
				{
					case ColumnSortOrder.None:
						sortOrder = ColumnSortOrder.Descending;
						break;
					case ColumnSortOrder.Descending:
						sortOrder = ColumnSortOrder.Ascending;
						break;
					case ColumnSortOrder.Ascending:
						sortOrder = ColumnSortOrder.None;
						break;
				}
			}
			if (findCol != null)
			{
				// Clearing SortInfo first makes the mark column the only sort key and drops any
				// other column's sort.
				mainView.SortInfo.Clear();
				mainView.SortInfo.Add(findCol, sortOrder);
				mainView.RefreshData();
			}
		}
		#endregion

		#region 定义私用变量

		/// <summary>
		/// Each entry pairs a count (4, 6, 9, 12) with its resource caption string.
		/// </summary>
		private static readonly Tuple<int, string>[] MultiKLineSub = { new Tuple<int, string>(4, Resource.FourKLineString), new Tuple<int, string>(6, Resource.SixKLineString), new Tuple<int, string>(9, Resource.NineKLineString), new Tuple<int, string>(12, Resource.TwelveKLineString) };
		#endregion

		#region 窗体处理

		/// <summary>
		///     自动按DPI比例调整控件大小
		/// </summary>
		private void ControlAutoSize()
		{
			ClientHelper.ControlAutoSize(this, false, false, false, false);
			// Set after the general auto-size pass, so this scaled size is the value that remains
			// on the button.
			this.barBtnCustomQuotes.Size = Win32Helper.DpiSize(0.0, 20.0);
		}

		/// <summary>
		///     增加一个单头行情的头字段
		/// </summary>
		/// <param name="headerItem"></param>
		private void AddHItem(HeaderItemModel headerItem)
		{
			DefaultHeaderTemplate.HeaderItems.Add(headerItem);
		}

		private bool _isIndexType(QuotesType x)
		{
			// True when the type's parent title equals the view model's quotes type title and its
			// own title equals the selected category text; a missing category compares as null.
			return x.ParentID.Title == ViewModel.QuotesType.Title && x.Title == ViewModel.SelectedTypeCategory?.Text;
		}

		private void RunCleanup()
		{
			Cleanup();
		}

		/// <summary>
		///     按数值设置前景色
		/// </summary>
		private static void SetValueForeColor(IComparable colValue, RowCellStyleEventArgs e)
		{
			// The cell value is converted to double before DataToColor picks the foreground.
			e.Appearance.ForeColor = CommonHelper.DataToColor(Convert.ToDouble(colValue), false);
		}

		/// <summary>
		///     按行情设置前景色和背景色
		/// </summary>
		private static void SetTickColors(TickDeepLevelEntity tde, double colValue, RowCellStyleEventArgs e)
		{
			e.Appearance.ForeColor = CommonHelper.TickToColor(colValue, tde, false, false, true);
			e.Appearance.BackColor = CommonHelper.TickToBgColor(colValue, tde);
		}

		/// <summary>
		///     设置持仓背景色
		/// </summary>
		private static void SetPositionBackColor(RowCellStyleEventArgs e)
		{
			e.Appearance.BackColor = ThemeColors.ColorDefaultfPositionBg;
		}

		/// <summary>
		///     按最新价设置背景色，并据此设置前景色
		/// </summary>
		private static void SetLastPriceColors(TickDeepLevelEntity tde, double colValue, RowCellStyleEventArgs e)
		{
			// The background comes from the tick's last price, not from the cell value being
			// styled.
			e.Appearance.BackColor = CommonHelper.TickToBgColor(tde.Last, tde);
			if (e.Appearance.BackColor == Color.Transparent)
			{
				// With no highlight background, the foreground follows the cell value through
				// DataToColor; otherwise the theme's selected foreground color is used.
				e.Appearance.ForeColor = CommonHelper.DataToColor(colValue, false);
				return;
			}
			e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.SelectedForeColor);
		}

		/// <summary>
		///     设置默认前景色
		/// </summary>
		private static void SetDefaultForeColor(RowCellStyleEventArgs e)
		{
			e.Appearance.ForeColor = ThemeColors.GetElementColor(EElementColor.NormalForeColor);
		}

		internal static bool IsStockContract(NativeCodeID codeID)
		{
			return DataManager.Instance.DataCenter.ContractPropertyData.IsStockContract(codeID);
		}

		internal static bool IsTB000Contract(TickDeepLevelEntity tickEntity)
		{
			// A null entity counts as not TB000, and the null-conditional makes a missing contract
			// property count as false too.
			if (tickEntity == null)
			{
				return false;
			}
			return tickEntity.GetContractProperty()?.IsTB000 == true;
		}
		#endregion

		#region 图表基类工厂列表实现

		/// <summary>
		///     以初始值列表的的形式定义一组图表的基本实现
		/// </summary>

		public sealed class SuperChartFactory : IControlFactory
		{
			private readonly TickDeepLevelModel[] modelList;
			private readonly string workspaceName;
			private readonly QuotesType quotesType;

			public SuperChartFactory(TickDeepLevelModel[] modelList, QuotesType quotesType, string workspaceName)
			{
				this.modelList = modelList;
				this.quotesType = quotesType;
				this.workspaceName = workspaceName;
			}

			public System.Windows.Forms.UserControl Create(int index)
			{
				// An index outside the model array returns null instead of throwing.
				if (index < 0 || index >= modelList.Length)
				{
					return null;
				}
				var model = modelList[index].TickEntity;
				return CreateKLineControl(model);
			}

			private SuperChart CreateKLineControl(TickDeepLevelEntity tickEntity)
			{
				// Each chart gets its own symbol and code plus the whole model list and this
				// factory's quotes type.
				return new SuperChart(tickEntity.StrSymbolName, tickEntity.CodeID, this.quotesType,
					modelList, GetKLineTemplateModuleItem(tickEntity.CodeID));
			}

			private ModuleItem GetKLineTemplateModuleItem(NativeCodeID code)
			{
				return Serializer.XmlDeserializerFromFile<ModuleItem>(GetKLineTemplateFile(code));
			}

			private string GetTemplateFile(bool isKLine, NativeCodeID code)
			{
				// The path is the settings folder, then workspace name, "KLine" or "TimeSharing"
				// and the code's category, then ".XML"; for workspace W and category C on the
				// K-line path this gives "<settings>\WKLineC.XML".
				return string.Format(@"{0}\{1}{2}{3}.XML", SystemConfig.TBUserSettingsFile, workspaceName, isKLine ? @"KLine" : @"TimeSharing",
					code.category);
			}

			private string GetKLineTemplateFile(NativeCodeID code)
			{
				return GetTemplateFile(true, code);
			}
		}
		#endregion

		#region 获取自动刷新按钮，用于右键菜单中

		/// <summary>
		///     获取自动刷新按钮
		/// </summary>
		private class PopupButtonRealTimeRefresher : IDisposable
		{
			private readonly QuotesType type;
			private readonly IndexAutoRefreshWorker worker;
			private readonly Timer timer;
			private BarButtonItem button;

			public PopupButtonRealTimeRefresher(QuotesType type, IndexAutoRefreshWorker worker, FuturesQuotes owner)
			{
				this.type = type;
				this.worker = worker;
				// SynchronizingObject makes Elapsed run on the owner control's thread, so the
				// handler can update the menu button; it polls every 100 ms.
				this.timer = new Timer { Interval = 100, SynchronizingObject = owner };
				this.timer.Elapsed += Timer_Elapsed;
				this.timer.Start();
			}

			public BarButtonItem CreateButton()
			{
				if (button == null)
				{
					button = new BarButtonItem() { Name = $"{nameof(PopupButtonRealTimeRefresher)}" };
					button.ItemClick += RefreshIndex_ItemClick;
					// Caption and Tag are filled right away so the first click already has a
					// running flag to read.
					ResetButtonCaption();
				}
				return button;
			}

			private void RefreshIndex_ItemClick(object sender, ItemClickEventArgs e)
			{
				// Tag holds the running flag written by ResetButtonCaption, so a click stops a
				// running refresher and starts a stopped one; the new caption appears on the next
				// timer tick.
				if ((bool)button.Tag)
				{
					worker.Stop(type);
				}
				else
				{
					worker.Begin(type);
				}
			}

			private void Timer_Elapsed(object sender, ElapsedEventArgs e)
			{
				ResetButtonCaption();
			}

			private bool GetCurrentIndexRefresherRunning()
			{
				return worker.TestRunning(type);
			}

			public void ResetButtonCaption()
			{
				var running = GetCurrentIndexRefresherRunning();
				button.Caption = running ? Resource.StopRefreshingString : Resource.RefreshNowString;
				// The running state is boxed into Tag for the click handler to read back.
				button.Tag = running;
			}

			#region IDisposable Support

			private bool disposedValue = false; // 要检测冗余调用

			/// <summary>
			/// Only the timer is released; the disposed flag makes repeated calls no-ops.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if (!disposedValue)
				{
					if (disposing)
					{
						timer.Stop();
						timer.Dispose();
					}
					disposedValue = true;
				}
			}

			public void Dispose()
			{
				Dispose(true);
			}

			#endregion
		}

		#endregion
	}

	/// <summary>
	///     缓存的网格列
	/// </summary>
	public class CacheGridColumn
	{
		/// <summary>
		///     网格列
		/// </summary>
		public GridColumn column;

		/// <summary>
		///     是否可见
		/// </summary>
		public bool visible;

		/// <summary>
		///     可见顺序
		/// </summary>
		public int visibleIndex;

		/// <summary>
		///     内部隐藏时的visibleIndex
		/// </summary>
		public int prevVisibleIndex;

		/// <summary>
		/// Snapshots a column's visibility, visible index and the private prevVisibleIndex field,
		/// read by reflection, so Restore can put all three back.
		/// </summary>
		public CacheGridColumn(GridColumn column)
		{
			this.column = column;
			visible = column.Visible;
			visibleIndex = column.VisibleIndex;
			prevVisibleIndex = (int)typeof(GridColumn).GetField("prevVisibleIndex",
				System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.Instance).GetValue(column);
		}


		/// <summary>
		///     还原
		/// </summary>
		public void Restore()
		{
			if (column == null)
			{
				return;
			}
			// Visibility is restored before the visible index, then the private field is written
			// back.
			column.Visible = visible;
			column.VisibleIndex = visibleIndex;

			var reflectionInfo = typeof(GridColumn).GetField("prevVisibleIndex",
				System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.Instance);
			// Restore checks that the reflected field was found before writing it; the constructor
			// performs no such check.
			if(reflectionInfo != null)
			{
				reflectionInfo.SetValue(column, this.prevVisibleIndex);
			}

		}
	}
}
