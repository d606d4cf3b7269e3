// Stand-in for the terminal's BriviVik.Common: XML serializer over files, the user-data folders and the board helper constants.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BriviVik.Modules.Model;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model.Quote;
using tbnative;

namespace BriviVik.Common
{
    public static class Serializer
    {
        /// <summary>读 XML 文件；文件不在或不是此类型的内容时为 default</summary>
        public static T XmlDeserializerFromFile<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return default(T);
            }
            using (var reader = new StreamReader(filePath, true))
            {
                try
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
                catch (InvalidOperationException)
                {
                    return default(T);
                }
            }
        }

        public static void XmlSerializerToFile<T>(T obj, string filePath)
        {
            XmlSerializerToFile(obj, filePath, Encoding.UTF8);
        }

        public static void XmlSerializerToFile<T>(T obj, string filePath, Encoding encoding)
        {
            var dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // 先写临时文件再换上，读者不会读到写了一半的文件
            var temp = filePath + ".tmp";
            using (var writer = new StreamWriter(temp, false, encoding))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            }
            if (File.Exists(filePath))
            {
                File.Replace(temp, filePath, null);
            }
            else
            {
                File.Move(temp, filePath);
            }
        }

        public static string XmlSerializer<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T XmlDeserializer<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }

    public static class SerializerExtensions
    {
        public static T XmlDeserializerFromFile<T>(this string filePath) => Serializer.XmlDeserializerFromFile<T>(filePath);

        public static void XmlSerializerToFile<T>(this T obj, string filePath) => Serializer.XmlSerializerToFile(obj, filePath);
    }

    public static class GuidExtensions
    {
        /// <summary>用作文件名的 Id</summary>
        public static string ToPathString(this Guid id) => id.ToString("D");
    }

    public static partial class SysGlobals
    {
        private static string loadedRoot;
        private static GlSysSettings settings;

        /// <summary>自定义板块（用户数据根下 Settings/CustomQuotes.xml）</summary>
        public static CustomQuoteList CustomQuoteList { get; } = CustomQuoteList.Load();

        private static string QuoteSettingsFile => Path.Combine(SystemConfig.TBUserSettingsFile, "SysQuoteSettings.xml");

        /// <summary>全局设置（用户数据根改变时重读）</summary>
        public static GlSysSettings GlSysSettings
        {
            get
            {
                if (settings == null || loadedRoot != Base.CommonWorkDatas.Root)
                {
                    loadedRoot = Base.CommonWorkDatas.Root;
                    settings = new GlSysSettings { SysQuoteSettings = Serializer.XmlDeserializerFromFile<SysQuoteSettings>(QuoteSettingsFile) ?? new SysQuoteSettings() };
                }
                return settings;
            }
        }

        public static void SaveSysQuoteSettings()
        {
            Serializer.XmlSerializerToFile(GlSysSettings.SysQuoteSettings, QuoteSettingsFile);
        }
    }

    public partial class SysFacadeSettings
    {
        public ThemeType SysThemeType { get; set; } = ThemeType.Black;
    }

    public partial class SysQuoteSettings
    {
        /// <summary>T 型报价的字号</summary>
        public TBFontSize FQSelectedSizeTypeT { get; set; } = TBFontSize.x2;

        /// <summary>T 型报价是否加粗</summary>
        public bool FQFontIsBoldT { get; set; }

        /// <summary>自定义板块显示持仓统计列</summary>
        public bool IsShowPositionSum { get; set; }
    }

    public partial class GlSysSettings
    {
        public SysFacadeSettings SysFacadeSettings { get; set; } = new SysFacadeSettings();

        public SysQuoteSettings SysQuoteSettings { get; set; } = new SysQuoteSettings();
    }

    /// <summary>自定义板块分组的列表</summary>
    public class CustomQuoteList : List<CustomQuoteGroup>
    {
        private static string FilePath => Path.Combine(SystemConfig.TBUserSettingsFile, "CustomQuotes.xml");

        internal static CustomQuoteList Load()
        {
            var list = new CustomQuoteList();
            var saved = Serializer.XmlDeserializerFromFile<List<CustomQuoteGroup>>(FilePath);
            if (saved != null)
            {
                list.AddRange(saved);
            }
            // 默认自定义板块（“添加到自选”的去处）总在
            if (!list.TryGetQuoteItem(QuotesTypeHelper.DefaultCustomQuoteID, out _))
            {
                if (!list.TryGet("我的分组", out var group))
                {
                    list.Add(group = new CustomQuoteGroup("我的分组"));
                }
                group.CustomQuoteItems.Add(new CustomQuoteItem { ID = QuotesTypeHelper.DefaultCustomQuoteID, Title = Properties.Resource.QuotesTypeCustom, GroupName = group.Name });
            }
            return list;
        }

        public void Save() => Serializer.XmlSerializerToFile(new List<CustomQuoteGroup>(this), FilePath);

        public bool TryGet(string groupName, out CustomQuoteGroup group)
        {
            group = Find(x => x.Name == groupName);
            return group != null;
        }

        public bool TryGetQuoteItem(string id, out CustomQuoteItem item)
        {
            item = this.SelectMany(x => x.CustomQuoteItems).FirstOrDefault(x => x.ID == id);
            return item != null;
        }
    }

    public static partial class SystemConfig
    {
        /// <summary>用户设置目录（用户数据根下的 Settings）</summary>
        public static string TBUserSettingsFile => Path.Combine(Base.CommonWorkDatas.Root, "Settings");

        /// <summary>表格布局目录（用户数据根下的 Layout）</summary>
        public static string UserLayoutFilePath => Path.Combine(Base.CommonWorkDatas.Root, "Layout");
    }

    /// <summary>
    /// 行情源的板块树：一级为市场，二级为交易所，三级为品种（期权为标的，股票、指数为分类）。
    /// </summary>
    public static partial class QuotesTypeHelper
    {
        public const string DefaultCustomQuoteID = "CustomQuote_Default";

        public const string DefaultCustomIndexQuoteID = "CustomIndexQuote_Default";

        /// <summary>指数行情页：左侧指数板块、右侧成分股的板块 ID</summary>
        public const string IndexQuoteRootIDOnIndexQuote = "IndexQuote_Root";

        public const string DetailRootIDOnIndexQuote = "IndexQuote_Detail";
        /// <summary>期权市场的板块 ID</summary>
        public const string OptionSecDataID = "O";

        /// <summary>一级板块（行情源）</summary>
        public static List<QuotesType> GetSeverQuoteTypeList(object x1, bool x2) => GetAllFirstStepQuoteTypes();

        /// <summary>股票市场的板块 ID</summary>
        public const string StockSecDataID = "S";

        /// <summary>由板块（连同其上级）建出可勾选的树，根为“全部”</summary>
        public static System.Windows.Forms.TreeNode CreateQuotesTypeTree(bool x1, List<QuotesType> types)
        {
            var root = new System.Windows.Forms.TreeNode("全部");
            var nodes = new Dictionary<QuotesType, System.Windows.Forms.TreeNode>();
            System.Windows.Forms.TreeNode NodeOf(QuotesType type)
            {
                if (type == null || type.Level == BriviVik.Modules.Model.Templates.BoardLevel.Level0)
                {
                    return root;
                }
                if (!nodes.TryGetValue(type, out var node))
                {
                    nodes[type] = node = new System.Windows.Forms.TreeNode(type.Title) { Tag = type };
                    NodeOf(type.ParentID).Nodes.Add(node);
                }
                return node;
            }
            types.ForEach(x => NodeOf(x));
            return root;
        }

        private static readonly Dictionary<QuotesType, List<QuotesType>> children = new Dictionary<QuotesType, List<QuotesType>>();
        private static readonly Dictionary<QuotesType, List<NativeCodeProperty>> contracts = new Dictionary<QuotesType, List<NativeCodeProperty>>();
        private static List<QuotesType> firstStep;

        private static readonly string[] marketIds = { "期货:F", "期权:O", "股票:S", "指数:I" };

        private static void EnsureTree()
        {
            lock (children)
            {
                if (firstStep == null)
                {
                    BuildTree();
                }
            }
        }

        /// <summary>建板块树（在锁内，各线程只建一次）</summary>
        private static void BuildTree()
        {
            var list = new List<QuotesType>();
            foreach (var market in marketIds.Select(x => x.Split(':')))
            {
                var level1 = new QuotesType { Title = market[0], NativeSecDataID = market[1], Type = market[1] == "S" ? EQuotesType.Stock : EQuotesType.Futures };
                var inMarket = NativeQuoteSource.Contracts.Where(x => x.market == market[0]).ToList();
                if (inMarket.Count == 0)
                {
                    continue;
                }
                list.Add(level1);
                children[level1] = new List<QuotesType>();
                contracts[level1] = inMarket;
                foreach (var byExch in inMarket.GroupBy(x => x.codeId.exch))
                {
                    var level2 = new QuotesType { Title = byExch.Key.ToString(), NativeSecDataID = market[1] + "." + byExch.Key, Type = level1.Type, ParentID = level1 };
                    children[level1].Add(level2);
                    children[level2] = new List<QuotesType>();
                    contracts[level2] = byExch.ToList();
                    foreach (var byVariety in byExch.GroupBy(x => x.variety))
                    {
                        var level3 = new QuotesType { Title = byVariety.Key, NativeSecDataID = level2.NativeSecDataID + "." + byVariety.Key, Type = level1.Type, ParentID = level2 };
                        children[level2].Add(level3);
                        children[level3] = new List<QuotesType>();
                        contracts[level3] = byVariety.ToList();
                    }
                }
            }
            firstStep = list;
        }

        /// <summary>一级板块（有自定义板块时含自定义）</summary>
        public static List<QuotesType> GetAllFirstStepQuoteTypes()
        {
            EnsureTree();
            return firstStep.Concat(SysGlobals.CustomQuoteList.Count > 0 ? new[] { CustomRootType } : new QuotesType[0]).ToList();
        }

        /// <summary>子板块；自定义一级板块之下为分组，分组之下为自定义板块</summary>
        public static List<QuotesType> GetChildQuotesTypes(QuotesType type)
        {
            EnsureTree();
            if (type.Type == EQuotesType.Custom && string.IsNullOrEmpty(type.CustomQuotesID))
            {
                return type.ParentID == null ? SysGlobals.CustomQuoteList.Select(g => GetCustomGroupType(g.Name)).ToList()
                    : SysGlobals.CustomQuoteList.TryGet(type.Title, out var group) ? group.CustomQuoteItems.Select(GetCustomQuoteType).ToList() : new List<QuotesType>();
            }
            return children.TryGetValue(type, out var list) ? list.ToList() : new List<QuotesType>();
        }

        /// <summary>自定义板块的一级板块</summary>
        public static QuotesType CustomRootType { get; } = new QuotesType { Type = EQuotesType.Custom, Title = "自定义" };

        private static QuotesType GetCustomGroupType(string groupName) => new QuotesType { Type = EQuotesType.Custom, Title = groupName, CustomGroup = groupName, ParentID = CustomRootType };

        /// <summary>自定义板块：自定义 → 分组 → 板块</summary>
        public static QuotesType GetCustomQuoteType(CustomQuoteItem item)
        {
            return new QuotesType
            {
                CustomGroup = item.GroupName,
                Type = EQuotesType.Custom,
                CustomQuotesID = item.ID,
                Title = item.Title,
                ParentID = GetCustomGroupType(item.GroupName),
            };
        }

        /// <summary>ID 为 id 的自定义板块（没有时为 null）</summary>
        public static QuotesType GetCustomQuoteType(string id) => id != null && SysGlobals.CustomQuoteList.TryGetQuoteItem(id, out var item) ? GetCustomQuoteType(item) : null;

        /// <summary>一级板块；null 时为全部（有自定义板块时含自定义），否则为所给板块所在的一级板块</summary>
        public static List<QuotesType> GetQuotesFirstStepTypes(List<QuotesType> quotesTypes)
        {
            if (quotesTypes == null)
            {
                return GetAllFirstStepQuoteTypes();
            }
            return quotesTypes.Where(x => x != null).Select(x =>
            {
                while (x.ParentID != null && x.ParentID.Level != BriviVik.Modules.Model.Templates.BoardLevel.Level0)
                {
                    x = x.ParentID;
                }
                return x;
            }).Distinct().ToList();
        }

        /// <summary>全部二级板块</summary>
        public static List<QuotesType> GetAllLevel2QuotesTypes() => GetAllFirstStepQuoteTypes().SelectMany(GetChildQuotesTypes).ToList();

        /// <summary>把自定义分组加进板块列表</summary>
        public static void AddCustomQuoteTypeList(ref List<QuotesType> quotesTypes)
        {
            var list = quotesTypes = quotesTypes ?? new List<QuotesType>();
            list.AddRange(GetChildQuotesTypes(CustomRootType).Where(g => !list.Contains(g)).ToList());
        }

        /// <summary>保存的板块换成当前板块树中的板块；已不存在的去掉</summary>
        public static List<QuotesType> UpdateQuotesTypeInfo(List<QuotesType> quotesTypes)
        {
            if (quotesTypes == null)
            {
                return null;
            }
            IEnumerable<QuotesType> Tree(QuotesType t) => new[] { t }.Concat(GetChildQuotesTypes(t).SelectMany(Tree));
            var all = GetAllFirstStepQuoteTypes().SelectMany(Tree).ToList();
            return quotesTypes.Select(t => all.FirstOrDefault(x => x.Equals(t))).Where(x => x != null).ToList();
        }

        /// <summary>板块内的合约（自定义分组为其各板块的合约）</summary>
        public static List<NativeCodeID> GetCodeIDs(QuotesType type)
        {
            EnsureTree();
            if (!string.IsNullOrEmpty(type.IndexCode))
            {
                return TBPlus.Services.FinanceInfoService.GetIndexMembers(type.IndexCode);
            }
            if (!string.IsNullOrEmpty(type.IndexGroup))
            {
                return NativeQuoteSource.Contracts.Where(x => x.codeId.category == NativeCategory.index && x.variety == type.IndexGroup).Select(x => x.codeId).ToList();
            }
            if (type.Type == EQuotesType.Custom)
            {
                var boards = string.IsNullOrEmpty(type.CustomQuotesID) ? GetChildQuotesTypes(type) : new List<QuotesType> { type };
                return boards.SelectMany(t => SysGlobals.CustomQuoteList.TryGetQuoteItem(t.CustomQuotesID, out var item) ? item.CodeList : new List<NativeCodeID>()).Distinct().ToList();
            }
            return contracts.TryGetValue(type, out var list) ? list.Select(x => x.codeId).ToList() : new List<NativeCodeID>();
        }

        /// <summary>各合约所属的板块（行情源各级板块与自定义板块）；progress 报 0～100</summary>
        public static List<CodeIDQuotesTypes> GetQuotesTypesByCodeIDs(List<NativeCodeID> codeIds, Action<int> progress)
        {
            EnsureTree();
            var custom = SysGlobals.CustomQuoteList.SelectMany(x => x.CustomQuoteItems).ToList();
            var result = new List<CodeIDQuotesTypes>();
            foreach (var codeId in codeIds)
            {
                var types = contracts.Where(x => x.Value.Any(p => p.codeId.id == codeId.id)).Select(x => x.Key)
                    .Concat(custom.Where(x => x.CodeList.Any(c => c.id == codeId.id)).Select(GetCustomQuoteType)).ToList();
                result.Add(new CodeIDQuotesTypes { CodeID = codeId, QuotesTypes = types });
                progress?.Invoke(result.Count * 100 / codeIds.Count);
            }
            return result;
        }
    }
}

