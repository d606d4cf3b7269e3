/*
 * Declares apply and unapply calls on an IHasColumn, plus an AppliedChanged event carrying an
 * ICanApply.
 */
using System;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    public interface ICanApply2
    {
        void publicApply(IHasColumn data);
        void publicUnapply(IHasColumn data);
        event EventHandler<ICanApply> AppliedChanged;
    }
}
