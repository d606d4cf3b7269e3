/*
 * Checks index setting data without any UI: the migration of stored v1 tactic settings, and the
 * text form of weighted constituent lists in ConstituentGroup.
 */
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Entities.Quote;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Xunit;

namespace Quote.Tests
{
    public class IndexSettingTests
    {
        [Fact]
        public void EnsureMigrate_turns_v1_variable_names_into_vars_once()
        {
            // Version v1.0 marks a setting whose tactics still keep their outputs in VarNames.
            var setting = new QuotesIndexSetting { IndexConfig = new QuoteIndexConfig { Version = "v1.0" } };
            setting.TacticIndexs.Add(new TacticIndex { TacticCode = "MA", VarNames = new List<string> { "MA5", "MA10" } });
            // A tactic that already holds Vars must come through the migration unchanged.
            var kept = new TacticIndex { TacticCode = "KD", Vars = { new FormulaVarItem { Name = "K" } } };
            setting.TacticIndexs.Add(kept);

            Assert.True(setting.EnsureMigrate());
            Assert.Equal("v2.0", setting.IndexConfig.Version);
            Assert.Equal(new[] { "MA5", "MA10" }, setting.TacticIndexs[0].Vars.Select(x => x.Name));
            Assert.Equal(new[] { "K" }, kept.Vars.Select(x => x.Name));
            // A second call returns false because the version is now v2.0, and on a null setting
            // the extension returns false rather than throwing.
            Assert.False(setting.EnsureMigrate());
            Assert.False(((QuotesIndexSetting)null).EnsureMigrate());
        }

        [Fact]
        public void Constituent_weights_are_written_as_lines_and_read_back()
        {
            var group = new ConstituentGroup { TimeString = "09:00" };
            // Entries end with a semicolon; code and weight are split by a comma or a space, and
            // the exchange suffix may be left out.
            group.FormattedContracts = "rb2505.SHFE, 0.6;\r\nm2505 0.4;\r\n";
            var items = group.DeserializeFormatContracts("IDX").ToList();
            Assert.Equal(new[] { "螺纹钢2505", "豆粕2505" }, items.Select(x => x.StrSymbolName));
            Assert.Equal(new[] { 0.6, 0.4 }, items.Select(x => x.Weight));

            group.SerializeFormatContracts();
            // Serialising rewrites each entry as code.exchange,weight, adding DCE to m2505;
            // newlines are normalised to CRLF first, so the check holds whichever newline is
            // written.
            Assert.Equal("\r\nrb2505.SHFE,0.6;\r\nm2505.DCE,0.4;\r\n", group.FormattedContracts.Replace("\n", "\r\n").Replace("\r\r", "\r"));
        }

        [Fact]
        public void Unknown_constituent_code_is_reported_and_dropped()
        {
            var messages = new List<string>();
            // Shown is replaced to capture messages instead of displaying them, and it is reset in
            // finally.
            TBUtils.Common.ClientMessage.Shown = (title, msg) => messages.Add(msg);
            try
            {
                var group = new ConstituentGroup { TimeString = "09:00", FormattedContracts = "XX999,1;\nrb2505,1;" };
                var items = group.DeserializeFormatContracts("IDX").ToList();
                // The unknown code is dropped while the valid one is kept, and one message names
                // the bad code.
                Assert.Single(items);
                Assert.Single(messages);
                Assert.Contains("XX999", messages[0]);
            }
            finally
            {
                TBUtils.Common.ClientMessage.Shown = null;
            }
        }
    }
}
