// Stand-in for the terminal's strategy-report setting pieces (TBPlus account and trade-unit settings, the formula list of
// a new unit): commission and slippage settings, the unit's initial margin, and the formula list with its commands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common;
using BriviVik.Modules.Model.Quote;
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;
using TBPlus.Modules.Entities.Account;
using TBPlus.Modules.Entities.Insert;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;

namespace TBPlus.Modules.Entities.Account
{
    public enum ETradeSimulatorCommissionFlag
    {
        [Description("按成交金额")] Ratio,
        [Description("按手数")] Fixed,
    }

    public enum ETradeServiceDirection
    {
        [Description("双边")] Both,
        [Description("单边")] Single,
    }

    public enum ETradeSlipPoint
    {
        [Description("按最小变动价位")] Tick,
        [Description("按百分比")] Percent,
    }

    /// <summary>合约的测算交易设置：手续费与滑点</summary>
    public class GoodsTradeSetting
    {
        public ETradeSimulatorCommissionFlag CommissionFlag { get; set; }

        public decimal CommissionOpen { get; set; }

        public decimal CommissionClose { get; set; }

        public decimal CommissionCloseToday { get; set; }

        public string ServiceChargeDesc => CommissionFlag == ETradeSimulatorCommissionFlag.Ratio ? "‱" : "元/手";

        public ETradeSlipPoint SlipPointMode { get; set; }

        public decimal SlipPointValue { get; set; }

        public string SlipPointModeDesc => SlipPointMode == ETradeSlipPoint.Tick ? "跳" : "%";

        /// <summary>取合约的交易设置（此处合约的设置只有缺省值）</summary>
        public void CopyFrom(TradeSetting setting, bool x2, bool x3, bool x4)
        {
        }
    }

    /// <summary>交易单元的测算设置：初始资金</summary>
    public class CTradeUnitTradeSetting
    {
        public decimal IniMargin { get; set; } = 1000000;

        public void CopyFrom(CTradeUnitTradeSetting other)
        {
            IniMargin = other.IniMargin;
        }
    }
}

namespace BriviVik.Common
{
    public class ProgramTradeSysSetting
    {
        public CTradeUnitTradeSetting UnitTradeSetting { get; set; } = new CTradeUnitTradeSetting();
    }

    public class SysTradeSettings
    {
        public ProgramTradeSysSetting ProgramTradeSysSetting { get; set; } = new ProgramTradeSysSetting();
    }

    public partial class GlSysSettings
    {
        public SysTradeSettings SysTradeSettings { get; set; } = new SysTradeSettings();
    }
}

namespace BriviVik.Modules.TradeUnit.Views
{
    /// <summary>新建单元时的公式列表：添加、参数、删除、上下移</summary>
    [Export(typeof(TacticsOnCreateUnitViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TacticsOnCreateUnitViewModel
    {
        public TacticsOnCreateUnitViewModel()
        {
            AppendTactticCommand = new DelegateCommand<object>(x => ClientHelper.ShowInsertGoodsTactic(ESearchType.Tactics, Inserted, true, true, false));
            ParamSettingCommand = new DelegateCommand<object>(x => ParamSetting());
            DeleteTacticCommand = new DelegateCommand<object>(x =>
            {
                SelectedTactics.ToList().ForEach(t => Tactics.Remove(t));
                RefreshTacticAction?.Invoke();
            });
            MoveUpCommand = new DelegateCommand<object>(x => Move(-1));
            MoveDownCommand = new DelegateCommand<object>(x => Move(1));
        }

        public BindingList<StockFormularModel> Tactics { get; } = new BindingList<StockFormularModel>();

        public List<StockFormularModel> SelectedTactics { get; } = new List<StockFormularModel>();

        public StockFormularModel CurrentTactic { get; set; }

        public Action RefreshTacticAction { get; set; }

        public Action<int> SetCurrentTacticAction { get; set; }

        public DelegateCommand<object> AppendTactticCommand { get; }

        public DelegateCommand<object> ParamSettingCommand { get; }

        public DelegateCommand<object> DeleteTacticCommand { get; }

        public DelegateCommand<object> MoveUpCommand { get; }

        public DelegateCommand<object> MoveDownCommand { get; }

        /// <summary>以上次的公式开始</summary>
        public void Reset(List<CTacticSetting> settings)
        {
            Tactics.Clear();
            (settings ?? new List<CTacticSetting>()).ForEach(s => Tactics.Add(new StockFormularModel(s)));
        }

        private void Inserted(object sender, TBPlus.Modules.Interfaces.Insert.InsertedEventArgs e)
        {
            foreach (var setting in ClientHelper.GetInsertDependedSettings(e.InsertTacticItems, Tactics.Select(x => x.Code).ToList()))
            {
                Tactics.Add(new StockFormularModel(setting));
            }
            RefreshTacticAction?.Invoke();
            SetCurrentTacticAction?.Invoke(Tactics.Count - 1);
        }

        private void ParamSetting()
        {
            if (CurrentTactic == null)
            {
                return;
            }
            var uc = new TacticSettingUC(true, false, false);
            var viewModel = (BriviVik.Modules.KChart.Views.TacticSettingViewModel)uc.ViewModel;
            viewModel.Reset(new List<CTacticSetting> { CurrentTactic.TacticSetting }, new CTacticTradeSetting(), 0, 0, false, false, false);
            if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(uc, new FormOptions("公式应用设置") { FormSize = uc.Size, PressEscKeyToClose = true }) == DialogResult.OK)
            {
                viewModel.TacticParamItemsViewModel.GetAllTacticSettings();
                RefreshTacticAction?.Invoke();
            }
        }

        private void Move(int step)
        {
            var i = CurrentTactic == null ? -1 : Tactics.IndexOf(CurrentTactic);
            if (i < 0 || i + step < 0 || i + step >= Tactics.Count)
            {
                return;
            }
            var item = Tactics[i];
            Tactics.RemoveAt(i);
            Tactics.Insert(i + step, item);
            RefreshTacticAction?.Invoke();
            SetCurrentTacticAction?.Invoke(i + step);
        }
    }
}
