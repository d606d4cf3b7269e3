using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using TBControl.Core;
using BriviVik.Modules.KChart;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Dialog;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Common.Memu;
using BriviVik.Modules.Common.Model;
using TBControls.TableControl.Model;
using BriviVik.Modules.TradeUnit;
using BriviVik.Modules.Entities.Exception;
using BriviVik.Modules.Entities.Single;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View.Dialog;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.ViewModel;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using DalnoTia.Modules.Quote.Interface;
using BriviVik.Common;
using BriviVik.Common.Interface;
using TBNative.API;
using BriviVik.Common.Quote;
using BriviVik.Common.Common;
using TBPlus.Modules.Interfaces.Insert;
using TBPlus.Modules.Entities.Insert;
using BriviVik.Common.Futures;
using BriviVik.Modules.Common.UIHelpers;
#if !OLD_KLINE
#endif
using System.Threading.Tasks;
using DevExpress.XtraPrinting;
using KC = TBNativeProxy.NativeConstantImplement;
using TC = TBControl.Core.TBThemeColor;
using DevExpress.XtraEditors;
using BriviVik.Modules.Common.Base;
using BriviVik.Modules.Services.Common;
using DevExpress.XtraEditors.Controls;
using DalnoTia.Modules.Quote.Config;
using BriviVik.Modules.Smart.Tactic;
using BriviVik.Common.Service;
using DalnoTia.Modules.Quote.View.SubItems;
using TBPlus.Services.Model.Quote;
using TBPlus.Services.Model.GoodsProperty;
using BriviVik.Modules.Common.Services;
using BriviVik.Common.Share;
using TBControls.TableControl;
using BriviVik.Modules.Entities.TradeUnit;
using BriviVik.Modules.Entities.Model.TradeUnit;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Interfaces.UI;
using BriviVik.Modules.Interfaces.Event.Base;
using BriviVik.Modules.Services.Impl.Base;
using TB.Controls.TableControl.CBinding;
using BriviVik.Modules.Common.UIHelpers.Suspensions;
using System.Windows.Input;
using TBControls.TableControl.Config;
using System.Runtime.CompilerServices;
using TB.Controls.Quote;
using TB.Modules.Quotes.Entities;
using System.Xml.Linq;
using BriviVik.Modules.Common.UIHelpers.Skin;
using BriviVik.Modules.Services.Quotes;
using TBPlus.Modules.Entities.StockUnit;
using DalnoTia.Modules.Quote.Model.Material;
using BriviVik.Modules.Services.Quote;
using TBPlus.Modules.Entities.Tactic;
using BriviVik.Modules.TradeUnit.Model;
using BriviVik.Modules.TradeUnit.Model.Athlete;
using System.Collections.Concurrent;
using DevExpress.XtraGrid.Columns;

