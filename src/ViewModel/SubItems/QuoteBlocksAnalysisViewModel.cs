/*
 * Builds a grid showing which quote types each code belongs to. InitData maps codes to quote
 * types, reusing the cached mapping unless reanalysis is requested. It then builds a table with a
 * code column, a name column and one bool column per quote type, and counts the true cells per
 * column into a one-row SummaryTable. Finally it copies the table into CodeIDQuotesTypesTable with
 * columns ordered by that count, largest first. FilterQuotesTypes stores the checked quote types
 * that limit which columns appear, then reruns InitData. The remaining methods pass codes on to
 * the module service or the custom quote helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using tbnative;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.Interface;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public class QuoteBlocksAnalysisViewModel
    {
        /// <summary>
        /// 所有的品种类型
        /// </summary>
        public List<QuotesType> AllQuotesTypeList { get; private set; } = new List<QuotesType>();

        /// <summary>
        /// 初始化的代码
        /// </summary>
        List<NativeCodeID> initCodeIDs;
        /// <summary>
        /// 代码ID和FieldCodeData的对应关系列表
        /// </summary>
        List<CodeIDQuotesTypes> codeIDQuotesTypesList;
        public DataTable CodeIDQuotesTypesTable { get;} = new DataTable();
        /// <summary>
        /// 统计数据
        /// </summary>
        public DataTable SummaryTable { get;private set; }
        /// <summary>
        /// 选中的品种类型
        /// </summary>
        List<QuotesType> checkedQuotesTypes;
        
        /// <summary>
        /// Enumerable.All returns true for an empty list, so no codes yields true.
        /// </summary>
        public bool AllIsStock { get; private set; }

        public readonly string FIELD_NAME_CODE = "代码";
        public readonly string FIELD_NAME_NAME = "名称";

        /// <summary>
        /// Handed to QuotesTypeHelper as its progress callback while codes are mapped to quote
        /// types.
        /// </summary>
        public Action<int> ShowProgressAction;
        #region 构造函数和初始化界面

        public QuoteBlocksAnalysisViewModel(List<NativeCodeID> codeIDs)
        {
            this.initCodeIDs = codeIDs;
            AllIsStock = codeIDs.All(x => x.IsStockContract());
        }
        

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData(bool reanalysis = true)
        {
            //获取代码和品种类型对应的表格
            DataTable GenerateCodeBlocksData()
            {
                //获取代码ID和品种类型的对应关系
                if (reanalysis || this.codeIDQuotesTypesList == null)
                {
                    // The mapping is recomputed only on reanalysis or when nothing is cached yet.
                    // Otherwise the previous result is reused.
                    this.codeIDQuotesTypesList = QuotesTypeHelper.GetQuotesTypesByCodeIDs(initCodeIDs, ShowProgressAction);
                }

                AllQuotesTypeList.Clear();

                foreach (var item in codeIDQuotesTypesList)
                {
                    AllQuotesTypeList.AddRange(item.QuotesTypes);
                }
                //过滤重复的品种类型 
                AllQuotesTypeList = AllQuotesTypeList.Distinct().OrderBy(it => it.CustomGroup).ThenBy(it => it.NativeSecDataID).ToList();

                DataTable ret = new DataTable();
                ret.Columns.Add(FIELD_NAME_CODE, typeof(NativeCodeID));
                ret.Columns.Add(FIELD_NAME_NAME, typeof(string));
                foreach (var quotesType in AllQuotesTypeList)
                {
                    // With no filter set, every quote type gets a column. Otherwise only types
                    // whose Title matches a checked type's Title do. Columns are keyed by Title,
                    // so two types with the same title share one column.
                    if(checkedQuotesTypes == null || checkedQuotesTypes.Any(it=>it.Title== quotesType.Title))
                    {
                        if (!ret.Columns.Contains(quotesType.Title))
                        {
                            ret.Columns.Add(quotesType.Title, typeof(bool));
                        }
                    }
                }
                foreach (var item in codeIDQuotesTypesList)
                {
                    var row = ret.NewRow();
                    row[0] = item.CodeID;
                    row[1] = item.CodeID.GetCodeIDSymbolName();
                    foreach (var quotesType in item.QuotesTypes)
                    {
                        if (ret.Columns.Contains(quotesType.Title))
                        {
                            // Types without a column are skipped. Cells for types a code lacks
                            // stay DBNull rather than false.
                            row[quotesType.Title] = true;
                        }
                    }
                    ret.Rows.Add(row);
                }

                return ret;
            }
            IOrderedEnumerable<Tuple<double, DataColumn>> SummaryAndSortData(DataTable table)
            {
                //统计 
                this.SummaryTable?.Dispose();
                this.SummaryTable = new DataTable();
                foreach (DataColumn col in table.Columns)
                {
                    SummaryTable.Columns.Add(col.ColumnName, typeof(double));
                }
                var newRow = SummaryTable.NewRow();
                this.SummaryTable.Rows.Add(newRow);

                //统计
                var ranges = new List<Tuple<double, DataColumn>>();
                foreach (DataColumn col in table.Columns)
                {
                    int hits = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        // The code and name columns are scored int.MaxValue so they sort ahead of
                        // every quote type. For example, with 3 rows, a type true in 2 rows scores
                        // 2. With no rows, every column stays 0.
                        if (col.DataType != typeof(bool))
                        {
                            //不是的话，那么比较需要全部显示
                            hits = int.MaxValue;
                        }
                        else
                        {
                            // Checks for DBNull first, because unset cells hold DBNull rather than
                            // false.
                            if (row[col] != DBNull.Value && (bool?)row[col] == true)
                            {
                                hits += 1;
                            }
                        }
                    }
                    newRow[col.ColumnName] = hits;
                    ranges.Add(new Tuple<double, DataColumn>(hits, col));
                }

                // OrderByDescending is stable, so ties keep their earlier order. The code and name
                // columns, both int.MaxValue, keep code before name.
                var sorted = ranges.OrderByDescending(x => x.Item1);//从大到小排列 
                return sorted;
            }
            void GenerateResultTable(DataTable table, IOrderedEnumerable<Tuple<double, DataColumn>> sortedColumns)
            {
                // Rows are cleared before columns, and the same table instance is reused, so
                // anything bound to CodeIDQuotesTypesTable keeps the same object.
                CodeIDQuotesTypesTable.Clear();
                CodeIDQuotesTypesTable.Columns.Clear();
                //添加列和布尔
                foreach (var column in sortedColumns)
                {
                    CodeIDQuotesTypesTable.Columns.Add(column.Item2.ColumnName, column.Item2.DataType);
                }
                //逐行复制
                foreach (DataRow row in table.Rows)
                {
                    var newRow = CodeIDQuotesTypesTable.NewRow();
                    CodeIDQuotesTypesTable.Rows.Add(newRow);
                    foreach (DataColumn col in CodeIDQuotesTypesTable.Columns)
                    {
                        // DBNull cells are left unset, so they stay empty in the copy as well.
                        if (row[col.ColumnName] != DBNull.Value)
                        {
                            newRow[col.ColumnName] = row[col.ColumnName];
                        }
                    }
                }
            }

            var table = GenerateCodeBlocksData();
            var sorted = SummaryAndSortData(table);
            GenerateResultTable(table, sorted);
        }

        #endregion
        #region 事件处理
        public void FilterQuotesTypes(List<QuotesType> checkedQuotesTypes,bool reanalysis)
        {
            this.checkedQuotesTypes = checkedQuotesTypes;
            InitData(reanalysis);
        }
        /// <summary>
        /// 显示相关的品种类型
        /// </summary>
        /// <param name="codeID"></param>
        public void ShowRelatedQuotesType(NativeCodeID codeID,bool closeWhenNotFound=false)
        {
            var module = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IModuleService>();
            module.ShowRelatedQuotesType(codeID.id, closeWhenNotFound);
        }
        public void AddToCustomQuoteGroup(BriviVik.Modules.Model.CustomQuoteItem customQuoteItem, List<NativeCodeID> codeIDs)
        {
            // A null customQuoteItem passes a null ID. The helper is called with resetExistItems
            // true and addToLastGroupVisited false.
            CustomQuoteHelper.AddToCustomQuoteGroupEx(customQuoteItem?.ID, codeIDs,
                resetExistItems: true, addToLastGroupVisited: false);
        }
        /// <summary>
        /// 显示行情标记
        /// </summary>
        /// <param name="codeIDs"></param>
        public void ShowQuotesMarks(List<NativeCodeID> codeIDs)
        {
            // Only the raw id values of the codes are sent to the module service.
            var ids = codeIDs.Select(x => x.id).ToList();
            var module = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IModuleService>();
            module.ShowQuotesMarks(ids);
        }
        #endregion
    }

}
