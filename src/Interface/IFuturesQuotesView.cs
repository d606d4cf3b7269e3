using System.Collections.Generic;
using BriviVik.Common.Interface;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using TBPlus.Modules.Entities.StrategyCreator;

namespace DalnoTia.Modules.Quote.Interface
{
    /// <summary>
    /// 行情夹层接口(Presenter和页面的交互)
    /// </summary>
    public interface IFuturesQuotesView : IUserControl
    {
        /// <summary>
        /// 视图是否被销毁
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// 显示合约树
        /// </summary>
        void ShowContractTree();

        /// <summary>
        /// 显示平仓和锁仓
        /// </summary>
        void ShowPositionCalculator(tbnative.NativeCodeID codeId);

        /// <summary>
        /// 显示持仓
        /// </summary>
        void ShowPosition(List<tbnative.NativeCodeID> codeIdList);

        /// <summary>
        /// 只显示普通下单界面
        /// </summary>
        void ShowNormalPlaceOrder();

        /// <summary>
        /// 只显示挂调仓界面
        /// </summary>
        void ShowAdjustPositionPlaceOrder();

        /// <summary>
        /// 显示模型下单界面 
        /// </summary>
        /// <param name="item">参数</param>
        void ShowModePlaceOrder(CPatternItem item);

        /// <summary>
        /// 显示盖仓
        /// </summary>
        void ShowCoverPosition();

        /// <summary>
        /// 显示K线图
        /// </summary>
        void ShowKLineChart();

        /// <summary>
        /// 显示分时图
        /// </summary>
        void ShowTimeSharingChart();

        /// <summary>
        /// 显示自定义行情页面
        /// </summary>
        void ShowCustomQuotes();

        /// <summary>
        /// 确认弹窗
        /// </summary>
        bool? ShowConfirmDialog(string msg, List<tbnative.NativeCodeID> codeIdList = null);

        /// <summary>
        /// 显示批量下单
        /// </summary>
        void ShowBatchOrder(List<tbnative.NativeCodeID> codeIdList);

        /// <summary>
        /// 获取选中行
        /// </summary>
        /// <param name="isFocusRow">是不是当前焦点行</param>
        List<TickDeepLevelModel> GetSelectedRows(bool isFocusRow = false);

        /// <summary>
        /// 选中行并滚动到行上
        /// </summary>
        void SelectAndScrollToRow(int focusRowHandle, int topRowIndex);

        /// <summary>
        /// 定位到合约行
        /// </summary>
        void LocateToCode(tbnative.NativeCodeID codeID,int topRowIndex);

        /// <summary>
        /// 检查存在的列保存排序
        /// </summary>
        void SaveSort();

        /// <summary>
        /// 恢复默认排序规则
        /// </summary>
        void RestoreDefaultSort();

        /// <summary>
        /// 绑定行情数据
        /// </summary>
        /// <param name="dataSource">数据源</param>
        /// <param name="locateCodeID">定位的合约</param>
        /// <param name="topIndex">顶部位置</param>
        void BingDataSource(IList<TickDeepLevelModel> dataSource, tbnative.NativeCodeID locateCodeID, int topIndex);

        /// <summary>
        /// 更新索引下标
        /// </summary>
        void UpdateDataIndex(bool isUpdateSortIndex = true);
        /// <summary>
        /// 刷新自定义字段名称
        /// </summary>
        void RefeshCustomFieldName(string msg);

        /// <summary>
        /// 在行情页面颜色风格发生变化
        /// </summary>
        void OnColorStyleSetting(int msg);
        /// <summary>
        /// 刷新排序
        /// </summary>
        void RefreshSort();
        /// <summary>
        /// 刷新第三方行情组合框
        /// </summary>
        void LoadThirdQuotesTypeUI(IEnumerable<TypeItemEntity> list);
    }
}
