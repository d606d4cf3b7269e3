// Stand-in for the terminal's BriviVik collection helpers.
using System.Collections.Generic;
using System.Linq;

namespace BriviVik
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
    }
}