namespace BriviVik.Common
{
    /// <summary>合约与其所属的板块</summary>
    public class CodeIDQuotesTypes
    {
        public NativeCodeID CodeID { get; set; }

        public List<QuotesType> QuotesTypes { get; set; }
    }

    /// <summary>按板块取行情实体</summary>
    public static class QuotesTypeDatas
    {
        /// <summary>
        /// item 为空或其 ID 即 type 的 ID（“全部”）时取 type 板块的合约；否则取 type 之下 ID 为 item.ID 的子板块的，或 ID 为 item.ID 的自定义板块的。
        /// </summary>
        public static List<TickDeepLevelEntity> GetTicksByQuotesType(QuotesType type, TypeItemEntity item, object x3 = null)
        {
            var board = item == null || (item.ID != null && item.ID == type?.NativeSecDataID) ? type : type?.GetChildQuotesTypes().FirstOrDefault(x => x.NativeSecDataID == item.ID);
            var codeIds = board != null ? QuotesTypeHelper.GetCodeIDs(board)
                : SysGlobals.CustomQuoteList.TryGetQuoteItem(item.ID, out var custom) ? custom.CodeList : new List<NativeCodeID>();
            return codeIds.Select(c => BriviVik.Modules.Services.Futures.DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(c.id)).Where(t => t != null).ToList();
        }
    }
}

