/*
 * Builds a custom board with two codes, exports it with its template to a signed file, then
 * imports that content back twice: once appending to the board's current codes and once overriding
 * them. It then checks that the imported board is linked to the futures template and has a saved
 * layout. Everything runs inside Isolated.Run, and TemplateServiceTests.Load comes first so that
 * templates and code properties exist.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using BriviVik.Base;
using BriviVik.Common;
using BriviVik.Modules.KChart.Services;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.Services;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    public class BoardExchangeTests
    {
        [Fact]
        public void Exported_boards_are_imported_back_appending_or_overriding_codes()
        {
            Isolated.Run(() =>
            {
                TemplateServiceTests.Load();
                // The catalog spans the export service's assembly and the one holding SysGlobals,
                // so parts declared in either assembly are composed together.
                var container = new CompositionContainer(new AggregateCatalog(
                    new AssemblyCatalog(typeof(QuoteBoardExportService).Assembly), new AssemblyCatalog(typeof(SysGlobals).Assembly)));
                // Local helpers look a code up in NativeQuoteSource; Id gives the numeric id the
                // assertions compare, and Code gives the whole id stored in a board's code list.
                long Id(string code) => NativeQuoteSource.FindProperty(code).codeId.id;
                NativeCodeID Code(string code) => NativeQuoteSource.FindProperty(code).codeId;

                var item = new CustomQuoteItem { Title = "自选1", GroupName = "我的分组", CodeList = { Code("rb2505"), Code("m2505") } };
                SysGlobals.CustomQuoteList.Single().CustomQuoteItems.Add(item);
                var board = new QuotesType { Type = EQuotesType.Custom, CustomQuotesID = item.ID, Title = item.Title };

                var file = Path.Combine(CommonWorkDatas.Root, "boards.qst");
                container.GetExportedValue<IQuoteBoardExportService>().Export(new QuoteBoardExportOption
                {
                    CheckedQuotesTypeList = { board },
                    FileName = file,
                    EnableExportTemplate = true,
                });
                // The export stores the board content as extended info of a signed file under the
                // QSTID key; reading it back gives the text that the import consumes.
                var content = TacticService.Instance.ReadExtInfoFromSignedFile(file, QuoteBoardExportOption.QSTID);
                Assert.Contains("自选1", content);

                // Here the board has another id than in the file, as on another machine.
                item.ID = System.Guid.NewGuid().ToString();
                var import = container.GetExportedValue<IQuoteBoardImportService>();
                // The board now holds only cu2505, so an appending import must keep it first: the
                // expected order is cu2505, rb2505, m2505.
                item.CodeList = new List<NativeCodeID> { Code("cu2505") };
                import.Import(new QuoteBoardImportOption { BoardContentList = { content } }, out var messages);
                Assert.Empty(messages);
                Assert.Equal(new[] { Id("cu2505"), Id("rb2505"), Id("m2505") }, item.CodeList.Select(x => x.id));

                // Reset to cu2505 again; with OverrideOnGoods the imported codes replace the list,
                // so cu2505 is dropped.
                item.CodeList = new List<NativeCodeID> { Code("cu2505") };
                import.Import(new QuoteBoardImportOption { BoardContentList = { content }, OverrideOnGoods = true }, out messages);
                Assert.Equal(new[] { Id("rb2505"), Id("m2505") }, item.CodeList.Select(x => x.id));

                // The imported board is linked to the exported template.
                var imported = new QuotesType { Type = EQuotesType.Custom, CustomQuotesID = item.ID, Title = item.Title,
                    ParentID = new QuotesType { Type = EQuotesType.Custom, Title = "我的分组", CustomGroup = "我的分组",
                        ParentID = new QuotesType { Type = EQuotesType.Custom, Title = "自定义" } } };
                // The expected board carries the parent chain group "我的分组" under "自定义", the path
                // the imported board is looked up by.
                Assert.Equal(TemplateServiceTests.FuturesTemplate, SystemBoardMapService.Instance.SafeGetRelation(imported, ESearchMapWithTemplateType.Quote).SystemTemplateId);
                // ... by a link of its own, which the second import kept; its imported layout is saved for the next start.
                Assert.Equal(imported, SystemBoardMapService.Instance.SafeGetRelation(imported, ESearchMapWithTemplateType.Quote).Board);
                Assert.True(DalnoTia.Modules.Quote.Services.Layouts.LayoutService.Instance.ExistsLayoutFile(imported));
                // The import must not have added a second custom quote list.
                Assert.Single(SysGlobals.CustomQuoteList);
            });
        }
    }
}
