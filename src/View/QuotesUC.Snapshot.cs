/*
 * Drives the quote grid's data flow around snapshots, subscriptions, export and display settings.
 * A DepthMarketDataHelper fetches the latest snapshots and reports progress back here. That
 * progress ends in either a sort refresh or a CSV write, depending on the getDataForSort flag.
 * Market data and stock financial data are subscribed from the grid's visible rows, using the
 * shared visibleCodeList and othersCodeList fields. GetSubscribeCodes must fill those fields
 * before SubscribeVisibleCodesSync reads them. History period changes set isSubscribe, and
 * CheckSubscribeVisibleCodes later consumes it to resubscribe. Font and color choices are written
 * to the global quote settings and reapplied to mainView.
 */
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Layout.Events;
using TB.ComponentModel;
using BriviVik.Modules.Entities;
using BriviVik.Common.Bll;
using BriviVik.Common.Quote;
using BriviVik.Common.Shortcut;
using BriviVik.Common.Theme;
using BriviVik.Common.Theme.Wf.Paint;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.EntitiesEx;
using BriviVik.Modules.Interfaces;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Smart.Views.Setting.QuoteSettings;
using BriviVik.Services;
using TBPlus.Services;
using DalnoTia.Modules.Quote.Bll;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TB.Quant.Bll.IndexCalc;
using TB.Quant.Model;
using TBControls;
using TBControls.TableControl;
using TBControls.TableControl.Element;
using TBControls.TableControl.UI;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Entities.Settings;
using BriviVik.Modules.Quote.Bll;
using BriviVik.Modules.Quote.Common;
using BriviVik.Modules.Quote.RenderExtensions;
using TBPlus.Common;
using TBPlus.Services.Slice;
using DalnoTia.Modules.Quote.ViewModel;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using DalnoTia.Modules.Quote.View.SubItems;
using TBUtils.Common;
using TBUtils.Etf;
using TBUtils.Log;
using tbnative;
using DalnoTia.Model.Enums;

namespace DalnoTia.Modules.Quote.View
{
    public partial class QuotesUC: BaseUserControl, IFuturesQuotesView
    {
        #region 框体焦点查找按钮

        /// <summary>
        /// Paints buttonRight with its text centered. The left offset is (Width - measured text
        /// width) / 2; a 29-pixel-wide button with text measured at 9 pixels gives x = 10. The
        /// vertical offset is raised by 2 pixels. The point goes through Win32Helper.DpiPt before
        /// the background is filled and the text drawn.
        /// </summary>
        private void ButtonDropR_Paint(object sender, PaintEventArgs e)
        {
            using (var backBrush = new SolidBrush(buttonRight.BackColor))
            {
                using (var brush = new SolidBrush(buttonRight.ForeColor))
                {
                    var size = e.Graphics.MeasureString(buttonRight.Text, buttonRight.Font);
                    var point = new Point(buttonRight.ClientRectangle.X + ((buttonRight.Width - (int)size.Width) / 2),
                        buttonRight.ClientRectangle.Y + ((buttonRight.Height - (int)size.Height) / 2) - 2);

                    point = Win32Helper.DpiPt(point);
                    e.Graphics.FillRectangle(backBrush, buttonRight.ClientRectangle);
                    e.Graphics.DrawString(buttonRight.Text, buttonRight.Font, brush, point);
                }
            }
        }
        #endregion

        #region 行情快照

        private void InitSnapshotHelper()
        {
            // Must run before StartGetLastMarketDatas, which uses depthMarketDataHelper without a
            // null check. The helper reports progress through OnSnapshotProgress.
            depthMarketDataHelper = new DepthMarketDataHelper();
            depthMarketDataHelper.ProgressChanged = OnSnapshotProgress;
        }
        private void StartGetLastMarketDatas(bool getDataForSort)
        {
            // Stored in a field so that the completion step in DepthMarketDataProgressChanged
            // knows whether to refresh sorting or save the CSV file.
            this.getDataForSort = getDataForSort;
            // ToList hands the helper a fixed copy of the rows, so later changes to the view
            // model's list do not alter the batch being fetched.
            var items = ViewModel.TickDeepLevelList.ToList();
            depthMarketDataHelper.RefreshLastMarketDatas(items);
            // Financial data is requested for every stock row in the list, not only the visible
            // ones.
            ReqAllStockFinancialData();
        }