namespace BriviVik.Common.Properties
{
    public static class Resource
    {
        public static string ErrorString => "错误";

        public static string UserIndexQuotes => "自定义指数";

        public static string QuotesTypeCustom => "自选";
    }
}

namespace BriviVik.Common.Interface
{
    /// <summary>宿主识别的模块控件</summary>
    public interface IUserControl
    {
    }
}

namespace BriviVik.Common.Interface
{
    /// <summary>合约标记位</summary>
    public enum ECodeMarkID
    {
        [System.ComponentModel.Description("标记1")] Mark1 = 1,
        [System.ComponentModel.Description("标记2")] Mark2,
        [System.ComponentModel.Description("标记3")] Mark3,
        [System.ComponentModel.Description("标记4")] Mark4,
        [System.ComponentModel.Description("标记5")] Mark5,
        [System.ComponentModel.Description("标记6")] Mark6,
        [System.ComponentModel.Description("标记7")] Mark7,
        [System.ComponentModel.Description("标记8")] Mark8,
        [System.ComponentModel.Description("标记9")] Mark9,
        [System.ComponentModel.Description("标记10")] Mark10,
    }
}

namespace BriviVik.Modules.EntitiesEx
{
    public enum ECodeFilterTypeBase
    {
        None,
    }

    public enum 品种类型
    {
        期货,
        期权,
        股票,
        指数,
    }
}

