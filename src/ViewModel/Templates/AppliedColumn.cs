/*
 * Exposes a template column item to the view and maps Name onto the item's Caption.
 */
using System;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.ViewModel.Templates {
    public class AppliedColumn : System.ComponentModel.BindableBase2, IHasColumn {
        public TemplateColumnItem Data { get; }

        public AppliedColumn(TemplateColumnItem data) {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public string Id => Data.Id;

        public string Name {
            get => Data.Caption;
            // Blank input is ignored, but the change is still raised so a bound editor reloads the
            // caption that was kept.
            set {
                if (!string.IsNullOrWhiteSpace(value)) {
                    Data.Caption = value;
                }

                RaisePropertyChanged(nameof(Name));
            }
        }

        public bool IsIndex => Data.IsIndex;
    }
}
