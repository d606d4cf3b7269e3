/*
 * Mouse handling for the quote grid. MouseDown selects the clicked tick, opens the context menu on
 * right-click and stores the hit in dgQuoteHitInfo. MouseMove reads that stored hit to start an
 * Alt+left-button row drag once the pointer leaves the system drag rectangle. DragOver marks the
 * target row through rowFlagHandle and isFrontToBack; DragDrop renumbers Index values, reorders,
 * saves and restores the scroll position. MouseUp clears isPressKey and notes the clicked column
 * for sorting.
 */
namespace DalnoTia.Modules.Quote.View.Future {
	using System.Linq;

	/// <summary>
	/// 期货类型的行情列表公共界面、主力行情、指数行情、持仓行情
	/// </summary>
	public partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl {
		#region 事件
		/// <summary>
		/// 双击
		/// </summary>
		private void DevDgQuote_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e) {
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = mainView.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
			// Double-clicks outside data rows do nothing.
			if (hitInfo.InRow) {
				ShowKLineChart();
			}
		}

		/// <summary>
		/// 鼠标点击事件
		/// </summary>
		private void DevDgQuote_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (this.ViewModel == null) {
				return;
			}

			// Kept for MouseMove. Clicks on the empty area below the rows continue, but their
			// negative handle skips the selection, so only a right-click menu can follow.
			dgQuoteHitInfo = (DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo)devDgQuote.MainView.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
			if (!dgQuoteHitInfo.InRow && dgQuoteHitInfo.HitTest != DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.EmptyRow) {
				return;
			}

			if (dgQuoteHitInfo.RowHandle >= 0) {
				BriviVik.Modules.Entities.TickDeepLevelModel item = mainView.GetRow(dgQuoteHitInfo.RowHandle) as BriviVik.Modules.Entities.TickDeepLevelModel;
				if (item != null) {
					this.ViewModel.SelectTick(item, true);
					mainView.Focus();
				}
			}

			// The popup is placed at the click point converted to screen coordinates.
			if (e.Button == System.Windows.Forms.MouseButtons.Right) {
				ShowContextMenu(this.PointToScreen(e.Location));
			}
		}

		/// <summary>
		/// 鼠标移动
		/// </summary>
		private void DevDgQuote_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (this.ViewModel == null || dgQuoteHitInfo == null) {
				return;
			}

			// A drag-size rectangle centred on the mouse-down point. With a 4x4 size and a hit at
			// (100,50) it spans (98,48)-(102,52), and the drag starts only after the pointer
			// leaves it.
			var checkBounds = new System.Drawing.Rectangle(new System.Drawing.Point(dgQuoteHitInfo.HitPoint.X - System.Windows.Forms.SystemInformation.DragSize.Width / 2,
				dgQuoteHitInfo.HitPoint.Y - System.Windows.Forms.SystemInformation.DragSize.Height / 2), System.Windows.Forms.SystemInformation.DragSize);
			if (!checkBounds.Contains(new System.Drawing.Point(e.X, e.Y)) && dgQuoteHitInfo.InRow
				&& e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt) {
				devDgQuote.AllowDrop = true;
				// Drop stays allowed only when no column except SortIndex sorts the grid and
				// SortIndex is not descending. Otherwise AllowDrop is turned off, though
				// DoDragDrop below still starts.
				var searchIndex = mainView.SortInfo.Where(it => it.Column.FieldName != "SortIndex" || it.Column.SortOrder == DevExpress.Data.ColumnSortOrder.Descending);
				if (searchIndex != null && searchIndex.Count() > 0) {
					devDgQuote.AllowDrop = false;
				}

				// GetDragObject reads the row handle back from this payload.
				devDgQuote.DoDragDrop(new object[] { dgQuoteHitInfo.RowHandle, dgQuoteHitInfo }, System.Windows.Forms.DragDropEffects.All);
			}
		}

		/// <summary>
		/// 行拖动
		/// </summary>
		private void DevDgQuote_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			var p = devDgQuote.PointToClient(new System.Drawing.Point(e.X, e.Y));
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = mainView.CalcHitInfo(p);
			int dragRowHandle = GetDragObject(sender, e.Data);
			// Over a non-row or over the dragged row itself, the marker is cleared and no drop is
			// offered.
			if (!hitInfo.InRow || dragRowHandle == hitInfo.RowHandle) {
				ClearDragRowStatus();
				e.Effect = System.Windows.Forms.DragDropEffects.None;
				return;
			}

			if (dragRowHandle >= 0 && dragRowHandle != hitInfo.RowHandle) {
				e.Effect = System.Windows.Forms.DragDropEffects.Move;
				// isFrontToBack records whether the target is below the source. The old marker row
				// and the new one are both refreshed so both repaint.
				isFrontToBack = dragRowHandle < hitInfo.RowHandle;
				mainView.RefreshRow(rowFlagHandle);
				rowFlagHandle = hitInfo.RowHandle;
				mainView.RefreshRow(rowFlagHandle);
			} else {
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
		}

		/// <summary>
		/// 行拖动
		/// </summary>
		private void DevDgQuote_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			// Taken before reordering so ScrollAndVisibleRow can restore the view.
			int iVisbleRowStart = mainView.TopRowIndex;
			var p = devDgQuote.PointToClient(new System.Drawing.Point(e.X, e.Y));
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = mainView.CalcHitInfo(p);
			if (hitInfo == null) {
				return;
			}

			int dragRowHandle = GetDragObject(sender, e.Data);
			if (hitInfo.RowHandle < 0 || hitInfo.RowHandle == dragRowHandle) {
				return;
			}

			int targetRowHandle = hitInfo.RowHandle;
			var dragItem = mainView.GetRow(dragRowHandle) as BriviVik.Modules.Entities.TickDeepLevelModel;
			// Rows between source and target shift one place. Dragging handle 5 to 2 raises Index
			// on rows 2-4, and dragging 2 to 5 lowers it on rows 3-5. The dragged item then gets
			// target + 1.
			if (dragRowHandle > targetRowHandle) {
				for (int i = dragRowHandle; i > targetRowHandle; i--) {
					(mainView.GetRow(i - 1) as BriviVik.Modules.Entities.TickDeepLevelModel).Index += 1;
				}
			} else {
				for (int i = dragRowHandle; i < targetRowHandle; i++) {
					(mainView.GetRow(i + 1) as BriviVik.Modules.Entities.TickDeepLevelModel).Index -= 1;
				}
			}
			dragItem.Index = targetRowHandle + 1;

			ClearDragRowStatus();
			// Reorders by the new Index values and saves them, then scrolls to the target row.
			OrderByIndexAndSaveToFile();
			ScrollAndVisibleRow(targetRowHandle, iVisbleRowStart);
		}
		#endregion

		#region 鼠标行为
		/// <summary>
		/// 鼠标点击
		/// </summary>
		private void MainView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			isPressKey = false;
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = mainView.CalcHitInfo(e.Location);
			// Recorded for every button; it is null outside column areas.
			mouseClickColumn = info.Column;

			//左按键
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				// A left click on the header panel or row indicator flags isUpdateSort when the
				// clicked column is sorted.
				if (info.InColumnPanel || info.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowIndicator) {
					if (info.Column != null && info.Column.SortOrder != DevExpress.Data.ColumnSortOrder.None) {
						isUpdateSort = true;
					}
				}
			}
		}
		#endregion
	}
}