namespace BriviVik.Common
{
    using System.Drawing;
    using BriviVik.Modules.Entities;
    using BriviVik.Modules.Entities.Option;
    using tbnative.FutureBiz;

    /// <summary>行情显示的格式与颜色，指标定时刷新设置</summary>
    public static partial class CommonHelper
    {
        public const string DefaultCustomQuoteID = QuotesTypeHelper.DefaultCustomQuoteID;

        private static string QuotesIndexRefreshSettingFile => Path.Combine(SystemConfig.TBUserSettingsFile, "QuotesIndexRefreshSetting.xml");

        /// <summary>指标定时刷新设置（用户设置目录下的文件）；没有保存过时为 null</summary>
        public static QuoteIndexRefreshSetting LoadQuotesIndexRefreshSetting()
        {
            return File.Exists(QuotesIndexRefreshSettingFile) ? Serializer.XmlDeserializerFromFile<QuoteIndexRefreshSetting>(QuotesIndexRefreshSettingFile) : null;
        }

        public static void SaveQuotesIndexRefreshSetting(QuoteIndexRefreshSetting setting)
        {
            Directory.CreateDirectory(SystemConfig.TBUserSettingsFile);
            Serializer.XmlSerializerToFile(setting, QuotesIndexRefreshSettingFile);
        }

