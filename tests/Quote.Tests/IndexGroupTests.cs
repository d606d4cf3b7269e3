/*
 * Drives the index configuration dialog of an index template end to end through a scripted dialog
 * handler, then checks where the result lands. AddMa5Group answers every modal form the code under
 * test opens. It knows the formula picker and the template-name forms by their title text, and
 * treats any other form as the group editor, where it adds a group with one MA output and presses
 * the requested button. The two facts differ only in that button. OK writes the group into the
 * template's own setting, while save-as-template produces a stored system template linked to the
 * board.
 */
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View.Future;
using Xunit;
using static Quote.Tests.TemplateManagerTests;
using static Quote.Tests.TemplateServiceTests;

namespace Quote.Tests
{
    public class IndexGroupTests
    {
        /// <summary>
        /// Answers the dialogs as a user would: a new group with MA's output MA5, then the button given;
        /// the template name dialog gets 均线模板.
        /// </summary>
        internal static DialogResult AddMa5Group(Form form, string button)
        {
            // The handler is called once for each modal form, so the switch on the title decides
            // which step of the flow is being answered; any other title falls through to the group
            // editor steps below.
            switch (form.Text)
            {
                case "选择公式":
                    var formulas = Named<CheckedListBox>(form, "formulas");
                    // The list holds CFuncModel items and FindIndex locates the one whose Code is
                    // MA; the step relies on MA being present, since FindIndex gives -1 otherwise.
                    formulas.SetItemChecked(formulas.Items.Cast<BriviVik.Modules.Model.Quote.CFuncModel>().ToList().FindIndex(x => x.Code == "MA"), true);
                    Click(form, "确定");
                    // Returning the form's own DialogResult passes back whatever the clicked
                    // button set, rather than forcing OK.
                    return form.DialogResult;
                case "设定模板名称":
                    All<TextBox>(form).Single().Text = "均线模板";
                    Click(form, "确定(&O)");
                    return form.DialogResult;
            }
            // Adding the formula opens the formula picker modally, which re-enters this handler
            // under the picker's title before vars is read here.
            Named<Button>(form, "btnAddGroup").PerformClick();
            Named<Button>(form, "btnAddFormula").PerformClick();
            var vars = Named<CheckedListBox>(form, "vars");
            // Fails early unless MA's outputs are exactly these three in this order, because index
            // 0 below is taken to be MA5.
            Assert.Equal(new[] { "MA5", "MA10", "MA20" }, vars.Items.Cast<BriviVik.Modules.Model.Quote.FormulaVarName>().Select(x => x.VarName));
            vars.SetItemChecked(0, true);
            Named<Button>(form, button).PerformClick();
            return form.DialogResult;
        }

        [Fact]
        public void Index_config_dialog_adds_a_group_with_MA5_and_OK_saves_it_to_the_provider()
        {
            Isolated.Run(() =>
            {
                Start();
                var template = new IndexTemplateItem();
                template.Setting.QuotesType = Board("F.SHFE.rb");
                // btnOK commits the edited groups to the template itself.
                ModuleService.DialogHandler = f => AddMa5Group(f, "btnOK");

                Assert.True(new TemplateIndexSettingProvider(template).ShowIndexConfigDialog().IsOK);

                // Single proves exactly one group was added; its name only has to be non-blank,
                // since the handler never types one.
                var group = template.Setting.Groups.Single();
                Assert.False(string.IsNullOrWhiteSpace(group.Name));
                Assert.Equal("MA", group.IndexSetting.TacticIndexs.Single().TacticCode);
                Assert.Equal("MA5", group.IndexSetting.TacticIndexs.Single().Vars.Single().Name);
            });
        }

        [Fact]
        public void Save_as_template_saves_a_new_quote_template_with_the_groups_and_links_the_board()
        {
            Isolated.Run(() =>
            {
                Start();
                var template = new IndexTemplateItem();
                template.Setting.QuotesType = Board("F.SHFE.rb");
                // btnSaveAsTemplate also opens the template-name dialog, which the handler fills
                // with the name asserted below.
                ModuleService.DialogHandler = f => AddMa5Group(f, "btnSaveAsTemplate");

                Assert.True(new TemplateIndexSettingProvider(template).ShowIndexConfigDialog().IsOK);

                // The board is looked up again to get the template it now maps to, showing that
                // save-as both created the template and linked the board.
                var saved = (SystemTemplateItem)LayoutService.Instance.GetTemplate(Board("F.SHFE.rb"));
                Assert.Equal("均线模板", saved.Name);
                Assert.Equal("MA5", saved.Groups.Single().IndexSetting.TacticIndexs.Single().Vars.Single().Name);
                // The stored file is named by the template Id formatted with "D", with the .st
                // extension, under the System folder of the templates directory.
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(TemplatesDir, "System", saved.Id.ToString("D") + ".st")));
                // The groups went to the new template, and the edited template stays empty.
                Assert.Empty(template.Setting.Groups);
                // The board keeps the MA5 column the new template's group makes, and so does a board linked to it later.
                Assert.Single(LayoutService.Instance.Get(Board("F.SHFE.rb")).TemplateLayout.Columns, c => c.FieldName.EndsWith("|MA5"));
                // The layout for F.DCE is fetched before linking, so the check below sees an
                // existing layout take on the linked template's columns.
                LayoutService.Instance.Get(Board("F.DCE"));
                SystemBoardMapService.Instance.UpdateRelation(Board("F.DCE"), saved.Id);
                Assert.Contains(LayoutService.Instance.Get(Board("F.DCE")).TemplateLayout.Columns, c => c.FieldName.EndsWith("|MA5"));
            });
        }
    }
}
