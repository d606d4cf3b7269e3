using System.Collections.Generic;
using System.IO;
using BriviVik.Common;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 合约标记：每个合约 10 个标记位（1～10），存于用户设置目录
    /// </summary>
    public static class CodeMarkHelper
    {
        private static Dictionary<long, string[]> marks;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(SystemConfig.TBUserSettingsFile, "CodeMarks.txt");

        private static Dictionary<long, string[]> Marks
        {
            get
            {
                if (marks == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    marks = new Dictionary<long, string[]>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            var parts = line.Split('\t');
                            marks[long.Parse(parts[0])] = Slots(parts);
                        }
                    }
                }
                return marks;
            }
        }

        private static string[] Slots(string[] parts)
        {
            var result = new string[11];
            for (int i = 1; i < parts.Length && i < 11; i++)
            {
                result[i] = parts[i].Length == 0 ? null : parts[i];
            }
            return result;
        }

        /// <summary>
        /// 设置第 markValue 个标记的内容，空串为清除
        /// </summary>
        public static void SetCodeMarkContent(long codeId, int markValue, string content)
        {
            if (markValue < 1 || markValue > 10)
            {
                return;
            }
            if (!Marks.TryGetValue(codeId, out var slots))
            {
                Marks[codeId] = slots = new string[11];
            }
            slots[markValue] = string.IsNullOrEmpty(content) ? null : content;
            var dir = Path.GetDirectoryName(FilePath);
            Directory.CreateDirectory(dir);
            var lines = new List<string>();
            foreach (var pair in Marks)
            {
                lines.Add(pair.Key + "\t" + string.Join("\t", pair.Value, 1, 10));
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// 第 index 个标记的内容；index 为 0 时取第一个有内容的标记
        /// </summary>
        public static string GetCodeIDMark(long codeId, int index)
        {
            if (!Marks.TryGetValue(codeId, out var slots))
            {
                return string.Empty;
            }
            if (index == 0)
            {
                for (int i = 1; i <= 10; i++)
                {
                    if (!string.IsNullOrEmpty(slots[i]))
                    {
                        return slots[i];
                    }
                }
                return string.Empty;
            }
            return index > 0 && index <= 10 ? slots[index] ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// 名称后的星号：有标记时为 *
        /// </summary>
        public static string GetMarkStarStr(long codeId)
        {
            return string.IsNullOrEmpty(GetCodeIDMark(codeId, 0)) ? string.Empty : "*";
        }
    }
}
