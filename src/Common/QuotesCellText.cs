/*
 * Turns one quote row and one column field name into the text shown in that grid cell.
 * GetFormatDisplayText matches exact "TickEntity.*" names against properties of the row's tick
 * entity and formats them through CommonHelper. Names starting with "Mark"/"Remark", "BasicData.",
 * "IndexData." or "ExData." go to the helpers below, which read code marks, stock financial data
 * from FinanceInfoService, indicator results from the dictionary the caller passes in, or option
 * and underlying details. Any exception while formatting is logged and the cell gets an empty
 * string. No state is kept between calls.
 */
using System;
using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Option;
using TBPlus.Services;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBUtils.Common;
using TBUtils.Log;
using tbnative;

namespace DalnoTia.Modules.Quote.Common
{
    /// <summary>
    /// Static formatting helpers for the quote grid; every method works only from its arguments and
    /// from shared helper services.
    /// </summary>
    public static class QuotesCellText
    {
        #region 线程安全
        /// <summary>
        ///根据指标表头与报价对象，格式化显示内容
        /// </summary>
        /// <param name="fieldName">表头名称，必须用FieldName</param>
        /// <param name="tde">报价信息实体</param>
        /// <param name="quotesType">所在的报价页签</param>
        /// <returns></returns>
        public static string GetFormatDisplayText(string fieldName, TickDeepLevelModel tde, QuotesType quotesType, QuotesTypeIndexCalcResultDictionary indexCalcResultDic)
        {
            // Returns false for a null entity and also when GetContractProperty returns null,
            // because the ?. yields a null bool? and null == true is false. Only the limit, close
            // and settle cases use it, as the flag passed to FormatNumberStringZero.
            bool IsTB000(TickDeepLevelEntity tickEntity)
            {
                if (tickEntity == null)
                    return false;
                return tickEntity.GetContractProperty()?.IsTB000 == true;
            }

            // True only for the two index exchanges otTBIndex and otTBBlockIndex, so index rows
            // show "-" in the best bid/ask price and volume columns.
            bool IsTBIndex(NativeCodeID codeID)
            {
                return codeID.exch == NativeExchange.otTBIndex || codeID.exch == NativeExchange.otTBBlockIndex;
            }

            //报价格式化
            string GetBidAsk0(double dValue)
            {
                // This local function captures tde from the enclosing call, so it always tests the
                // current row's CodeID; prices use the contract property for formatting.
                if (IsTBIndex(tde.TickEntity.CodeID))
                    return "-";
                else
                    return CommonHelper.FormatNumberString(dValue, tde.TickEntity.GetContractProperty());
            }

            //报价量
            string GetBidAskVol0(double dValue)
            {
                // Volumes take the same "-" rule for index rows; other rows go through
                // NumericToEmptyString and then ToString on whatever it returns.
                if (IsTBIndex(tde.TickEntity.CodeID))
                    return "-";
                else
                    return CommonHelper.NumericToEmptyString(dValue).ToString();
            }

            // Starts empty so that a field name matched by no case or prefix returns an empty
            // string.
            var displayText = string.Empty;

            // The try covers every branch, including null dereferences of tde or TickEntity and
            // failures inside the helpers.
            try
            {

                // Read once for the stock checks and the mark lookup; a null tde or TickEntity
                // throws here and ends in the catch, giving an empty cell.
                var codeID = tde.TickEntity.CodeID;

                // C# string switches compare exactly and case-sensitively, so a column must pass
                // the same FieldName spelling used in these cases. The IsStockContract checks
                // below make stock rows show "-" in open interest, pre-settle and fluctuation
                // columns.
                switch (fieldName)
                {
                    #region 基础数据
                    case "SortIndex":
                        // string.Format with "{0}" gives the plain default text of SortIndex.
                        displayText = string.Format("{0}", tde.SortIndex);
                        break;
                    case "TickEntity.Code":
                        displayText = tde.TickEntity.Code;
                        break;
                    case "TickEntity.StrSymbolName":
                        // The name is followed by whatever star string CodeMarkHelper returns for
                        // this code id.
                        displayText = tde.TickEntity.StrSymbolName + CodeMarkHelper.GetMarkStarStr(codeID.id);
                        break;
                    case "TickEntity.CustomField1":
                        displayText = tde.TickEntity.CustomField1;
                        break;
                    case "TickEntity.CustomField2":
                        displayText = tde.TickEntity.CustomField2;
                        break;
                    case "TickEntity.CustomField3":
                        displayText = tde.TickEntity.CustomField3;
                        break;
                    case "TickEntity.Last":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.Last, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.FluctuationC":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.FluctuationC, tde.TickEntity.GetContractProperty(), true);
                        break;
                    case "TickEntity.FluctuationCSpread":
                        // The "P" format multiplies by 100 and adds the culture's percent sign,
                        // e.g. 0.0123 shows as 1.23% under en-US.
                        displayText = tde.TickEntity.FluctuationCSpread.ToString("P");
                        break;
                    case "TickEntity.FluctuationSpread":
                        displayText = codeID.IsStockContract() ? "-" : tde.TickEntity.FluctuationSpread.ToString("P");
                        break;
                    case "TickEntity.TickVol":
                        displayText = CommonHelper.NumericToEmptyString(tde.TickEntity.TickVol).ToString();
                        break;
                    case "TickEntity.NetMarketValue":
                        // Market value, profit and position pass IsDisplayZero and 0 decimals,
                        // while the NetLeverSort column reads NetLever and uses 3 decimals.
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.NetMarketValue, tde.TickEntity.IsDisplayZero, 0);
                        break;
                    case "TickEntity.NetLeverSort":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.NetLever, tde.TickEntity.IsDisplayZero, 3);
                        break;
                    case "TickEntity.TodayProfit":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.TodayProfit, tde.TickEntity.IsDisplayZero, 0);
                        break;
                    case "TickEntity.NetPosition":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.NetPosition, tde.TickEntity.IsDisplayZero, 0);
                        break;
                    case "TickEntity.TotalVol":
                        // Volume, open capital and turnover share TurnOverFormatString rather than
                        // price formatting.
                        displayText = CommonHelper.TurnOverFormatString(tde.TickEntity.TotalVol);
                        break;
                    case "TickEntity.QuantityRange":
                        // If NumericToEmptyString returns a string, the N2 specifier has no effect
                        // because strings are not IFormattable; a numeric result gets two decimals
                        // with group separators. The same holds for the P and N4 cases below.
                        displayText = string.Format("{0:N2}", CommonHelper.NumericToEmptyString(tde.TickEntity.QuantityRange));
                        break;
                    case "TickEntity.OpenInt":
                        displayText = codeID.IsStockContract() ? "-" : CommonHelper.NumericToEmptyString(tde.TickEntity.OpenInt).ToString();
                        break;
                    case "TickEntity.OpenCapital":
                        displayText = codeID.IsStockContract() ? "-" : CommonHelper.TurnOverFormatString(tde.TickEntity.OpenCapital);
                        break;
                    case "TickEntity.OpenIntChg":
                        displayText = codeID.IsStockContract() ? "-" : string.Format("{0}", tde.TickEntity.OpenIntChg);
                        break;
                    case "TickEntity.OpenIntChgRange":
                        displayText = codeID.IsStockContract() ? "-" : CommonHelper.OpenIntChgRangeToEmptyString(tde.TickEntity.OpenIntChgRange);
                        break;
                    case "TickEntity.TurnOver":
                        displayText = CommonHelper.TurnOverFormatString(tde.TickEntity.TurnOver);
                        break;
                    case "TickEntity.Bid0":
                        // Bid and ask go through the local helpers so index rows get "-" instead
                        // of a formatted price.
                        displayText = GetBidAsk0(tde.TickEntity.Bid0);
                        break;
                    case "TickEntity.BidVol0":
                        displayText = GetBidAskVol0(tde.TickEntity.BidVol0);
                        break;
                    case "TickEntity.Ask0":
                        displayText = GetBidAsk0(tde.TickEntity.Ask0);
                        break;
                    case "TickEntity.AskVol0":
                        displayText = GetBidAskVol0(tde.TickEntity.AskVol0);
                        break;
                    case "TickEntity.Fluctuation":
                        displayText = codeID.IsStockContract() ? "-" : CommonHelper.FormatNumberString(tde.TickEntity.Fluctuation, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.AvgPrice":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.AvgPrice, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.High":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.High, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.Low":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.Low, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.Open":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.Open, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.PreClosePrice":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.PreClosePrice, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.PreSettlePrice":
                        displayText = codeID.IsStockContract() ? "-" : CommonHelper.FormatNumberString(tde.TickEntity.PreSettlePrice, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.CommitteeThan":
                        displayText = string.Format("{0:P}", CommonHelper.NumericToEmptyString(tde.TickEntity.CommitteeThan));
                        break;
                    case "TickEntity.StockAmplitude":
                        displayText = string.Format("{0:P}", CommonHelper.NumericToEmptyString(tde.TickEntity.StockAmplitude));
                        break;
                    case "TickEntity.UpperLimit":
                        // Limit, close and settle prices use FormatNumberStringZero, which also
                        // receives the IsTB000 flag; this group of four cases is the only use of
                        // that flag.
                        displayText = CommonHelper.FormatNumberStringZero(tde.TickEntity.UpperLimit, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.LowerLimit":
                        displayText = CommonHelper.FormatNumberStringZero(tde.TickEntity.LowerLimit, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.TodayClose":
                        displayText = CommonHelper.FormatNumberStringZero(tde.TickEntity.TodayClose, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.SettlePrice":
                        displayText = CommonHelper.FormatNumberStringZero(tde.TickEntity.SettlePrice, IsTB000(tde.TickEntity), tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.ValidDays":
                        displayText = tde.TickEntity.ValidDays.ToString();
                        break;
                    case "TickEntity.InnerVol":
                        // InnerVol is printed as is, with two decimals and a literal "%". There is
                        // no scaling by 100 as with "P", so 23.456 shows as 23.46%.
                        displayText = string.Format("{0:F2}%", tde.TickEntity.InnerVol);
                        break;
                    case "TickEntity.InnerValue":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.InnerValue, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.TimeValue":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.TimeValue, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.AbstractPrice":
                        displayText = CommonHelper.FormatNumberString(tde.TickEntity.AbstractPrice, tde.TickEntity.GetContractProperty());
                        break;
                    case "TickEntity.TotalVolRadio":
                        // This ratio and the Greeks below are shown with four decimals.
                        displayText = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.TotalVolRadio));
                        break;
                    case "TickEntity.Delta":
                        displayText = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Delta));
                        break;
                    case "TickEntity.Gamma":
                        displayText = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Gamma));
                        break;
                    case "TickEntity.Theta":
                        displayText = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Theta));
                        break;
                    case "TickEntity.Vega":
                        displayText = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Vega));
                        break;
                    case "TickEntity.Rho":
                        displayText = string.Format("{0:N4}", CommonHelper.NumericToEmptyString(tde.TickEntity.Rho));
                        break;
                    case "TickEntity.Exch":
                        displayText = CommonHelper.GetExchangePlaceName(tde.TickEntity.Exch);
                        break;
                    case "TickEntity.StatusDesc":
                        // The status text comes from the entity's own GetMarketStatus, not from a
                        // stored field.
                        displayText = tde.TickEntity.GetMarketStatus();
                        break;
                    case "TickEntity.Time":
                        // A Time of 0 shows "-". Any other value is converted by
                        // LongDateToDateTimeWithMS and printed with milliseconds after a space.
                        displayText = tde.TickEntity.Time == 0 ? "-" : string.Format("{0:yyyy-MM-dd HH:mm:ss fff}", ClientUtils.LongDateToDateTimeWithMS(tde.TickEntity.Time));
                        break;
                    #endregion

                    // Prefix dispatch; "Mark"/"Remark" is tested first, and a name that matches no
                    // prefix leaves displayText empty.
                    default://分类处理
                        #region 处理策略值
                        // "Remark…" names also go to GetCodeIDMark; that method parses an index
                        // only for names starting with "Mark", so remark columns use index 0.
                        if (fieldName.StartsWith("Mark") || fieldName.StartsWith("Remark"))//处理报价标记
                            displayText = GetCodeIDMark(fieldName, tde);
                        #region 指标数据
                        else if (fieldName.StartsWith("BasicData."))
                        {
                            // "BasicData." is exactly 10 characters, so this leaves the item key,
                            // e.g. "市盈率". GetStockFinancialValue strips the same prefix again to
                            // fetch the value.
                            string valueID = fieldName.Substring(10);
                            // The value is fetched before the key decides how to display it, so
                            // every branch below formats the same number.
                            var dataNumber = GetStockFinancialValue(fieldName, tde);
                            // Keys containing "时间" are treated as Unix milliseconds.
                            // Convert.ToInt64 rounds the double and throws OverflowException on
                            // NaN, infinity or out-of-range values, which the catch turns into an
                            // empty cell.
                            if (valueID.Contains("时间"))
                                displayText = NormalCommon.UnixMillTimeToSecFormatString(Convert.ToInt64(dataNumber));
                            else if (valueID == "换手率" || valueID == "销售毛利率" || valueID == "加权净资产收益率"
                                || valueID == "资产负债比率" || valueID == "股东权益比" || valueID == "营业总收入同比"
                                || valueID == "归母净利润同比")
                                displayText = string.Format("{0:P}", CommonHelper.NumericToEmptyString(dataNumber, false));
                            else if (valueID == "市盈率" || valueID == "市净率")
                                displayText = string.Format("{0:F2}", CommonHelper.NumericToEmptyString(dataNumber, false));
                            else if (valueID == "每股收益" || valueID == "每股净资产" || valueID == "每股公积金")
                            {
                                // The "-" check works only if NumericToEmptyString returns that
                                // string; any other value gets two decimals and the "元" suffix.
                                object value = CommonHelper.NumericToEmptyString(dataNumber, false);
                                displayText = value.Equals("-") ? "-" : string.Format("{0:F2}元", value);
                            }
                            else
                                displayText = double.IsInfinity(dataNumber) ? "inf" : CommonHelper.TurnOverFormatString(dataNumber, false);
                        }
                        #endregion
                        #region 行情指标策略结果数据
                        else if (fieldName.StartsWith("IndexData."))
                        {
                            //1.PE 2.ROE
                            IIndexValue ResultObject = GetQuoteIndexStrategyData(fieldName, tde, quotesType, indexCalcResultDic);

                            // A missing result shows "-"; otherwise the IIndexValue's own ToString
                            // decides the text.
                            displayText = ResultObject == null ? "-" : ResultObject.ToString();
                        }
                        #endregion 结束
                        #region 处理行情扩展数据
                        else if (fieldName.StartsWith("ExData."))
                        {
                            // Each ExData field is compared with a header constant's FieldName in
                            // separate if statements; an ExData name equal to none of them leaves
                            // the text empty.
                            if (fieldName == AllHeaderItemConstant.gcStrExpiredDate.FieldName)
                                displayText = tde.TickEntity.GetContractProperty()?.StrExpiredDate;
                            if (fieldName == AllHeaderItemConstant.gcStrikePrice.FieldName)
                                displayText = GetOptionStrikePrice(tde.TickEntity);
                            if (fieldName == AllHeaderItemConstant.gcTargetName.FieldName)
                                displayText = GetTargetName(tde.TickEntity);
                            if (fieldName == AllHeaderItemConstant.gcTargetPrice.FieldName)
                                displayText = GetTargetPrice(tde.TickEntity);
                            if (fieldName == AllHeaderItemConstant.gcTargetFluctuationCSpread.FieldName)
                                displayText = GetTargetFluctuationCSpread(tde.TickEntity);
                            if (fieldName == AllHeaderItemConstant.gcOptionCallPut.FieldName)
                                displayText = GetOptionCallPut(tde.TickEntity);
                        }
                        #endregion
                        #endregion

                        // The break ends the whole default branch, including the prefix cases.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with no stack trace, and the cell falls
                // back to an empty string.
                Logger.Error(string.Format("报价异常:{0}", ex.Message));
                displayText = string.Empty;
            }
            return displayText;
        }

        /// <summary>
        /// 获取报价标记
        /// 20151020修改:报价标记一行只区第一个标记
        /// 20180124修改:为了可以显示多个标记新增填写序号,无填序号默认用第一个
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tick"></param>
        /// <returns></returns>
        public static string GetCodeIDMark(string fieldName, TickDeepLevelModel tick)
        {
            // A null row yields an empty mark instead of an exception.
            if (tick == null)
                return string.Empty;
            string ShowText = string.Empty;
            int nIndex = 0;
            // "Mark3" gives index 3. For a bare "Mark" or a non-numeric suffix, TryParse fails and
            // sets nIndex to 0, so the first mark is used. Replace removes every "Mark"
            // occurrence, not only the prefix.
            if (fieldName.StartsWith("Mark")) int.TryParse(fieldName.Replace("Mark", ""), out nIndex);
            ShowText = CodeMarkHelper.GetCodeIDMark(tick.TickEntity.CodeID.id, nIndex);
            // A null or empty mark is returned as an empty string, so callers never get null.
            if (!string.IsNullOrEmpty(ShowText))
                return ShowText;
            return string.Empty;
        }

        /// <summary>
        /// 获取股票财务数据
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tick"></param>
        /// <returns></returns>
        public static double GetStockFinancialValue(string fieldName, TickDeepLevelModel tick)
        {
            // Returns 0 when the field name, row or entity is null.
            double value = 0;
            if (fieldName == null || tick == null || tick.TickEntity == null)
                return value;
            // The lookup key is the code and exchange joined by a dot.
            string strSymbolName = string.Format("{0}.{1}", tick.TickEntity.Code, tick.TickEntity.Exch);
            // This assumes the caller's "BasicData." prefix, which is 10 characters; a shorter
            // name makes Substring throw.
            string valueID = fieldName.Substring(10);
            // Total volume is multiplied by the contract's HandShares, e.g. 1,200 × 100 = 120,000,
            // and passed with Last to the finance service. A null contract property throws here.
            long lLast = tick.TickEntity.TotalVol * tick.TickEntity.GetContractProperty().HandShares;
            value = FinanceInfoService.Instance.GetStockFinancialDatas(strSymbolName, valueID, lLast, tick.TickEntity.Last);
            return value;
        }

        /// <summary>
        /// 获取行情指标策略数据
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tick"></param>
        /// <param name="quotesType"></param>
        /// <returns></returns>
        public static IIndexValue GetQuoteIndexStrategyData(string fieldName, TickDeepLevelModel tick, QuotesType quotesType, QuotesTypeIndexCalcResultDictionary indexCalcResultDic)
        {
            // A null return makes GetFormatDisplayText show "-".
            if (fieldName == null || tick == null || tick.TickEntity == null || quotesType == null)
                return null;
            // "IndexData." is also 10 characters, so this leaves the indicator id.
            string indexID = fieldName.Substring(10);
            // Results are keyed by page tab, code id and indicator id, so the same contract can
            // hold different results on different tabs.
            IIndexValue ResultObject = indexCalcResultDic.ReadCalcResult(quotesType, tick.TickEntity.CodeID.id, indexID);

            return ResultObject;
        }

        #region 行情扩充表头
        /// <summary>
        /// 获取期权的行权价
        /// </summary> 
        private static string GetOptionStrikePrice(TickDeepLevelEntity tickEntity)
        {
            // Stays empty when the contract has no option property, e.g. for a non-option row.
            string strikePrice = string.Empty;
            var contract = tickEntity.GetContractProperty();
            if (contract?.NativeCodeProperty?.optionProperty != null)
            {
                // The strike is formatted using the underlying's code id from GetTargetCodeID
                // rather than the option's own contract property.
                strikePrice = CommonHelper.FormatNumberString(contract.NativeCodeProperty.optionProperty.strikePrice, tickEntity.GetContractProperty()?.GetTargetCodeID());
            }

            return strikePrice;
        }

        /// <summary>
        /// 获取期权的标的名称
        /// </summary>
        /// <param name="tickEntity"></param>
        /// <returns></returns>
        public static string GetTargetName(TickDeepLevelEntity tickEntity)
        {
            string optionTargetName = string.Empty;

            // OptionHelper resolves the underlying's tick for this option.
            var optionTargetTick = OptionHelper.GetOptionTargetTick(tickEntity);
            // With no underlying tick, the name falls back to the contract's StrRelativeCode,
            // which can be null if the contract property is null.
            if (optionTargetTick == null)
                return tickEntity.GetContractProperty()?.StrRelativeCode;
            return optionTargetTick.StrSymbolName;
        }

        /// <summary>
        /// 获取期权的标的当前价格
        /// </summary>
        private static string GetTargetPrice(TickDeepLevelEntity tickEntity)
        {
            string TargetPrice = string.Empty;

            var optionTargetTick = OptionHelper.GetOptionTargetTick(tickEntity);

            // No underlying tick leaves the price empty; otherwise Last is formatted with the
            // underlying's own code id.
            if (optionTargetTick != null)
            {
                TargetPrice = CommonHelper.FormatNumberString(optionTargetTick.Last, optionTargetTick.CodeID);
            }
            return TargetPrice;
        }

        /// <summary>
        /// 格式化涨幅显示
        /// </summary>
        private static string GetTargetFluctuationCSpread(TickDeepLevelEntity tickEntity)
        {
            string displayText = string.Empty;

            var optionTargetTick = OptionHelper.GetOptionTargetTick(tickEntity);

            if (optionTargetTick != null)
            {
                // The underlying's change uses the same "P" format as the row's own
                // FluctuationCSpread column.
                displayText = optionTargetTick.FluctuationCSpread.ToString("P");
            }

            return displayText;
        }

        /// <summary>
        ///获取看涨看跌
        /// </summary>
        public static string GetOptionCallPut(TickDeepLevelEntity tickEntity)
        {
            string optionCallPutStr = string.Empty;

            var contract = tickEntity.GetContractProperty();
            // Rows with no option property get an empty string.
            if (contract?.NativeCodeProperty?.optionProperty != null)
            {
                var opType = contract.NativeCodeProperty.optionProperty.opType;

                // "看涨" means call and "看跌" means put; any other opType value leaves the text
                // empty.
                if (opType == NativeOptionType.opTypeCall)
                    optionCallPutStr = "看涨";
                else if (opType == NativeOptionType.opTypePut)
                    optionCallPutStr = "看跌";
            }

            return optionCallPutStr;
        }
        #endregion

        #endregion
    }
}
