/*
 * Holds the tick and target tick that the k-line chart draws. SetTick and SetTargetTick ignore
 * null, store the value and then tell the view through ActionUpdateTick or ActionUpdateTargetTick.
 */
using System;
using BriviVik.Modules.Common.ViewModels;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using BriviVik.Modules.Smart;

namespace DalnoTia.Modules.Quote.ViewModel.Option
{
    /// <summary>
    /// k线图vm
    /// </summary>
    public class OptionChartsViewModel : ViewModelCore
    {
        public Action ActionUpdateTick;
        public Action ActionUpdateTargetTick;
        /// <summary>
        /// 当前控件目标标的 即对应期货月的期权标的 用于k线图
        /// </summary>
        TickDeepLevelEntity targetTick;
        /// <summary>
        /// 控件提供给k线图的实体
        /// </summary>
        TickDeepLevelEntity tick;

        public TickDeepLevelEntity TargetTick
        {
            get { return targetTick; }
            set { targetTick = value; }
        }

        public TickDeepLevelEntity Tick
        {
            get { return tick; }
            set { tick = value; }
        }

        public OptionChartsViewModel() : base()
        {
        }
        public void SetTick(TickDeepLevelEntity tick)
        {
            if (tick == null)
            {
                return;
            }
            // Writing the Tick or TargetTick property directly raises neither a property change
            // nor the view callback; only these setter methods notify.
            Tick = tick;
            ActionUpdateTick?.Invoke();
        }
        public void SetTargetTick(TickDeepLevelEntity targetTick)
        {
            if (targetTick == null)
            {
                return;
            }
            TargetTick = targetTick;
            ActionUpdateTargetTick?.Invoke();
        }
    }
}