        private void OnSnapshotProgress(double progress)
        {
            // Every progress report clears isSorting, including partial ones.
            isSorting = false;

            string msg = getDataForSort ? "正在排序：" : "正在获取行情数据：";
            DepthMarketDataProgressChanged(progress, msg);
        }

        /// <summary>
        /// Marshals to the UI thread. Progress below 1 only updates the progress display. A value
        /// of 1 or more also runs the finishing step: 0.4 just shows progress, while 1.0 calls
        /// RefreshSortInfo or SaveCsvFile. The history path passes a null msg.
        /// </summary>
        private void DepthMarketDataProgressChanged(double progress, string msg = null)
        {
            this.TryBeginInvoke(() =>
            {
                ShowProgress(progress, msg);
                if (progress < 1)
                {
                    return;
                }

                // getDataForSort is read when the queued delegate runs, not when the progress was
                // reported.
                if (getDataForSort)
                {
                    RefreshSortInfo();
                }
                else
                {
                    SaveCsvFile();
                }
            });
        }

        private string GetFormatDisplayText(string fieldName, TickDeepLevelModel tde)
        {
            // Uses the current third-level quote type and the shared index calculation results, so
            // the exported text follows the same formatting rules as the grid.
            return QuotesCellText.GetFormatDisplayText(fieldName, tde, ViewModel.ThirdQuotesType, IndexCalcService.IndexCalcResultDic);
        }


        #endregion

        #region 实时快照订阅

        private void GetSubscribeCodes(out List<NativeCodeID> visibleCodeList, out List<NativeCodeID> othersCodeList)
        {
            // Both lists are recreated on every call, so callers always receive non-null lists;
            // when NotReady is true they stay empty.
            visibleCodeList = new List<NativeCodeID>();
            othersCodeList = new List<NativeCodeID>();
            if (NotReady)
            {
                return;
            }

            var isInterestQuote = ViewModel.IsOptionQuote || ViewModel.QuotesType.Type == EQuotesType.InterestQuote;
            // Grid row handles are mapped to list source indexes, so the models come in the grid's
            // current sorted and filtered order. Rows without a model are skipped.
            foreach (var rowHandle in mainView.GetVisibleRows())
            {
                var tickDeepLevelModel = GetRow(mainView.GetListSourceIndex(rowHandle));
                if (tickDeepLevelModel == null)
                {
                    continue;
                }
                visibleCodeList.Add(tickDeepLevelModel.TickEntity.CodeID);

                // In option or interest quote views, each option row also adds its underlying
                // code. The list can therefore be longer than the number of visible rows, and it
                // repeats an underlying that several options share.
                if (isInterestQuote && tickDeepLevelModel.TickEntity.CodeID.category == NativeCategory.cat_option)
                {
                    //加入相关现货订阅
                    var contractProperty = tickDeepLevelModel.TickEntity.GetContractProperty();
                    var subscribeCodeId = contractProperty?.GetTargetCodeID();
                    if (subscribeCodeId != null)
                    {
                        visibleCodeList.Add(subscribeCodeId.Value);
                    }
                }
            }
        }

        private void InvokeSubscribeVisibleCodes()
        {
            // The queued delegate reads visibleCodeList and othersCodeList when it runs, so it
            // subscribes whatever those fields hold at that time.
            BeginInvoke(new Action(()=>
            {
                SubscribeVisibleCodesSync();
            }));
        }

        public void SubscribeVisibleCodes()
        {
            // Synchronous path: recomputes the code lists and subscribes immediately on the
            // caller's thread.
            GetSubscribeCodes(out visibleCodeList, out othersCodeList);
            SubscribeVisibleCodesSync();
        }

        private void CheckSubscribeVisibleCodes()
        {
            // Runs only after isSubscribe has been set, for example by the history period menu or
            // the Alt+arrow keys.
            if (!isSubscribe)
            {
                return;
            }
            GetSubscribeCodes(out visibleCodeList, out othersCodeList);
            InvokeSubscribeVisibleCodes();
            // The flag is cleared right after the work is queued, so repeated calls before the
            // queue runs do nothing more.
            isSubscribe = false;
        }

