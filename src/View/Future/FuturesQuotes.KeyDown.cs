/*
 * Keyboard handling for the futures quote grid. OnFormKeyDown and the grid's KeyDown both run
 * DevDgQuote_KeyDown, which tries handlers in a fixed order: first the Alt+Left/Right history-date
 * keys, then HandleGridControlKeyDown, then the Alt+W/B/M shortcuts, and last the goods-insert
 * search when a quotes view has focus. Key-up runs the history check again, and this time it
 * actually shifts the date; after navigation keys it also reports the newly focused tick to the
 * view model. isPressKey is set on key-down and cleared on key-up, so it spans one press. Each
 * handler returns true once it has consumed a key, which stops the rest of the chain.
 */
namespace DalnoTia.Modules.Quote.View.Future {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BriviVik.Modules.Services.Futures;

    /// <summary>
    /// 按键
    /// </summary>
    public partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl {
        #region 历史行情
		/// <summary>
		/// 历史时间段键盘设置控制
		/// </summary>
		/// <param name="e">e</param>
		/// <param name="isKeyUp">isKeyUp</param>
		/// <returns></returns>
		private bool HandleHistoryPeriodKeys(System.Windows.Forms.KeyEventArgs e, bool isKeyUp) {
			// Only Alt on its own qualifies; Alt+Shift+Left has Modifiers equal to Alt|Shift, so
			// it returns false and other handlers see it.
			if (e.Modifiers != System.Windows.Forms.Keys.Alt) {
				return false;
			}

			switch (e.KeyCode) {
				case System.Windows.Forms.Keys.Left: // 左箭头
					// Both key-down and key-up are marked handled, but the date moves only on
					// key-up. Auto-repeat raises many key-downs and only one key-up, so holding
					// Alt+Left moves the date back one step.
					if (isKeyUp) {
						// Shifts SectionDate back by one and sets isSubscribe, the same flag the
						// period-setting menu sets after a change.
						DataManager.Instance.SetHistoryDate(DataManager.Instance.DataCenter.DatePeriodSetting.SectionDate, -1);
						isSubscribe = true;
					}
					e.Handled = true;
					return true;
				case System.Windows.Forms.Keys.Right: // 右箭头
					if (isKeyUp) {
						DataManager.Instance.SetHistoryDate(DataManager.Instance.DataCenter.DatePeriodSetting.SectionDate, 1);
						isSubscribe = true;
					}
					e.Handled = true;
					return true;
				default:
					break;
			}

			return false;
		}
		#endregion

		#region 按键事件
		/// <summary>
		/// 表单按键
		/// </summary>
		public override void OnFormKeyDown(System.Windows.Forms.KeyEventArgs e) {
			// Sends form-level keys through the grid's own handler, so shortcuts act the same
			// whichever of the two receives the key.
			DevDgQuote_KeyDown(this, e);
		}

		/// <summary>
		/// 表单按键
		/// </summary>
		public override void OnFormKeyUp(System.Windows.Forms.KeyEventArgs e) {
			//不可见 退出
			if (!IsVisible) {
				return;
			}

			// Clears the flag that DevDgQuote_KeyDown set when the key went down.
			isPressKey = false;

			// With isKeyUp true this call applies the date shift; returning here keeps the
			// navigation branch below from running for Alt+Left/Right.
			if (HandleHistoryPeriodKeys(e, true)) {
				return;
			}

			// Next and Prior are Page Down and Page Up. The grid has already moved the focused row
			// on key-down, so the tick read here is the new one; if the row is not a
			// TickDeepLevelModel the cast passes null.
			if (e.KeyCode == System.Windows.Forms.Keys.Up ||
				e.KeyCode == System.Windows.Forms.Keys.Down ||
				e.KeyCode == System.Windows.Forms.Keys.Next ||
				e.KeyCode == System.Windows.Forms.Keys.Prior) {
				// Moves focus from the user control to the grid view, so later keys are handled by
				// the grid.
				if (this.Focused) {
					mainView.Focus();
				}
				this.ViewModel.SelectTick(mainView.GetRow(mainView.FocusedRowHandle) as BriviVik.Modules.Entities.TickDeepLevelModel, true);
			}
		}

		/// <summary>
		/// 激活可能取消的键盘事件
		/// </summary>
		public void EnsureKeyEvents2() {
			// Public wrapper around EnsureKeyEvents.
			EnsureKeyEvents();
		}

		/// <summary>
		/// 主界面按键响应
		/// </summary>
		private void DevDgQuote_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Set before any early return, so it is raised even while the control is hidden.
			isPressKey = true;

			//生效的键盘判断
			if (!Visible || HandleHistoryPeriodKeys(e, false)) {
				// isKeyUp is false here, so Alt+Left/Right are only swallowed; the date shift
				// itself happens in OnFormKeyUp.
				return;
			}

			//网格数据键盘操作
			if (HandleGridControlKeyDown(e)) {
				// Ctrl+A while the grid lacks focus also ends here, and nothing gets selected.
				return;
			} else if (e.Modifiers == System.Windows.Forms.Keys.Alt && e.KeyCode == System.Windows.Forms.Keys.W) {//Alt + W
																												   //标题自适应
				mainView.BestFitColumns();
				// Alt+W sizes every column to fit its content.
				e.Handled = true;
				return;
			} else if (e.Modifiers == System.Windows.Forms.Keys.Alt && e.KeyCode == System.Windows.Forms.Keys.B) {//Alt + B
				ShowQuoteBlocksAnalysis();
				e.Handled = true;
				return;
			} else if (e.Modifiers == System.Windows.Forms.Keys.Alt && e.KeyCode == System.Windows.Forms.Keys.M) {//Alt + M
				ShowQuotesMarks();
				e.Handled = true;
				return;
			}

			// True when the form's active control is this control or one of the listed quote
			// views; a null Form or a null active control gives false.
			Boolean IsFromQuotesUI() {
				var ctrl = Form?.ActiveControl;
				return ctrl != null && (ctrl == this || ctrl is Quote.View.Group.Quotes
					|| ctrl is Quote.View.Group.QuotesGroup
					|| ctrl is Quote.View.Group.IndexQuotesGroup
					|| ctrl is Quote.View.Index.IndexQuotesUC
				);
			}

			// Keys without Alt that come from a quotes view go to the insert-goods search, and
			// e.Handled takes its result.
			if (!e.Alt && IsFromQuotesUI()) {
				e.Handled = CommonPreviewKeyDown(e);
			}
		}

