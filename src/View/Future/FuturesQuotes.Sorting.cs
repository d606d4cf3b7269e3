/*
 * Builds the text for each cell of the futures quote grid, orders the columns the grid cannot
 * compare by itself, and tracks sorting and loading progress. GetFormatDisplayText maps fixed
 * fields by exact name and dynamic columns by prefix to the mark, financial, index-strategy and
 * option-underlying helpers, and MainView_CustomColumnSort calls the same helpers on both rows, so
 * the order follows the values behind the text. StartSorting sets isSorting; EndSorting then
 * requests resubscription and a best-fit pass, rebuilds row indexes and saves the layout; a
 * snapshot progress report clears isSorting. Progress callbacks are moved onto the UI thread,
 * shown in a bar item, and call RefreshSortInfo once they reach 1. The row-indicator width is
 * recalculated after each sort and data-source change, and the name column gets a tooltip with
 * code comment details.
 */
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Services;
using System;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Services.Futures;
using tbnative;
using TBPlus.Services;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 期货行情
    /// </summary>
    public partial class FuturesQuotes : BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl
    {
        /// <summary>
        /// 根据字段名格式化字符串
        /// </summary>
        private string GetFormatDisplayText(string fieldName, TickDeepLevelModel tde)
        {
            // Starts empty, so a field name that matches no case and no prefix branch comes back
            // as an empty string.
            string result = string.Empty;

            try
            {
                // codeID is read before the switch, so a null tde or TickEntity throws straight
                // into the catch and the cell shows empty.
                NativeCodeID codeID = tde.TickEntity.CodeID;

                // The stock check is a delegate, so the contract lookup runs only in the cases
                // that call it, not for every cell.
                Func<NativeCodeID, bool> IsStock = codeID2 => { return DataManager.Instance.DataCenter.ContractPropertyData.IsStockContract(codeID2); };

                // This flag goes only to FormatNumberStringZero for the upper-limit, lower-limit,
                // today-close and settle-price columns. FormatNumberStringZero decides how the
                // flag changes the text.
                Func<TickDeepLevelEntity, bool> IsTB000 = tickEntity =>
                    {
                        if (tickEntity == null)
                        {
                            return false;
                        }
                        else
                        {
                            // Null ContractProperty counts as not TB000.
                            return (bool)(tickEntity.GetContractProperty()?.IsTB000 == true);
                        }
                    };

                // C# switches on strings use exact, case-sensitive matching, so a column's
                // FieldName must equal the case label character for character.
                switch (fieldName)
                {
                    case "SortIndex":
                        // Formatted with the current culture and no padding, so a SortIndex of 7
                        // shows as "7".
                        result = string.Format("{0}", tde.SortIndex);
                        break;
                    case "TickEntity.Code":
                        result = tde.TickEntity.Code;
                        break;
                    case "TickEntity.StrSymbolName":
                        // The symbol name gets the mark-star string for this code appended to it.
                        result = tde.TickEntity.StrSymbolName + CommonHelper.GetMarkStarStr(codeID.id);
                        break;
                    case "TickEntity.CustomField1":
                        result = tde.TickEntity.CustomField1;
                        break;
                    case "TickEntity.CustomField2":
                        result = tde.TickEntity.CustomField2;
                        break;
                    case "TickEntity.CustomField3":
                        result = tde.TickEntity.CustomField3;
                        break;
                    case "TickEntity.Last":
                        // Price-like columns pass the contract property, so FormatNumberString can
                        // format them for this contract. FluctuationC below is the only one of
                        // them that passes true as the last argument.
                        result = CommonHelper.FormatNumberString(tde.TickEntity.Last, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.FluctuationC":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.FluctuationC, tde.TickEntity.GetContractProperty(), true);
                        break;
                    case "TickEntity.FluctuationCSpread":
                        // The "P" format multiplies by 100 and adds the culture's percent sign, so
                        // 0.0123 shows as 1.23% under zh-CN or en-US.
                        result = tde.TickEntity.FluctuationCSpread.ToString("P");
                        break;
                    case "TickEntity.FluctuationSpread":
                        // Stocks show "-" for open-interest and settlement-based fields.
                        result = !IsStock(codeID) ? tde.TickEntity.FluctuationSpread.ToString("P") : "-";
                        break;
                    case "TickEntity.TickVol":
                        // Volume goes through NumericToEmptyString, the same helper whose "-"
                        // result is treated later as "no value".
                        result = CommonHelper.NumericToEmptyString(tde.TickEntity.TickVol).ToString();
                        break;
                    case "TickEntity.NetMarketValue":
                        // The net columns pass IsDisplayZero and a decimal count: 0 for market
                        // value, today's profit and net position, and 3 for net leverage.
                        result = CommonHelper.FormatNumberString(tde.TickEntity.NetMarketValue, tde.TickEntity.IsDisplayZero, 0);
                        break;
                    // The column is named NetLeverSort but shows NetLever.
                    // MainView_CustomColumnSort does not handle this field, so the grid orders it
                    // by the NetLeverSort member itself.
                    case "TickEntity.NetLeverSort":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.NetLever, tde.TickEntity.IsDisplayZero, 3);
                        break;
                    case "TickEntity.TodayProfit":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.TodayProfit, tde.TickEntity.IsDisplayZero, 0);
                        break;
                    case "TickEntity.NetPosition":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.NetPosition, tde.TickEntity.IsDisplayZero, 0);
                        break;
                    case "TickEntity.TotalVol":
                        // Total volume uses the same turnover formatter as the TurnOver and
                        // OpenCapital amounts.
                        result = CommonHelper.TurnOverFormatString(tde.TickEntity.TotalVol);
                        break;
                    case "TickEntity.QuantityRange":
                        result = string.Format("{0:N2}", CommonHelper.NumericToEmptyString(tde.TickEntity.QuantityRange));
                        break;
                    case "TickEntity.OpenInt":
                        result = (IsStock(codeID)) ? "-" : CommonHelper.NumericToEmptyString(tde.TickEntity.OpenInt).ToString();
                        break;
                    case "TickEntity.OpenCapital":
                        result = (IsStock(codeID)) ? "-" : CommonHelper.TurnOverFormatString(tde.TickEntity.OpenCapital);
                        break;
                    case "TickEntity.OpenIntChg":
                        result = (IsStock(codeID)) ? "-" : string.Format("{0}", tde.TickEntity.OpenIntChg);
                        break;
                    case "TickEntity.OpenIntChgRange":
                        result = (IsStock(codeID)) ? "-" : CommonHelper.OpenIntChgRangeToEmptyString(tde.TickEntity.OpenIntChgRange);
                        break;
                    case "TickEntity.TurnOver":
                        result = CommonHelper.TurnOverFormatString(tde.TickEntity.TurnOver);
                        break;
                    case "TickEntity.Bid0":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.Bid0, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.BidVol0":
                        result = CommonHelper.NumericToEmptyString(tde.TickEntity.BidVol0).ToString();
                        break;
                    case "TickEntity.Ask0":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.Ask0, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.AskVol0":
                        result = CommonHelper.NumericToEmptyString(tde.TickEntity.AskVol0).ToString();
                        break;
                    case "TickEntity.Fluctuation":
                        result = IsStock(codeID) ? "-" : CommonHelper.FormatNumberString(tde.TickEntity.Fluctuation, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.AvgPrice":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.AvgPrice, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.High":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.High, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.Low":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.Low, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.Open":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.Open, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.PreClosePrice":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.PreClosePrice, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.PreSettlePrice":
                        result = IsStock(codeID) ? "-" : CommonHelper.FormatNumberString(tde.TickEntity.PreSettlePrice, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.CommitteeThan":
                        result = string.Format("{0:P}", CommonHelper.NumericToEmptyString(tde.TickEntity.CommitteeThan));
                        break;
                    case "TickEntity.StockAmplitude":
                        result = string.Format("{0:P}", CommonHelper.NumericToEmptyString(tde.TickEntity.StockAmplitude));
                        break;
                    case "TickEntity.UpperLimit":
                        // These four columns are the only ones that go through
                        // FormatNumberStringZero with the TB000 flag.
                        result = CommonHelper.FormatNumberStringZero(tde.TickEntity.UpperLimit, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.LowerLimit":
                        result = CommonHelper.FormatNumberStringZero(tde.TickEntity.LowerLimit, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.TodayClose":
                        result = CommonHelper.FormatNumberStringZero(tde.TickEntity.TodayClose, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.SettlePrice":
                        result = CommonHelper.FormatNumberStringZero(tde.TickEntity.SettlePrice, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.ValidDays":
                        // Days to expiry print as a plain integer without grouping or units.
                        int validDays = tde.TickEntity.ValidDays;
                        result = validDays.ToString();
                        break;
                    case "TickEntity.InnerVol":
                        // F2 with a literal percent sign does not scale the value, so 0.5 shows as
                        // "0.50%", while the "P" columns would show 50.00%.
                        result = string.Format("{0:F2}%", tde.TickEntity.InnerVol);
                        break;
                    case "TickEntity.InnerValue":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.InnerValue, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.TimeValue":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.TimeValue, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.AbstractPrice":
                        result = CommonHelper.FormatNumberString(tde.TickEntity.AbstractPrice, tde.TickEntity.GetContractProperty(), false);
                        break;
                    case "TickEntity.Delta":
                        // Each Greek is shown with the N4 pattern, four decimals with group
                        // separators.
                        result = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Delta));
                        break;
                    case "TickEntity.Gamma":
                        result = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Gamma));
                        break;
                    case "TickEntity.Theta":
                        result = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Theta));
                        break;
                    case "TickEntity.Vega":
                        result = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Vega));
                        break;
                    case "TickEntity.Rho":
                        result = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Rho));
                        break;
                    case "TickEntity.Exch":
                        // The exchange field is turned into a display name by the helper, not
                        // shown as stored.
                        result = CommonHelper.GetExchangePlaceName(tde.TickEntity.Exch);
                        break;
                    case "TickEntity.Time":
                        // The long time value is converted with the "MS" unit and printed to the
                        // second, so any sub-second part is dropped from the text.
                        result = string.Format("{0:yyyy-MM-dd HH:mm:ss}", CommonHelper.TBLongDateToDateTime(tde.TickEntity.Time, "MS"));
                        break;
                    default:
                        // Dynamic columns are matched by field-name prefix. The mark prefix is
                        // checked first.
                        if (fieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.Mark_Prefix))
                        {
                            // The same GetCodeIDMark call orders the mark columns in
                            // MainView_CustomColumnSort, so the text and the order agree.
                            result = GetCodeIDMark(fieldName, tde);
                        }
                        else if (fieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.BasicData_Prefix))
                        {
                            // Drops the BasicData prefix, assumed to be exactly 10 characters; a
                            // shorter prefix would hit the wrong financial item and a longer one
                            // would cut into the name.
                            string tempStr = fieldName.Substring(10);
                            // The financial value is fetched from the finance service again on
                            // each call, so every repaint of such a cell repeats the lookup.
                            var value = GetStockFinancialValue(fieldName, tde);

                            // The suffix after the prefix picks the format: time items become a
                            // date string, ratio items a percentage, valuation multiples two
                            // decimals, per-share items two decimals with a yuan suffix, and
                            // anything else a turnover-style amount.
                            if (tempStr.Contains("时间"))
                                result = Convert.ToInt64(value).UnixMillTimeToSecFormatString(true);
                            else if (tempStr == "换手率" || tempStr == "销售毛利率" || tempStr == "加权净资产收益率" || tempStr == "资产负债比率" || tempStr == "股东权益比" || tempStr == "营业总收入同比" || tempStr == "归母净利润同比")
                                result = string.Format("{0:P}", CommonHelper.NumericToEmptyString(value, false));
                            else if (tempStr == "市盈率" || tempStr == "市净率")
                                result = string.Format("{0:F2}", CommonHelper.NumericToEmptyString(value, false));
                            else if (tempStr == "每股收益" || tempStr == "每股净资产" || tempStr == "每股公积金")
                            {
                                var temp = CommonHelper.NumericToEmptyString(value, false);
                                // A "-" from NumericToEmptyString means there is no value, so the
                                // yuan suffix is left off and the cell shows only "-".
                                result = temp.Equals("-") ? "-" : string.Format("{0:F2}元", temp);
                            }
                            else
                                result = double.IsInfinity(value) ? "inf" : CommonHelper.TurnOverFormatString(value, false);
                        }
                        else if (fieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.IndexData_Prefix))
                        {
                            // Index-strategy columns always show two decimals; the raw double is
                            // also what MainView_CustomColumnSort compares.
                            var value = GetQuoteIndexStrategyData(fieldName, tde);
                            result = string.Format("{0:F2}", CommonHelper.NumericToEmptyString(value));
                        }
                        else if (fieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.ExtenedData_Prefix))
                        {
                            // Each extended field name matches at most one branch; an unknown name
                            // leaves the result empty.
                            if (fieldName == BriviVik.Common.AllHeaderItemConstant.gcStrExpiredDate.FieldName)
                            {
                                // A missing contract property gives a null result rather than an
                                // empty string.
                                result = tde.TickEntity.GetContractProperty()?.StrExpiredDate;
                            }
                            if (fieldName == BriviVik.Common.AllHeaderItemConstant.gcStrikePrice.FieldName)
                            {
                                result = GetOptionStrikePrice(tde.TickEntity);
                            }
                            if (fieldName == BriviVik.Common.AllHeaderItemConstant.gcTargetName.FieldName)
                            {
                                result = GetTargetName(tde.TickEntity);
                            }
                            if (fieldName == BriviVik.Common.AllHeaderItemConstant.gcTargetPrice.FieldName)
                            {
                                result = GetTargetPrice(tde.TickEntity);
                            }
                            if (fieldName == BriviVik.Common.AllHeaderItemConstant.gcTargetFluctuationCSpread.FieldName)
                            {
                                result = GetTargetFluctuationCSpread(tde.TickEntity);
                            }
                            if (fieldName == BriviVik.Common.AllHeaderItemConstant.gcOptionCallPut.FieldName)
                            {
                                result = GetOptionCallPut(tde.TickEntity);
                            }
                        }
                        // Ends the default branch; a field with none of the four prefixes keeps
                        // the empty initial result.
                        break;
                }
            }
            catch (Exception e)
            {
                // Any formatting failure is logged and the cell shows an empty string instead of
                // breaking the paint.
                TBUtils.Log.Logger.Error($"报价异常:{e.Message}");
                // Resets the result, because an exception may be thrown after result was already
                // assigned.
                result = string.Empty;
            }
            // The caller gets either the formatted text, an empty string, or a null passed through
            // from a field or helper that returned null.
            return result;
        }

        /// <summary>
        /// Returns the option's strike price, formatted for the underlying's code ID rather than
        /// the option's own, and an empty string for non-option contracts.
        /// </summary>
        private string GetOptionStrikePrice(TickDeepLevelEntity tickEntity)
        {
            string strTemp = string.Empty;
            var contractProperty = tickEntity.GetContractProperty();

            // Null when the contract property is missing; FormatNumberString then receives a null
            // code ID.
            NativeCodeID? targetCodeID = contractProperty?.GetTargetCodeID();

            if (contractProperty?.NativeCodeProperty?.optionProperty != null)
            {
                //期权属性行权价格,股票没有行权价,为空
                strTemp = CommonHelper.FormatNumberString(contractProperty.NativeCodeProperty.optionProperty.strikePrice, targetCodeID, false);
            }

            return strTemp;
        }

        /// <summary>
        /// Returns one of two labels only for the call and put option types. Any other option type
        /// and every non-option contract give an empty string.
        /// </summary>
        private string GetOptionCallPut(TickDeepLevelEntity tickEntity)
        {
            string strTemp = string.Empty;
            var contractProperty = tickEntity.GetContractProperty();

            if (contractProperty?.NativeCodeProperty?.optionProperty != null)
            {
                //期权CALLPUT.看涨... 如果是股票的话则为空
                if (contractProperty.NativeCodeProperty.optionProperty.opType == NativeOptionType.NativeOptionType_OP_CALL)
                {
                    strTemp = "看涨";
                }
                else if (contractProperty.NativeCodeProperty.optionProperty.opType == NativeOptionType.NativeOptionType_OP_PUT)
                {
                    strTemp = "看跌";
                }
            }

            return strTemp;
        }

        /// <summary>
        /// Gives the underlying contract's symbol name, or the related code when no underlying tick
        /// is available. The result can be null, and string.Compare in the sort orders null first.
        /// </summary>
        private string GetTargetName(TickDeepLevelEntity tickEntity)
        {
            TickDeepLevelEntity targetTick = tickEntity.GetOptionTargetTick();
            if (targetTick == null)
            {
                // With no underlying tick available, the related code string is shown instead of a
                // name.
                return tickEntity.GetContractProperty()?.StrRelativeCode;
            }

            // The name comes from the underlying's tick, so it changes if that tick is replaced.
            return targetTick.StrSymbolName;
        }

        /// <summary>
        /// Returns the underlying's last price, formatted for the underlying's code ID. It is empty
        /// when there is no underlying tick.
        /// </summary>
        private string GetTargetPrice(TickDeepLevelEntity tickEntity)
        {
            string strTemp = string.Empty;

            TickDeepLevelEntity targetTick = tickEntity.GetOptionTargetTick();

            if (targetTick != null)
            {
                strTemp = CommonHelper.FormatNumberString(targetTick.Last, targetTick.CodeID, false);
            }

            return strTemp;
        }

        /// <summary>
        /// Returns the underlying's percentage change, for example 0.025 as 2.50%. It is empty
        /// without an underlying tick.
        /// </summary>
        private string GetTargetFluctuationCSpread(TickDeepLevelEntity tickEntity)
        {
            string strTemp = string.Empty;

            TickDeepLevelEntity targetTick = tickEntity.GetOptionTargetTick();

            if (targetTick != null)
            {
                strTemp = targetTick.FluctuationCSpread.ToString("P");
            }

            return strTemp;
        }

        /// <summary>
        /// Returns 0 for a null field name, row or tick. In MainView_CustomColumnSort such rows
        /// compare equal to rows whose real value is 0.
        /// </summary>
        private double GetStockFinancialValue(string fieldName, TickDeepLevelModel tick)
        {
            double valueTemp = 0;

            if (fieldName == null || tick == null || tick.TickEntity == null)
            {
                return valueTemp;
            }

            // The lookup key is the code and the exchange joined by a dot, using each value's
            // ToString.
            string strInnerCode = string.Format("{0}.{1}", tick.TickEntity.Code, tick.TickEntity.Exch);

            // Cuts off the same 10-character prefix as GetFormatDisplayText, so the display text
            // and the sort key read the same financial item.
            string strName = fieldName.Substring(10);
            // Total capital is total volume times lots per hand, for example 1200 × 100 = 120000.
            // GetContractProperty() is not null-checked here, so a missing property throws; in
            // display, GetFormatDisplayText's catch turns that into an empty cell.
            long totalCapital = tick.TickEntity.TotalVol * tick.TickEntity.GetContractProperty().HandShares;
            // The service gets the item name, the total capital and the last price, and its double
            // is returned as it is. Infinity shows as "inf" only in the final formatting branch.
            valueTemp = FinanceInfoService.Instance.GetStockFinancialDatas(strInnerCode, strName, totalCapital, tick.TickEntity.Last);

            return valueTemp;
        }

        /// <summary>
        /// Returns 0 for a null field name, row or tick, so such rows sort together with true
        /// zeros.
        /// </summary>
        private double GetQuoteIndexStrategyData(string fieldName, TickDeepLevelModel tick)
        {
            double valueTemp = 0;

            if (fieldName == null || tick == null || tick.TickEntity == null)
            {
                return valueTemp;
            }
            // Relies on the IndexData prefix also being 10 characters; the remainder is the
            // strategy group name.
            string strGroupName = fieldName.Substring(10);
            // Looked up by numeric code id and group name. The same call feeds both the cell text
            // and the sort.
            return QuoteStrategyDataService.Instance.GetQuoteIndexStrategyData(tick.TickEntity.CodeID.id, strGroupName);
        }

        /// <summary>
        /// Moving a column saves the grid layout right away and marks the workspace as changed.
        /// </summary>
        private void MainView_ColumnPositionChanged(object sender, EventArgs e)
        {
            SaveGridControlLayout();
            this.WorkspaceIsChanged = true;
        }

        /// <summary>
        /// Used with StopListenSortEvents, which removes the same two handlers; removing a handler
        /// that is not attached has no effect.
        /// </summary>
        private void ListenSortEvents()
        {
            // Removing each handler before adding it keeps the handlers from being attached twice
            // when this is called again.
            mainView.StartSorting -= MainView_StartSorting;
            mainView.StartSorting += MainView_StartSorting;

            mainView.EndSorting -= MainView_EndSorting;
            mainView.EndSorting += MainView_EndSorting;
        }

        /// <summary>
        /// Detaches both sort handlers, so grid sorts no longer set isSorting or run EndSorting.
        /// </summary>
        private void StopListenSortEvents()
        {
            mainView.StartSorting -= MainView_StartSorting;
            mainView.EndSorting -= MainView_EndSorting;
        }

        /// <summary>
        /// The flag stays set until OnSnapshotProgress clears it, not until EndSorting.
        /// </summary>
        private void MainView_StartSorting(object sender, EventArgs e)
        {
            this.isSorting = true;
        }

        /// <summary>
        /// Forwards to EndSorting, so the post-sort work can also be started without a grid event.
        /// </summary>
        private void MainView_EndSorting(object sender, EventArgs e)
        {
            this.EndSorting();
        }

        /// <summary>
        /// The order matters: flags are set first, indexes are rebuilt before the layout is saved,
        /// and the repaint and indicator resize come last.
        /// </summary>
        private void EndSorting()
        {
            // After a sort, subscription and a best-fit pass are requested again, because the row
            // order has changed.
            isSubscribe = true;
            isBestFitColumns = true;

            this.WorkspaceIsChanged = true;
            // Row indexes are rebuilt before the layout is saved, so the saved layout matches the
            // new order.
            UpdateDataIndex(false);
            SaveGridControlLayout();

            // The type menu is rebuilt from the sorted categories only while its item is hidden.
            if (tsTypeItem.Visible == false && this.ViewModel != null)
            {
                // ToList takes a copy of the sorted categories before the menu is built from them.
                LoadTypeMenuItem(ViewModel.SortedCategoryItemList.ToList());
            }

            // The repaint makes each visible cell call the display formatting again in the new row
            // order.
            mainView.Invalidate();

            // The indicator width depends only on the row count. It is recalculated here and
            // whenever the data source changes.
            ResetIndicatorWidth();
        }

        /// <summary>
        /// Snapshot progress carries the "sorting" prefix in the caption; history progress passes
        /// no message.
        /// </summary>
        private void OnSnapshotProgress(double progress)
        {
            // The first snapshot progress report clears the sorting flag set by StartSorting.
            isSorting = false;
            DepthMarketDataProgressChanged(progress, "正在排序：");
        }

        /// <summary>
        /// Unlike OnSnapshotProgress, this leaves isSorting as it is.
        /// </summary>
        private void OnHistorySnapshotProgress(double progress)
        {
            DepthMarketDataProgressChanged(progress);
        }

        /// <summary>
        /// Updates the progress bar on the UI thread, and calls RefreshSortInfo once progress
        /// reaches 1.
        /// </summary>
        private void DepthMarketDataProgressChanged(double progress, string msg = null)
        {
            // Progress callbacks can arrive off the UI thread. They are marshalled back before any
            // bar item is touched.
            if (InvokeRequired)
            {
                // BeginInvoke queues the call without waiting. On the UI thread InvokeRequired is
                // false, so the second pass goes straight to the update.
                BeginInvoke(new Action(() =>
                {
                    DepthMarketDataProgressChanged(progress, msg);
                }));
                return;
            }

            // Runs before RefreshSortInfo, so on completion the bar is hidden first.
            ShowProgress(progress, msg);

            // A progress value of 1 or more means loading is done, so the sort info is refreshed
            // only at that point.
            if (!(progress < 1))  //订阅完成
            {
                RefreshSortInfo();
            }

        }

        /// <summary>
        /// Shows the bar below 1 and hides it otherwise. A null note adds no text before the
        /// percentage.
        /// </summary>
        private void ShowProgress(double progress, string note = null)
        {
            if (progress < 1)
            {
                barItemProgress.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                // The caption is the note followed by the "P" percentage, so a progress of 0.42
                // with the sorting note shows that note followed by 42.00% under zh-CN.
                barItemProgress.Caption = $"{note}{progress:P}";
                barItemProgress.Hint = note;
            }
            else
            {
                // Any value of 1 or more hides the bar, including values above 1.
                barItemProgress.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
        }

        /// <summary>
        /// MainView的数据源改变时,自动选中首行Tick
        /// </summary>
        private void MainView_DataSourceChanged(object sender, EventArgs e)
        {
            // A new data source sets the best-fit flag, selects the first row and resizes the
            // indicator column.
            isBestFitColumns = true;
            SelectFirstTick();
            ResetIndicatorWidth();
        }

        private void ResetIndicatorWidth()
        {

            // Counts the digits of the row count. With 0 rows the string is "0", so the length is
            // 1 and (1+1)×7 = 14, which the 25 px minimum raises to 25.
            int length = mainView.RowCount.ToString().Length;
            // The width follows the digit count of the row count plus one, at 7 px per digit, with
            // a 25 px minimum, then scaled for DPI. For example, 12345 rows gives (5+1)×7 = 42,
            // which is 63 at 150% scaling.
            mainView.IndicatorWidth = (int)(Math.Max(25, (length + 1) * 7) * TBUtils.Common.Win32Helper.ScaleX);
        }

        /// <summary>
        /// 自定义字段排序
        /// </summary>
        private void MainView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Without a column, Handled stays false and the grid applies its default order.
            if (e.Column == null)
            {
                return;
            }

            // Fields that are not matched by any prefix below leave Handled false, so the grid
            // compares their values itself.
            string fieldName = e.Column.FieldName;

            // If either row is not a TickDeepLevelModel, the cast gives null and that row compares
            // as value 0.
            if (fieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.BasicData_Prefix))
            {
                double model1Value = GetStockFinancialValue(fieldName, e.RowObject1 as TickDeepLevelModel);
                double model2Value = GetStockFinancialValue(fieldName, e.RowObject2 as TickDeepLevelModel);
                // double.CompareTo puts NaN below every number and positive infinity above every
                // finite value.
                e.Result = model1Value.CompareTo(model2Value);
                e.Handled = true;
                return;
            }

            // Index-strategy columns are compared by the raw double, not by the two-decimal text
            // in the cell.
            if (fieldName.StartsWith(BriviVik.Common.AllHeaderItemConstant.IndexData_Prefix))
            {
                double model1Value = GetQuoteIndexStrategyData(fieldName, e.RowObject1 as TickDeepLevelModel);
                double model2Value = GetQuoteIndexStrategyData(fieldName, e.RowObject2 as TickDeepLevelModel);
                e.Result = model1Value.CompareTo(model2Value);
                e.Handled = true;
                return;
            }

            // GetCodeIDMark never returns null, so the emptiness checks below only have to handle
            // "".
            if (fieldName.StartsWith(AllHeaderItemConstant.Mark_Prefix))
            {
                string model1Mark = GetCodeIDMark(fieldName, e.RowObject1 as TickDeepLevelModel);
                string model2Mark = GetCodeIDMark(fieldName, e.RowObject2 as TickDeepLevelModel);

                // Rows without a mark go to the bottom in both directions. Their result is flipped
                // with the sort order, which cancels the grid's own reversal on descending sorts.
                if (string.IsNullOrEmpty(model1Mark) || string.IsNullOrEmpty(model2Mark))
                {
                    // Both marks are empty (either null or ""), so they compare equal.
                    if (model1Mark == model2Mark)
                    {
                        e.Result = 0;
                    }
                    else if (string.IsNullOrEmpty(model1Mark))
                    {
                        // Ascending, an empty first mark against "A" gives 1, so the empty row
                        // goes after. Descending gives -1, the grid reverses the order, and the
                        // empty row is still last.
                        e.Result = e.SortOrder == ColumnSortOrder.Ascending ? 1 : -1;
                    }
                    else if (string.IsNullOrEmpty(model2Mark))
                    {
                        // This is the mirror case: here the second row has no mark, so the signs
                        // are swapped.
                        e.Result = e.SortOrder == ColumnSortOrder.Ascending ? -1 : 1;
                    }
                }
                else
                {
                    // Two non-empty marks compare as culture-sensitive strings.
                    e.Result = model1Mark.CompareTo(model2Mark);
                }
                e.Handled = true;
                return;
            }

            // An extended field that matches none of the six names below falls through with
            // Handled false, leaving it to the grid.
            if (fieldName.StartsWith(AllHeaderItemConstant.ExtenedData_Prefix))
            {
                TickDeepLevelModel model1 = e.RowObject1 as TickDeepLevelModel;
                TickDeepLevelModel model2 = e.RowObject2 as TickDeepLevelModel;
                var tick1 = model1?.TickEntity;
                var tick2 = model2?.TickEntity;

                // Expiry dates are compared as text, so the order is correct only when the strings
                // share one date layout.
                if (fieldName == AllHeaderItemConstant.gcStrExpiredDate.FieldName)
                {
                    var item1Str = tick1?.GetContractProperty()?.StrExpiredDate;
                    var item2Str = tick2?.GetContractProperty()?.StrExpiredDate;

                    // string.Compare puts a null expiry date before any non-null one.
                    e.Result = string.Compare(item1Str, item2Str);
                    e.Handled = true;
                    return;
                }
                if (fieldName == AllHeaderItemConstant.gcStrikePrice.FieldName)
                {
                    // tick1 and tick2 are dereferenced without a null check; a row that is not a
                    // TickDeepLevelModel throws here, and the grid event does not catch it.
                    var firstValue = tick1.GetContractProperty()?.NativeCodeProperty?.optionProperty?.strikePrice;
                    var secondValue = tick2.GetContractProperty()?.NativeCodeProperty?.optionProperty?.strikePrice;

                    // When either strike price is missing, the row without one sorts before any
                    // row that has one, and two missing values compare equal.
                    if (firstValue.HasValue && secondValue.HasValue)
                    {
                        // With both strike prices present, the rows are ordered by the numeric
                        // strike value.
                        e.Result = firstValue.Value.CompareTo(secondValue.Value);
                    }
                    else
                    {
                        e.Result = Nullable.Compare(firstValue, secondValue);
                    }

                    e.Handled = true;
                    return;
                }
                if (fieldName == AllHeaderItemConstant.gcTargetPrice.FieldName)
                {
                    // Null when the option has no underlying tick; the row then sorts before rows
                    // that have an underlying price.
                    var temp1 = tick1.GetOptionTargetTick()?.Last;
                    var temp2 = tick2.GetOptionTargetTick()?.Last;

                    if (temp1.HasValue && temp2.HasValue)
                    {
                        e.Result = temp1.Value.CompareTo(temp2.Value);
                    }
                    else
                    {
                        e.Result = Nullable.Compare(temp1, temp2);
                    }

                    e.Handled = true;
                    return;
                }
                // Compares the underlying's raw fraction, not the percentage text in the cell.
                if (fieldName == AllHeaderItemConstant.gcTargetFluctuationCSpread.FieldName)
                {
                    var temp1 = tick1.GetOptionTargetTick()?.FluctuationCSpread;
                    var temp2 = tick2.GetOptionTargetTick()?.FluctuationCSpread;

                    if (temp1.HasValue && temp2.HasValue)
                    {
                        e.Result = temp1.Value.CompareTo(temp2.Value);
                    }
                    else
                    {
                        e.Result = Nullable.Compare(temp1, temp2);
                    }

                    e.Handled = true;
                    return;
                }
                // Rows without an underlying tick compare by their related code, which sorts among
                // the real names; a null result sorts first.
                if (fieldName == AllHeaderItemConstant.gcTargetName.FieldName)
                {
                    string targetName1 = GetTargetName(tick1);
                    string targetName2 = GetTargetName(tick2);

                    // string.Compare is culture-sensitive, so the order of names follows the
                    // current culture.
                    e.Result = string.Compare(targetName1, targetName2);
                    e.Handled = true;
                    return;
                }
                // This is the last extended branch, so it needs no return; for any other extended
                // name, Handled stays false.
                if (fieldName == AllHeaderItemConstant.gcOptionCallPut.FieldName)
                {
                    string optionCallPut1 = GetOptionCallPut(tick1);
                    string optionCallPut2 = GetOptionCallPut(tick2);

                    // GetOptionCallPut never returns null, so CompareTo is safe. Non-option rows
                    // give "" and sort before the two call/put labels.
                    e.Result = optionCallPut1.CompareTo(optionCallPut2);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Turns a mark field name into a positive mark index and returns that mark for the row's
        /// code. It returns an empty string when the index or the row is missing.
        /// </summary>
        private string GetCodeIDMark(string fieldName, TickDeepLevelModel tick)
        {
            string result = string.Empty;
            int index = 0;
            // The text after the mark prefix must parse to a positive index. If it does not parse,
            // index stays 0 and no mark is looked up.
            int.TryParse(fieldName.Replace(BriviVik.Common.AllHeaderItemConstant.Mark_Prefix, ""), out index);

            // A null row gives an empty result, so the sort pushes it to the bottom like a row
            // without a mark.
            if (index > 0 && tick != null)
            {
                // A field named with the mark prefix and then 3 has index 3 and reads mark 3 for
                // this code.
                result = CommonHelper.GetCodeIDMark(tick.TickEntity.CodeID.id, index);
            }

            // Any null from the helper becomes string.Empty, so callers and the sort comparer only
            // ever get a non-null string.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Handles only the grid control and only the name column. For any other target it leaves
        /// e.Info unset.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            //鼠标悬停名称显示市场关注度

            if (e.SelectedControl != devDgQuote)
            {
                return;
            }

            // The view is found from the mouse position, so a view that is not a GridView gets no
            // tooltip.
            GridView view = devDgQuote.GetViewAt(e.ControlMousePosition) as GridView;
            if (view == null) return;

            ToolTipControlInfo info = null;
            // Hit testing tells data cells apart from headers, the indicator and empty space.
            GridHitInfo hitInfo = view.CalcHitInfo(e.ControlMousePosition);
            // Only data cells of the contract-name column get a tooltip; negative handles are
            // group or special rows.
            if (hitInfo.HitTest == GridHitTest.RowCell && hitInfo.RowHandle >= 0 && hitInfo.Column != null && hitInfo.Column.FieldName == "TickEntity.StrSymbolName")
            {
                // A row that is not a TickDeepLevelModel ends the handler without a tooltip.
                TickDeepLevelModel row = mainView.GetRow(hitInfo.RowHandle) as TickDeepLevelModel;
                if (row == null)
                    return;

                // The tooltip shows the contract name followed by its marks details, when a
                // comment exists for that code.
                string name = $"{row.TickEntity.StrSymbolName}";

                // The comment is looked up by the code's id; with no comment, the tooltip shows
                // only the name.
                CodeCommentEntity comments = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetCodeComment(row.TickEntity.CodeID.id);
                if (comments != null)
                    name = name + " " + comments.GetMarksDetails();

                // The same text goes into the SuperToolTip and into the plain ToolTipControlInfo
                // text.
                DevExpress.Utils.SuperToolTip sTooltip = new DevExpress.Utils.SuperToolTip();
                DevExpress.Utils.SuperToolTipSetupArgs args = new DevExpress.Utils.SuperToolTipSetupArgs();
                args.Contents.Text = name;
                sTooltip.Setup(args);
                // Using the row handle as the tooltip object makes the tooltip update when the
                // pointer moves to another row.
                info = new DevExpress.Utils.ToolTipControlInfo(hitInfo.RowHandle, name);
                // The type is set to Standard while a SuperTip is also attached.
                info.ToolTipType = DevExpress.Utils.ToolTipType.Standard;
                info.SuperTip = sTooltip;
            }

            // When the pointer is not over a name cell, info stays null and e.Info is left as it
            // was.
            if (info != null)
            {
                e.Info = info;
            }
        }
    }
}
