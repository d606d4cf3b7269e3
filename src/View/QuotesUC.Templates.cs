/*
 * Builds the quote grid's columns from header templates and manages the grid header's context
 * menus and theme colors. A board's layout from LayoutService is turned into CurrHeaderTemplate by
 * CreateHeaderTemplate, and RestoreGridControlByTemplate then rebuilds the grid columns from it;
 * this order is what ApplyQuoteTemplate and SwitchQuoteTemplate follow. Mark-sort menu items carry
 * a column field name in their Tag, and clicking one moves that column through a three-step sort
 * cycle. Template menus wait for the board-map and template services to finish loading before they
 * list templates, and changes made through them reapply the layout.
 */
using SharpPlus;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using TBAssit;
using TBControls;
using TBControls.TableControl;
using TBControls.TableControl.Classes.CellTemplates;
using TBControls.TableControl.Element;
using TBControls.TableControl.Import;
using BriviVik.Base.Command;
using BriviVik.Base.Message;
using BriviVik.Base.Ioc;
using BriviVik.Common;
using BriviVik.Common.ExtendedModel;
using BriviVik.Common.Interface;
using BriviVik.Entities;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Entities;
using BriviVik.Modules.EntitiesEx;
using BriviVik.Modules.Interfaces;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Entities;
using BriviVik.Services;
using BriviVik.Services.Notify;
using BriviVik.Services.Quotes;
using BriviVik.Services.Remote;
using BriviVik.Modules.Services;
using BriviVik.Modules.Smart;
using BriviVik.Services.Quotes.Model;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.View.Future.RowMarkingForm;
using DalnoTia.Modules.Quote.View.Future;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.Model;
using TBUtils.Common;
using TBUtils.Log;
using ECodeFilterTypeBase = BriviVik.Modules.EntitiesEx.ECodeFilterTypeBase;
using 品种类型 = BriviVik.Modules.EntitiesEx.品种类型;
using 合约乘数单元格模板 = DalnoTia.Modules.Quote.Model.合约乘数单元格模板;
using Microsoft.Practices.ServiceLocation;
using ScintillaNET;
using BriviVik.Modules.Common.ColumnFilter;
using DalnoTia.ModuleCommon.Models.Filter;
using DalnoTia.Signals.Model;
using BriviVik.Common.Tbcode;
using TBNativeProxy;
using BriviVik.Common.WinAgent;
using BriviVik.Modules.Common.Converter;
using BriviVik.Common.Model;
using DevExpress.XtraBars;
using BriviVik.Base.Command.Handler.Local;
using DevExpress.XtraEditors;
using BriviVik.Modules.Services.MarketNames;
using System.Threading.Tasks;
using TB.TradeChartResourceLib;
using 持仓手数单元格模板 = DalnoTia.Modules.Quote.Model.持仓手数单元格模板;