        private void SubscribeVisibleCodesSync()
        {
            // Hidden or not-ready controls subscribe nothing, and the lists computed earlier are
            // left untouched.
            if (!Visible || NotReady)
            {
                return;
            }

            //行情订阅
            if (ViewModel.IsRealtimeQuote)
            {
                // The control's hash code keys the subscription so that UnSubscribeVisibleCodes
                // can cancel it with the same id.
                var id = GetHashCode();

                //同一个页面中重复SubscribeMarketData时会取消之前的订阅
                SubscribeHelper.SubscribeMarketData(visibleCodeList, id);
            }
            else
            {
                // History mode subscribes every row in the list, not only the visible ones.
                var codeList = ViewModel?.TickDeepLevelList?.Select(x => x.TickEntity.CodeID).ToList();
                ViewModel?.SubscribeHistoryQuote( codeList);
            }

            // Financial data is managed only when a basic-data column exists. Visible stocks are
            // requested and stocks in othersCodeList are cancelled.
            if (existsBasicDataColumn)
            {
                var stockVisibleCodeList = visibleCodeList.Where(codeId => codeId.IsStockContract());
                var stockOtherCodeList = othersCodeList.Where(codeId => codeId.IsStockContract());
                ReqStockFinancialData(stockVisibleCodeList, false);
                CancelReqStockFinancialData(stockOtherCodeList);
            }
        }

        public void UnSubscribeVisibleCodes()
        {
            //根据界面上对应的快照ID取消快照订阅
            var id = GetHashCode();
            // Uses the same GetHashCode id as SubscribeVisibleCodesSync, and that value stays
            // constant for this instance.
            SubscribeHelper.UnSubscribeQuote(id);
        }

        #endregion

        #region 订阅个股和ETF基础数据

        /// <summary>
        /// 查询所有股票的财务数据
        /// </summary>
        private void ReqAllStockFinancialData()
        {
            // Lazy query: it is evaluated inside ReqStockFinancialData.
            var codeIDs = ViewModel.TickDeepLevelList
                .Where(x => x.TickEntity.CodeID.IsStockContract())
                .Select(x => x.TickEntity.CodeID);
            ReqStockFinancialData(codeIDs);
        }

        private void ReqStockFinancialData(IEnumerable<NativeCodeID> codeIDs, bool isCancel = false)
        {
            // An empty sequence returns before any service call, so cancelling an empty list is a
            // no-op.
            if (codeIDs.IsNullOrEmpty())
            {
                return;
            }
            var codeExchList = GetCodeExchList(codeIDs);
            // One path serves both request and cancel; CancelReqStockFinancialData is the wrapper
            // that passes true.
            if (isCancel)
            {
                FinanceInfoService.Instance.CancelReqStockFinancialData(codeExchList);
            }
            else
            {
                FinanceInfoService.Instance.ReqStockFinancialData(codeExchList);
            }
        }

        private void CancelReqStockFinancialData(IEnumerable<NativeCodeID> codeIDs)
        {
            ReqStockFinancialData(codeIDs, true);
        }

        private IEnumerable<string> GetCodeExchList(IEnumerable<NativeCodeID> codeIDs)
        {
            // Builds keys of the form code + "." + exchange name, for example code 600000 plus the
            // converted exchange name. ToArray evaluates the caller's lazy filter once.
            return codeIDs.Select(codeId => codeId.code + "." + CNativeEnumConvert.ConvertToName(codeId.exch)).ToArray();
        }

        #endregion

        #region 导出

        private string GetExportCsvFile()
        {
            var quoteDateInfo = ViewModel.DatePeriodSetting.GetQuoteDateInfoEx();
            // Removes every occurrence of "_全部" from the title. A title "X_全部" with date info D
            // gives the file name "X_D"; with no title the name is just D.
            var quoteTypeName = ViewModel?.ThirdQuotesType?.TitleWithParent?.Replace("_全部", string.Empty);
            if (!string.IsNullOrEmpty(quoteTypeName))
            {
                var name = $"{quoteTypeName}_{quoteDateInfo}";
                return name;
            }
            var exportFileName = $"{quoteDateInfo}";
            return exportFileName;
        }

