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
        public static T XmlDeserializerFromFile<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return default(T);
            }
            using (var reader = new StreamReader(filePath, true))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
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
            using (var writer = new StreamWriter(filePath, false, encoding))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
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

    public static class SysGlobals
    {
        /// <summary>自定义板块（用户数据根下 Settings/CustomQuotes.xml）</summary>
        public static CustomQuoteList CustomQuoteList { get; } = CustomQuoteList.Load();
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

    public static class SystemConfig
    {
        /// <summary>用户设置目录（用户数据根下的 Settings）</summary>
        public static string TBUserSettingsFile => Path.Combine(Base.CommonWorkDatas.Root, "Settings");
    }

    /// <summary>
    /// 行情源的板块树：一级为市场，二级为交易所，三级为品种（期权为标的，股票、指数为分类）。
    /// </summary>
    public static class QuotesTypeHelper
    {
        public const string DefaultCustomQuoteID = "CustomQuote_Default";

        private static readonly Dictionary<QuotesType, List<QuotesType>> children = new Dictionary<QuotesType, List<QuotesType>>();
        private static readonly Dictionary<QuotesType, List<NativeCodeProperty>> contracts = new Dictionary<QuotesType, List<NativeCodeProperty>>();
        private static List<QuotesType> firstStep;

        private static readonly string[] marketIds = { "期货:F", "期权:O", "股票:S", "指数:I" };

        private static void EnsureTree()
        {
            if (firstStep != null)
            {
                return;
            }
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

        /// <summary>一级板块</summary>
        public static List<QuotesType> GetAllFirstStepQuoteTypes()
        {
            EnsureTree();
            return firstStep.ToList();
        }

        public static List<QuotesType> GetChildQuotesTypes(QuotesType type)
        {
            EnsureTree();
            return children.TryGetValue(type, out var list) ? list.ToList() : new List<QuotesType>();
        }

        /// <summary>自定义板块：自定义 → 分组 → 板块</summary>
        public static QuotesType GetCustomQuoteType(CustomQuoteItem item)
        {
            return new QuotesType
            {
                CustomGroup = item.GroupName,
                Type = EQuotesType.Custom,
                CustomQuotesID = item.ID,
                Title = item.Title,
                ParentID = new QuotesType
                {
                    Type = EQuotesType.Custom,
                    Title = item.GroupName,
                    CustomGroup = item.GroupName,
                    ParentID = new QuotesType { Type = EQuotesType.Custom, Title = "自定义" },
                },
            };
        }

        /// <summary>板块内的合约</summary>
        public static List<NativeCodeID> GetCodeIDs(QuotesType type)
        {
            EnsureTree();
            return contracts.TryGetValue(type, out var list) ? list.Select(x => x.codeId).ToList() : new List<NativeCodeID>();
        }
    }
}

namespace BriviVik.Common
{
    /// <summary>按板块取行情实体</summary>
    public static class QuotesTypeDatas
    {
        /// <summary>
        /// item 为空时取 type 板块的合约；否则取 type 之下 ID 为 item.ID 的子板块的，或 ID 为 item.ID 的自定义板块的。
        /// </summary>
        public static List<TickDeepLevelEntity> GetTicksByQuotesType(QuotesType type, TypeItemEntity item, object x3 = null)
        {
            var board = item == null ? type : type?.GetChildQuotesTypes().FirstOrDefault(x => x.NativeSecDataID == item.ID);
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
    }
}

namespace BriviVik.Common.Interface
{
    /// <summary>宿主识别的模块控件</summary>
    public interface IUserControl
    {
    }
}