        private static readonly Color Up = Color.FromArgb(255, 60, 60);
        private static readonly Color Down = Color.FromArgb(0, 200, 0);
        private static readonly Color Flat = Color.FromArgb(220, 220, 220);

        /// <summary>按合约最小变动价位的小数位格式化；showSign 时正数带 +</summary>
        public static string FormatNumberString(double? value, NativeCodeID? codeId, bool showSign = false)
        {
            if (value == null || double.IsNaN(value.Value))
            {
                return string.Empty;
            }
            var tick = codeId.HasValue ? NativeQuoteSource.GetProperty(codeId.Value.id)?.priceTick ?? 0.01 : 0.01;
            var digits = Math.Max(0, (int)Math.Ceiling(-Math.Log10(tick) - 1e-9));
            var text = value.Value.ToString("F" + digits);
            return showSign && value.Value > 0 ? "+" + text : text;
        }

        /// <summary>0 与空显示为空串；其余为数值本身（由调用处的格式取小数位），要千分位时为 N0 串</summary>
        public static object NumericToEmptyString(double? value, bool thousands = false)
        {
            return value == null || value.Value == 0 ? string.Empty : thousands ? value.Value.ToString("N0") : (object)value.Value;
        }

        /// <summary>成交量、额：万、亿为单位</summary>
        public static string TurnOverFormatString(double? value, bool isEmptyZero = false)
        {
            if (value == null || isEmptyZero && value.Value == 0)
            {
                return string.Empty;
            }
            var v = value.Value;
            return Math.Abs(v) >= 1e8 ? (v / 1e8).ToString("F2") + "亿" : Math.Abs(v) >= 1e4 ? (v / 1e4).ToString("F2") + "万" : v.ToString("F0");
        }

        public static string OpenIntChgRangeToEmptyString(double value) => value == 0 ? string.Empty : value.ToString("F2") + "%";

        /// <summary>正红、负绿、零为常色</summary>
        public static Color DataToColor(double value, bool isFluctuationC = false) => value > 0 ? Up : value < 0 ? Down : Flat;

        public static Color DataToColor(Direct direct) => direct == Direct.Buy ? Up : Down;

        /// <summary>价格与昨收比较的颜色</summary>
        public static Color TickToColor(double price, TickDeepLevelEntity tick, bool isFluctuationC = false, bool isSpread = false, bool isByPreClosePrice = false)
        {
            return tick == null ? Flat : DataToColor(price - tick.PreClose);
        }