        private void ExportToCsvFile()
        {
            var exportFileName = GetExportCsvFile();
            var sfd = new SaveFileDialog
            {
                FileName = exportFileName,
                Filter = "CSV文件|*.csv",
                DefaultExt = "*.csv",
                RestoreDirectory = true
            };
            // Cancelling the dialog leaves csvFileName unchanged and starts nothing.
            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The path is kept in a field because SaveCsvFile runs later, after snapshot progress
            // reaches 1.
            csvFileName = sfd.FileName;
            // Only realtime views start the fetch here. Passing false makes completion call
            // SaveCsvFile instead of RefreshSortInfo.
            if (ViewModel.IsRealtimeQuote)
            {
                StartGetLastMarketDatas(false);
            }
        }

        private void SaveCsvFile()
        {
            if (string.IsNullOrEmpty(csvFileName))
            {
                return;
            }
            // An empty or null return message means success; any other text is logged as the
            // error.
            var msg = FileHelper.WriteStringToFile(GetCsvData(), csvFileName);
            if (string.IsNullOrEmpty(msg))
            {
                ClientMessage.ShowMessage(Resources.Prompt, ENotifyMsgType.OpenWin, ENotifyMsgLevel.Info,
                    "保存数据成功。\r\n" + csvFileName);
            }
            else
            {
                Logger.Error($"保存数据出错:{msg}");
            }
        }

        private string GetCsvData()
        {
            var sbData = new StringBuilder();

            // Only visible columns are exported, in display order, and the header row uses their
            // captions.
            var activeColumns = mainView.Columns.GetSortColumnsByDisplayIndex().Where(x => x.Visible).ToArray();

            var headerText = string.Join(",", activeColumns.Select(x => x.ColumnText));
            sbData.AppendLine(headerText);

            // Rows are walked in the grid's current order, so the file matches the sorting and
            // filtering on screen.
            for (var j = 0; j < mainView.RowCount; j++)
            {
                var tde = GetRow(mainView.Rows[j].ListSourceIndex);
                if (tde == null)
                {
                    continue;
                }

                var lineData = new List<string>();
                foreach (var column in activeColumns)
                {
                    var item = GetFormatDisplayText(column.FieldName, tde);
                    // Values containing a comma are wrapped in double quotes so they stay one CSV
                    // field. A null value joins as an empty field.
                    if (item != null && item.Contains(","))
                    {
                        item = "\"" + item + "\"";
                    }

                    if (column.FieldName == "TickEntity.Code") //为了防止Excel打开文件后，将代码转换为数字,加一个制表符，可以避免转换成数字
                    {
                        item = "\t" + item;
                    }

                    lineData.Add(item);
                }
                sbData.AppendLine(string.Join(",", lineData));
            }
          
            return sbData.ToString();
        }


        #endregion

