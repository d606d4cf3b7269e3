// Stand-in for the terminal's BriviVik collection helpers and the template name validator.
using System.Collections.Generic;
using System.Linq;

namespace BriviVik
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
    }
}

namespace BriviVik.Extensions
{
    public static class NameValidator
    {
        private static readonly System.Text.RegularExpressions.Regex Pattern = new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9\u4e00-\u9fa5]+$");

        /// <summary>名称非空，且只由字母、数字或中文组成</summary>
        public static bool IsValid(string name) => !string.IsNullOrEmpty(name) && Pattern.IsMatch(name);
    }

    public static class ListExtensions
    {
        /// <summary>第一个满足条件的位置，没有则 -1</summary>
        public static int FindIndex<T>(this IList<T> list, System.Predicate<T> match)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
