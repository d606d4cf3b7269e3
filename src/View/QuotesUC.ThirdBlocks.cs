/*
 * Themes and drives the quotes view's third-level category strip and row ordering. The theme
 * methods copy the shared Com* colors onto the menu toolbar, the tab strips, the third-level strip
 * with its four buttons, and the grid. LoadThirdQuotesTypeUI fills tsThirdBlocks with one
 * checkable button per TypeItemEntity and keeps the entity in the button's Tag. Strip clicks,
 * popup selections and reloads all meet in CheckTypeEntityItem, which checks the matching button,
 * tells the view model, and reapplies status and template. The sorting methods rewrite each row
 * model's Index, save the order through the view model, and fix the grid sort on SortIndex while
 * the sort event listeners are detached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using Microsoft.Practices.ServiceLocation;
using TBControls;
using TBControls.Common;
using TBControls.ExtendToolBar;
using TBControls.TableControl;
using TBControls.TableControl.Element;
using BriviVik.Common;
using BriviVik.Entities;
using BriviVik.Modules.Common.Dialogs;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Interfaces;
using DalnoTia.Modules.Quote.Controller;
using BriviVik.Modules.Model;
using BriviVik.Modules.Smart.Entities;
using BriviVik.Modules.Services;
using BriviVik.Modules.TradeUnit.Entity;
using BriviVik.Modules.Model.Option;
using BriviVik.Services;
using BriviVik.Services.Interface;
using BriviVik.Modules.Common;
using BriviVik.Modules.Interfaces.Services;
using tbnative;
using TBUtils.Common;
using TBUtils.Interface;
using DalnoTia.Modules.Quote.Interface;
using BriviVik.Modules.Quote.Model.Entities;
using DalnoTia.Modules.Quote.Views;
using DalnoTia.Modules.Quote.Properties;
using DalnoTia.Modules.Quote.ViewModels;
using BriviVik.Common.Interface;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.Utils;
using ToolStripRender = TBControls.ToolStripRender;
using System.Threading;

namespace DalnoTia.Modules.Quote.View
{
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        /// <summary>
        /// Explicit interface member that forwards to Control.IsDisposed, so holders of
        /// IFuturesQuotesView can check whether the control is still usable.
        /// </summary>
        bool IFuturesQuotesView.IsDisposed => this.IsDisposed;

        #region 主题相关代码
        /// <summary>
        /// Styles menuToolBar in three passes. SetBarStyle must run first because the item pass and
        /// the "more" item pass both read menuToolBar.BackColor as their background.
        /// </summary>
        private void SetToolBarTheme()
        {
            SetBarStyle(menuToolBar);
            SetItemsStyle(menuToolBar);
            SetBarMorBarItemStyle(menuToolBar);

            void SetBarStyle(TBToolBar menuToolBar)
            {
                menuToolBar.BackColor = ComBackColor;
                menuToolBar.BorderColor = ComBorderColor;
                menuToolBar.CheckedForeColor = ComItemCheckedForeColor;
                menuToolBar.CheckedBorderColor = ComItemCheckedForeColor;
                menuToolBar.BorderWidth = 0; 
            }

            void SetItemsStyle(TBToolBar menuToolBar)
            {
                SetChildItemsStyle(menuToolBar, menuToolBar.Items);
                SetChildItemsStyle(menuToolBar, menuToolBar.RightItems);
            }

            // Walks items recursively, so nested sub-items get the same colors as top-level ones.
            // A null or empty collection ends that branch of the recursion. A pressed item keeps
            // the bar background and only switches to the bar's checked fore color.
            void SetChildItemsStyle(TBToolBar menuToolBar, IEnumerable<BarItemBase> childItems)
            {
                var bgColor = menuToolBar.BackColor;

                if (childItems == null || childItems.Count() <= 0)
                    return;
                foreach (var child in childItems)
                {
                    child.BackColor = bgColor;
                    child.ForeColor = ComForeColor;
                    child.HoverBackColor = ComHoverBackColor;
                    child.HoverForeColor = ComHoverForeColor;
                    child.PressBackColor = bgColor;
                    child.PressForeColor = menuToolBar.CheckedForeColor;
                    child.BorderColor = ComBorderColor;
                    SetChildItemsStyle(menuToolBar, child.Items);
                }
            }

            // The overflow "more" item uses the same background and fore color in its normal,
            // hover and pressed states, so it shows no visual change when hovered or pressed.
            void SetBarMorBarItemStyle(TBToolBar menuToolBar)
            {
                menuToolBar.MoreBarItems.BackColor = menuToolBar.BackColor;
                menuToolBar.MoreBarItems.ForeColor = ComForeColor;
                menuToolBar.MoreBarItems.HoverBackColor = menuToolBar.BackColor;
                menuToolBar.MoreBarItems.HoverForeColor = ComForeColor;
                menuToolBar.MoreBarItems.PressBackColor = menuToolBar.BackColor;
                menuToolBar.MoreBarItems.PressForeColor = ComForeColor;

                menuToolBar.MoreBarItems.BorderColor = ComBorderColor;
            }
        }

        /// <summary>
        /// The tab strips are null-checked, so this can run before they exist. The strip renderer
        /// is recolored only when it is a TBControls ToolStripRender; the as-cast yields null for
        /// any other renderer, which is then left untouched.
        /// </summary>
        private void SetTabTheme()
        {
            panelBlock1.BackColor = ComBackColor;
            if (tabStripL1 != null)
                SetTabStrip(tabStripL1);
            panelBlock2.BackColor = ComBackColor;
            if (tabStripL2 != null)
                SetTabStrip(tabStripL2);
            panelBottom.BackColor = ComBackColor;
            tsThirdBlocks.BackColor = ComTabColor;
            buttonDropDownL.BackColor = ComTabColor;
            buttonDropDownR.BackColor = ComTabColor;
            buttonLeft.BackColor = ComTabColor;
            buttonLeft.ForeColor = ComForeColor;
            buttonRight.BackColor = ComTabColor;
            buttonRight.ForeColor = ComForeColor;

            var render = tsThirdBlocks.Renderer as ToolStripRender;
            if (render != null)
            {
                render.RoundedEdges = false;
                render.ChkBrush.Color = ComFocusBackColor;
                render.SelBrush.Color = ComHoverBackColor;
                render.ItemForeColor = ComForeColor;
            }

            void SetTabStrip(TabStrip tabStrip)
            {
                tabStrip.TextColor = ComForeColor;
                tabStrip.TabColor = ComTabColor;
                tabStrip.SelectedColor = ComFocusBackColor;
                tabStrip.SelectedTextColor = ComSelectedTextColor;
                tabStrip.HoverColor = ComHoverBackColor;
                tabStrip.BorderColor = ComBorderColor;
            }
        }

        /// <summary>
        /// Grid theme: header, row header, selected-row border and both scroll bars. The arrow
        /// buttons get transparent backgrounds, so the scroll bar's BackColor shows behind the
        /// arrows.
        /// </summary>
        private void SetGridTheme()
        {
            mainView.Appearances.HeaderColumn.BackColor = ComBackColor;
            mainView.Appearances.HeaderColumn.ForeColor = ComForeColor;
            mainView.Appearances.HeaderColumn.FocusBackColor = ComHoverBackColor;

            mainView.Appearances.BorderColor = ComBorderColor;
            mainView.Appearances.HeaderColumn.BorderColor = ComBorderColor;

            mainView.Appearances.RowHeaderCell.BackColor = RowHeaderBackColor;
            mainView.Appearances.RowHeaderCell.ForeColor = ComForeColor;
            mainView.Appearances.RowHeaderCell.BorderColor = ComBorderColor;
            mainView.Appearances.RowHeaderCell.FocusBackColor = RowHeaderCellFocusBackColor;
            mainView.Appearances.RowHeaderCell.FocusBorderColor = RowBorderColor;
            mainView.Appearances.SelectedRow.FocusBorderColor = RowBorderColor;
            mainView.Appearances.LeftTopCell.BackColor = ComBackColor;

            mainView.HorizontalScrollBarPanel.BackColor = ComBackColor;
            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.BackColor = ComBackColor;
            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.ThumbColor = ScrollThumbColor;
            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.HoverThumbColor = ScrollThumHoverbColor;

            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.LeftButton.ArrowBrushBack.Color = Color.Transparent;
            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.LeftButton.ArrowBrush.Color = ComForeColor;
            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.RightButton.ArrowBrushBack.Color = Color.Transparent;
            mainView.HorizontalScrollBarPanel.HorizontalScrollBar.RightButton.ArrowBrush.Color = ComForeColor;

            mainView.VerticalScrollBar.BackColor = ComBackColor;
            mainView.VerticalScrollBar.ThumbColor = ScrollThumbColor;
            mainView.VerticalScrollBar.HoverThumbColor = ScrollThumHoverbColor;

            mainView.VerticalScrollBar.LeftButton.ArrowBrushBack.Color = Color.Transparent;
            mainView.VerticalScrollBar.LeftButton.ArrowBrush.Color = ComForeColor;
            mainView.VerticalScrollBar.RightButton.ArrowBrushBack.Color = Color.Transparent;
            mainView.VerticalScrollBar.RightButton.ArrowBrush.Color = ComForeColor;
        }
        #endregion

        #region ToolStripThreeBlocks
        /// <summary>
        /// Created lazily on first access. SelectedItemChanged is subscribed only inside the null
        /// branch, so the handler is attached exactly once however often the property is read.
        /// </summary>
        private QuoteThirdBlocks QuoteThirdBlocks
        {
            get
            {
                if (quoteThirdBlocks == null)
                {
                    quoteThirdBlocks = new QuoteThirdBlocks();
                    quoteThirdBlocks.SelectedItemChanged += QuoteThirdBlocks_SelectedItemChanged;
                }
                return quoteThirdBlocks;
            }
        }

        /// <summary>
        /// The popup is also created lazily and wraps the same QuoteThirdBlocks instance, so the
        /// popup and the strip handler share one content control.
        /// </summary>
        private Popup CategoryItemsPopup => categoryItemsPopup ?? (categoryItemsPopup = new Popup(QuoteThirdBlocks));

        /// <summary>
        /// The left and right buttons work as press-and-hold: MouseDown starts moving and a shared
        /// MouseUp stops it. Both drop-down buttons share one click handler and one paint handler.
        /// </summary>
        private void AttachEventForThirdBlocksCtrls()
        {
            buttonLeft.MouseDown += ButtonLeft_MouseDown;
            buttonLeft.MouseUp += ButtonMoveType_MouseUp;
            buttonRight.MouseDown += ButtonRight_MouseDown;
            buttonRight.MouseUp += ButtonMoveType_MouseUp;
            buttonDropDownL.Click += TypeItemsDropDownButton_Click;
            buttonDropDownL.Paint += ButtonDropDown_Paint;
            buttonDropDownR.Click += TypeItemsDropDownButton_Click;
            buttonDropDownR.Paint += ButtonDropDown_Paint;
        }

        /// <summary>
        /// A pick in the popup takes the same path as a strip button click, with allowResetSort
        /// true, so an overflowed choice can reorder the strip.
        /// </summary>
        private void QuoteThirdBlocks_SelectedItemChanged(object sender, EventArgs e)
        {
            CheckTypeEntityItem(QuoteThirdBlocks.SelectedTypeItem, true);
        }

        /// <summary>
        /// Marks which categories are hidden in overflow, loads the popup with the full category
        /// list and the current selection, then sizes and shows it. If the shown popup's width
        /// differs from QuoteThirdBlocks.CorrectWidth, it re-reads GetContentSize and shows it
        /// again. Nothing happens without a view model or when the sender is not a Control.
        /// </summary>
        private void TypeItemsDropDownButton_Click(object sender, EventArgs e)
        {
            var ctrl = sender as Control;
            if (this.ViewModel == null || ctrl == null) return;
            SetItemVisibleStatus();
            QuoteThirdBlocks.InitBlocksData(this.ViewModel?.QuotesType?.FullTitle, this.ViewModel.CategoryItemList.ToList(), this.ViewModel.SelectedTypeCategory);
            SetSizeAndShow();
            if (CategoryItemsPopup.Size.Width != QuoteThirdBlocks.CorrectWidth)
                SetSizeAndShow();

            // After this runs, IsVisible is true for categories whose strip button is in the
            // visible part of the strip and false for those laid out on overflow. The foreach
            // casts every strip item to ToolStripButton, which holds because LoadThirdQuotesTypeUI
            // adds only buttons.
            void SetItemVisibleStatus()
            {
                //第三栏溢出的按钮改为可见。
                this.ViewModel.CategoryItemList.ToList().ForEach(it => it.IsVisible = true);
                foreach (ToolStripButton item in tsThirdBlocks.Items)
                {
                    if (item?.Tag is TypeItemEntity tpe && item.IsOnOverflow)
                        tpe.IsVisible = false;
                }
            }

            // The left drop-down anchors at x = 0 and opens BelowLeft. The right one anchors at x
            // = ctrl.Width and opens BelowRight. Each popup therefore lines up with the outer edge
            // of its button.
            void SetSizeAndShow()
            {
                var left = ctrl == buttonDropDownL;
                var d = left ? ToolStripDropDownDirection.BelowLeft : ToolStripDropDownDirection.BelowRight;
                CategoryItemsPopup.Size = QuoteThirdBlocks.GetContentSize();
                CategoryItemsPopup.Show(ctrl, new Point(left ? 0 : ctrl.Width, 0), d); 
            }
        }

        /// <summary>
        /// Draws a filled triangle from DPI-scaled points. The base runs from (5,14) to (13,14), 8
        /// units wide, and the apex is at (9,10), above the base. The shared pen is recolored on
        /// every paint so theme changes take effect. Painting is skipped when IsCleared is set.
        /// </summary>
        private void ButtonDropDown_Paint(object sender, PaintEventArgs e)
        {
            if (IsCleared) return;
            Point[] pts =
            {
                Win32Helper.DpiPt(5,14),
                Win32Helper.DpiPt(13,14),
                Win32Helper.DpiPt(9,10)
            };
            pen.Color = ComForeColor;
            using (var b = new SolidBrush(ComForeColor))
            {
                e.Graphics.FillPolygon(b, pts);
            }
            e.Graphics.DrawPolygon(pen, pts);
        }

        /// <summary>
        /// Returns without doing anything once the control is disposed or before its handle exists,
        /// since BeginInvoke needs a handle. Calls from other threads are re-queued onto the UI
        /// thread. Re-checking the selection with allowResetSort false is what ends recursion:
        /// CheckTypeEntityItem may call this method again, but that inner call cannot trigger a
        /// further reload.
        /// </summary>
        public void LoadThirdQuotesTypeUI(IEnumerable<TypeItemEntity> list)
        {
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => this.LoadThirdQuotesTypeUI(list)));
                return;
            }
            LoadThirdQuotesTypeUI();
            SetLeftRightButton();
            CheckTypeEntityItem(this.ViewModel.SelectedTypeCategory, false);
            // Keeps the popup content at least 100 pixels wide and as tall as the strip.
            QuoteThirdBlocks.MinimumSize = new Size(100, tsThirdBlocks.Height);

            void LoadThirdQuotesTypeUI()
            {
                // Clears the strip before the null or empty check, so an empty list leaves an
                // empty strip. The outer method still updates the scroll buttons afterwards.
                tsThirdBlocks.Items.Clear();
                if (list == null || list.Count() <= 0)
                    return;
                foreach (var item in list)
                {
                    ToolStripButton button = new ToolStripButton(item.Name);
                    button.CheckOnClick = true;
                    button.Tag = item;
                    // Each lambda captures its own loop item. CheckOnClick flips the clicked
                    // button first, but CheckTypeEntityItem then sets every button's Checked from
                    // the ID match. Clicking the current category therefore leaves it checked.
                    button.Click += (o, e) => CheckTypeEntityItem(item, true);
                    tsThirdBlocks.Items.Add(button);
                }
            }
        }

        /// <summary>
        /// Reorders only when a hidden pane is being shown. Bringing panelBottom and then
        /// panelTable to front leaves panelTable in front of panelBottom in z-order.
        /// </summary>
        private void ShowBlock3Pane(bool isVisible)
        {
            if (isVisible && !panelBottom.Visible)
            {
                panelBottom.BringToFront();
                panelTable.BringToFront();
            }
            panelBottom.Visible = isVisible;
        }

        /// <summary>
        /// Central selection step. It checks only the button whose tagged entity has the same ID
        /// and unchecks the rest. It runs the view model command only when the selected object
        /// differs by reference. When allowed, and the chosen button sits on overflow while the
        /// overflow button shows, it re-sorts the categories and rebuilds the strip. Finally it
        /// refreshes the status and template. A null selection or a missing view model does
        /// nothing.
        /// </summary>
        private void CheckTypeEntityItem(TypeItemEntity selectedTie, bool allowResetSort = true)
        {
            if (selectedTie == null || this.ViewModel == null) return;
            ToolStripButton selectedItem = null;
            ToolStripButton checkedBtn = null;
            foreach (ToolStripButton item in tsThirdBlocks.Items)
            {
                selectedItem = (ToolStripButton)item;
                if (selectedItem != null)
                {
                    if (selectedItem.Tag is TypeItemEntity tie && tie.ID == selectedTie.ID)
                    {
                        selectedItem.Checked = true;
                        checkedBtn = selectedItem;
                    }
                    else
                        selectedItem.Checked = false;
                }
            }
            // This is reference inequality, so a different instance with an equal ID still runs
            // the command.
            if (this.ViewModel.SelectedTypeCategory != selectedTie)
                this.ViewModel.SelectedTypeItemCmdExecute(selectedTie);
            if (allowResetSort)
            {
                if (checkedBtn != null && checkedBtn.IsOnOverflow && tsThirdBlocks.OverflowButton.Visible)
                {
                    this.ViewModel.ResetSortedCategoryItemList(true);
                    LoadThirdQuotesTypeUI(this.ViewModel.SortedCategoryItemList);
                }
            }
            AfterSwitchQuotesTypeL3();
        }

        private void AfterSwitchQuotesTypeL3()
        {
            SetStatusByQuotesType();
            ApplyQuoteTemplate(this.ViewModel.ThirdQuotesType);
        }

        /// <summary>
        /// The handler is removed before the conditional add, so repeated switches never attach it
        /// twice. Only custom quotes that are not custom index quotes get the periodic base-data
        /// refresh. For index quotes, the custom-quotes button is hidden here.
        /// </summary>
        private void SetStatusByQuotesType()
        {
            SetTitle();
            SysGlobals.RefreshBaseDataTimer.Tick -= RefreshBaseDataTimer_Tick;
            if (this.ViewModel.IsCustomQuote && !this.ViewModel.IsCustomIndexQuote) //自选、比价、价比
                SysGlobals.RefreshBaseDataTimer.Tick += RefreshBaseDataTimer_Tick;
            if (this.ViewModel.IsIndexQuote)//指数
                this.barBtnCustomQuotes.Visible = false;
            isPressKey = false;
        }

        /// <summary>
        /// The scroll arrows appear only while the strip's overflow button is visible, meaning not
        /// every category fits.
        /// </summary>
        private void SetLeftRightButton()
        {
            buttonLeft.Visible = buttonRight.Visible = tsThirdBlocks.OverflowButton.Visible;
        }

        /// <summary>
        /// Re-evaluates the arrow visibility after a resize. The work is queued through
        /// TryBeginInvoke instead of running inline.
        /// </summary>
        private void ToolStripThirdBlocks_SizeChanged(object sender, EventArgs e)
        {
            this.TryBeginInvoke(() =>
            {
                SetLeftRightButton();
            });
        }

        /// <summary>
        /// The timer is created once and fires every 200 ms on the UI thread. Each tick repeats the
        /// direction stored in isMoveLeft.
        /// </summary>
        private void InitThirdBlocksTimer()
        {
            if (timerThirdBlocks == null)
            {
                timerThirdBlocks = new System.Windows.Forms.Timer();
                timerThirdBlocks.Interval = 200;
                timerThirdBlocks.Tick += (a, b) =>
                {
                    MoveTypeItem(isMoveLeft);
                };
            }
        }

        /// <summary>
        /// Only the left mouse button starts scrolling; any other button is ignored.
        /// </summary>
        private void ButtonLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            StartMoveTypeItem(true);
        }

        private void ButtonRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            StartMoveTypeItem(false);
        }

        /// <summary>
        /// Calling InitThirdBlocksTimer first guarantees the timer exists even when MouseUp arrives
        /// without a MouseDown that started it, for example after a right-click.
        /// </summary>
        private void ButtonMoveType_MouseUp(object sender, MouseEventArgs e)
        {
            InitThirdBlocksTimer();
            timerThirdBlocks.Stop();
            timerThirdBlocks.Enabled = false;
        }

        /// <summary>
        /// Moves one step at once, then keeps repeating every 200 ms while the button is held.
        /// isMoveLeft is set after Start, which is fine because ticks run on this same UI thread
        /// and cannot fire before this method returns.
        /// </summary>
        private void StartMoveTypeItem(bool isLeft)
        {
            MoveTypeItem(isLeft);
            InitThirdBlocksTimer();
            timerThirdBlocks.Enabled = true;
            timerThirdBlocks.Start();
            isMoveLeft = isLeft;
        }

        /// <summary>
        /// Rotates the strip so different buttons fall outside the overflow. With buttons A,B,C,
        /// moving left gives C,A,B and moving right gives B,C,A. With fewer than two items there is
        /// nothing to rotate.
        /// </summary>
        private void MoveTypeItem(bool isLeft)
        {
            if (tsThirdBlocks.Items.Count < 2)
                return;
            List<ToolStripButton> list = new List<ToolStripButton>();
            foreach (ToolStripButton item in tsThirdBlocks.Items)
            {
                if (item != null)
                    list.Add(item);
            }
            var first = list.FirstOrDefault();
            var last = list.LastOrDefault();
            if (first == null || last == null)
                return;
            if (isLeft)
            {
                tsThirdBlocks.Items.Remove(last);
                tsThirdBlocks.Items.Insert(0, last);
            }
            else
            {
                tsThirdBlocks.Items.Remove(first);
                tsThirdBlocks.Items.Add(first);
            }
        }
        #endregion

        #region 排序功能
        /// <summary>
        /// 排序按下了保存按钮
        /// </summary>
        public void SaveSort()
        {
            // Writes the current grid order into the row indexes, saves it, then returns the grid
            // to its default sort column.
            UpdateDataIndex(true);
            this.ViewModel?.SaveSortedCodeList();
            RestoreDefaultSort();
        }

        /// <summary>
        /// Same guard and UI-thread marshalling as LoadThirdQuotesTypeUI.
        /// </summary>
        public void RestoreDefaultSort()
        {
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    ExcuteRestoreDefaultSort();
                }));
                return;
            }
            ExcuteRestoreDefaultSort();
        }

        /// <summary>
        /// Strip, Trend and Division quotes sort by TickEntity.CustomField1; every other type sorts
        /// by SortIndex. The layout is saved afterwards.
        /// </summary>
        private void ExcuteRestoreDefaultSort()
        {
            if (this.ViewModel == null) return;
            string sortFieldName = "";
            if (this.ViewModel.QuotesType.Type == EQuotesType.Strip ||
                this.ViewModel.QuotesType.Type == EQuotesType.Trend ||
                this.ViewModel.QuotesType.Type == EQuotesType.Division)
            {
                sortFieldName = "TickEntity.CustomField1";
            }
            else
            {
                sortFieldName = "SortIndex";
            }
            SortByColumn(sortFieldName);
            SaveGridControlLayout();
        }

        /// <summary>
        /// Non-custom quotes are first ordered by code, so the rewritten indexes follow code order.
        /// Custom quotes keep their current row order. Either way, the indexes are saved and the
        /// grid then sorts by SortIndex.
        /// </summary>
        private void RestoreOriginalSort()
        {
            mainView.ClearSort();
            if (!this.ViewModel.IsCustomQuote)
                SortByColumn("TickEntity.Code");
            UpdateDataIndex(true);
            this.ViewModel.SaveSortedCodeList();
            SortByColumn("SortIndex");
            SaveGridControlLayout();
        }

        /// <summary>
        /// Sort listeners are detached while the sort changes, so this programmatic sort is not
        /// handled as a user sort. If the column is not found, the sort stays as it was, but the
        /// listeners are still reattached.
        /// </summary>
        private void SortByColumn(string fieldName)
        {
            StopListenSortEvents();
            var col = mainView.Columns.ColumnByFieldName(fieldName);
            if (col != null)
            {
                mainView.SortInfo.Clear();
                mainView.SortInfo.Add(new TableColumnSortInfo(col, SortOrder.Ascending));
                mainView.RefreshSort();
            }
            isSubscribe = true;
            ListenSortEvents();
        }
        #endregion

        #region 排序

        /// <summary>
        /// 置顶 分组功能正在使用 所以拆分开来方法 分组置顶的改动会影响分组功能
        /// </summary>
        private void TopItem()
        {
            // Ordering the selection by Index keeps the moved rows in their existing relative
            // order at the top.
            var list = GetSelectedRows(false);
            if (list != null && list.Count > 0)
            {
                list = list.OrderBy(it => it.Index).ToList();
                TopMulItemToIndex(list);
            }
        }


        /// <summary>
        /// 定位合约
        /// </summary>
        /// <param name="codeID"></param>
        /// <param name="topRowIndex"></param>
        public void LocateToCode(NativeCodeID codeID, int topRowIndex)
        {
            // Converts the code's position in TickDeepLevelList into a grid row handle before
            // scrolling. ScrollAndVisibleRow ignores negative handles.
            this.TryBeginInvoke(() =>
            {
                var index = ViewModel.TickDeepLevelList.FindIndex(x => x.TickEntity.CodeID.Equals(codeID));
                index = mainView.GetDataRowIndex(index);
                //此处与网格的相反：Adjust优先级高
                ScrollAndVisibleRow(index, topRowIndex, true);
            });
        }

        /// <summary>
        /// Selects and focuses the row, then recenters when the requested top row lies below the
        /// focused row, or, with adjustTopIndex, more than one screen above it. Example: focus 50,
        /// DisplayRowCount 30, top 10. Since 10 &lt; 20, top becomes 50 - 10 = 40, so the row sits
        /// about a third down the view. The top is clamped at 0.
        /// </summary>
        private void ScrollAndVisibleRow(int focusRowHandle, int topRowIndex, bool adjustTopIndex = true)
        {
            if (focusRowHandle < 0)
                return;
            mainView.SelectRow(focusRowHandle);
            mainView.FocusedRowHandle = focusRowHandle;
            if ((adjustTopIndex && (topRowIndex < focusRowHandle - mainView.DisplayRowCount))
                || topRowIndex > focusRowHandle)
            {
                topRowIndex = Math.Max(0, focusRowHandle - mainView.DisplayRowCount / 3);
            }
            mainView.TopRowIndex = topRowIndex;
            if (this.ViewModel != null)
            {
                this.ViewModel.SelectedTickModel = GetRow(mainView.GetListSourceIndex(mainView.FocusedRowHandle));
            }
        }

        /// <summary>
        /// 置顶后 按index排序
        /// </summary>
        private void OrderByIndexAndSaveToFile()
        {
            // Listeners stay detached throughout. User sort columns are cleared, and the rows are
            // sorted by Index, which becomes the saved SortIndex. The grid is then pinned to
            // SortIndex ascending with a fixed sort mode.
            StopListenSortEvents();
            //清除掉gridcontrol自行的排序
            foreach (TableColumn col in mainView.SortedColumns)
                col.SortOrder = SortOrder.None;
            var list = this.ViewModel.TickDeepLevelList.OrderBy(it => it.Index);
            this.ViewModel.UpdateSortIndex(list, true);
            this.ViewModel.SaveSortedCodeList(list);
            mainView.Columns["SortIndex"].SortMode = ColumnSortMode.Fixed;
            mainView.Columns["SortIndex"].SortOrder = SortOrder.Ascending;
            mainView.RefreshSort();
            ListenSortEvents();
        }

        /// <summary>
        /// 由于gridcontrol 按Index来排序状态下 行对象导致排序变化问题 
        /// </summary>
        /// <param name="items"></param>
        /// <param name="index"></param>
        private void TopMulItemToIndex(List<TickDeepLevelModel> items, int index = 0)
        {
            // Gives the moved items consecutive Index values starting at index + 1. Every other
            // row from grid position index onward is pushed after them, and rows above index keep
            // their values. Example: R0..R4 with Index 1..5, moving [R3] to 1. R3 gets 2, R1 gets
            // 3, R2 gets 4 and R4 gets 5, giving the order R0,R3,R1,R2,R4.
            if (items == null || items.Count <= 0 || index < 0)
                return;

            int ordIndex = index + 1;
            int bottonIndex = ordIndex + items.Count;
            for (int i = index; i < mainView.RowCount; i++)
            {
                if (mainView.GetRow(i) is TickDeepLevelModel tde && !items.Contains(tde))
                {
                    tde.Index = bottonIndex++;
                }
            }
            items.ForEach(it => it.Index = ordIndex++);
            OrderByIndexAndSaveToFile();
        }

        /// <summary>
        /// 上一行或者下一行 在0和 rowcount -1 处再次上下为无限循环
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool DownUpRow(KeyEventArgs e)
        {
            // Handles only wrap-around. Down on the last row jumps to row 0, and any other key on
            // row 0 jumps to the last row. In those cases the key is marked handled and the method
            // returns true. Otherwise it returns false and normal navigation proceeds.
            bool isLoop = false;
            int newFocusHandle = mainView.FocusedRowHandle;
            if (e.KeyCode == Keys.Down)
            {
                //最后一行：回到第一行
                if (newFocusHandle == mainView.RowCount - 1)
                {
                    newFocusHandle = 0;
                    isLoop = true;
                }

            }
            else
            {
                if (newFocusHandle == 0)
                {
                    newFocusHandle = mainView.RowCount - 1;
                    isLoop = true;
                }
            }

            if (isLoop)
            {
                mainView.FocusedRowHandle = newFocusHandle;
                mainView.SelectRow(mainView.FocusedRowHandle);
                e.Handled = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 上移下移 在最顶端/最末端 时获取选中的行：不可用
        /// mainView.GetSelectedRows();
        /// mainView.GetSelectedDataSourceRowIndex())
        /// </summary>
        /// <param name="isUp"></param>
        private void UpDownItems(bool isUp)
        {
            // Moves the selected block one row up or down, then selects the shifted handles. step
            // is assigned -1 before GetNewSelectedRows runs, and the local function reads it then.
            // Example: selecting rows 3 and 4 and pressing up gives newHandle 2 and the new
            // selection 2,3. This assumes the selected handles are in ascending order, since First
            // and Last pick the edges.
            int step = 1;
            var selectedRows = mainView.GetSelectedRows();
            if (selectedRows.Count() == 0) return;
            int newHandle = 0;
            var list = GetSelectedRows(false);
            if (list != null && list.Count > 0)
            {
                list = list.OrderBy(it => it.Index).ToList();
            }

            int[] GetNewSelectedRows()
            {
                //向后移动时 行为为新的index
                int[] newSelected = new int[selectedRows.Count()];
                for (int i = 0; i < selectedRows.Count(); i++)
                {
                    newSelected[i] = selectedRows[i] + step;
                }
                return newSelected;
            }

            if (isUp)
            {
                step = -1;
                newHandle = selectedRows.First() + step;
                // Returns without change when the block is already at the top; the lower branch
                // does the same at the bottom.
                if (newHandle < 0)
                    return;
                TopMulItemToIndex(list, newHandle);
                mainView.FocusedRowHandle = newHandle;
            }
            else
            {
                newHandle = selectedRows.Last() + step;
                if (newHandle >= mainView.RowCount)
                    return;
                DownItemsToIndex(list, newHandle);
                mainView.FocusedRowHandle = newHandle;
            }
            mainView.SelectRows(GetNewSelectedRows());
        }

        private void DownItemsToIndex(List<TickDeepLevelModel> items, int index = 0)
        {
            // Shifts the moved items down so the block ends at grid position index, and pulls the
            // rows in between up by the block size. Example: R0..R4 with Index 1..5, items
            // [R1,R2], index 3. Then firtIndex = 2 and R3 becomes 4 - 2 = 2. step = max(0, 3 - 2 -
            // 2 + 2) = 1, so R1 becomes 3 and R2 becomes 4. The result is R0,R3,R1,R2,R4.
            if (items == null || items.Count <= 0 || index < 0)
                return;
            var firtIndex = items.First().Index;
            //索引<= 末尾新位置
            var lastIndex = index + 1;
            //向前递减
            for (int i = firtIndex; i < lastIndex; i++)
            {
                if (mainView.GetRow(i) is TickDeepLevelModel tde && !items.Contains(tde)
                    && tde.Index - items.Count >= 0)
                {
                    tde.Index -= items.Count;
                }
            }
            int step = Math.Max(0, index - firtIndex - items.Count + 2);
            items.ForEach(it => it.Index += step);
            OrderByIndexAndSaveToFile();
        }

        #endregion

        #region 多K线 

        /// <summary>
        /// Multi-K-line layouts, each pairing a pane count (4, 6, 9 or 12) with its resource
        /// caption.
        /// </summary>
        static readonly Tuple<int, string>[] MultiKLineSub =
        {
            new Tuple<int, string>(4, Resource.FourKLineString),
            new Tuple<int, string>(6,  Resource.SixKLineString),
            new Tuple<int, string>(9,  Resource.NineKLineString),
            new Tuple<int, string>(12,  Resource.TwelveKLineString)
        };

        #endregion

        private static void SetValueForeColorEvenOdd(IComparable colValue, ref UtilsEvent e)
        {
            e.e.Appearance.ForeColor = CommonHelper.DataToColor(Convert.ToDouble(colValue), false);
        }

        /// <summary>
        /// Colors both text and background through CommonHelper, from the value and its tick
        /// entity.
        /// </summary>
        private static void SetValueForeBackColor(TickDeepLevelEntity tde, double colValue, ref UtilsEvent e)
        {
            e.e.Appearance.ForeColor = CommonHelper.TickToColor(colValue, tde, false, false, true);
            e.e.Appearance.BackColor = CommonHelper.TickToBgColor(colValue, tde);
        }

        /// <summary>
        /// Puts the cell background back to the theme's default position background.
        /// </summary>
        private static void ResetValueBackColor(ref UtilsEvent e)
        {
            e.e.Appearance.BackColor = ThemeColors.ColorDefaultfPositionBg;
        }
    }
}