        #region 组件设计器生成的代码

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs before the designer components are disposed, and also when disposing is
            // false.
            Cleanup();
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// panelQuote fills the control and holds panelMain. Inside panelMain, panelTable fills the
        /// remaining space. panelBlock1 on the left and panelBlock2 at the bottom start hidden.
        /// panelBottom holds the third-block toolstrip, the two drop-down buttons and the &lt; &gt;
        /// buttons.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(QuotesUC));
            tsThirdBlocks = new System.Windows.Forms.ToolStrip();
            toolTipController = new DevExpress.Utils.ToolTipController(components);
            imageList1 = new System.Windows.Forms.ImageList(components);
            panelBottom = new System.Windows.Forms.Panel();
            buttonDropDownL = new System.Windows.Forms.Button();
            buttonDropDownR = new System.Windows.Forms.Button();
            buttonLeft = new System.Windows.Forms.Button();
            buttonRight = new System.Windows.Forms.Button();
            panelMain = new System.Windows.Forms.Panel();
            panelTable = new System.Windows.Forms.Panel();
            panelBlock2 = new System.Windows.Forms.Panel();
            panelBlock1 = new System.Windows.Forms.Panel();
            panelQuote = new System.Windows.Forms.Panel();
            panelBottom.SuspendLayout();
            panelMain.SuspendLayout();
            panelQuote.SuspendLayout();
            SuspendLayout();
            // 
            // tsThirdBlocks
            // 
            tsThirdBlocks.Dock = System.Windows.Forms.DockStyle.Fill;
            tsThirdBlocks.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            tsThirdBlocks.Location = new System.Drawing.Point(20, 0);
            tsThirdBlocks.Name = "tsThirdBlocks";
            tsThirdBlocks.Size = new System.Drawing.Size(1359, 24);
            tsThirdBlocks.TabIndex = 3;
            tsThirdBlocks.Text = "toolStrip1";
            // 
            // imageList1
            // 
            imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "Add.png");
            imageList1.Images.SetKeyName(1, "Light.png");
            imageList1.Images.SetKeyName(2, "loading.png");
            imageList1.Images.SetKeyName(3, "Out.png");
            imageList1.Images.SetKeyName(4, "outbox.png");
            imageList1.Images.SetKeyName(5, "Refresh.png");
            imageList1.Images.SetKeyName(6, "Resize.png");
            imageList1.Images.SetKeyName(7, "Restore.png");
            imageList1.Images.SetKeyName(8, "Save.png");
            imageList1.Images.SetKeyName(9, "nav_04_32.png");
            imageList1.Images.SetKeyName(10, "settings.png");
            // 
            // panelBottom
            // 
            panelBottom.Controls.Add(tsThirdBlocks);
            panelBottom.Controls.Add(buttonDropDownL);
            panelBottom.Controls.Add(buttonDropDownR);
            panelBottom.Controls.Add(buttonLeft);
            panelBottom.Controls.Add(buttonRight);
            panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelBottom.Location = new System.Drawing.Point(30, 453);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new System.Drawing.Size(1457, 24);
            panelBottom.TabIndex = 15;
            // 
            // buttonDropDownL
            // 
            buttonDropDownL.AutoSize = true;
            buttonDropDownL.Dock = System.Windows.Forms.DockStyle.Left;
            buttonDropDownL.FlatAppearance.BorderSize = 0;
            buttonDropDownL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonDropDownL.Location = new System.Drawing.Point(0, 0);
            buttonDropDownL.Name = "buttonDropDownL";
            buttonDropDownL.Size = new System.Drawing.Size(20, 24);
            buttonDropDownL.TabIndex = 7;
            buttonDropDownL.UseVisualStyleBackColor = true;
            // 
            // buttonDropDownR
            // 
            buttonDropDownR.AutoSize = true;
            buttonDropDownR.Dock = System.Windows.Forms.DockStyle.Right;
            buttonDropDownR.FlatAppearance.BorderSize = 0;
            buttonDropDownR.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonDropDownR.Location = new System.Drawing.Point(1379, 0);
            buttonDropDownR.Name = "buttonDropDownR";
            buttonDropDownR.Size = new System.Drawing.Size(20, 24);
            buttonDropDownR.TabIndex = 4;
            buttonDropDownR.UseVisualStyleBackColor = true;
            // 
            // buttonLeft
            // 
            buttonLeft.AutoSize = true;
            buttonLeft.Dock = System.Windows.Forms.DockStyle.Right;
            buttonLeft.FlatAppearance.BorderSize = 0;
            buttonLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonLeft.ForeColor = System.Drawing.Color.Black;
            buttonLeft.Location = new System.Drawing.Point(1399, 0);
            buttonLeft.Name = "buttonLeft";
            buttonLeft.Size = new System.Drawing.Size(29, 24);
            buttonLeft.TabIndex = 5;
            buttonLeft.Text = "<";
            buttonLeft.UseVisualStyleBackColor = true;
            // 
            // buttonRight
            // 
            buttonRight.AutoSize = true;
            buttonRight.Dock = System.Windows.Forms.DockStyle.Right;
            buttonRight.FlatAppearance.BorderSize = 0;
            buttonRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonRight.ForeColor = System.Drawing.Color.Black;
            buttonRight.Location = new System.Drawing.Point(1428, 0);
            buttonRight.Name = "buttonRight";
            buttonRight.Size = new System.Drawing.Size(29, 24);
            buttonRight.TabIndex = 6;
            buttonRight.Text = ">";
            buttonRight.UseVisualStyleBackColor = true;
            // 
            // panelMain
            // 
            panelMain.Controls.Add(panelTable);
            panelMain.Controls.Add(panelBlock2);
            panelMain.Controls.Add(panelBlock1);
            panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            panelMain.Location = new System.Drawing.Point(0, 0);
            panelMain.Name = "panelMain";
            panelMain.Size = new System.Drawing.Size(1487, 499);
            panelMain.TabIndex = 20;
            // 
            // panelTable
            // 
            panelTable.Dock = System.Windows.Forms.DockStyle.Fill;
            panelTable.Location = new System.Drawing.Point(30, 0);
            panelTable.Name = "panelTable";
            panelTable.Size = new System.Drawing.Size(1457, 453);
            panelTable.TabIndex = 16;
            // 
            // panelBlock2
            // 
            panelBlock2.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelBlock2.Location = new System.Drawing.Point(30, 477);
            panelBlock2.Name = "panelBlock2";
            panelBlock2.Size = new System.Drawing.Size(1457, 22);
            panelBlock2.TabIndex = 1;
            panelBlock2.Visible = false;
            // 
            // panelBlock1
            // 
            panelBlock1.Dock = System.Windows.Forms.DockStyle.Left;
            panelBlock1.Location = new System.Drawing.Point(0, 0);
            panelBlock1.Name = "panelBlock1";
            panelBlock1.Size = new System.Drawing.Size(30, 499);
            panelBlock1.TabIndex = 0;
            panelBlock1.Visible = false;
            // 
            // panelQuote
            // 
            panelQuote.Controls.Add(panelMain);
            panelQuote.Dock = System.Windows.Forms.DockStyle.Fill;
            panelQuote.Location = new System.Drawing.Point(0, 0);
            panelQuote.Name = "panelQuote";
            panelQuote.Size = new System.Drawing.Size(1487, 499);
            panelQuote.TabIndex = 0;
            // 
            // QuotesUC
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(panelQuote);
            Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            Name = "QuotesUC";
            Size = new System.Drawing.Size(1487, 499);
            panelBottom.ResumeLayout(false);
            panelBottom.PerformLayout();
            panelMain.ResumeLayout(false);
            panelQuote.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        #region 字体

