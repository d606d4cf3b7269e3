/*
 * Converts a constituent group's weighted contracts to and from text, with one "code,weight;"
 * entry per line. Serializing writes FormattedContracts from the items. Deserializing parses
 * FormattedContracts, drops lines whose code is unknown after showing an error message, and
 * replaces the group's items with the rest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BriviVik.Common.Quote;
using BriviVik.Modules.Entities.Quote;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public static class SerializeFormatExtensions
    {
        /// <summary>
        /// contract1,weight1; (one contract per line)
        /// </summary>
        static readonly string FORMAT = "{0}" + Seperator1 + "{1}" + Seperator2;
        const char Seperator1 = ',';
        const char Seperator2 = ';';

        public static void SerializeFormatContracts(this ConstituentGroup group)
        {
            var builder = new StringBuilder();
            // 让合约设置始终从下一行开始，这样便于对齐
            builder.AppendLine();
            group.ConstituentWeightItems.Aggregate(builder, (seed, x) =>
            {
                seed.AppendFormat(CultureInfo.InvariantCulture, FORMAT, x.CodeID.GetCodeExch(), x.Weight);
                seed.AppendLine();
                return seed;
            });
            group.FormattedContracts = builder.ToString();
        }

        public static IEnumerable<ConstituentWeightItem> DeserializeFormatContracts(this ConstituentGroup group, string settingCode)
        {
            // Splits on both CR and LF and removes empty entries, so the leading blank line and
            // Windows line breaks produce no empty items.
            var formalWeights = group.FormattedContracts
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x =>
                {
                    // Space is also a separator, so "X, 0.5;" yields the same two tokens as
                    // "X,0.5;".
                    var ctWeight = x.Split(new[] { Seperator1, Seperator2, ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var code = ctWeight[0];
                    if (!code.TryGetCodeProperty(out var property, out _))
                    {
                        TBUtils.Common.ClientMessage.ShowMessage(BriviVik.Common.Properties.Resource.ErrorString,
                        tbnative.ENotifyMsgType.MsgType_ERROR,
                        tbnative.ENotifyMsgLevel.MsgLevel_Normal,
                        string.Format(DalnoTia.Modules.Quote.Properties.Resource.CannotFoundContractFormatString, settingCode, group.TimeString, code));
                        return null;
                    }
                    // Invariant culture matches the serializer. A non-numeric weight makes
                    // double.Parse throw; because ToArray runs before Clear, the group's items are
                    // then left unchanged.
                    var weight = double.Parse(ctWeight[1], CultureInfo.InvariantCulture);

                    return new ConstituentWeightItem
                    {
                        CodeID = property.codeId,
                        StrSymbolName = property.symbolName,
                        Weight = weight
                    };
                })
                .Where(x => x != null).ToArray();
            // Replaces the items only after every line has been parsed.
            group.ConstituentWeightItems.Clear();
            group.ConstituentWeightItems.AddRange(formalWeights);
            return formalWeights;
        }
    }
}