		/// <summary>
		/// 行情网格 KeyDown
		/// </summary>
		/// <param name="e"><see cref=" System.Windows.Forms.KeyEventArgs"/></param>
		private bool HandleGridControlKeyDown(System.Windows.Forms.KeyEventArgs e) {
			//行情网格 KeyDown
			if (!devDgQuote.IsFocused) {
				// While the grid is unfocused, only Ctrl+A counts as handled, and the caller stops
				// there.
				if (e.Modifiers == System.Windows.Forms.Keys.Control && e.KeyCode == System.Windows.Forms.Keys.A) {
					return true;
				} else {
					return false;
				}
			}

			//Ctrl+Enter
			if (e.Modifiers == System.Windows.Forms.Keys.Control && e.KeyCode == System.Windows.Forms.Keys.Return) {
				// Ctrl+Enter sends the focused row's code id. With no tick row it returns false,
				// so the caller goes on to its Alt checks and to the insert search.
				var item = mainView.GetRow(mainView.FocusedRowHandle) as BriviVik.Modules.Entities.TickDeepLevelModel;
				if (item != null) {
					this.ViewModel.SendCodeId(item.TickEntity.CodeID);
					e.Handled = true;
					return true;
				}
				return false;
			}

			//Enter
			if (e.KeyCode == System.Windows.Forms.Keys.Return) {
				// Enter with any modifier except Ctrl reaches this branch, because Ctrl+Enter
				// always returns above, and it opens the K-line chart.
				ShowKLineChart();
				e.Handled = true;
				return true;
			}

            //Escape
            if (e.KeyCode == System.Windows.Forms.Keys.Escape) {
                // Escape removes every sort from the view and sets isUpdateSort.
                mainView.ClearSorting();
                isUpdateSort = true;
                e.Handled = true;
				return true;
			}

			//Home
			if (e.Modifiers == 0 && e.KeyCode == System.Windows.Forms.Keys.Home) {
				// Home jumps to the first non-fixed column in visible order and scrolls it into
				// view. If every visible column is fixed, column is null and the key falls through
				// to the later checks.
				var column = mainView.VisibleColumns.Where(it => it.Fixed == DevExpress.XtraGrid.Columns.FixedStyle.None).OrderBy(it => it.VisibleIndex).FirstOrDefault();
				if (column != null) {
					mainView.MakeColumnVisible(column);
					mainView.FocusedColumn = column;
					e.Handled = true;
					return true;
				}
			}

			//Delete
			if (e.KeyCode == System.Windows.Forms.Keys.Delete && this.ViewModel.IsCustomQuote) {
				this.ViewModel.MenuItemDeleteCmd.Execute(null);
				e.Handled = true;
				return true;
			}

			//Ctrl + Z
			if (e.Control && e.KeyCode == System.Windows.Forms.Keys.Z) {
				// e.Control is also true with extra modifiers held. The add-to-custom command runs
				// only when this list is not a custom one.
				if (!this.ViewModel.IsCustomQuote) {
					this.ViewModel.MenuAddCQClickCmd.Execute(null);
					e.Handled = true;
					return true;
				}
				return false;
			}

			//Ctrl + Num[0,9]/Alt + Num[0,9]
			if ((e.Modifiers == System.Windows.Forms.Keys.Control || e.Modifiers == System.Windows.Forms.Keys.Alt) && ((e.KeyCode >= System.Windows.Forms.Keys.D0 && e.KeyCode <= System.Windows.Forms.Keys.D9) || (e.KeyCode >= System.Windows.Forms.Keys.NumPad0 && e.KeyCode <= System.Windows.Forms.Keys.NumPad9))) {
				SetCodeMark(e.KeyCode, e.Modifiers == System.Windows.Forms.Keys.Alt);
				e.Handled = true;
				return true;
			}

			//Up
			if (e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up) {
				//区段移动
				if (e.Modifiers == 0 && DownUpRow(e)) {
					return true;
				}

				//上下键
				if (e.Modifiers == System.Windows.Forms.Keys.Alt) {
					// Alt+Up/Down moves the selected rows one place through UpDownItems.
					if (e.KeyCode == System.Windows.Forms.Keys.Up) {
						UpDownItems(true);
						e.Handled = true;
						return true;
					} else if (e.KeyCode == System.Windows.Forms.Keys.Down) {
						UpDownItems(false);
						e.Handled = true;
						return true;
					}
				}
			} else {
				// Keys other than Up/Down go to the common handler. Up and Down never reach it
				// from here.
				if (CommonPreviewKeyDown(e)) {
					e.Handled = true;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 行切换
		/// </summary>
		private bool DownUpRow(System.Windows.Forms.KeyEventArgs e) {
			// Wraps the focus at the ends of the list: with 10 rows, Down on handle 9 goes to 0
			// and Up on handle 0 goes to 9. On any other row it returns false, and the grid moves
			// normally.
			bool changedItem = false;     // 移动状态
			var current = mainView.FocusedRowHandle;
			if (e.KeyCode == System.Windows.Forms.Keys.Down) {
				if (current == mainView.DataRowCount - 1) {
					current = 0; //选向上滚动
					changedItem = true; //选中第一条
				}
			} else {
				if (current == 0) {
					current = mainView.DataRowCount - 1;
					changedItem = true;
				}
			}

			//退格选会
			if (changedItem) {
				// Clears the selection so that only the row that wrapped into focus stays
				// selected.
				mainView.ClearSelection();
				mainView.FocusedRowHandle = current;
				mainView.SelectRow(mainView.FocusedRowHandle);
				e.Handled = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// 上下移动
		/// </summary>
		private void UpDownItems(bool isUp) {
			// No selection means there is nothing to move.
			var rows = mainView.GetSelectedRows();
			if (rows.Count() == 0) {
				return;
			}

			int index = 0;
			var items = GetSelectedRows(false);
			if (items != null && items.Count > 0) {
				// The items are ordered by Index before the move helpers receive them.
				items = items.OrderBy(it => it.Index).ToList();
			}

			//向上移动
			if (isUp) {
				// The target is one above the first selected handle. For example, with rows 3 and
				// 4 selected, Up moves them to 2 and focuses 2; at row 0 nothing happens.
				index = rows.First() - 1;
				if (index < 0) {
					return;
				}

				TopMulItemToIndex(items, index);

				mainView.FocusedRowHandle = index;
			} else {//向下移动
				// The target is one past the last selected handle. It must stay below RowCount,
				// otherwise the move is skipped.
				index = rows.Last() + 1;
				if (index >= mainView.RowCount) {
					return;
				}

				DownItemsToIndex(items, index);

				// Focuses the first selected handle after the move, or 0 if nothing is selected.
				mainView.FocusedRowHandle = mainView.GetSelectedRows().FirstOrDefault();
			}
		}

		/// <summary>
		/// 通用按键事件处理
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private bool CommonPreviewKeyDown(System.Windows.Forms.KeyEventArgs e) {
			//全选
			if (e.Control && e.KeyCode == System.Windows.Forms.Keys.A) {
				// Ctrl+A selects every row even when other modifiers are also held.
				mainView.SelectAll();
				return true;
			}

			// Only no modifier or Shift alone gets through. A bare Shift press (KeyCode ShiftKey)
			// is refused as well.
			if (e.Modifiers != System.Windows.Forms.Keys.None && e.Modifiers != System.Windows.Forms.Keys.Shift) {
				return false;
			} else if (e.Modifiers == System.Windows.Forms.Keys.Shift && e.KeyCode == System.Windows.Forms.Keys.ShiftKey) {
				return false;
			}

			// The search type starts as futures, or index for user custom index lists, and always
			// includes the Bussiness and Account goods.
			ZenleTec.Modules.Entities.Insert.ESearchType sType = ZenleTec.Modules.Entities.Insert.ESearchType.Goods_Futures;
			if (this.ViewModel.IsUserCustomIndexQuote) {
				sType = ZenleTec.Modules.Entities.Insert.ESearchType.Goods_Index; //切换指数标签	
			}

			//可插入商品品种
			sType |= ZenleTec.Modules.Entities.Insert.ESearchType.Goods_Bussiness | ZenleTec.Modules.Entities.Insert.ESearchType.Goods_Account;
			// Its return value tells the callers whether the key was consumed. Chosen goods come
			// back through InsertGoodsService_Inserted.
			return BriviVik.Modules.Common.ClientHelper.ShowInsertGoodsTactic(e, sType, InsertGoodsService_Inserted, isInsertChart: false, isInsertMark: false, isInsertSecurity: false);
		}

		/// <summary>
		/// 插入商品
		/// </summary>
		private void InsertGoodsService_Inserted(object sender, ZenleTec.Modules.Interfaces.Insert.InsertedEventArgs e) {
			// A null or empty list is ignored. Otherwise CheckCustomGroup(true) runs first, and
			// each nCodeID is resolved through ContractPropertyData before the whole list is
			// inserted at once.
			if (e.InsertGoodsItems != null && e.InsertGoodsItems.Count > 0) {
				CheckCustomGroup(true);
				var model = new List<tbnative.NativeCodeID>();
				foreach (var item in e.InsertGoodsItems) {
					var codeId = DataManager.Instance.DataCenter.ContractPropertyData.GetCodeID(item.CodeID.nCodeID);
					model.Add(codeId);
				}

				this.ViewModel.InsertGoods(model);
			}
		}

		/// <summary>
		/// 设置标记
		/// </summary>
		private void SetCodeMark(System.Windows.Forms.Keys keyCode, bool isClear) {
			// Takes the smaller distance to D0 and to NumPad0: D3 (51) gives 3 against 45, and
			// NumPad3 (99) gives 51 against 3, so both yield 3.
			int value = Math.Min(Math.Abs((int)keyCode - (int)System.Windows.Forms.Keys.D0), Math.Abs((int)keyCode - (int)System.Windows.Forms.Keys.NumPad0));
			if (value == 0) {
				// Digit 0 stands for mark 10.
				value = 10;
			}
			var items = GetSelectedRows(false);
			foreach (var item in items) {
				// Clearing writes an empty string and setting writes "*", for every selected row.
				BriviVik.Common.CommonHelper.SetCodeMarkContent(item.TickEntity.CodeID.id, value, isClear ? "" : "*");
			}
		}
		#endregion
	}
}