        public static string GetDirectText(Direct direct) => direct == Direct.Buy ? "买" : "卖";

        public static string GetPriceTypeString(PlaceOrderPriceType type)
        {
            switch (type)
            {
                case PlaceOrderPriceType.BidPrice: return "买价";
                case PlaceOrderPriceType.AskPrice: return "卖价";
                case PlaceOrderPriceType.LastPrice: return "最新价";
                case PlaceOrderPriceType.SpecifyPrice: return "指定价";
                default: return "对手价";
            }
        }

        public static string GetFontSizeText(System.Enum size)
        {
            var names = new[] { "特大", "大", "中", "小", "特小" };
            var i = Convert.ToInt32(size);
            return i >= 0 && i < names.Length ? names[i] : size.ToString();
        }

        /// <summary>两段 XML 不同（忽略空白）时为 true；不是 XML 的一段按原文比较</summary>
        public static bool CompareXmlString(string a, string b)
        {
            string Norm(string s)
            {
                try
                {
                    return string.IsNullOrEmpty(s) ? string.Empty : System.Xml.Linq.XDocument.Parse(s).ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                }
                catch (System.Xml.XmlException)
                {
                    return s;
                }
            }
            return Norm(a) != Norm(b);
        }

        /// <summary>合约代码串（逗号分隔）与其标的代码串</summary>
        public static void GetCodeStr(List<NativeCodeID> codeIds, ref string showName, ref string targetCode)
        {
            if (codeIds == null)
            {
                return;
            }
            showName = string.Join(",", codeIds.Select(c => c.code));
            targetCode = string.Join(",", codeIds.Select(c => NativeQuoteSource.GetProperty(c.id)?.underlying).Where(x => x != null).Distinct());
        }
    }
}

namespace BriviVik.Common.CustomQuote
{
    public static partial class CustomQuoteHelper
    {
        /// <summary>“添加到自定义板块”的子菜单：每个分组下列出其板块，点选时交给 onClick</summary>
        public static void LoadCustomQuoteMenuItem(System.Windows.Forms.ToolStripMenuItem menu, Action<CustomQuoteItem> onClick, object x3)
        {
            menu.DropDownItems.Clear();
            foreach (var group in SysGlobals.CustomQuoteList)
            {
                var groupItem = new System.Windows.Forms.ToolStripMenuItem(group.Name);
                foreach (var item in group.CustomQuoteItems)
                {
                    groupItem.DropDownItems.Add(item.Title).Click += (s, e) => onClick(item);
                }
                menu.DropDownItems.Add(groupItem);
            }
        }

        /// <summary>把合约加进自定义板块（已有的不重复加；resetExistItems 时先清空），并通知各报价刷新</summary>
        public static void AddToCustomQuoteGroupEx(string customQuotesID, List<NativeCodeID> codeIds, bool resetExistItems, bool addToLastGroupVisited, NativeCodeID x5 = default(NativeCodeID))
        {
            if (!SysGlobals.CustomQuoteList.TryGetQuoteItem(customQuotesID, out var item))
            {
                return;
            }
            if (resetExistItems)
            {
                item.CodeList.Clear();
            }
            foreach (var c in codeIds.Where(c => !item.CodeList.Any(x => x.id == c.id)))
            {
                item.CodeList.Add(c);
            }
            SysGlobals.CustomQuoteList.Save();
            DevExpress.Mvvm.Messenger.Default.Send(item, TBUtils.Common.MessageIDs.RefreshCustomQuote);
        }

        public static void AddToCustomQuoteGroup(string customQuotesID, List<NativeCodeID> codeIds, bool resetExistItems, bool addToLastGroupVisited, bool x5)
        {
            AddToCustomQuoteGroupEx(customQuotesID, codeIds, resetExistItems, addToLastGroupVisited);
        }

        /// <summary>菜单中的自定义板块分组（不含 ignoreIDs 的板块；空分组不列）</summary>
        public static List<CustomQuoteGroup> GetMenuCustomQuoteGroupList(List<string> ignoreIDs)
        {
            return CommonHelper.GetMenuCustomQuoteGroupList(ignoreIDs);
        }

        public static void ForceSaveCustomQuote() => SysGlobals.CustomQuoteList.Save();

        /// <summary>通知各报价重载自定义板块</summary>
        public static void RefreshCustomQuote() => DevExpress.Mvvm.Messenger.Default.Send<CustomQuoteItem>(null, TBUtils.Common.MessageIDs.RefreshCustomQuote);
    }
}
