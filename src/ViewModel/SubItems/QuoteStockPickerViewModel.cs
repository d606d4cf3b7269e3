/*
 * Drives a formula stock-screening dialog. The user builds ordered groups of formulas, each with
 * an optional condition, and joins them with a logical expression. They then choose to output
 * results as a mark or into a custom quote block, and the screen runs in the background. Nearly
 * all state lives in one lazily created QuoteMarkSymbolInfo: the bound properties read and write
 * it directly, and ScreenTacticsGroups mirrors its tactics groups for the view. Init or import
 * copies a prior setting in, and SetDatas renumbers groups by position. Execution checks the
 * input, snapshots the data range into GoodsSetting, may stop a previous job, then hands
 * everything to IMarkSymbolService.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.Quote;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.KChart.Views;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.TradeUnit.Views.ScreenGoodsSubItems;
using TBPlus.Modules.Entities.Insert;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces.Insert;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Modules.Rpt.Views;
using TBPlus.Services.Model.GoodsProperty;
using TBUtils.Common;
using Microsoft.Practices.ServiceLocation;
using TBPlus.Modules.Entities.Rpt;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    [Export(typeof(QuoteStockPickerViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuoteStockPickerViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs screening jobs and tracks unfinished ones; CheckLastProcess relies on its Exists
        /// and Remove.
        /// </summary>
        private readonly IMarkSymbolService markSymbolService;
        private readonly IGoodsSettingService m_service;
        /// <summary>
        /// Hooks that the view assigns to redraw itself. Every call site uses ?.Invoke, so a hook
        /// left unset is simply skipped.
        /// </summary>
        public System.Action RefreshTacticAction { get; set; }
        public System.Action RefreshDataRangeAction { get; set; }
        public System.Action<int> SetCurrentTacticAction { get; set; }

        public System.Action<string> SetLogicalExpression { get; set; }
        public System.Action CloseDialog { get; set; }

        /// <summary>
        /// The setting handed to Init, kept so a later run can find and stop the job that was
        /// started from it.
        /// </summary>
        private QuoteMarkSymbolInfo lastQuoteMarkSymbolInfo;
        private QuoteMarkSymbolInfo quoteMarkSymbolInfo;
        public QuoteMarkSymbolInfo QuoteMarkSymbolInfo
        {
            get
            {
                // Created on first access, so every bound property works before Init.
                // ImportQuoteMarkSymbolInfo copies into this same instance rather than replacing
                // it, so existing bindings stay valid.
                return quoteMarkSymbolInfo ?? (quoteMarkSymbolInfo = new QuoteMarkSymbolInfo());
            }
        }

        public DataRangeSettingViewModel DataRangeSettingViewModel { get; set; }

        private TypeItemEntity typeItem;
        /// <summary>
        /// Together with typeItem, used only to build FullTitle.
        /// </summary>
        private QuotesType initQuotesType;

        private DelegateCommand createTacticsGroupCommand;
        private DelegateCommand<ScreenTacticsGroup> delTacticGroupCmd;
        private DelegateCommand<ScreenTacticsGroup> delTacticCmd;
        private DelegateCommand addFormulaCommand;
        private DelegateCommand tacticsSettingCmd;
        private DelegateCommand setConditionCmd;
        private DelegateCommand selectQuotesTypeCmd;
        private DelegateCommand execMarkSysbolCmd;
        private DelegateCommand moveUpCmd;
        private DelegateCommand moveDownCmd;
        private DelegateCommand importTacticGroupCmd;
        private DelegateCommand exportTacticGroupCmd;

        private string FullTitle
        {
            get
            {
                // Example: title "A" with item text "B" gives "A.B", and with empty item text
                // gives "A". With no quote type the result starts empty, so item text "B" gives
                // ".B".
                var result = initQuotesType?.FullTitle;
                if (typeItem != null && !string.IsNullOrEmpty(typeItem.Text))
                {
                    result = result + "." + typeItem.Text;
                }
                return result;
            }
        }

        public BindingList<ScreenTacticsGroup> ScreenTacticsGroups { get; set; } = new BindingList<ScreenTacticsGroup>();


        public QuotesType TargetQuotesType
        {
            get
            {
                return QuoteMarkSymbolInfo.SelectedCustQuoteType;
            }
            set
            {
                QuoteMarkSymbolInfo.SelectedCustQuoteType = value;
                RaisePropertiesChanged(nameof(TargetQuotesType));
            }
        }

        public string Expression
        {
            get
            {
                return QuoteMarkSymbolInfo.LogicalOperator;
            }
            set
            {
                // Skipping equal values avoids redundant notifications and stops
                // SetLogicalExpression from pushing the same text back to the view.
                if (QuoteMarkSymbolInfo.LogicalOperator == value)
                {
                    return;
                }
                QuoteMarkSymbolInfo.LogicalOperator = value;
                RaisePropertiesChanged(nameof(Expression));
                SetLogicalExpression?.Invoke(value);
            }
        }

        public string RemarkDesc
        {
            get
            {
                return QuoteMarkSymbolInfo.RemarkDesc;
            }
            set
            {
                QuoteMarkSymbolInfo.RemarkDesc = value;
                RaisePropertiesChanged(nameof(RemarkDesc));
            }
        }

        public ECodeMarkID SelectedMarkID
        {
            get
            {
                return QuoteMarkSymbolInfo.RemarkID;
            }
            set
            {
                QuoteMarkSymbolInfo.RemarkID = value;
                RaisePropertiesChanged(nameof(SelectedMarkID));
            }
        }

        public bool NewUnitOne
        {
            get
            {
                // True maps to NotEffective and false to Effective; bindings must keep this
                // mapping.
                return QuoteMarkSymbolInfo.NewUnitFlag == EBatchNewUnitFlag.NotEffective;
            }
            set
            {
                QuoteMarkSymbolInfo.NewUnitFlag = value ? EBatchNewUnitFlag.NotEffective : EBatchNewUnitFlag.Effective;
            }
        }

        public bool ScreenResultOutMark
        {
            get
            {
                return QuoteMarkSymbolInfo.ScreenResultOutMode == ScreenResultOutMode.Mark;
            }
            set
            {
                // True selects Mark and false selects Enter; ScreenResultOutCustomQuote is the
                // read-only complement.
                QuoteMarkSymbolInfo.ScreenResultOutMode = value ? ScreenResultOutMode.Mark : ScreenResultOutMode.Enter;
            }
        }

        public bool ScreenResultOutCustomQuote
        {
            get
            {
                return ScreenResultOutMark == false;
            }
        }

        public bool DataAddMode
        {
            get
            {
                return QuoteMarkSymbolInfo.CustQuoteDataAddMode == ScreenResultCustQuoteDataAddMode.Append;
            }
            set
            {
                // True appends into the target custom block; false covers its existing data.
                QuoteMarkSymbolInfo.CustQuoteDataAddMode = value ? ScreenResultCustQuoteDataAddMode.Append : ScreenResultCustQuoteDataAddMode.Cover;
            }
        }

        public IList<KeyValuePair<Enum, string>> CodeMarkIDList
        {
            get
            {
                return NormalCommon.ToList(typeof(ECodeMarkID));
            }
        }

        public ScreenTacticsGroup SelectedScreenTacticsGroup
        {
            get
            {
                // Backed by DevExpress ViewModelBase property storage, which raises change
                // notification when the value changes.
                return GetProperty<ScreenTacticsGroup>(() => SelectedScreenTacticsGroup);
            }
            set
            {
                SetProperty<ScreenTacticsGroup>(() => SelectedScreenTacticsGroup, value);
            }
        }

        public DelegateCommand CreateTacticsGroupCommand
        {
            // Each command is built on first access and then cached in its field.
            get { return createTacticsGroupCommand ?? (createTacticsGroupCommand = new DelegateCommand(CreateTacticsGroupCmdExecuted)); }
        }

        public DelegateCommand<ScreenTacticsGroup> DelTacticGroupCmd
        {
            get
            {
                return delTacticGroupCmd ?? (delTacticGroupCmd = new DelegateCommand<ScreenTacticsGroup>(new System.Action<ScreenTacticsGroup>(DelTacticGroupCmdExecute)));
            }
        }

        public DelegateCommand<ScreenTacticsGroup> DelTacticCmd
        {
            get
            {
                return delTacticCmd ?? (delTacticCmd = new DelegateCommand<ScreenTacticsGroup>(DelTacticCmdExecute));
            }
        }

        public DelegateCommand AddFormulaCommand
        {
            get
            {
                return addFormulaCommand ?? (addFormulaCommand = new DelegateCommand(AddFormula_Executed));
            }
        }

        public DelegateCommand TacticsSettingCmd
        {
            get
            {
                return tacticsSettingCmd ?? (tacticsSettingCmd = new DelegateCommand(TacticsSettingCmdExecute));
            }
        }

        public DelegateCommand SetConditionCmd
        {
            get
            {
                return setConditionCmd ?? (setConditionCmd = new DelegateCommand(SetConditionCmdExecute));
            }
        }

        public DelegateCommand SelectQuotesTypeCmd
        {
            get
            {
                return selectQuotesTypeCmd ?? (selectQuotesTypeCmd = new DelegateCommand(SelectQuotesTypeCmdExecute));
            }
        }

        public DelegateCommand ExecMarkSysbolCmd
        {
            get
            {
                return execMarkSysbolCmd ?? (execMarkSysbolCmd = new DelegateCommand(ExecMarkSysbolCmdExecute));
            }
        }

        public DelegateCommand MoveUpCmd
        {
            get
            {
                return moveUpCmd ?? (moveUpCmd = new DelegateCommand(MoveUpCmdExecute));
            }
        }

        public DelegateCommand MoveDownCmd
        {
            get
            {
                return moveDownCmd ?? (moveDownCmd = new DelegateCommand(MoveDownCmdExecute));
            }
        }

        public DelegateCommand ImportTacticGroupCmd
        {
            get
            {
                return importTacticGroupCmd ?? (importTacticGroupCmd = new DelegateCommand(ImportTacticGroupCmdExecute));
            }
        }

        public DelegateCommand ExportTacticGroupCmd
        {
            get
            {
                return exportTacticGroupCmd ?? (exportTacticGroupCmd = new DelegateCommand(ExportTacticGroupCmdExecute));
            }
        }

        [ImportingConstructor]
        public QuoteStockPickerViewModel(IMarkSymbolService markService, IGoodsSettingService service, DataRangeSettingViewModel dataRangeSettingViewModel)
        {
            this.markSymbolService = markService;
            this.m_service = service;
            DataRangeSettingViewModel = dataRangeSettingViewModel;
        }

        public void Reset(bool bRangeClose = false)
        {
            // Loads the default goods setting for an empty GoodsKey and pushes its data-range and
            // K-line settings into the range editor; bRangeClose is passed straight to the
            // service.
            GoodsSettingModel gsm = m_service.GetGoodsSettingModelFromDefault(new GoodsKey(), bRangeClose);
            DataRangeSettingViewModel.Init(gsm.DataRangeSetting, gsm.KChartGoodsDataSetting);
        }

        /// <summary>
        /// Order matters: the import runs first, then ListCodeID and Name are overwritten, so an
        /// imported setting never keeps an old code list or title. CheckLastProcess may prompt
        /// here; its return value is not used, so answering No only leaves the earlier job running.
        /// </summary>
        public void Init(QuoteMarkSymbolInfo markSymbolInfo, List<tbnative.NativeCodeID> codeIDs, QuotesType quotesType, TypeItemEntity typeItem)
        {
            initQuotesType = quotesType;
            this.typeItem = typeItem;
            if (markSymbolInfo != null)
            {
                lastQuoteMarkSymbolInfo = markSymbolInfo;
                ImportQuoteMarkSymbolInfo(markSymbolInfo);
                CheckLastProcess();
            }
            QuoteMarkSymbolInfo.ListCodeID = codeIDs;
            QuoteMarkSymbolInfo.Name = FullTitle;
        }

        private void Alert(string msg)
        {
            ClientMessage.ShowMessage("提示", tbnative.ENotifyMsgType.NMT_DefaultShow | tbnative.ENotifyMsgType.NMT_DefaultBtnStyle | tbnative.ENotifyMsgType.NMT_NeedNotShowBtn, tbnative.ENotifyMsgLevel.NML_Info, msg);
        }

        private void SetDatas(bool isResetExpr = true)
        {
            //重置公式顺序号，更新表达式
            for (int i = 0; i < ScreenTacticsGroups.Count; i++)
            {
                // Seq is the 1-based list position, so numbering stays without gaps after a delete
                // or move. Example: deleting group 2 of 3 leaves Seq 1 and 2.
                ScreenTacticsGroups[i].Seq = i + 1;
            }
            if (isResetExpr)
            {
                var seqs = from it in ScreenTacticsGroups select it.Seq.ToString();
                // Example: three groups give "1 & 2 & 3". Assigning through the Expression setter
                // raises notification and calls SetLogicalExpression when the text changes.
                Expression = string.Join(" & ", seqs);
            }
        }

        /// <summary>
        /// 删除整组公式
        /// </summary>
        /// <param name="screenTacticsGroup"></param>
        private void DelTacticGroupCmdExecute(ScreenTacticsGroup screenTacticsGroup)
        {
            if (screenTacticsGroup == null)
            {
                return;
            }
            // The model is updated before the bound list, so the Count check below already
            // reflects the deletion. SetDatas(true) then replaces any hand-edited expression.
            this.QuoteMarkSymbolInfo.Tactics.RemoveTacticsGroup(screenTacticsGroup);
            ScreenTacticsGroups.Remove(screenTacticsGroup);
            SetDatas(true);
            if (QuoteMarkSymbolInfo.Tactics.Count < 1)
            {
                SelectedScreenTacticsGroup = null;//先执行QuoteMarkSymbolInfo.Tactics 操作，保证Tactics的Count值正确
            }
        }

        /// <summary>
        /// 删除公式
        /// </summary>
        private void DelTacticCmdExecute(ScreenTacticsGroup screenTacticsGroup)
        {
            if (screenTacticsGroup == null)
            {
                return;
            }
            // Empties the group's formulas but keeps the group and its place in the list.
            screenTacticsGroup.Clear();
            RefreshTacticAction?.Invoke();
        }

        /// <summary>
        /// 添加公式
        /// </summary>
        private void AddFormula_Executed()
        {
            // Makes sure there is a target group: reuse the first group, or create one and select
            // it.
            if (SelectedScreenTacticsGroup == null)
            {
                if (ScreenTacticsGroups.Count > 0)
                {
                    SelectedScreenTacticsGroup = ScreenTacticsGroups[0];
                }
                else
                {
                    CreateTacticsGroupCmdExecuted();
                    SelectedScreenTacticsGroup = ScreenTacticsGroups.LastOrDefault();
                }
            }

            // The chosen formulas are delivered to InsertTacticService_Inserted, which adds them
            // to SelectedScreenTacticsGroup.
            ClientHelper.ShowInsertGoodsTactic(ESearchType.Tactics, InsertTacticService_Inserted, true, true, false);
        }
        private void InsertTacticService_Inserted(object sender, InsertedEventArgs e)
        {
            if (e.InsertTacticItems != null && e.InsertTacticItems.Count > 0)
            {
                Dictionary<string, ScreenTacticsModel> keyValues;
                // keyValues receives the group's existing formulas keyed by code. Those keys are
                // passed together with the picked items to build the settings that get added.
                var tacticSettings = ClientHelper.GetInsertDependedSettings(e.InsertTacticItems, SelectedScreenTacticsGroup.ReadStrategyKeyCollection(out keyValues));
                foreach (var item in tacticSettings)
                {
                    // An incoming formula whose code already exists replaces the old one, so each
                    // code appears once per group.
                    if (keyValues.ContainsKey(item.Master.Code))
                    {
                        SelectedScreenTacticsGroup.Remove(keyValues[item.Master.Code]);
                    }
                    SelectedScreenTacticsGroup.Add(item);
                    SetCurrentTacticAction?.Invoke(ScreenTacticsGroups.FindIndex(it => it == SelectedScreenTacticsGroup));
                }
                RefreshTacticAction?.Invoke();
            }
        }



        /// <summary>
        /// 新增一组公式
        /// </summary>
        private void CreateTacticsGroupCmdExecuted()
        {
            // The new group gets a number one past the model's highest Seq. SetDatas then
            // renumbers by position and rebuilds the expression.
            ScreenTacticsGroup tacticsGroup = QuoteMarkSymbolInfo.Tactics.NewTacticsGroup(QuoteMarkSymbolInfo.Tactics.MaxSeq + 1);
            ScreenTacticsGroups.Add(tacticsGroup);
            SetDatas(true);
        }

        /// <summary>
        /// 上移一组公式
        /// </summary>
        private void MoveUpCmdExecute()
        {
            if (SelectedScreenTacticsGroup == null)
            {
                return;
            }
            ScreenTacticsGroup selectedTG = SelectedScreenTacticsGroup;
            int idx = ScreenTacticsGroups.IndexOf(SelectedScreenTacticsGroup);
            // Index 0 cannot move up, and -1 means the group is not in the list.
            if (idx < 1)
            {
                return;
            }
            ScreenTacticsGroups.RemoveAt(idx);
            ScreenTacticsGroups.Insert(idx - 1, selectedTG);
            // Renumbers by the new order but keeps the expression text as typed, so its numbers
            // now refer to groups by their new positions.
            SetDatas(false);
            // Keeps the view's focus on the group that moved.
            SetCurrentTacticAction?.Invoke(idx - 1);
        }

        /// <summary>
        /// 下移公式
        /// </summary>
        private void MoveDownCmdExecute()
        {
            if (SelectedScreenTacticsGroup == null)
            {
                return;
            }
            ScreenTacticsGroup selectedTG = SelectedScreenTacticsGroup;
            int idx = ScreenTacticsGroups.IndexOf(SelectedScreenTacticsGroup);
            // The last group, or one missing from the list, cannot move down.
            if (idx < 0 || idx >= ScreenTacticsGroups.Count - 1)
            {
                return;
            }
            ScreenTacticsGroups.RemoveAt(idx);
            ScreenTacticsGroups.Insert(idx + 1, selectedTG);

            SetDatas(false);
            SetCurrentTacticAction?.Invoke(idx + 1);
        }

        /// <summary>
        /// 导出公式选股
        /// </summary>
        private void ExportTacticGroupCmdExecute()
        {
            // The suggested file name starts with FullTitle; an empty result means the dialog was
            // cancelled.
            string fileName = ClientHelper.GetFileDialogFileName($"{FullTitle}_公式选股设置.xml", "xml", "公式选股设置文件(*.xml)|*.xml", ExportType.XML);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // Refreshes GoodsSetting from the range editor first, so the file carries the current
            // data range.
            GetGoodsSetting();
            QuoteMarkSymbolInfo markSymbolInfo = new QuoteMarkSymbolInfo();
            // Serializes a copy rather than the live instance, written as UTF-16 XML.
            markSymbolInfo.CopyFrom(QuoteMarkSymbolInfo, true);
            Serializer.XmlSerializerToFile(markSymbolInfo, fileName, System.Text.Encoding.Unicode);
        }

        /// <summary>
        /// 导入公式选股
        /// </summary>
        private void ImportTacticGroupCmdExecute()
        {
            string fileName = ClientHelper.GetFileDialogFileName(null, "xml", "公式选股设置文件(*.xml)|*.xml", ExportType.None);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            var quoteMarkSymbolInfo = Serializer.XmlDeserializerFromFile<QuoteMarkSymbolInfo>(fileName);
            // The whole setting replaces the current groups. A file with no GoodsSetting is
            // ignored without a message.
            ImportQuoteMarkSymbolInfo(quoteMarkSymbolInfo);
        }

        /// <summary>
        /// 公式参数设置界面
        /// </summary>
        private void TacticsSettingCmdExecute()
        {
            if (SelectedScreenTacticsGroup == null)
            {
                return;
            }
            List<CTacticSetting> settings = SelectedScreenTacticsGroup.ReadTactcsList();
            TacticSettingUC uc = new TacticSettingUC(true, false, false);
            TacticSettingViewModel viewModel = uc.ViewModel as TacticSettingViewModel;
            // The editor works on the group's settings list; the group itself changes only after
            // OK.
            viewModel.Reset(settings
                , new CTacticTradeSetting()//某些公式参数里面 可能有下单方式参数，需要预置下单方式
                , 0
                , 0
                , false
                , false
                , false);
            FormOptions formOption = new FormOptions("公式应用设置")
            {
                Owner = null,
                FormSize = uc.Size,
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                ShowInTaskbar = false,
                NoResize = false,
                PressEscKeyToClose = true
            };
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(uc, formOption) != DialogResult.OK)
            {
                return;
            }
            // On cancel the method has already returned and the group is untouched; on OK the
            // edited settings replace the group's formulas.
            settings = viewModel.TacticParamItemsViewModel.GetAllTacticSettings();
            SelectedScreenTacticsGroup.Clear();
            foreach (var item in settings)
            {
                // If the editor returns the same code twice, the first one is kept.
                if (!SelectedScreenTacticsGroup.Exists(item.Master.Code))//复制公式组的后续公式 需要确保数据不重复
                {
                    SelectedScreenTacticsGroup.Add(item);
                }
            }
        }

        /// <summary>
        /// 设置条件
        /// </summary>
        private void SetConditionCmdExecute()
        {
            if (SelectedScreenTacticsGroup == null)
            {
                return;
            }
            ScreenGoodsAddConditionUC uc = new ScreenGoodsAddConditionUC();
            ScreenGoodsAddConditionViewModel viewModel = uc.ControlModel as ScreenGoodsAddConditionViewModel;
            viewModel.Init(SelectedScreenTacticsGroup);
            // The editor loads only the group's first condition. On OK the list is replaced by the
            // single edited condition.
            viewModel.LoadSetting(SelectedScreenTacticsGroup.Conditions.FirstOrDefault());
            FormOptions formOption = new FormOptions("设置条件")
            {
                FormSize = uc.Size,
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                ShowInTaskbar = false,
                NoResize = true,
                PressEscKeyToClose = true
            };
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(uc, formOption) == DialogResult.OK)
            {
                SelectedScreenTacticsGroup.Conditions.ConditionList.Clear();
                SelectedScreenTacticsGroup.Conditions.ConditionList.Add(viewModel.ScreenTacticsCondition);
            }
            // The view refreshes even when the dialog was cancelled.
            RefreshTacticAction?.Invoke();
        }

        /// <summary>
        /// 选出标的类型
        /// </summary>
        private void SelectQuotesTypeCmdExecute()
        {
            QuotesBlocksUC blocksUC = new QuotesBlocksUC(true, false, false, null, null, true, true, true);
            FormOptions option = new FormOptions(blocksUC.Text)
            {
                ShowDialog = true,
                ShowMinimizeBox = false,
                FormSize = blocksUC.Size
            };
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(blocksUC, option) == DialogResult.OK)
            {
                // Only OK changes the target, and it goes through the setter so the view is
                // notified.
                TargetQuotesType = blocksUC.SelectedQuotesType;
            }
        }

        /// <summary>
        /// 执行选股
        /// </summary>
        private void ExecMarkSysbolCmdExecute()
        {
            // Checks run in order; the first one that fails shows an alert and stops the run.
            if (QuoteMarkSymbolInfo.ListCodeID == null || QuoteMarkSymbolInfo.ListCodeID.Count < 1)
            {
                Alert($"{FullTitle} 没有数据源");
                return;
            }
            // At least one group must hold formulas, and no group may be empty; the first empty
            // group is focused.
            if (!ScreenTacticsGroups.Any(it => it.Tactics.Count > 0))
            {
                Alert("请添加公式");
                return;
            }
            ScreenTacticsGroup tacticGroup = ScreenTacticsGroups.FirstOrDefault(it => it.Tactics.Count == 0);
            if (tacticGroup != null)
            {
                Alert("请添加公式");
                SetCurrentTacticAction?.Invoke(ScreenTacticsGroups.FindIndex(it => it == tacticGroup));
                return;
            }
            // Mark output needs mark text; block output needs a target block.
            if (ScreenResultOutMark && string.IsNullOrEmpty(RemarkDesc))
            {
                Alert("请输入标记内容");
                return;
            }
            if (!ScreenResultOutMark && TargetQuotesType == null)
            {
                Alert("请选择输出的自定义行情板块");
                return;
            }

            // Snapshots the data range into GoodsSetting before the job reads it.
            GetGoodsSetting();

            if (!CheckLastProcess())//检查上次选择的条件
            {
                return;
            }

            // Exec runs on a thread-pool task that is not awaited, so the dialog closes at once
            // while screening continues.
            Task.Run(() => { markSymbolService.Exec(QuoteMarkSymbolInfo); });
            CloseDialog?.Invoke();
        }


        private bool CheckLastProcess()
        {
            // If the service still holds the job started from the previous setting, the user
            // decides: No aborts this run, Yes removes that job and continues.
            if (markSymbolService.Exists(lastQuoteMarkSymbolInfo))
            {
                if (MessageBox.Show("是否停止之前未处理完的公式选股？", Resources.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return false;
                }
                markSymbolService.Remove(lastQuoteMarkSymbolInfo);
            }
            return true;
        }

        /// <summary>
        /// 获取K线设置
        /// </summary>
        private void GetGoodsSetting()
        {
            // Applies the sample setting into the data range before it is read below.
            DataRangeSettingViewModel.DataRangeSetting.SampleSettingToDataRange(true);
            // Starts from the defaults, then overlays the range editor's data-range and K-line
            // settings.
            QuoteMarkSymbolInfo.GoodsSetting = m_service.GetGoodsSettingModelFromDefault(new GoodsKey(), false);
            QuoteMarkSymbolInfo.GoodsSetting.DataRangeSetting = DataRangeSettingViewModel.DataRangeSetting;
            QuoteMarkSymbolInfo.GoodsSetting.KChartGoodsDataSetting = DataRangeSettingViewModel.KChartGoodsDataSetting;
        }

        /// <summary>
        /// 导入公式选股设置
        /// </summary>
        /// <param name="src"></param>
        private void ImportQuoteMarkSymbolInfo(QuoteMarkSymbolInfo src)
        {
            // A setting without GoodsSetting is skipped entirely, because the range editor needs
            // it.
            if (src == null || src.GoodsSetting == null)
            {
                return;
            }
            // Copies into the existing instance so the bound properties keep pointing at live
            // data.
            QuoteMarkSymbolInfo.CopyFrom(src, true);
            DataRangeSettingViewModel.Init(src.GoodsSetting.DataRangeSetting, src.GoodsSetting.KChartGoodsDataSetting);

            ScreenTacticsGroups.Clear();
            // Groups enter the list in TacticsGroupDict.Values order. SetDatas(false) renumbers
            // them by that order and keeps the imported expression.
            foreach (var item in QuoteMarkSymbolInfo.Tactics.TacticsGroupDict.Values)
            {
                ScreenTacticsGroups.Add(item);
            }
            SetDatas(false);
            RefreshTacticAction?.Invoke();
            RefreshDataRangeAction?.Invoke();
            // CopyFrom bypasses the Expression setter, so the imported expression is pushed to the
            // view here.
            SetLogicalExpression?.Invoke(QuoteMarkSymbolInfo.LogicalOperator);
        }
    }

}
