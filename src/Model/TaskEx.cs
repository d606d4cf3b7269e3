/*
 * Holds one already completed Task to be reused wherever a finished task is needed.
 */
using System.Threading.Tasks;

namespace DalnoTia.Modules.Quote.Model
{
    public static class TaskEx
    {
        public static readonly Task CompletedTask = Task.FromResult(0);
    }
}
