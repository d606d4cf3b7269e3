// Stand-in for the terminal's template name validator.

namespace BriviVik.Extensions
{
    public static class NameValidator
    {
        private static readonly System.Text.RegularExpressions.Regex Pattern = new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9\u4e00-\u9fa5]+$");

        /// <summary>名称非空，且只由字母、数字或中文组成</summary>
        public static bool IsValid(string name) => !string.IsNullOrEmpty(name) && Pattern.IsMatch(name);
    }
}
