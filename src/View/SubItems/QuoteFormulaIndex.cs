/*
 * Lets the user edit which formula outputs a quote sector shows, one "formula.output" line each,
 * and stores them as XML per workspace and sector. QuoteFormulaIndex owns its settings view model.
 * LoadQuoteIndexs must be called on that view model to set the workspace and sector, and it fills
 * the text box through the Loaded callback. On OK, SetIndexs parses the lines, Save writes them,
 * and the parent form gets an OK result. The static helpers read one sector's file or every file
 * of a workspace.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 行情指标添加：当前板块要显示的公式指标，每行一个“公式.指标”
    /// </summary>
    public class QuoteFormulaIndex : UserControl
    {
        private readonly TextBox textIndexs = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Name = "textIndexs" };

        public QuoteFormulaIndex()
        {
            Size = new Size(420, 300);
            var tip = new Label { Dock = DockStyle.Top, Height = 24, Text = "每行一个指标：公式.指标（如 MA.MA5）" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", Name = "btnCancel" };
            var ok = new Button { Text = "确定", Name = "btnOK" };
            // Parsing and saving happen before the parent form receives the OK result, so the file
            // is written by the time the dialog closes.
            ok.Click += (s, e) =>
            {
                ViewModel.SetIndexs(textIndexs.Lines);
                ViewModel.Save();
                ParentForm.DialogResult = DialogResult.OK;
            };
            cancel.Click += (s, e) => ParentForm.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(textIndexs);
            Controls.Add(tip);
            Controls.Add(buttons);
            // This is wired in the constructor so that every later LoadQuoteIndexs call refreshes
            // the text box with the loaded lines.
            ViewModel.Loaded = () => textIndexs.Lines = ViewModel.GetIndexs().ToArray();
        }

        public QuoteFormulaIndexSettingViewModel ViewModel { get; } = new QuoteFormulaIndexSettingViewModel();
    }

    /// <summary>
    /// 板块的行情指标设置（按工作区与板块存在用户设置目录下）
    /// </summary>
    public class QuoteFormulaIndexSettingViewModel
    {
        /// <summary>
        /// Both fields are set by LoadQuoteIndexs and reused by Save, so the setting is written to
        /// the same file it was read from.
        /// </summary>
        private string workspaceName;
        private QuotesType quotesType;

        internal System.Action Loaded { get; set; }

        public QuotesIndexSetting Setting { get; private set; } = new QuotesIndexSetting();

        /// <summary>计算指标的合约</summary>
        public List<ContractPropertyEntity> Goods { get; } = new List<ContractPropertyEntity>();

        /// <summary>
        /// Files live in a QuoteIndex folder under the user settings path and are named
        /// workspace_key.xml. The key is the first non-empty value of native ID, custom ID and full
        /// title, with invalid file-name characters removed.
        /// </summary>
        private static string SettingDir => Path.Combine(SystemConfig.TBUserSettingsFile, "QuoteIndex");

        /// <summary>按板块 ID 存（三级栏的“全部”与其板块同 ID，定时刷新的板块选择也按 ID）</summary>
        private static string GetFile(string workspaceName, QuotesType type) =>
            Path.Combine(SettingDir, $"{workspaceName}_{string.Concat(new[] { type.NativeSecDataID, type.CustomQuotesID, type.FullTitle }.First(x => !string.IsNullOrEmpty(x)).Split(Path.GetInvalidFileNameChars()))}.xml");

        /// <summary>板块的指标设置（没有时为 null）</summary>
        public static QuotesIndexSetting LoadQuotesIndexSetting(string workspaceName, QuotesType type) => Serializer.XmlDeserializerFromFile<QuotesIndexSetting>(GetFile(workspaceName, type));

        /// <summary>工作区里各板块的指标设置</summary>
        public static List<QuotesIndexSetting> GetAllQuotesIndexSettings(string workspaceName) =>
            Directory.Exists(SettingDir) ? Directory.GetFiles(SettingDir, $"{workspaceName}_*.xml").Select(Serializer.XmlDeserializerFromFile<QuotesIndexSetting>).Where(x => x != null).ToList() : new List<QuotesIndexSetting>();

        public void LoadQuoteIndexs(string workspaceName, QuotesType type)
        {
            this.workspaceName = workspaceName;
            quotesType = type;
            // A missing file yields a fresh setting tied to this sector, so Setting is never null
            // after a load.
            Setting = LoadQuotesIndexSetting(workspaceName, type) ?? new QuotesIndexSetting { QuotesType = type };
            Loaded?.Invoke();
        }

        public void AddGoodsToList(IEnumerable<ContractPropertyEntity> items)
        {
            // Null entries are skipped and existing goods are kept, so repeated calls keep adding
            // to the list, duplicates included.
            Goods.AddRange(items.Where(x => x != null));
        }

        /// <summary>“公式.指标”各行</summary>
        public IEnumerable<string> GetIndexs() => Setting.TacticIndexs.SelectMany(t => (t.VarNames ?? new List<string>()).Select(v => t.TacticCode + "." + v));

        public void SetIndexs(IEnumerable<string> lines)
        {
            // Each line must split on '.' into exactly two non-empty parts; other lines are
            // dropped. Only the whole line is trimmed, so spaces around the dot stay in the names.
            // Lines are grouped by formula code and output names are deduplicated; e.g. "MA.MA5",
            // "MA.MA10", "MA.MA5" and "KDJ" give one entry MA with MA5 and MA10.
            Setting.TacticIndexs = lines.Select(l => l.Trim().Split('.')).Where(x => x.Length == 2 && x[0].Length > 0 && x[1].Length > 0)
                .GroupBy(x => x[0]).Select(g => new TacticIndex { TacticCode = g.Key, VarNames = g.Select(x => x[1]).Distinct().ToList() }).ToList();
            // 计算按 Vars 取输出；这里的指标列只显示数值
            Setting.TacticIndexs.ForEach(t => t.Vars = t.VarNames.Select(v => new FormulaVarItem(v, tbnative.NativePlotType.NativePlotType_Number, BriviVik.Modules.Model.Entities.EPlotValueFormat.FIXED2)).ToList());
        }

        public void Save()
        {
            // Writes the current setting to the file chosen by the workspace and sector of the
            // last load.
            Serializer.XmlSerializerToFile(Setting, GetFile(workspaceName, quotesType));
        }
    }
}