        /// <summary>
        /// msg is not used. Fonts and colors are reapplied from the saved settings, then the
        /// control is repainted.
        /// </summary>
        public void OnColorStyleSetting(int msg)
        {
            RestoreFontColorSetting();
            Invalidate();
        }

        private void ChangeFontBold(bool isFontBold)
        {
            // isBestFitColumns asks for column widths to be recalculated for the new weight. The
            // value is saved globally and copied to the view model.
            mainView.SetFontBold(isFontBold);
            isBestFitColumns = true;
            SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBold = isFontBold;
            SysGlobals.SaveSysQuoteSettings();
            this.ViewModel.IsFontBold = isFontBold;
            ThemeColors.ApplyColorSettings();
        }

        private void ChangeFontSize(TBFontSize fsize)
        {
            // Unlike the bold change, columns are fitted here immediately.
            SetFontSize(fsize);
            mainView.BestFitColumns();
            if (ViewModel != null)
            {
                ViewModel.SelectedsizeType = fsize;
            }
            SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType = fsize;
            SysGlobals.SaveSysQuoteSettings();
            ThemeColors.ApplyColorSettings();
        }

        private void LoadFontSizeListCore(ToolStripMenuItem bbiMenuFontSize)
        {
            // The bold item toggles its own Checked state on click and then applies that state.
            var bciFontBold = ControlHelper.CreateMenuItem("加粗", isChecked: (ViewModel != null && (ViewModel.IsFontBold)));
            bciFontBold.Click += (o, e) =>
            {
                bciFontBold.Checked = !bciFontBold.Checked;
                ChangeFontBold(bciFontBold.Checked);
            };
            bbiMenuFontSize.DropDownItems.Add(bciFontBold);

            var types = Enum.GetValues(typeof(TBFontSize));
            // A separator is added only when the enum has values.
            if(types.Length>0)
            {
                bbiMenuFontSize.DropDownItems.Add(new ToolStripSeparator()); 
            }
           
            foreach (var item in types)
            {
                var bciFontSize = ControlHelper.CreateMenuItem(CommonHelper.GetFontSizeText((TBFontSize)item),
                    isChecked: (ViewModel != null && (ViewModel.SelectedsizeType == (TBFontSize)item)), tag: item);
                bciFontSize.Click += (o, e) =>
                {
                    {
                        var menuItem = o as ToolStripMenuItem;
                        if (menuItem != null)
                        {
                            // BeginUpdate and EndUpdate batch the font and column changes into a
                            // single redraw.
                            mainView.BeginUpdate();
                            ChangeFontSize((TBFontSize)menuItem.Tag);
                            mainView.EndUpdate();
                        }
                    }
                };
                bbiMenuFontSize.DropDownItems.Add(bciFontSize);
            }
        }

