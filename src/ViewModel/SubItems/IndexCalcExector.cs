/*
 * Runs one board's index-calculation job. Constructing it marks the worker Running. Run needs at
 * least one compiled tactic with output variables, fills any missing data-range settings from
 * defaults, and reads the board's contracts. It then drives a FormulaIndexCalculator whose results
 * are cached into the shared result dictionary and whose progress goes to
 * QuoteStrategyDataService. Run sets the worker to Complete on every path, including an early
 * return or an exception. Cancel signals the token given to the calculator, and the final message
 * reports canceled or completed based on it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using BriviVik.Common;
using BriviVik.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.Model;
using BriviVik.Modules.Model;
using TBPlus.Modules.Entities.StockUnit;
using BriviVik.Modules.Common.ViewModels;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Modules.Interfaces.TradeUnit;
using TBPlus.Modules.Interfaces.Tactic;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Services;
using TBUtils.Log;
using Microsoft.Practices.ServiceLocation;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 指标运行实例
    /// </summary>
    internal class IndexCalcExector
    {
        public IndexCalcExector(QuoteTypeIndexWorker indexWorker, QuotesTypeIndexCalcResultDictionary indexCalcResultDic)
        {
            // The status changes at construction, not when Run starts, so an executor that never
            // runs still shows Running.
            indexWorker.Status = EWorkerStatus.Running;
            IndexWorker = indexWorker;
            IndexCalcResultDic = indexCalcResultDic;
        }

        /// <summary>
        /// 指标运行任务
        /// </summary>
        public QuoteTypeIndexWorker IndexWorker
        {
            get;
            set;
        }

        /// <summary>
        /// 指标运行结果字典
        /// </summary>
        public QuotesTypeIndexCalcResultDictionary IndexCalcResultDic
        {
            get;
            private set;
        }

        /// <summary>
        /// 板块编号
        /// </summary>
        public QuotesType BoardID
        {
            get
            {
                return IndexWorker.WorkerIdentity.QuotesType;
            }
        }

        /// <summary>
        /// 指标个股指标分组属性
        /// </summary>
        public QuotesIndexSettingGroup IndexSettingGroup
        {
            get
            {
                return IndexWorker.IndexSettingGroup;
            }
        }

        /// <summary>
        /// 检查是否存在被选中响应的策略指标,策略必须已经编译才认为策略正常
        /// </summary>
        private bool CheckHasTactic(out List<StockFormularModel> stockFormularModelList, out List<TacticIndex> tacticIndexList)
        {
            // Sized to all configured tactic indexes. Only compiled strategies are added, and the
            // two lists stay parallel, item for item.
            int needCapacity = IndexSettingGroup.IndexSetting.TacticIndexs.Count;
            stockFormularModelList = new List<StockFormularModel>(needCapacity);
            tacticIndexList = new List<TacticIndex>(needCapacity);

            ITacticManagerService tacticManagerService = ServiceLocator.Current.GetInstance<ITacticManagerService>();
            foreach (var tacticIndex in IndexSettingGroup.IndexSetting.TacticIndexs)
            {
                var fColModel = tacticManagerService.GetStrategy(tacticIndex.TacticCode, true, string.Empty);
                if (null != fColModel && fColModel.IsCompile)
                {
                    // When Parameters is null, null is passed to UpdateParam.
                    tbnative.NativeStrategyParam[] tmpParams = tacticIndex.Parameters?.Select(it => it.ConvertToDPR()).ToArray();
                    // Parameters are pushed into the strategy before it is wrapped in the formula
                    // model.
                    fColModel.NativeStrategy.UpdateParam(tmpParams);
                    var formularModel = new StockFormularModel(new CTacticSetting(fColModel, true));
                    stockFormularModelList.Add(formularModel);
                    tacticIndexList.Add(tacticIndex);
                }
            }

            // False when no configured strategy exists in compiled form.
            if (stockFormularModelList.Count <= 0)
            {
                return false;
            }

            // Also needs at least one output variable across the accepted indexes. For example,
            // tactics with 0 and 2 vars give true; two tactics with 0 vars give false.
            return tacticIndexList.Sum(x => x.Vars.Count) > 0;
        }

        /// <summary>
        /// 检查数据范围设置，没有时从用户级参数克隆一份
        /// </summary>
        private void CheckDataRangeSetting(out DataRangeSettingViewModel dataRangeSettingViewModel)
        {
            dataRangeSettingViewModel = new DataRangeSettingViewModel();
            // Missing settings come from the default model for an empty GoodsKey and are written
            // back into the stored IndexSetting, so later runs find them already set.
            if (null == IndexSettingGroup.IndexSetting.DataRangeSetting
                || null == IndexSettingGroup.IndexSetting.KChartGoodsDataSetting)
            {
                IGoodsSettingService goodsSettingService = ServiceLocator.Current.GetInstance<IGoodsSettingService>();
                GoodsSettingModel goodsSettingModel = goodsSettingService.GetGoodsSettingModelFromDefault(new TBPlus.Services.Model.GoodsProperty.GoodsKey());//存储时不缓存。
                if (null == IndexSettingGroup.IndexSetting.DataRangeSetting)
                {
                    IndexSettingGroup.IndexSetting.DataRangeSetting = goodsSettingModel.DataRangeSetting;
                }
                if (null == IndexSettingGroup.IndexSetting.KChartGoodsDataSetting)
                {
                    IndexSettingGroup.IndexSetting.KChartGoodsDataSetting = goodsSettingModel.KChartGoodsDataSetting;
                }
            }
            dataRangeSettingViewModel.Init(IndexSettingGroup.IndexSetting.DataRangeSetting, IndexSettingGroup.IndexSetting.KChartGoodsDataSetting);
            dataRangeSettingViewModel.DataRangeSetting.SampleSettingToDataRange(true);
        }

        /// <summary>
        /// 读取当前品种的品种列表
        /// </summary>
        private void ReadGoodsListOnQuotesType(out List<GoodsSettingModel> goodsList)
        {
            goodsList = new List<GoodsSettingModel>();
            // Contracts are looked up by the board's parent id together with an item built from
            // the board by ConvertFromThird.
            ContractPropertyEntity[] contractProperties = BriviVik.Common.QuotesTypeDatas
                .GetTicksByQuotesType(BoardID.ParentID, ConvertFromThird(BoardID))
                .Select(tick => tick.GetContractProperty()).ToArray();
            IGoodsSettingService goodsSettingService = ServiceLocator.Current.GetInstance<IGoodsSettingService>();
            foreach (var contractProperty in contractProperties)
            {
                TBPlus.Services.Model.GoodsProperty.GoodsKey stKey = new TBPlus.Services.Model.GoodsProperty.GoodsKey(contractProperty.CodeID);
                GoodsSettingModel goodsSetting = goodsSettingService.GetGoodsSettingModelFromDefault(stKey,false);//请求时不进行缓存
                // The default setting's goods name is replaced with the contract's symbol name.
                goodsSetting.GoodsName = contractProperty.StrSymbolName;
                goodsList.Add(goodsSetting);
            }
        }

        private TypeItemEntity ConvertFromThird(QuotesType third)
        {
            // Custom boards use CustomQuotesID as the id; all other boards use NativeSecDataID.
            return new TypeItemEntity()
            {
                ID = third.Type == EQuotesType.CustomQuotes ? third.CustomQuotesID : third.NativeSecDataID,
                Text = third.Title
            };
        }

        /// <summary>
        /// 指标运算调用点
        /// </summary>
        public void Run()
        {
            try
            {
                publicRun();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers see a normal return.
                Logger.Error("IndexCalcExector.Run is Error", ex);
            }
            finally
            {
                // Runs after success, early return or exception alike.
                IndexWorker.Status = EWorkerStatus.Complete;
            }
        }

        private void publicRun()
        {
            DataRangeSettingViewModel dataRangeSettingViewModel;
            List<StockFormularModel> stockFormularModelList;
            List<TacticIndex> tacticIndexList;
            // Without usable tactics the run stops here: nothing is calculated, and RunTimes is
            // not incremented.
            if (!CheckHasTactic(out stockFormularModelList, out tacticIndexList))
            {
                Logger.Info("IndexCalcExector, 板块:" + BoardID.FullTitle + ", 指标分组:" + IndexSettingGroup.Name + ", 没有配置要运行的指标项（策略不存在或策略没有编译或输出项没有勾选)");
                return;//没有合法的公式
            }

            CheckDataRangeSetting(out dataRangeSettingViewModel);

            List<GoodsSettingModel> goodsList;
            ReadGoodsListOnQuotesType(out goodsList);

            string title = GetTitle();

            // UseOverlay selects Overlay mode, otherwise Batch. The data range is passed as a
            // lambda, so it is converted only when the calculator calls it.
            FormulaIndexCalculator calculator = new FormulaIndexCalculator(
                IndexSettingGroup.Id,
                title,
                (ExecMode)(IndexSettingGroup.IndexSetting.IndexConfig.UseOverlay ? (int)ExecMode.Overlay : (int)ExecMode.Batch),
                IndexSettingGroup.IndexSetting.IndexConfig.OverGoodsCount,
                goodsList.ToArray(),
                stockFormularModelList,
                tacticIndexList,
                () => dataRangeSettingViewModel.DataRangeSetting.DataRange.ConverToNative(dataRangeSettingViewModel.KChartGoodsDataSetting),
                tokenSource.Token
                );

            // Progress is forwarded as a percentage plus a message built from the title, phase
            // type, phase title and percentage.
            calculator.TaskProgressChanged += new EventHandler<Phase>((sender, e) => 
            {
                QuoteStrategyDataService.Instance.RefreshData((int)e.Progress, string.Format(Properties.Resource.CalculationCompleteProgressFormatString, title, e.Type, e.Title, e.Progress));
            });
            // Each generated result is cached under this executor's board.
            calculator.ResultGenerated += new EventHandler<GoodsIndexResult>((sender, e) => { IndexCalcResultDic.CacheCalcResult(BoardID, e); });

            calculator.Run();

            // Once calculator.Run returns, progress is set to 100, with the canceled message if
            // the token was signalled and the completed message otherwise.
            QuoteStrategyDataService.Instance.RefreshData(100, string.Format(tokenSource.Token.IsCancellationRequested ? Properties.Resource.CalculationCanceledFormatString : Properties.Resource.CalculationCompletedFormatString, title));
            // Counts only runs that reach this point, whether canceled or completed.
            IndexWorker.RunTimes++;
        }

        /// <summary>
        /// One token source per executor and never recreated, so once Cancel is called the token
        /// stays canceled.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();

        public void Cancel()
        {
            tokenSource.Cancel();
        }

        private string GetTitle()
        {
            // With no board identity the title is empty, and the log and progress messages carry
            // no board name.
            if (BoardID == null)
            {
                return string.Empty;
            }
            return "【" + BoardID.FullTitle + "】"; 
        }
    }

}