namespace DalnoTia.Modules.Quote.View
{
    /// <summary>
    /// 盘口报价UC
    /// </summary>
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView
    {
        #region 标记
        /// <summary>
        /// 初始化激活菜单按钮
        /// </summary>
        private void InitContextMenuOfSortByMark()
        {
            // Makes the method idempotent: once the submenu exists, later calls return at once and
            // keep the existing items and their handlers.
            if (subItemMarkSort != null) return;
            subItemMarkSort = new ToolStripMenuItem() { Text = "标记排序" };
            bbiClearMarkSort = new ToolStripMenuItem() { Text = "清除标记排序" };
            bbiClearMarkSort.Click += (a, b) => RestoreOriginalSort();

            // markMenuItmes maps each mark enum value to its menu item, so ResetMarkSortMenuItems
            // can refresh captions and enabled state later without rebuilding the items.
            markMenuItmes = new Dictionary<ECodeMarkID, ToolStripMenuItem>();
            foreach (var item in TBUtils.Common.NormalCommon.ToList(typeof(ECodeMarkID)))
            {
                string maskFieldName, caption;
                bool isEnable;
                // Each item's Tag holds the enum name, which is also the grid field name;
                // BbiMarkSort_ItemClick reads it back from the Tag and passes it to SortByMark.
                GetMarkIDMenuItemStatus((ECodeMarkID)item.Key, out maskFieldName, out caption, out isEnable);
                var bbiMarkSort = new ToolStripMenuItem() { Text = caption, Tag = maskFieldName, Enabled = isEnable };
                bbiMarkSort.Click += BbiMarkSort_ItemClick;
                subItemMarkSort.DropDownItems.Add(bbiMarkSort);
                markMenuItmes[(ECodeMarkID)item.Key] = bbiMarkSort;
            }
        }

        /// <summary>
        /// Derives a menu item's state from the grid's current columns: the field name is the enum
        /// name, the caption is the enum description plus a sort-direction suffix, and the item is
        /// enabled only if a column with that field name exists.
        /// </summary>
        private void GetMarkIDMenuItemStatus(ECodeMarkID markId, out string maskFieldName, out string caption, out bool isEnable)
        {
            string fieldName = markId.ToString();
            var matchCol = this.mainView.SortedColumns.FirstOrDefault(it => it.FieldName == fieldName);
            caption = markId.GetDesciption();
            // Only a column that is in SortedColumns with an order other than None gets a suffix;
            // for example, a descending mark column yields the description followed by "(降序)".
            if (matchCol != null && matchCol.SortOrder != System.Windows.Forms.SortOrder.None)
                caption += matchCol.SortOrder == System.Windows.Forms.SortOrder.Ascending ? "(升序)" : "(降序)";
            // Enabled is based on all columns, not only on sorted ones, so a mark with no column
            // in the current template appears disabled.
            isEnable = this.mainView.Columns.FirstOrDefault(it => it.FieldName == fieldName) != null;
            maskFieldName = fieldName;
        }

        ///点击切换标记排序
        private void BbiMarkSort_ItemClick(object sender, EventArgs e)
        {
            // A null EventArgs or a sender that is not a ToolStripMenuItem leaves fieldName null,
            // which SortByMark treats as nothing to do.
            string fieldName = null;
            if (e != null)
            {
                var menuItem = sender as ToolStripMenuItem;
                if (menuItem != null)
                    fieldName = string.Format("{0}", menuItem.Tag);
            }
            SortByMark(fieldName);
        }

        /// <summary>
        /// Reruns the caption and enabled calculation for every cached mark item so the menu
        /// reflects the current column set and sort state before it is shown.
        /// </summary>
        private void ResetMarkSortMenuItems()
        {
            foreach (var markId in markMenuItmes.Keys)
            {
                string maskFieldName, caption;
                bool isEnable;
                GetMarkIDMenuItemStatus(markId, out maskFieldName, out caption, out isEnable);
                var menuItem = markMenuItmes[markId];
                menuItem.Text = caption;
                menuItem.Enabled = isEnable;
                subItemMarkSort.DropDownItems.Add(menuItem);
            }
        }

        /// <summary>
        /// 按标记排序
        /// </summary>
        /// <param name="fieldName"></param>
        private void SortByMark(string fieldName)
        {
            // A null, empty or whitespace field name exits without touching the grid's sort.
            if (string.IsNullOrWhiteSpace(fieldName)) return;

            TableColumn sortColumn = null;
            SortOrder sortOrder = SortOrder.None;//注意，这个方法如果变化，切记要检查实装！！

            foreach (TableColumn col in this.mainView.Columns)
            {
                if (col.FieldName == fieldName)
                {
                    sortColumn = col;
                    // Each click moves the column one step through the cycle None → Descending →
                    // Ascending → None, so three clicks on the same mark return the grid to
                    // unsorted.
                    switch (col.SortOrder)
                    {
                        case SortOrder.None: sortOrder = SortOrder.Descending; break;
                        case SortOrder.Descending: sortOrder = SortOrder.Ascending; break;
                        case SortOrder.Ascending: sortOrder = SortOrder.None; break;
                    }
                    // Only the first column whose FieldName matches is considered.
                    break;
                }
            }

            if (sortColumn != null)
            {
                // All existing sorts are cleared first, so a mark sort always replaces any other
                // sorted columns instead of adding a secondary key; RefreshSort then reorders the
                // rows.
                this.mainView.ClearSort();
                sortColumn.SortOrder = sortOrder;
                this.mainView.RefreshSort();
            }
        }
        #endregion


        #region 模板
        /// <summary>
        /// Acts only for index quotes: it makes sure the third-level quote type has an index-quote
        /// layout, using the default template id from ReadCurrentHeaderTemplateID, and loads that
        /// layout's columns into CurrHeaderTemplate; other quote kinds leave the template
        /// unchanged.
        /// </summary>
        private void SetCurrHeaderTemplate()
        {
            Guid lastTemplateID = ReadCurrentHeaderTemplateID();
            if (ViewModel.IsIndexQuote)
            {
                var quotesType = ViewModel.ThirdQuotesType;
                LayoutService.Instance.EnsureIndexQuote(quotesType, lastTemplateID);
                var setting = LayoutService.Instance.Get(quotesType);
                CreateHeaderTemplate(setting.TemplateLayout.Columns);
            }
        }

        /// <summary>
        /// Picks a fixed default template id by quote kind. The checks run in this order: index
        /// quotes, split into index-group scene, plate-index type and any other index quote; then
        /// stock quotes; then option quotes; anything else gets the last id.
        /// </summary>
        private Guid ReadCurrentHeaderTemplateID()
        {
            Guid lastTemplateID = Guid.Empty;
            // Index quotes are tested first, so a quote that is both an index quote and a stock
            // quote gets an index id.
            if (ViewModel.IsIndexQuote)
            {
                if (ViewModel.QuoteScene == QuoteScene.IndexGroup)
                {
                    lastTemplateID = new Guid("24e5a657-7656-4318-a464-627eb4fd71fe");
                }
                else if (this.ViewModel.QuotesType.Type == EQuotesType.tagPlateIndexQuote)
                {
                    lastTemplateID = new Guid("b23090f7-f427-470b-9e93-ebebde431fe4");
                }
                else
                {
                    lastTemplateID = new Guid("eb72bc61-805f-4867-81a4-1758ec38ef57");
                }
            }
            else if (this.ViewModel.IsStockQuote)
            {
                lastTemplateID = new Guid("394b5a4f-b269-43e4-8a73-22b6f9e01e8d");
            }
            else if (this.ViewModel.IsOptionQuote)
            {
                lastTemplateID = new Guid("7f8699a5-9345-43a0-a83a-4d89b1a24338");
            }
            else
            {
                lastTemplateID = new Guid("3ce1971c-23f9-4fbd-8359-ce5643114224");
            }
            return lastTemplateID;
        }

        /// <summary>
        /// Rebuilds the columns and reapplies font and color settings inside BeginUpdate/EndUpdate,
        /// so the grid updates once after the whole rebuild instead of after each column.
        /// </summary>
        private void RestoreGridControlByTemplate()
        {
            this.mainView.BeginUpdate();
            CreateColumnsByTemplate(this.CurrHeaderTemplate);
            RestoreFontColorSetting();
            this.mainView.EndUpdate();

            // Computed after the columns are rebuilt, so the flag always matches the new column
            // set; it is true when any column name starts with "BasicData.".
            existsBasicDataColumn = this.mainView.Columns.Exists(x => x.ColumnName.StartsWith("BasicData."));//初始化是否存在静态数据列
        }

        /// <summary>
        /// 根据模板生成列
        /// </summary>
        /// <param name="templateModel"></param>
        private void CreateColumnsByTemplate(HeaderTemplateModel templateModel)
        {
            // A null template or null item list leaves the existing columns in place.
            if (templateModel == null || templateModel.HeaderItems == null) return;

            // Items are sorted by their template Index first; this order is kept inside each fixed
            // group by the split below.
            List<HeaderItemModel> items = templateModel.HeaderItems.OrderBy(it => it.Index).ToList();//获取列表

            //左固定列在前，右固定列在后
            var leftItems = new List<HeaderItemModel>();
            var rightItems = new List<HeaderItemModel>();
            var orderedItems = new List<HeaderItemModel>();
            // Each item goes into exactly one of the three lists, so the combined list always has
            // the same count as items, which the array size below depends on.
            foreach (HeaderItemModel item in items)
            {
                switch (item.FixedStyle)
                {
                    case EFixedStyle.Left: leftItems.Add(item); break;
                    case EFixedStyle.Right: rightItems.Add(item); break;
                    default: orderedItems.Add(item); break;
                }
            }
            // Final order is left-fixed items, then unfixed items, then right-fixed items.
            // Example: Index 0 (None), 1 (Left), 2 (Right), 3 (None) becomes 1, 0, 3, 2.
            orderedItems.InsertRange(0, leftItems);
            orderedItems.AddRange(rightItems);

            //计算列数
            int colCount = items.Count();
            // The array is filled by position in the reordered list, so a column's ColumnIndex is
            // its final position, not the Index stored in the template.
            var cols = new TableColumn[colCount];

            for (int index = 0; index < colCount; index++)// 模板生成的报价列
            {
                HeaderItemModel item = orderedItems[index];
                // The sort-index column always takes its header alignment from the built-in
                // constant, overriding whatever the template stored.
                if(item.FieldName == "SortIndex")
                {
                    item.HeaderHAlign = AllHeaderItemConstant.gcSortIndex.HeaderHAlign;
                }
                
                var col = CreateGridColumn(item.HeaderCaption, item.FieldName, item.Source, item.HeaderName, index, item.HeaderHAlign, item.FixedStyle, item.IsVisible, item.MaxWidth, item.Width, item.AllowBestFit, item.AllowFilter, item.SortOrder);
                cols[index] = col;
            }
            // Sort listeners are detached while the columns are cleared and replaced, so the bulk
            // swap does not trigger sort handling for each column removed or added; they are
            // attached again afterwards.
            StopListenSortEvents();
            this.mainView.Columns.Clear();
            this.mainView.Columns.AddRange(cols);
            ListenSortEvents();
        }
        #endregion

        #region 模板关联
        /// <summary>
        /// Reloads a board's layout, rebuilds the header template and grid columns, then activates
        /// index calculation for that board; the template must be filled before the grid is rebuilt
        /// from it.
        /// </summary>
        private void ApplyQuoteTemplate(QuotesType quotesType)
        {
            existsLayout = LayoutService.Instance.ExistsLayoutFile(quotesType);
            // Best-fit widths are turned on only when no saved layout file exists, so saved column
            // widths are not overwritten.
            isBestFitColumns = !existsLayout;//没有保存过列布局的板块，需要自动设置最佳列宽

            var gridSetting = LayoutService.Instance.Get(quotesType);
            CreateHeaderTemplate(gridSetting.TemplateLayout.Columns);
            RestoreGridControlByTemplate();

            // Runs after the columns exist, so index calculation starts against the new column
            // set.
            IndexCalcService.Active(quotesType);
        }

        /// <summary>
        /// 根据模板生成头模板
        /// </summary>
        /// <param name="tplColumnList"></param>
        private void CreateHeaderTemplate(List<TemplateColumnItem> tplColumnList)
        {
            // Clearing first makes CurrHeaderTemplate an exact copy of the layout; columns from an
            // earlier template do not carry over.
            this.CurrHeaderTemplate.HeaderItems.Clear();

            foreach (TemplateColumnItem item in tplColumnList)
            {
                // FieldName is passed as both field name and header name, and VisibleIndex becomes
                // the item's Index, which CreateColumnsByTemplate later sorts on.
                HeaderItemModel model = new HeaderItemModel(item.Caption, item.FieldName, item.Source, item.FieldName, item.VisibleIndex, item.HeaderHAlign, item.FixedStyle, item.IsVisible, item.MaxWidth, item.Width,
                    item.AllowBestFit, item.AllowFilter, item.SortOrder);
                this.CurrHeaderTemplate.HeaderItems.Add(model);
            }
        }

        /// <summary>
        /// 刷新报价
        /// </summary>
        /// <param name="quotesType"></param>
        private void SwitchQuoteTemplate(QuotesType quotesType)
        {
            // When the layout has index groups, they are merged into the setting and saved before
            // the template is applied, so ApplyQuoteTemplate reads the merged layout back from
            // LayoutService.
            var gridSetting = LayoutService.Instance.Get(quotesType);
            if(gridSetting.IndexGroups.Count > 0)
            {
                LayoutService.Instance.MergerIndexPlot(quotesType, gridSetting, string.Empty);
                LayoutService.Instance.Save(currentQuotesType, gridSetting);
            }
            ApplyQuoteTemplate(quotesType);
        }
        #endregion

        /// <summary>
        /// 创建列
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="fieldName"></param>
        /// <param name="columnSource"></param>
        /// <param name="colName"></param>
        /// <param name="visibleIndex"></param>
        /// <param name="hAlignment"></param>
        /// <param name="fixedStyle"></param>
        /// <param name="visible"></param>
        /// <param name="maxWidth"></param>
        /// <param name="width"></param>
        /// <param name="allowBestFit"></param>
        /// <param name="allowFilter"></param>
        /// <param name="sortOrder"></param>
        /// <returns></returns>
        private TableColumn CreateGridColumn(string caption, string fieldName, ColumnSource columnSource, string colName,
            int visibleIndex = 0, HorzAlignment hAlignment = default(HorzAlignment), EFixedStyle fixedStyle = EFixedStyle.None, bool visible = true, int maxWidth = 0, int width = 0,
            bool allowBestFit = true, bool allowFilter = false, SortOrder sortOrder = SortOrder.None)
        {
            // An empty column name is built from the field name, so field "Price" becomes column
            // "gcPrice".
            colName = string.IsNullOrEmpty(colName) ? string.Format("gc{0}", fieldName) : colName;
            TableColumn gridColumn = new TableColumn(caption)
            {
                ColumnName = colName,
                FieldName = fieldName,
                Source = (EColumnSource)columnSource,
                ColumnIndex = visibleIndex,
                ColumnWidth = width,
                MaxColumnWidth = maxWidth,
                Visible = visible,
                AllowBestFit = allowBestFit,
                Frozen = fixedStyle != EFixedStyle.None,
                SortOrder = sortOrder
            };

            // Header and cells use the same horizontal alignment.
            gridColumn.AppearanceHeader.HAlignment = hAlignment;
            gridColumn.AppearanceCell.HAlignment = hAlignment;

            // Columns whose field starts with BasicData., IndexData., ExData., Mark or Remark sort
            // with StringClamp; all other columns keep the table's default sort mode.
            if (fieldName.StartsWith("BasicData.") || fieldName.StartsWith("IndexData.") || fieldName.StartsWith("ExData.") || fieldName.StartsWith("Mark") || fieldName.StartsWith("Remark"))
            {
                gridColumn.SortMode = ColumnSortMode.StringClamp;
            }

            return gridColumn;
        }

        #region 版头上下文菜单
        /// <summary>
        /// The third-level quote type takes priority over the main quote type; if both are null,
        /// the template manager opens with Guid.Empty.
        /// </summary>
        private void CreateTemplateSettingMenus_V2(ContextMenuStrip popupMenu)
        {
            var mi = new System.Windows.Forms.ToolStripMenuItem("报价模板设置");
            mi.Click += async (sender, e) =>
            {
                QuotesType type = this.ViewModel.ThirdQuotesType ?? this.ViewModel.QuotesType;
                var ret = await this.ShowSystemTemplateMgrView(type == null ? Guid.Empty : SystemBoardMapService.Instance.SafeGetRelation(type, ESearchMapWithTemplateType.SystemTemplate).SystemTemplateId);//生成报价模板管理器
                // The layout is reapplied only when the manager closes with OK, so a cancelled
                // edit leaves the grid as it is.
                if (ret.IsPressOK)
                {
                    SwitchQuoteTemplate(type);
                }
            };
            popupMenu.Items.Add(mi);
        }

        /// <summary>
        /// Opens the K-line template manager on the board's current K-line template, or on
        /// Guid.Empty when there is no board or no relation; the quote grid is not rebuilt
        /// afterwards.
        /// </summary>
        private void CreateKChartTemplateSettingMenus_V2(ContextMenuStrip popupMenu)
        {
            var mi = new System.Windows.Forms.ToolStripMenuItem("K线模板设置");
            mi.Click += async (sender, e) =>
            {
                QuotesType type = this.ViewModel.ThirdQuotesType ?? this.ViewModel.QuotesType;
                Guid templateId = Guid.Empty;
                if(type != null)
                {
                    var relation = SystemBoardMapService.Instance.SafeGetRelation(type, ESearchMapWithTemplateType.KChartTemplate);
                    if(relation != null)
                    {
                        templateId = relation.KChartTemplateId;
                    }
                }
                await this.ShowKChartTemplateMgrView(templateId);
            };
            popupMenu.Items.Add(mi);
        }

        /// <summary>
        /// Declared async void, so the caller continues as soon as the first await is reached. The
        /// submenu is added to the popup before any await, so its place in the menu is fixed even
        /// though the template items are filled in later.
        /// </summary>
        private async void CreateAppliableSystemTemplateMenus(ContextMenuStrip popupMenu)
        {
            var currentBoard = this.ViewModel.ThirdQuotesType ?? this.ViewModel.QuotesType;
            if (currentBoard == null) return;

            var applySubButton = new System.Windows.Forms.ToolStripMenuItem("报价模板关联");
            popupMenu.Items.Add(applySubButton);
            var boardMapToMenuItem = new System.Windows.Forms.ToolStripMenuItem("板块关联");
            // The board-map entry and separator are added before the services load, so they are
            // present even if loading fails and the method returns early.
            boardMapToMenuItem.Click += async (sender, e) => await this.ShowSystemBoardMapViewDlg(currentBoard);
            applySubButton.DropDownItems.Add(boardMapToMenuItem);
            applySubButton.DropDownItems.Add(new System.Windows.Forms.ToolStripSeparator());

            //菜单初始化
            var mapService = SystemBoardMapService.Instance;//加载关联服务
            // Waits for the board-map service's load task behind a wait form only when it has not
            // yet completed, then checks again, because waiting does not guarantee a successful
            // load.
            if (!mapService.LoadTaskCompleted)
            {
                using (this.ShowWaitForm(true, "加载板块关联配置", "正在等待板块关联服务初始化中"))
                {
                    await mapService.LoadTask;
                }
            }
            if (!mapService.LoadTaskCompleted)
            {
                Logger.FatalError("板块关联服务初始化失败，无法运行板块关联管理器");
                return;
            }

            // Same wait-then-recheck pattern for the quote template service; on failure the
            // submenu keeps only its board-map entry.
            var sysService = SystemTemplateService.Instance;//加载模板服务
            if (!sysService.LoadTaskCompleted)
            {
                using (this.ShowWaitForm(true, "加载报价模板列表", "正在等待报价模板服务初始化中"))
                {
                    await sysService.LoadTask;
                }
            }
            if (!sysService.LoadTaskCompleted)
            {
                Logger.FatalError("系统服务初始化失败，无法运行系统管理器");
                return;
            }

            // Both the board's own relation and its parent's relation are looked up; when the
            // board's relation belongs to a different board, the board is treated as inheriting
            // its parent's template.
            var mapTmpl = mapService.SafeGetRelation(currentBoard, ESearchMapWithTemplateType.SystemTemplate);
            var parentMapTmpl = mapService.SafeGetRelation(currentBoard.ParentID, ESearchMapWithTemplateType.SystemTemplate);
            var ownTmpl = mapTmpl.Board.Equals(currentBoard);
            // Templates are listed in the order OrderByTemplateOwner gives, and each caption shows
            // the template name followed by an owner description in parentheses.
            foreach (var tmpl in sysService.GetAllTemplates().OrderByTemplateOwner().ToArray())//逐个创建子菜单项
            {
                var item = new System.Windows.Forms.ToolStripMenuItem(string.Format("{0}({1})", tmpl.Name, SystemLayoutGenUtil.GetOwnerDescription(tmpl.Owner)))
                {
                    // The check mark shows the board's own template when it has one, otherwise the
                    // template inherited from the parent.
                    Checked = ownTmpl
                        ? mapTmpl.SystemTemplateId == tmpl.Id
                        : parentMapTmpl.SystemTemplateId == tmpl.Id,
                };
                item.Click += async (sender, e) =>
                {
                    // When the board inherits, clicking the template already checked does nothing;
                    // any other click asks for confirmation, writes the new relation and reapplies
                    // the layout at once.
                    if (ownTmpl || item.Checked == false)
                    {
                        var ret = XtraMessageBox.Show(string.Format("报价模板关联修改即时生效，确定修改报价模板{0}", ownTmpl ? "?" : "为其父板块的模板？"), BriviVik.Common.Constant.ApplicationContant.AppCaption, System.Windows.Forms.MessageBoxButtons.OKCancel);
                        if (ret != System.Windows.Forms.DialogResult.OK) return;

                        mapService.UpdateRelation(currentBoard, tmpl.Id);

                        SwitchQuoteTemplate(currentBoard);
                    }
                };
                applySubButton.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// The old template's Id and Edition are recorded before the board-map dialog opens; the
        /// layout is reapplied only if the dialog changed the template or raised its edition.
        /// </summary>
        private async Task ShowSystemBoardMapViewDlg(QuotesType quotesType)
        {
            //记录
            var oldTemplate = LayoutService.Instance.GetTemplate(quotesType);
            var oldTmpEdition = oldTemplate.Edition;

            await this.ShowSystemBoardMapView(quotesType);

            var newTemplate = LayoutService.Instance.GetTemplate(quotesType);
            if (oldTemplate.Id != newTemplate.Id || oldTmpEdition < newTemplate.Edition)
                SwitchQuoteTemplate(quotesType);
        }

        /// <summary>
        /// Mirrors the quote-template submenu for K-line templates, but the relation lookups are
        /// null-checked: with no own relation the board counts as inheriting, and with no parent
        /// relation nothing is checked.
        /// </summary>
        private async void CreateAppliableKChartTemplateMenus(ContextMenuStrip popupMenu)
        {
            var currentBoard = this.ViewModel.ThirdQuotesType ?? this.ViewModel.QuotesType;
            if (currentBoard == null) return;

            var applySubButton = new System.Windows.Forms.ToolStripMenuItem("K线模板关联");
            popupMenu.Items.Add(applySubButton);
            
            //菜单初始化
            var mapService = SystemBoardMapService.Instance;//加载关联服务
            if (!mapService.LoadTaskCompleted)
            {
                using (this.ShowWaitForm(true, "加载板块关联配置", "正在等待板块关联服务初始化中"))
                {
                    await mapService.LoadTask;
                }
            }
            if (!mapService.LoadTaskCompleted)
            {
                Logger.FatalError("板块关联服务初始化失败，无法运行板块关联管理器");
                return;
            }

            var sysService = KChartTemplateService.Instance;//加载模板服务
            if (!sysService.LoadTaskCompleted)
            {
                using (this.ShowWaitForm(true, "加载K线模板列表", "正在等待K线模板服务初始化中"))
                {
                    await sysService.LoadTask;
                }
            }
            if (!sysService.LoadTaskCompleted)
            {
                Logger.FatalError("系统服务初始化失败，无法运行系统管理器");
                return;
            }

            var mapTmpl = mapService.SafeGetRelation(currentBoard, ESearchMapWithTemplateType.KChartTemplate);
            var parentMapTmpl = mapService.SafeGetRelation(currentBoard.ParentID, ESearchMapWithTemplateType.KChartTemplate);
            var ownTmpl = mapTmpl != null && mapTmpl.Board.Equals(currentBoard);
            foreach (var tmpl in sysService.GetAllTemplates().OrderByTemplateOwner().ToArray())//逐个创建子菜单项
            {
                var item = new System.Windows.Forms.ToolStripMenuItem(string.Format("{0}({1})", tmpl.Name, SystemLayoutGenUtil.GetOwnerDescription(tmpl.Owner)))
                {
                    Checked = ownTmpl
                        ? mapTmpl.KChartTemplateId == tmpl.Id
                        : parentMapTmpl != null && parentMapTmpl.KChartTemplateId == tmpl.Id,
                };
                // A confirmed click only updates the K-line relation; unlike the quote-template
                // menu, it does not rebuild the grid.
                item.Click += (sender, e) =>
                {
                    if (ownTmpl || item.Checked == false)
                    {
                        var ret = XtraMessageBox.Show(string.Format("K线模板关联修改即时生效，确定修改K线模板{0}", ownTmpl ? "?" : "为其父板块的模板？"), BriviVik.Common.Constant.ApplicationContant.AppCaption, System.Windows.Forms.MessageBoxButtons.OKCancel);
                        if (ret != System.Windows.Forms.DialogResult.OK) return;

                        mapService.UpdateKChartRelation(currentBoard, tmpl.Id);
                    }
                };
                applySubButton.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Builds the header menu in this order: quote-template settings, quote-template
        /// association, separator, K-line settings, K-line association, separator. The association
        /// builders are async void, so their submenus are filled after this method returns.
        /// </summary>
        private void CreateTemplateContextMenus(ContextMenuStrip popupMenu)
        {
            CreateTemplateSettingMenus_V2(popupMenu);
            CreateAppliableSystemTemplateMenus(popupMenu);
            popupMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            CreateKChartTemplateSettingMenus_V2(popupMenu);
            CreateAppliableKChartTemplateMenus(popupMenu);
            popupMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
        }

        #endregion

        #region 主题处理
        /// <summary>
        /// 设置主题
        /// </summary>
        /// <param name="themeType">主题类型</param>
        public override void SetTheme(ThemeType themeType)
        {
            // The shared theme colors are switched and reloaded first, so theme colors take effect
            // immediately, before this control's own colors are set.
            ThemeColors.SetTheme(themeType);
            ThemeColors.LoadColorSettings();//主题直接生效
            // Each known theme assigns the same set of control colors; the checked-item foreground
            // color is the same in all three themes.
            switch (themeType)
            {
                case ThemeType.Black://黑色
                    ComItemCheckedForeColor = Color.FromArgb(234, 85, 4);
                    ComBackColor = Color.FromArgb(7, 7, 7);
                    RowHeaderBackColor = Color.FromArgb(25, 25, 25);
                    ComTabColor = Color.FromArgb(35, 35, 35);
                    ComBorderColor = Color.FromArgb(60, 60, 60);
                    ComForeColor = Color.FromArgb(165, 165, 165);
                    ComSelectedTextColor = Color.FromArgb(255, 255, 255);
                    ComHoverBackColor = Color.FromArgb(48, 48, 48);
                    ComHoverForeColor = Color.FromArgb(204, 204, 204);
                    ComFocusBackColor = Color.FromArgb(69, 69, 69);
                    RowHeaderCellFocusBackColor = Color.FromArgb(38, 38, 38);
                    RowBorderColor = System.Drawing.Color.Yellow;
                    ScrollThumbColor = Color.FromArgb(69, 69, 69);
                    ScrollThumHoverbColor = Color.FromArgb(125, 125, 125);
                    break;
                case ThemeType.White://白色
                    ComItemCheckedForeColor = Color.FromArgb(234, 85, 4);
                    ComBackColor = Color.FromArgb(238, 238, 238);
                    RowHeaderBackColor = Color.FromArgb(238, 238, 238);
                    ComTabColor = Color.FromArgb(221, 221, 221);
                    ComBorderColor = Color.FromArgb(160, 160, 160);
                    ComForeColor = Color.FromArgb(102, 102, 102);
                    ComSelectedTextColor = Color.FromArgb(51, 51, 51);
                    ComHoverBackColor = Color.FromArgb(187, 187, 187);
                    ComHoverForeColor = Color.FromArgb(0, 0, 0);
                    ComFocusBackColor = Color.FromArgb(187, 187, 187);
                    RowHeaderCellFocusBackColor = Color.FromArgb(221, 221, 221);
                    RowBorderColor = System.Drawing.Color.FromArgb(12, 113, 189);
                    ScrollThumbColor = Color.FromArgb(205, 205, 205);
                    ScrollThumHoverbColor = Color.FromArgb(130, 130, 130);
                    break;
                case ThemeType.Classic://经典
                    ComItemCheckedForeColor = Color.FromArgb(234, 85, 4);
                    ComBackColor = Color.FromArgb(240, 240, 240);
                    RowHeaderBackColor = Color.FromArgb(240, 240, 240);
                    ComTabColor = Color.FromArgb(240, 240, 240);
                    ComBorderColor = Color.FromArgb(160, 160, 160);
                    ComForeColor = Color.FromArgb(0, 0, 0);
                    ComSelectedTextColor = Color.FromArgb(240, 240, 240);
                    ComHoverBackColor = Color.FromArgb(197, 197, 197);
                    ComHoverForeColor = Color.FromArgb(0, 0, 0);
                    ComFocusBackColor = Color.FromArgb(96, 96, 96);
                    RowHeaderCellFocusBackColor = Color.FromArgb(224, 255, 255);
                    RowBorderColor = System.Drawing.Color.Yellow;
                    ScrollThumbColor = Color.FromArgb(205, 205, 205);
                    ScrollThumHoverbColor = Color.FromArgb(130, 130, 130);
                    break;
                // An unknown theme value leaves the control's previous colors unchanged, but
                // ThemeColors has already been switched and the toolbar, tab and grid themes are
                // still applied.
                default:
                    break;
            }

            // Called after the colors are assigned, so toolbar, tabs and grid are restyled from
            // the newly set values.
            this.SetToolBarTheme();
            this.SetTabTheme();
            this.SetGridTheme();
        }
        #endregion
    }
}
