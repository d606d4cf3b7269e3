/*
 * Binds the grid to the view model's row list, turns one-click arrange captions into view-model
 * calls, and re-runs grid or arrow-button updates after data or view changes. The two
 * futures-category cases call CheckCustomGroup(true) before OneClickArrange. The other three cases
 * only invert a flag.
 */
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Interface;
using TBControls.TableControl.Element;
using tbnative;

namespace DalnoTia.Modules.Quote.View
{
    public partial class QuotesUC : BaseUserControl, IFuturesQuotesView
    {
        /// <summary>
        /// 表格绑定视图模型的行（行在原处刷新）
        /// </summary>
        private void BindDataSource()
        {
            mainView.DataSource = ViewModel.TickDeepLevelList;
        }

        /// <summary>
        /// 期货一键整理：按分类整理自定义板块，或切换是否加入指数、连续、主力合约
        /// </summary>
        private void Arrange(string kind)
        {
            // Any caption not matched here falls through and does nothing.
            switch (kind)
            {
                case "国内期货":
                    CheckCustomGroup(true);
                    ViewModel.OneClickArrange(NativeCategory.cmdtiy);
                    break;
                case "外盘期货":
                    CheckCustomGroup(true);
                    ViewModel.OneClickArrange(NativeCategory.Foreign);
                    break;
                case "指数":
                    // Each press inverts the current value, so choosing the same item twice
                    // returns to the starting setting.
                    ViewModel.IsAdd000 = !ViewModel.IsAdd000;
                    break;
                case "连续":
                    ViewModel.IsAdd888 = !ViewModel.IsAdd888;
                    break;
                case "主力":
                    ViewModel.IsAddMain = !ViewModel.IsAddMain;
                    break;
            }
        }

        /// <summary>
        /// 新数据绑定后：按行数调整行号列宽并重新订阅可见行
        /// </summary>
        private void LoadScales()
        {
            // Calls the top-row handler directly with the grid's current TopRowIndex, so the same
            // work as a scroll runs without the grid raising the event.
            TableControl_TopRowChanged(mainView, new RowChangedEventArgs { NewRowIndex = mainView.TopRowIndex });
        }

        /// <summary>
        /// 从图表回到表格时刷新三级板块栏的左右箭头（板块与表头不重载，焦点行留在图表的合约上）
        /// </summary>
        private void RefreshThirdUI()
        {
            SetLeftRightButton();
        }
    }
}
