/*
 * Groups the added, removed and existing items of one change to T values.
 */
using System.Collections.Generic;

namespace DalnoTia.Modules.Quote.Model
{
    public struct ChangeData<T>
    {
        public IEnumerable<T> Add;
        public IEnumerable<T> Remove;
        public IEnumerable<T> Existing;
    }
}
