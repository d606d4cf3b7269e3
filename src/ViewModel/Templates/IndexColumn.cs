/*
 * IndexColumn wraps one TemplateColumnItem as a column that can be ticked, taking Id from Data and
 * passing SetProperty a callback that raises AppliedChanged with the new value.
 */
using System;
using System.ComponentModel;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    /// <summary>
    /// 指标组中一个公式输出的列，可勾选应用到模板
    /// </summary>
    public class IndexColumn : BindableBase2, ICanApply, IHasColumn
    {
        private bool applied;

        public IndexColumn(TemplateColumnItem data)
        {
            // A null column is rejected here, so Id, which reads Data.Id, never meets a null Data.
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public TemplateColumnItem Data { get; }

        public string Id => Data.Id;

        public bool Applied
        {
            get => applied;
            set => SetProperty(ref applied, value, () => AppliedChanged?.Invoke(this, value), nameof(Applied));
        }

        public event EventHandler<bool> AppliedChanged;
    }
}
