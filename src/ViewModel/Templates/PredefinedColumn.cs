/*
 * Wraps a template column item as a selectable column whose Applied flag is passed to listeners
 * through AppliedChanged.
 */
using System;
using System.ComponentModel;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.ViewModel.Templates {
    public class PredefinedColumn : BindableBase2, ICanApply, IHasColumn {
        public TemplateColumnItem Data { get; }

        private bool applied;

        /// <summary>
        /// Copied from the caption once in the constructor; later changes to either side are not
        /// synchronised.
        /// </summary>
        public string Name { get; set; }

        public PredefinedColumn(TemplateColumnItem data) {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Name = data.Caption;
        }

        public bool Applied {
            get => applied;
            // AppliedChanged is raised from the callback given to SetProperty and carries the new
            // value.
            set => SetProperty(ref applied, value, () => RaiseAppliedChanged(value), nameof(Applied));
        }

        public string Id => Data.Id;

        public event EventHandler<bool> AppliedChanged;

        private void RaiseAppliedChanged(bool value) {
            AppliedChanged?.Invoke(this, value);
        }
    }
}
