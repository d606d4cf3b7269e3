/*
 * Packs an index column's group id and formula names into one field name and splits it back, so an
 * index column can be identified from its FieldName alone.
 */
using System;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 指标列的字段名：组Id|公式作者|公式名|指标名
    /// </summary>
    public static class IndexSnapshot
    {
        private const char Separator = '|';

        public static string Compose(Guid groupId, string formulaAuthor, string formulaCode, string formulaVarName)
        {
            // The id is written as 32 hex digits without hyphens, giving for example
            // "<hex>|author|MA|MA5".
            return string.Join(Separator.ToString(), groupId.ToString("N"), formulaAuthor, formulaCode, formulaVarName);
        }

        public static bool Deconstruct(string fieldName, out Guid groupId, out string formulaAuthor, out string formulaCode, out string formulaVarName)
        {
            var parts = (fieldName ?? string.Empty).Split(Separator);
            // A name containing the separator changes the part count and so fails to parse. On
            // failure every out value is reset to empty.
            if (parts.Length != 4 || !Guid.TryParse(parts[0], out groupId))
            {
                groupId = Guid.Empty;
                formulaAuthor = formulaCode = formulaVarName = string.Empty;
                return false;
            }
            formulaAuthor = parts[1];
            formulaCode = parts[2];
            formulaVarName = parts[3];
            return true;
        }
    }
}
