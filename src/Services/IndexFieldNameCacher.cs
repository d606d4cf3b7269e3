/*
 * Caches how each index column field name splits into group Id, formula author, formula code and
 * variable name, so IndexSnapshot.Deconstruct parses a given name once. Lookups share one
 * process-wide dictionary reached through Instance. A name that fails to parse is cached as null,
 * so the parse and its first warning are not repeated, while every later lookup of that name logs
 * the second warning and returns false.
 */
using System;
using System.Collections.Concurrent;

namespace DalnoTia.Modules.Quote.Services
{
   public class IndexFieldNameCacher
    {
        /// <summary>
        /// Keys ignore case, so "Ab" and "AB" share one cached entry and one parse.
        /// </summary>
        private readonly ConcurrentDictionary<string, FieldNameExpandObject> caches = new ConcurrentDictionary<string, FieldNameExpandObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Holds one parse result, the four parts Deconstruct copies into its out values.
        /// </summary>
        class FieldNameExpandObject
        {
            public Guid GroupId { get; set; }
            public string FormulaAuthor { get; set; }
            public string FormulaCode { get; set; }

            public string FormulaVarName { get; set; }

        }

        /// <summary>
        /// Private so the shared Instance is the only cache.
        /// </summary>
        private IndexFieldNameCacher()
        {

        }

        public bool Deconstruct(string fieldName, out Guid groupId, out string formulaAuthor, out string formulaCode, out string formulaVarName)
        {
            // GetOrAdd stores whatever the factory returns, null included, so a failed parse is
            // remembered as null.
            var temp = caches.GetOrAdd(fieldName, x => 
            {
                if(!IndexSnapshot.Deconstruct(fieldName,out var tGroupId, out var tFormulaAuthor, out var tFormulaCode, out var tFormulaVarName))
                {
                    TBUtils.Log.Logger.Warn($"指标计算：未从列fieldName`{fieldName}`中解析出组Id、公式名、指标名信息 1");
                    return null;
                }
                return new FieldNameExpandObject
                {
                    GroupId = tGroupId,
                    FormulaAuthor = tFormulaAuthor,
                    FormulaCode = tFormulaCode,
                    FormulaVarName = tFormulaVarName
                };
               
                
            });

            // A null entry means parsing failed; the out values become Guid.Empty and empty
            // strings, never null.
            if(temp == null)
            {
                TBUtils.Log.Logger.Warn($"指标计算：未从列fieldName`{fieldName}`中解析出组Id、公式名、指标名信息 2");
                groupId = Guid.Empty;
                formulaAuthor = string.Empty;
                formulaCode = string.Empty;
                formulaVarName = String.Empty;
                return false;
            }

            groupId = temp.GroupId;
            formulaAuthor = temp.FormulaAuthor;
            formulaCode = temp.FormulaCode;
            formulaVarName = temp.FormulaVarName;

            return true;
        }

        public static readonly IndexFieldNameCacher Instance = new IndexFieldNameCacher();

       
    }
}