namespace DalnoTia.Modules.Quote.View
{
    /// <summary>
    /// 行情主界面 三种行情类型的页面都用这个
    /// </summary>
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView, IUserControl
    {
        public override void OnFormKeyUp(KeyEventArgs e)
        {
            isPressKey = false;
            if (!Visible)
            {
                return;
            }

            TableControl_FocusedRowChanged(null, null);
            HandleHistoryPeriodKeys(e, true);
        }

        void DevDgQuote_KeyDown(object sender, KeyEventArgs e)
        {
            isPressKey = true;

            var activeControl = Document?.Manager?.ContainerControl?.ActiveControl;
            var subModules = GetSubModules(true);

            if (InPage &&  !subModules.Contains(activeControl))
            {
                return;
            }

            if (!Visible)
            {
                return;
            }

            if (HandleHistoryPeriodKeys(e, false))
            {
                return;
            }

            if (HandleGridControlKeyDown(e))
            {
                return;
            }

            if (e.Modifiers == Keys.None && e.KeyCode == Keys.Escape)
            {
                HandleEscKey(e);
                e.Handled = true;
            }

            if (!IsShowQuote)
            {
                return;
            }

            if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.A)
            {
                BestFitColumnsAndSaveLayout();
                e.Handled = true;
            }
            else if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.B)
            {
                ShowQuoteBlocksAnalysis();
                e.Handled = true;
            }
            else if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.M)
            {
                ShowQuotesMarks();
                e.Handled = true;
            }
            else if (!e.Alt && IsFromQuotesUI())
            {
                e.Handled = CommonPreviewKeyDown(e);
            }
        }
        /// <summary>
        /// 从行情UI发出的事件,不然包含子界面
        /// </summary>
        /// <returns></returns>
        private bool IsFromQuotesUI()
        {
            var topControl = this.Form?.ActiveControl;
            return topControl != null && (topControl == this || topControl is DalnoTia.Modules.Quote.View.Group.Quotes || topControl is DalnoTia.Modules.Quote.View.Group.QuotesGroup);
        }

        void DevDgQuote_KeyPress(object sender, KeyPressEventArgs e)
        {
            isPressKey = true;

            if (InPage)
            {
                if (Document?.Manager?.ContainerControl?.ActiveControl != OutermostBaseUC)
                {
                    return;
                }
            }

            if (!Visible)
            {
                return;
            }

            if (this.HandleGridControlKeyPress(e))
            {
                return;
            }

            if (IsFromQuotesUI())
            {
                e.Handled = this.CommonPreviewKeyPress(e);
            }
        }

        bool HandleGridControlKeyDown(KeyEventArgs e)
        {
            if (!IsShowQuote)
            {
                return false;
            }

            if (this.mainView.ProcessKeyDown(e))
            {
                return true;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Return)
            {
                TickDeepLevelModel tickDeepLevelModel = this.mainView.GetRow(this.mainView.FocusedRowHandle) as TickDeepLevelModel;
                if (tickDeepLevelModel != null)
                {
                    ViewModel.SendCodeId(tickDeepLevelModel.TickEntity.CodeID);

                    e.Handled = true;
                    return true;
                }
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                this.ExportToCsvFile();
            }
            else if (e.Modifiers == Keys.None && e.KeyCode == Keys.Return)
            {
                this.SwitchUI(e);
                e.Handled = true;
                return true;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Home)
            {
                this.mainView.ScrollViewToRow(0);
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.End)
            {
                this.mainView.ScrollViewToRow(this.mainView.RowCount - 1);
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (this.ViewModel.IsCustomQuote)
                {
                    ViewModel.MenuItemDeleteCmd.Execute(null);
                    e.Handled = true;
                    return true;
                }
            }

            if (e.Control && e.KeyCode == Keys.Z)
            {
                if (!ViewModel.IsCustomQuote)
                {
                    ViewModel.MenuAddCQClickCmd.Execute(null);
                    e.Handled = true;
                    return true;
                }
            }
            else
            {
                if (e.Modifiers == Keys.Control || e.Modifiers == Keys.Alt)
                {
                    //支持小键盘数字快捷键
                    if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9))
                    {
                        SetCodeMark(e.KeyCode, e.Modifiers == Keys.Alt);
                        e.Handled = true;
                        return true;
                    }
                }

                if ((e.KeyCode == Keys.Down || e.KeyCode == Keys.Up))
                {
                    if (e.Modifiers == Keys.None)
                    {
                        if (DownUpRow(e))
                        {
                            return true;
                        }
                    }
                    else if (e.Modifiers == Keys.Alt)
                    {
                        if (e.KeyCode == Keys.Up)
                        {
                            this.UpDownItems(true);
                            e.Handled = true;
                            return true;
                        }
                        else if (e.KeyCode == Keys.Down)
                        {
                            this.UpDownItems(false);
                            e.Handled = true;
                            return true;
                        }
                    }
                }
                else if (this.CommonPreviewKeyDown(e))
                {
                    e.Handled = true;
                    return true;
                }
            }

            return false;
        }

        bool HandleGridControlKeyPress(KeyPressEventArgs e)
        {
            // 解决在3个及3个以上界面间切换时，保存布局失败问题
            if (!mainView.Focused)
            {
                var muItuli = new List<QuotesUC>();
                this.OutermostBaseUC.GetChildControls(ref muItuli);
                if (muItuli.Count > 1)
                {
                    return false;
                }
            }
            if (this.CommonPreviewKeyPress(e))
            {
                e.Handled = true;
                return true;
            }

            return false;
        }

        bool CommonPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                this.mainView.SelectAll();
                return true;
            }

            return false;
        }

        bool CommonPreviewKeyPress(KeyPressEventArgs e)
        {
            if (IsShowQuote)
            {
                ESearchType searchType = ViewModel.IsUserCustomIndexQuote ? ESearchType.CustomIndexGoods : ESearchType.Futures
                                        | ESearchType.Stock | ESearchType.Foreign;
                searchType |= ESearchType.Bonds;

                return ClientHelper.ShowInsertGoodsTactic(e, searchType, InsertGoodsService_Inserted, false, false, false);
            }

            return false;
        }

        private void InsertGoodsService_Inserted(object sender, InsertedEventArgs e)
        {
            if (e.InsertGoodsItems != null && e.InsertGoodsItems.Count > 0)
            {
                CheckCustomGroup(true);

                List<tbnative.NativeCodeID> goodslist = new List<tbnative.NativeCodeID>();
                foreach (GoodsItem item in e.InsertGoodsItems)
                {
                    var codeId = DataManager.Instance.DataCenter.ContractPropertyData.GetCodeID(item.CodeID.nCodeID);
                    goodslist.Add(codeId);
                }
                var isUseShift = e.UseShift;
                ViewModel.InsertGoods(goodslist, isUseShift);
            }
        }

        #region 快捷键操作()

        #region 设置商品标记()

        /// <summary>
        /// 商品标记处理
        /// </summary>
        /// <remarks>
        /// 按下ctrl/alt+(1~9,0)或(小键盘)时的事件
        /// 【键盘分布 0 1 2 3 4 5 6 7 8 9】
        /// 小键盘 NumPad0 NumPad1 NumPad2 NumPad3 NumPad4 NumPad5 NumPad6 NumPad7 NumPad8 NumPad9
        /// </remarks>
        /// <param name="keyCode"></param>
        private void SetCodeMark(Keys keyCode, bool isClear)
        {
            int markValue = Math.Min(Math.Abs(keyCode - Keys.D0), Math.Abs(keyCode - Keys.NumPad0));
            if (markValue == 0) markValue = 10;

            var selectedRows = GetSelectedRows(false);
            foreach (var tick in selectedRows)
            {
                //设置标记文本的内容
                CodeMarkHelper.SetCodeMarkContent(tick.TickEntity.CodeID.id, markValue, isClear ? "" : "*");
            }
        }

        #endregion 设置商品标记()

        #region 行情表格窗体控件操作事件 导出文件

        public void SaveGridControlLayout()
        {
            //如果布局ID不为空，则先删除布局的内容
            Guid oldID;
            GridSetting oldSetting;
            LayoutService.Instance.DeleteLayoutFile(this.ViewModel.ThirdQuotesType, out oldID, out oldSetting);

            GridSetting gridSetting = new GridSetting()
            {
                TemplateLayout = new TemplateLayout()
            };

            //将指标栏保持下来
            if (oldSetting != null && oldSetting.IndexGroups.Count > 0)
            {
                gridSetting.IndexGroups.AddRange(oldSetting.IndexGroups);
            }

            foreach (TBControls.TableControl.Element.TableColumn column in this.mainView.Columns)
            {
                string caption = column.ColumnText;
                string fieldName = column.FieldName;
                TBControls.TableControl.Element.EColumnSource source = column.Source;
                int visibleIndex = column.DisplayIndex;
                TBControls.TableControl.Element.HorzAlignment alignment = column.AppearanceHeader.HAlignment;
                EFixedStyle fixedSytle = column.Frozen ? EFixedStyle.Left : EFixedStyle.None;
                bool visible = column.Visible;
                int maxColumnWidth = column.MaxColumnWidth;
                int columnWidth = column.ColumnWidth;
                bool allowBestFit = column.AllowBestFit;
                bool lockWidth = false;
                SortOrder sortOrder = column.SortOrder;

                TemplateColumnItem templateColumnItem = new TemplateColumnItem(caption, fieldName, source, visibleIndex, alignment, fixedSytle, visible, maxColumnWidth,
                    columnWidth, allowBestFit, lockWidth, sortOrder);
                gridSetting.TemplateLayout.Columns.Add(templateColumnItem);
            }

            gridSetting.TemplateLayout.Columns = gridSetting.TemplateLayout.Columns.OrderBy(it => it.visibleIndex).ToList();
            //保存表头模版

            QuotesType quotesType = ViewModel.ThirdQuotesType;

            LayoutService.Instance.EnsureIndexQuote(quotesType, oldID != Guid.Empty ? oldID : ReadCurrentHeaderTemplateID());

            LayoutService.Instance.Save(quotesType, gridSetting);
        }

        /// <summary>恢复到默认的表头模板</summary>
        void RestoreDefLayout()
        {
            LayoutService.Instance.RestoreCore(this.ViewModel.ThirdQuotesType);
            SwitchQuoteTemplate(ViewModel.ThirdQuotesType);
        }

        /// <summary>自适应所有列的宽度，且保存独立保存布局</summary>
        void BestFitColumnsAndSaveLayout()
        {
            this.mainView.BestFitAllColumns(TBUtils.Common.Win32Helper.GetDpiAwareX(SysGlobals.GlSysSettings.SysQuoteSettings.BestFitAllColumnsAddWidth));
            this.SaveGridControlLayout();
        }

        void GridControlBestFitColumns(bool isForce = false)
        {
            if (isForce)
            {
                this.mainView.BestFitColumns(true, false);
                return;
            }

            if (this.mainView.BestFitColumnsContentWidth())
            {
                this.SaveGridControlLayout();
            }
        }

        void GridControlBestFitColumns()
        {
            if (existsLayout)
            {
                this.GridControlBestFitColumns(false);
            }
            else
            {
                BestFitColumnsAndSaveLayout();
            }
        }
        #endregion

        #endregion

        #region 鼠标事件()

        void AttachMouseEvent()
        {
            this.mainView.MouseDown +=new MouseEventHandler(DevDgQuote_MouseDown);
            this.mainView.MouseDoubleClick +=
                new MouseEventHandler(DevDgQuote_MouseDoubleClick);

            this.mainView.MouseMove += new MouseEventHandler(DevDgQuote_MouseMove);
            this.mainView.DragOver += new DragEventHandler(DevDgQuote_DragOver);
            this.mainView.DragDrop += new DragEventHandler(DevDgQuote_DragDrop);

            this.mainView.MouseUp += new MouseEventHandler(MainView_MouseUp);
        }

        private int GetDragObject(object sender, IDataObject data)
        {
            var output = data.GetData(typeof(object[])) as object[];

            if (output == null || !sender.Equals( mainView))
                return -2;
            if (!(output[0] is int))
                return -1;

            return (int)output[0];
        }

        private void ClearDragRowStatus()
        {
            mainView.Invalidate();
            rowFlagHandle = -1;
        }

        private void DrawCellDragLine(DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.RowHandle != rowFlagHandle)
                return;

            int y = isFrontToBack ? e.Bounds.Bottom : e.Bounds.Top;

            e.Graphics.DrawLine(System.Drawing.Pens.White, e.Bounds.Left, y, e.Bounds.Right, y);
        }

        /// <summary>双击表格行触发的事件</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DevDgQuote_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (mainView.CalcHitInfo(new System.Drawing.Point(e.X, e.Y)).InRow)
            {
                if (ViewModel.IsIndexQuote)
                {
                    ShowKLineChart(true, false);
                }
                else
                {
                    ShowChartUC(true);
                }
            }
        }

        /// <summary>按下鼠标时，记录命中信息并选中商品，右键时弹出菜单</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DevDgQuote_MouseDown(object sender, MouseEventArgs e)
        {
            if ((ViewModel == null))
            {
                return;
            }

            dgQuoteHitInfo = this.mainView.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
            if (dgQuoteHitInfo.Type == HitTestType.TN_HitTestType_COLUMN)
            {
                return;
            }
            TickDeepLevelModel tickDeepLevelModel = this.mainView.GetRow(this.dgQuoteHitInfo.RowHandle) as TickDeepLevelModel;
            if (dgQuoteHitInfo.RowHandle >= 0 && tickDeepLevelModel != null)
            {
                this.ViewModel.SelectTick(tickDeepLevelModel, true);
                ((Control)this.mainView).Focus();
            }

            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(e.Location);
            }

        }
        /// <summary>按住Alt键拖动行时开始拖放</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DevDgQuote_MouseMove(object sender, MouseEventArgs e)
        {
             
            if (ViewModel == null || dgQuoteHitInfo == null)
            {
                return;
            }
            var dragRect = new System.Drawing.Rectangle(new System.Drawing.Point((dgQuoteHitInfo.HitPoint.X - SystemInformation.DragSize.Width / 2),
                                             (dgQuoteHitInfo.HitPoint.Y - SystemInformation.DragSize.Height / 2)), SystemInformation.DragSize);

            if (!dragRect.Contains(new System.Drawing.Point(e.X, e.Y)) && dgQuoteHitInfo.InRow
                   && e.Button == MouseButtons.Left && (Control.ModifierKeys == Keys.Alt))
            {
                mainView.AllowDrop = true;
                var resultCols = mainView.SortedColumns.Where(it => it.FieldName != "SortIndex" || it.SortOrder == SortOrder.Descending);
                if (resultCols != null && resultCols.Count() > 0)
                {
                    mainView.AllowDrop = false;
                }
                mainView.DoDragDrop(new object[] { dgQuoteHitInfo.RowHandle, dgQuoteHitInfo }, DragDropEffects.All);
            }

        }

        void DevDgQuote_DragOver(object sender, DragEventArgs e)
        {
            var pt = mainView.PointToClient(new System.Drawing.Point(e.X, e.Y));
            var dgQuoteHitInfo = mainView.CalcHitInfo(pt);

            //拖动到所选商品处或拖动到非表格中，应无拖动效果
            if (!dgQuoteHitInfo.InRow || dgQuoteHitInfo.RowHandle == GetDragObject(sender, e.Data))
            {
                ClearDragRowStatus();
                e.Effect = DragDropEffects.None;
                return;
            }

            if ((GetDragObject(sender, e.Data) >= 0) && (GetDragObject(sender, e.Data) != dgQuoteHitInfo.RowHandle))
            {
                e.Effect = DragDropEffects.Move;
                isFrontToBack = GetDragObject(sender, e.Data) < dgQuoteHitInfo.RowHandle;
                rowFlagHandle = dgQuoteHitInfo.RowHandle;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        void DevDgQuote_DragDrop(object sender, DragEventArgs e)
        {
            int oldTopRowIndex = mainView.TopRowIndex;
            var selectedObj = GetDragObject(sender, e.Data);
            var pt = mainView.PointToClient(new System.Drawing.Point(e.X, e.Y));
            var hh = mainView.CalcHitInfo(pt);
            if (hh == null || hh.RowHandle < 0) return;
            var dropObj = hh.RowHandle;

            if (dropObj == selectedObj)
            {
                return;
            }

            var selectedTick = mainView.GetRow(selectedObj) as TickDeepLevelModel;
            if (selectedObj > dropObj)
            {
                for (int i = selectedObj; i > dropObj; i--)
                {
                    (mainView.GetRow(i - 1) as TickDeepLevelModel).Index += 1;
                }
                selectedTick.Index = dropObj + 1;            // 考虑到 TickDeepLevelModel 的Index水平指标栏的原始index,以及GridControl.SortInfo排序
            }
            else
            {
                for (int i = selectedObj; i < dropObj; i++)
                {
                    (mainView.GetRow(i + 1) as TickDeepLevelModel).Index -= 1;
                }
                selectedTick.Index = dropObj + 1;
            }

            this.ClearDragRowStatus();
            this.OrderByIndexAndSaveToFile();

            ScrollAndVisibleRow(dropObj, oldTopRowIndex, true);
        }

        #region MouseUp中的BestFit

        void MainView_MouseUp(object sender, MouseEventArgs e)
        {
            var hitInfo = mainView.CalcHitInfo(e.Location);
            if (hitInfo.ColHandle != -1)
            {
                mouseClickColumn = mainView.Columns[hitInfo.ColHandle];
            }
            if (e.Button != MouseButtons.Left && hitInfo.Type == HitTestType.TN_HitTestType_COLUMN && e.Button == MouseButtons.Right)
            {
                ShowHeaderPopupMenu(hitInfo, e.Location);
            }
        }
        #endregion

        #endregion 鼠标事件()

        /// <summary>初始化快捷弹出菜单</summary>
        private void InitContextMenuOfMultiKLine(bool beginGroup)
        {
            ToolStripMenuItem multiKLineBtn = TBControls.ControlHelper.CreateMenuItem(DalnoTia.Modules.Quote.Properties.Resource.MultiKLineString, null, null, false);
            Array.ForEach(MultiKLineSub, item =>
            {
                SubAddItem(popupMenu, multiKLineBtn, CreateIndexButtonItem(item.Item1, item.Item2));
            });
            PopupAddLink(popupMenu, multiKLineBtn, beginGroup);
        }

        private ToolStripMenuItem CreateIndexButtonItem(int count, string caption)
        {

            ToolStripMenuItem item = TBControls.ControlHelper.CreateMenuItem(caption, null, null, false);
            SetCount(item, count);
            item.Click += this.MultiKLine_ItemClick;

            return item;
        }

        private void SetCount(ToolStripMenuItem button, int count)
        {
            button.Tag = count;
        }

        private int GetCount(ToolStripMenuItem button)
        {
            return (int)button.Tag;
        }

        public static void PopupAddLink(ContextMenuStrip pop, ToolStripMenuItem item, bool beginGroup)
        {
            if (beginGroup)
            {
                pop.Items.Add(new ToolStripSeparator());
            }

            pop.Items.Add(item);
        }

        private static void SubAddItem(ContextMenuStrip pop, ToolStripMenuItem sub, ToolStripMenuItem item, bool beginGroup = false)
        {
            if (beginGroup)
            {
                pop.Items.Add(new ToolStripSeparator());
            }

            sub.DropDownItems.Add(item);
        }

        private BriviVik.Common.Interface.IModuleService moduleService
        {
            get
            {
                if (moduleService_ == null)
                {
                    moduleService_ = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<BriviVik.Common.Interface.IModuleService>();
                }

                return moduleService_;
            }
        }

        private void MultiKLine_ItemClick(object sender, EventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            if (ViewModel.TickDeepLevelList.Count() == 0)
            {
                MessageBox.Show("至少需要有一个商品！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            AppHelper.CMainForm.ShowWaitForm(false);

            try
            {
                int startIndex = mainView.FocusedRowHandle;
                var codes = ViewModel.TickDeepLevelList.ToArray();
                var factory = new SuperChartFactory(codes, ViewModel.QuotesType, WorkspaceName);

                int count = codes.Length;
                int pageMax = GetCount((ToolStripMenuItem)sender);

                Func<int> GetPageMax = () => Math.Min(pageMax, count - startIndex);
                moduleService.ShowMultiKLine(ModuleItemConstant.SuperChart, factory, count, startIndex, GetPageMax());
                return;
            }
            finally
            {
                AppHelper.CMainForm.CloseWaitForm(false);
            }
        }

        #region 个性指标临时存放处 ---暂放，后续独立

        public IndexCalcService IndexCalcService { get; set; }

        private void CreateMainViewRefreahButton(ContextMenuStrip pop)
        {
            if (IndexCalcService == null) return;

            //行情指标表格更新菜单，增加对为实时行情页面的控制
            if (ViewModel.IsIndexQuote) return;

            ToolStripMenuItem item = new ToolStripMenuItem()
            {
                Name = "bbiAddIndex",
                Text = "指标设置",
            };
            item.Click += new IndexMenuHandlers { owner = this, pop = pop }.IndexSetting_Click;
            PopupAddLink(pop, item, true);

            var refreshButtoner = new PopupButtonRealTimeRefresher(currentQuotesType, IndexCalcService, this);

            pop.Closed += (s, e) =>
            {
                //结束系统定时器
                refreshButtoner.SystemTimerSwitch(false);
            };

            ToolStripMenuItem refreshMenuButton = refreshButtoner.CreateButton();

            PopupAddLink(pop, refreshMenuButton, false);
        }

        QuotesType currentQuotesType
        {
            get
            {
                return ViewModel.ThirdQuotesType;
            }
        }

        #endregion
        #region  测算存放位置
        private void StopReportCratorExec()
        {
            m_isCancelReportCrate = true;
            m_runningReportCount = 0;
            TBPlus.Services.QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
        }

        private void ReportCratorExec()
        {
            var selectedTicks = GetSelectedRows(false);
            if (selectedTicks.Count == 0)
            {
                MessageBox.Show("至少需要选择一个商品！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }


            var privilege = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IModuleService>()
                                .QryPermissionAndPrompt(tbnative.NativePrivilegeType.E_AccessRight_BaoBiao);
            if (!privilege.Enable)
            {
                return;
            }

            var codeIDs = selectedTicks.Select(it => new GoodsKey(it.TickEntity.CodeID)).ToList();

            {
                var reportCreator = new ReportCreator(codeIDs[0]);

                FormOptions options = new FormOptions("策略报告")
                {
                    ShowMinimizeBox = false,
                    ShowMaximizeBox = true,
                    ShowInTaskbar = false,
                    ShowDialog = true,
                    FormSize = reportCreator.Size,
                    StartPosition = FormStartPosition.CenterScreen,
                };

                var moduleService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IModuleService>();
                if (moduleService.DialogUserControl(reportCreator, options) != DialogResult.OK)
                {
                    return;
                }
                var vm = reportCreator.ViewModel;

                m_isCancelReportCrate = false;
                if (m_runningReportCount < 0)
                {
                    m_runningReportCount = 0;
                }
                m_runningReportCount += 1;


                var lsNewTactics = ReportCreatorViewModel.LastTacticSettings = vm.TacticsOnCreateUnitViewModel.Tactics.Select(c => c.TacticSetting).ToList();

                Task.Run(() =>
                {
                    int start = 0;
                    string[] strats = vm.TacticsOnCreateUnitViewModel.Tactics.Select(vm_sf => vm_sf.TacticSetting.StrategyName).ToArray();
                    const int StrategyColoumLength = 4;
                    while (true)
                    {
                        start += StrategyColoumLength;
                        if (start >= strats.Length)
                            break;
                        strats = strats.Take(start).Concat(new[] { Environment.NewLine }).Concat(strats.Skip(start)).ToArray();
                        start += 1;

                    }
                    string strategyStr = string.Empty;
                    switch (strats.Length)
                    {
                        case 0:
                            strategyStr = "请至少设置一个策略";
                            break;
                        case 1:
                            strategyStr = "请至少设置一个策略，并生成报告。\r\n" + strats[0];
                            break;
                        default:
                            strategyStr = string.Format("请至少设置一个策略，并生成报告。\r\n{0}、{1}", string.Join("、", strats, 0, strats.Length - 1), strats[strats.Length - 1]);
                            break;
                    }

                    Stopwatch sw = null;
                    int costLimitMilliseconds = SysGlobals.GlSysSettings.SysOtherSettings.TestTimeoutSeconds * 1000;
                    if (costLimitMilliseconds > 0)
                    {
                        sw = new Stopwatch();
                        sw.Start();
                    }

                    var codeIndex = 0;
                    foreach (var codeID in codeIDs)
                    {
                        if (m_isCancelReportCrate)
                        {
                            TBPlus.Services.QuoteStrategyDataService.Instance.RefreshReportData(100, string.Empty);
                            return;
                        }

                        if (!string.IsNullOrWhiteSpace(strategyStr))
                        {
                            var content = string.Format("系统正在进行测算({0}/{1})\r\n{2}\r\n{3}", ++codeIndex, codeIDs.Count,
                                AppHelper.TBNativeAPI.GetCodeName(codeID.nCodeID), strategyStr);
                            QuotesDataSource.Instance.ShowToastNotification(content, 1, ToastNotificationType.NotificationSignalMagenta, null, false);
                        }

                        int making_idx = 0;

                        var error = JobService.Instance.FirstPhaseMakeReport(codeID, true, lsNewTactics, ref making_idx);
                        if (string.IsNullOrEmpty(error))
                        {
                            if (sw != null)
                            {
                                if (sw.ElapsedMilliseconds > costLimitMilliseconds)
                                {
                                    sw.Reset();
                                    sw.Start();

                                    var msg = "<p align=\"center\">测算" + AppHelper.TBNativeAPI.GetCodeName(codeID.nCodeID) + "的策略报告速度较慢，<br/>是否停止剩下的策略报告测算？</p>";
                                    if (
                                        DialogManager.DialogResult(msg, AppHelper.GetFormName(codeIDs), DialogActions.DialogOkCancel) ==
                                        DialogBoxResult.OK)
                                    {
                                        //用户确认停止后，剩余的就不会测算了
                                        break;
                                    }

                                }
                            }
                        }
                        else if (error != "-996")
                        {
                            QuotesDataSource.Instance.SmartError(error).TacticMessage(AppHelper.GetFormName(codeIDs));
                        }
                    }
                }).ContinueWith(t =>
                {
                    // 测算结束（完成、取消或出错）后减回运行数
                    if (m_runningReportCount > 0)
                    {
                        m_runningReportCount--;
                    }
                });
            }
        }
        #endregion


        private void AddContextMenuOfSortByMark()
        {
            InitContextMenuOfSortByMark();
            subItemMarkSort.DropDownItems.Clear();
            subItemMarkSort.DropDownItems.Add(bbiClearMarkSort);
            // 添加自定义标记
            ResetMarkSortMenuItems();
            popupMenu.Items.Add(subItemMarkSort);
        }
    }
}