        private void SetFontSize(TBFontSize fsize)
        {
            void SetCustomFieldFont()
            {
                // Every header takes the row font size. Mark, Remark and CustomField cells use the
                // same font 3 units smaller: a row font of 12 gives 9. Those cells also have their
                // FormatFlags cleared.
                var headFont = mainView.Appearances.Row.Font;
                var newHeadFont = new Font(headFont.FontFamily, headFont.Size, headFont.Style, headFont.Unit);
                var newRowFont = new Font(headFont.FontFamily, headFont.Size - 3, headFont.Style, headFont.Unit);
                for (var i = 0; i < mainView.Columns.Count; i++)
                {
                    var tableColumn = mainView.Columns[i];
                    tableColumn.AppearanceHeader.Font = newHeadFont;
                    var fieldName = mainView.Columns[i].FieldName;
                    if (fieldName.StartsWith(nameof(TickDeepLevelModel.Mark)) ||
                       fieldName.StartsWith(nameof(TickDeepLevelModel.Remark)) ||
                        fieldName.Contains(nameof(TickDeepLevelModel.CustomField)))
                    {
                        tableColumn.AppearanceCell.Font = newRowFont;
                        tableColumn.AppearanceCell.FormatFlags = 0;
                    }
                }
            }
            // Must run before SetCustomFieldFont, which reads the row font that this call sets.
            mainView.SetFontSize(fsize);
            SetCustomFieldFont();
        }

        private void RestoreFontColorSetting()
        {
            void SetColor()
            {
                //表头文件颜色
                mainView.Appearances.HeaderColumn.ForeColor = ThemeColors.GetElementColor(EElementColor.F01);
                mainView.Appearances.Row.BackColor = ThemeColors.GetElementColor(EElementColor.F03);
                mainView.BackgroundColor = ThemeColors.GetElementColor(EElementColor.F03);
                mainView.Appearances.SelectedRow.BackColor = ThemeColors.GetElementColor(EElementColor.F04);
                mainView.Appearances.FocusedRow.BackColor = ThemeColors.GetElementColor(EElementColor.F04);
            }
            // Bold, size and theme colors are applied inside one update batch, in that order, and
            // all come from the global settings.
            mainView.BeginUpdate();
            mainView.SetFontBold(SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBold);
            SetFontSize(SysGlobals.GlSysSettings.SysQuoteSettings.FQSelectedSizeType);
            SetColor();
            mainView.EndUpdate();
            if (ViewModel != null)
            {
                // Only the bold flag is copied back to the view model here.
                ViewModel.IsFontBold = SysGlobals.GlSysSettings.SysQuoteSettings.FQFontIsBold;
            }
        }

        private void ShowColorFontSettings()
        {
            var uc = new ColorFontSettingsUC();
            var formOption = new FormOptions(uc.Text)
            {
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                StartPosition = FormStartPosition.CenterScreen,
                FormSize = uc.Size
            };
            // Shown modally, centered, at the settings control's size, through moduleService.
            moduleService.DialogUserControl(uc, formOption);
        }

        #endregion

        #region 历史时段

        private void InitContextMenuOfHistoryPeriod()
        {
            var menuItem = new ToolStripMenuItem()
            {
                Text = Resource.PeriodSummaryString,
            };
            menuItem.Click += MenuItemPeriodSetting_ItemClick;
            // The separator and the period summary item are appended to the end of the existing
            // popup menu.
            popupMenu.Items.Add(ControlHelper.CreateSeparatorItem());
            popupMenu.Items.Add(menuItem);
        }

