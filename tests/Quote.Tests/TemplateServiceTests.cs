/*
 * Tests how the quote module loads templates. They cover seeding the system templates and mapper
 * files, resolving a board's template and columns, backing up a duplicate template id, merging a
 * newer bundled board map, keeping per-board layouts across two starts, saving a new template, and
 * falling back through K-chart relations. Each test runs its body through Isolated.Run, prepares
 * any files first, then calls Load so startup sees them. Board looks up boards, and WaitFor waits
 * for files that are written in the background.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BriviVik.Base;
using BriviVik.Common;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Messages;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.Services.Layouts;
using Xunit;

namespace Quote.Tests
{
    public class TemplateServiceTests
    {
        /// <summary>
        /// Ids of two bundled system templates. FuturesTemplate is also the file name of the
        /// bundled .st file that the duplicate-id test copies.
        /// </summary>
        internal static readonly Guid FuturesTemplate = new Guid("3ce1971c-23f9-4fbd-8359-ce5643114224");
        internal static readonly Guid StockTemplate = new Guid("394b5a4f-b269-43e4-8a73-22b6f9e01e8d");

        /// <summary>
        /// Evaluated on each access, so it follows whatever CommonWorkDatas.Root is current inside
        /// the running test.
        /// </summary>
        internal static string TemplatesDir => Path.Combine(CommonWorkDatas.Root, "Quotes", "Templates");

        /// <summary>
        /// Flattens every first-step quote type with its children and grandchildren, then picks the
        /// one whose NativeSecDataID equals id. Single throws if the id is missing or matches
        /// twice. The Repeat(..., 1).SelectMany wrapper yields the same list unchanged.
        /// </summary>
        internal static QuotesType Board(string id) =>
            Enumerable.Repeat(QuotesTypeHelper.GetAllFirstStepQuoteTypes(), 1).SelectMany(x => x)
                .SelectMany(l1 => new[] { l1 }.Concat(l1.GetChildQuotesTypes()).Concat(l1.GetChildQuotesTypes().SelectMany(l2 => l2.GetChildQuotesTypes())))
                .Single(x => x.NativeSecDataID == id);

        /// <summary>
        /// The order matters: templates are initialised first, then the layout services load, and
        /// the call blocks until the K-chart relations finish loading, so the assertions that
        /// follow see fully loaded services.
        /// </summary>
        internal static void Load()
        {
            SystemTemplateHelper.Init();
            ServiceLoader.LoadLayoutServices().GetAwaiter().GetResult();
            KChartRelationService.Instance.LoadTask.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Opens with FileShare.None, so an IOException (and false) results while the file is still
        /// missing or open elsewhere. It returns true only for a non-empty file that parses as XML.
        /// </summary>
        private static bool Complete(string path)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return stream.Length > 0 && System.Xml.Linq.XDocument.Load(stream) != null;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls up to 100 times with 50 ms pauses, about five seconds. After the loop only the
        /// file's existence is asserted.
        /// </summary>
        internal static void WaitFor(string path)
        {
            // The file is written in the background: wait until it is there and no longer being written.
            for (int i = 0; i < 100 && !Complete(path); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(File.Exists(path), path);
        }

        [Fact]
        public void Loading_seeds_the_bundled_templates_and_boards_get_their_mapped_columns()
        {
            Isolated.Run(() =>
            {
                Load();
                // Exactly six bundled .st templates are expected in the System folder after
                // seeding.
                Assert.Equal(6, Directory.GetFiles(Path.Combine(TemplatesDir, "System"), "*.st").Length);
                Assert.True(File.Exists(Path.Combine(TemplatesDir, "Mapper", "DefaultMap.ptm")));
                Assert.True(File.Exists(Path.Combine(TemplatesDir, "Mapper", "DefaultKChartRelation.ptm")));

                var rebar = Board("F.SHFE.rb");
                Assert.Equal(FuturesTemplate, LayoutService.Instance.GetTemplate(rebar).Id);
                Assert.Equal(StockTemplate, LayoutService.Instance.GetTemplate(Board("S.SSE.银行")).Id);
                var columns = LayoutService.Instance.Get(rebar).TemplateLayout.Columns;
                // A board without a saved layout gets the template's default columns, with
                // SortIndex first.
                Assert.Equal("SortIndex", columns[0].FieldName);
                Assert.Contains(columns, c => c.FieldName == "TickEntity.OpenInt");
                // The mark columns 标记排序 sorts by are there, hidden.
                Assert.All(new[] { AllHeaderItemConstant.gcMark1, AllHeaderItemConstant.gcMark10 }, m => Assert.Contains(columns, c => c.FieldName == m.FieldName && !c.IsVisible));
                // A custom board has no link of its own and falls back to the root entry.
                var custom = new QuotesType { Type = EQuotesType.Custom, CustomQuotesID = "c1", Title = "我的" };
                Assert.Equal(BoardLevel.Level0, SystemBoardMapService.Instance.SafeGetRelation(custom, ESearchMapWithTemplateType.Quote).Board.Level);
            });
        }

        [Fact]
        public void A_duplicate_template_id_is_backed_up_as_bak()
        {
            Isolated.Run(() =>
            {
                // Created before Load, so the folder already holds the extra files when seeding
                // runs.
                var dir = Directory.CreateDirectory(Path.Combine(TemplatesDir, "System")).FullName;
                var bundled = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Templates", "Quotes", "System", FuturesTemplate + ".st");
                // A renamed copy of the bundled futures template, so two files carry the same
                // template id.
                File.Copy(bundled, Path.Combine(dir, "zz-copy.st"));
                // Truncated XML that cannot be parsed as a template.
                File.WriteAllText(Path.Combine(dir, "broken.st"), "<SystemTemplateItem><Id>");

                Load();

                Assert.Single(SystemTemplateService.Instance.GetAllTemplates(), x => x.Id == FuturesTemplate);
                // Exactly one .bak file is allowed.
                Assert.Single(Directory.GetFiles(dir, "*.bak"));
            });
        }

        [Fact]
        public void A_newer_bundled_map_replaces_system_links_and_keeps_user_links()
        {
            Isolated.Run(() =>
            {
                var userMap = new SystemBoardMapItem { Id = new Guid("2b34914e-05d4-40ad-b9b9-ad45cb2774bf"), Version = "V0" };
                // A System-owned link, which the newer map is expected to replace with the futures
                // template.
                userMap.Maps.Add(new MapRelationItem { Board = Board("F"), SystemTemplateId = StockTemplate, Owner = TemplateOwner.System });
                // User-owned links like this one and the next must keep StockTemplate through the
                // merge.
                userMap.Maps.Add(new MapRelationItem { Board = Board("F.DCE"), SystemTemplateId = StockTemplate, Owner = TemplateOwner.User });
                userMap.Maps.Add(new MapRelationItem { Board = Board("O"), SystemTemplateId = StockTemplate, Owner = TemplateOwner.User });
                Serializer.XmlSerializerToFile(userMap, Path.Combine(TemplatesDir, "Mapper", "DefaultMap.ptm"));

                Load();

                var maps = SystemBoardMapService.Instance.GetAllMapRelations().ToList();
                Assert.Equal(FuturesTemplate, maps.Single(x => x.Board.NativeSecDataID == "F").SystemTemplateId);
                Assert.Equal(StockTemplate, maps.Single(x => x.Board.NativeSecDataID == "F.DCE").SystemTemplateId);
                Assert.Equal(StockTemplate, maps.Single(x => x.Board.NativeSecDataID == "O").SystemTemplateId);
                // The merged map also holds a root Level0 entry.
                Assert.Contains(maps, x => x.Board.Level == BoardLevel.Level0);
                Assert.Equal("V1", Serializer.XmlDeserializerFromFile<SystemBoardMapItem>(Path.Combine(TemplatesDir, "Mapper", "DefaultMap.ptm")).Version);
            });
        }

        [Fact]
        public void A_saved_layout_is_written_per_board_and_restored_on_the_next_start()
        {
            // A fresh root shared by both runs below and deleted in the finally block, so the
            // second start reads what the first saved.
            var root = Path.Combine(Path.GetTempPath(), "quote-layout-" + Guid.NewGuid().ToString("N"));
            try
            {
                Isolated.Run(() =>
                {
                    Load();
                    var board = Board("F.SHFE.rb");
                    var grid = LayoutService.Instance.Get(board);
                    var columns = grid.TemplateLayout.Columns;
                    // Reversing, hiding the first visible column and tidying give a layout that
                    // clearly differs from the template default, so the restored order can be
                    // checked.
                    columns.Reverse();
                    columns.First(c => c.IsVisible).IsVisible = false;
                    grid.TemplateLayout.SelfTidyColumns();
                    LayoutService.Instance.Save(board, grid);
                    // The layout is saved under Layouts, in a folder named by the board's unique
                    // id, as a file named by the template id with a .lt extension.
                    WaitFor(Path.Combine(CommonWorkDatas.Root, "Quotes", "Layouts", board.GetUniqueId(), FuturesTemplate.ToString("D") + ".lt"));
                    Assert.True(LayoutService.Instance.ExistsLayoutFile(board));
                }, root);

                Isolated.Run(() =>
                {
                    Load();
                    var columns = LayoutService.Instance.Get(Board("F.SHFE.rb")).TemplateLayout.Columns;
                    Assert.Equal("TickEntity.PreClosePrice", columns[0].FieldName);
                    Assert.Equal("TickEntity.Time", columns.Last().FieldName);
                    Assert.False(columns.Last().IsVisible);
                    // Layouts are per board: F.SHFE.cu still shows the default SortIndex first.
                    Assert.Equal("SortIndex", LayoutService.Instance.Get(Board("F.SHFE.cu")).TemplateLayout.Columns[0].FieldName);

                    // RestoreCore returns rb to the template's default columns.
                    LayoutService.Instance.RestoreCore(Board("F.SHFE.rb"));
                    Assert.Equal("SortIndex", LayoutService.Instance.Get(Board("F.SHFE.rb")).TemplateLayout.Columns[0].FieldName);
                }, root);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Saving_a_new_template_writes_its_file_and_sends_the_save_message()
        {
            Isolated.Run(() =>
            {
                Load();
                SystemTemplateSaveMessage received = null;
                DevExpress.Mvvm.Messenger.Default.Register<SystemTemplateSaveMessage>(typeof(TemplateServiceTests), null, m => received = m);
                var copy = new SystemTemplateItem(SystemTemplateService.Instance.GetTemplate(FuturesTemplate), "我的期货") { Owner = TemplateOwner.Own };
                copy.Columns.RemoveAt(0);

                // Only Add has items; empty Existing and Remove lists mean nothing else changes.
                SystemTemplateService.Instance.CreateTemplateManageProvider().Save(new ChangeData<SystemTemplateItem>
                {
                    Add = new[] { copy }.ToList(),
                    Existing = new System.Collections.Generic.List<SystemTemplateItem>(),
                    Remove = new System.Collections.Generic.List<SystemTemplateItem>()
                });

                Assert.True(File.Exists(Path.Combine(TemplatesDir, "System", copy.Id.ToString("D") + ".st")));
                // The handler registered above captured the save message, which lists the new
                // template among those added.
                Assert.Contains(received.AddedTmpls, x => x.Id == copy.Id);

                // Linking a board to the new template rebuilds its columns from it.
                var rebar = Board("F.SHFE.rb");
                SystemBoardMapService.Instance.UpdateRelation(rebar, copy.Id);
                Assert.Equal(copy.Id, LayoutService.Instance.GetTemplate(rebar).Id);
                Assert.Equal("TickEntity.Code", LayoutService.Instance.Get(rebar).TemplateLayout.Columns[0].FieldName);
                // UpdateRelation also rewrites the mapper file with the new link.
                Assert.Contains(copy.Id.ToString(), File.ReadAllText(Path.Combine(TemplatesDir, "Mapper", "DefaultMap.ptm")));
            });
        }

        [Fact]
        public void KChart_relations_fall_back_from_exchange_to_category_and_are_saved()
        {
            Isolated.Run(() =>
            {
                Load();
                var service = KChartRelationService.Instance;
                // With no relation set for SHFE or rb, the lookup falls back to a category entry
                // whose exchange is UnKnown.
                var general = service.SafeGetRelation(tbnative.NativeCategory.Futures, tbnative.NativeExchange.SHFE, "rb");
                Assert.Equal(tbnative.NativeExchange.UnKnown, general.Exchange);

                var own = Guid.NewGuid();
                // An empty code stores an exchange-level relation, which then wins over the
                // category fallback for rb.
                service.UpdateKChartRelation(tbnative.NativeCategory.Futures, tbnative.NativeExchange.SHFE, string.Empty, "上期所", own);
                Assert.Equal(own, service.SafeGetRelation(tbnative.NativeCategory.Futures, tbnative.NativeExchange.SHFE, "rb").KChartTemplateId);
                Assert.Contains(own.ToString(), File.ReadAllText(Path.Combine(TemplatesDir, "Mapper", "DefaultKChartRelation.ptm")));
                // Stock on SSE finds no relation at any level and returns null.
                Assert.Null(service.SafeGetRelation(tbnative.NativeCategory.Stock, tbnative.NativeExchange.SSE, null));
            });
        }
    }
}