        private void MenuItemPeriodSetting_ItemClick(object sender, EventArgs e)
        {
            // The dialog receives ViewModel.DatePeriodSetting and edits it, so after OK the same
            // object holds the chosen mode and dates.
            if (new SetHistoryPeriodUC(Resource.PeriodSummaryString, ViewModel.DatePeriodSetting).ShowDialog() ==
                DialogResult.OK)
            {
                var datePeriodSetting = ViewModel.DatePeriodSetting;
                // Period uses the begin and end dates, Date uses the section date, and both use
                // offset 0. Realtime clears any history period. Any other value falls through to
                // the resubscribe flag.
                switch (datePeriodSetting.QuoteSubscribeType)
                {
                    case EQuoteSubscribeType.Period:
                        ViewModel.SetHistoryPeriod(datePeriodSetting.BeginDate, datePeriodSetting.EndDate, 0,
                            EQuoteSubscribeType.Period);
                        break;
                    case EQuoteSubscribeType.Date:
                        ViewModel.SetHistoryDate(datePeriodSetting.SectionDate, 0);
                        break;
                    case EQuoteSubscribeType.Realtime:
                        ViewModel.ClearHistoryPeriod();
                        break;
                }
                // The actual resubscription happens later, when CheckSubscribeVisibleCodes sees
                // this flag.
                isSubscribe = true;
            }
        }

        private bool HandleHistoryPeriodKeys(KeyEventArgs e, bool isKeyUp)
        {
            // Only Alt on its own qualifies, and only while quotes are shown and the list is
            // non-empty.
            if (e.Modifiers != Keys.Alt || !IsShowQuote || ViewModel?.TickDeepLevelList?.Count == 0)
            {
                return false;
            }

            if (e.KeyCode == Keys.Left)
            {
                // Both key down and key up are marked handled, but only key up moves the date, so
                // each press steps once. The old subscription is cancelled before the section date
                // moves by -1.
                if (isKeyUp)
                {
                    UnSubscribeVisibleCodes();
                    ViewModel.SetHistoryDate(ViewModel.DatePeriodSetting.SectionDate, -1);
                    isSubscribe = true;
                }
                e.Handled = true;
                return true;
            }
            
            if (e.KeyCode == Keys.Right)
            {
                if (isKeyUp)
                {
                    // Same as Left, but the section date moves by +1.
                    UnSubscribeVisibleCodes();
                    ViewModel.SetHistoryDate(ViewModel.DatePeriodSetting.SectionDate, 1);
                    isSubscribe = true;
                }
                e.Handled = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 历史行情快照处理函数：通知进度
        /// </summary>
        /// <param name="progress"></param>
        private void OnHistorySnapshotProgress(double progress)
        {
            // Shows progress at most once every 200 ms. Reports at 0, 80 and 150 ms show only the
            // first, and the 150 ms value is cached. A report at 260 ms is shown again.
            if ((DateTime.Now - lastShowHistoryProgressTime).TotalMilliseconds > 200)
            {
                DepthMarketDataProgressChanged(progress);
                isCacheShowed = true;
                lastShowHistoryProgressTime = DateTime.Now;
                return;
            }
            // Only the latest skipped value is kept, and isCacheShowed marks it as still pending.
            cacheHistorySnapshotProgress = progress;
            isCacheShowed = false;
        }

        /// <summary>
        /// 确保显示最新的进度
        /// </summary>
        private void EnsureShowCacheHistorySnapshotProgress()
        {
            // Displays the pending cached value once 200 ms have passed since the last display, so
            // a final skipped report such as 1.0 still appears, and its completion step runs, when
            // this method is called.
            if (isCacheShowed) { return; }
            if ((DateTime.Now - lastShowHistoryProgressTime).TotalMilliseconds > 200)
            {
                DepthMarketDataProgressChanged(cacheHistorySnapshotProgress);
                isCacheShowed = true;
                lastShowHistoryProgressTime = DateTime.Now;
            }
        }

        #endregion

        #region override

        public override void OnFormKeyDown(KeyEventArgs e)
        {
            // Form-level key presses are routed to the grid's key handlers so shortcuts work when
            // the grid does not have focus.
            DevDgQuote_KeyDown(this, e);
        }

        public override void OnFormKeyPress(KeyPressEventArgs e)
        {
            DevDgQuote_KeyPress(this, e);
        }

        #endregion
    }
}
