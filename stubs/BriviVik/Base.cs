// Stand-in for the terminal's BriviVik.Base: the user-data root (a setting) and the default-name resolver.
using System;
using System.Collections.Generic;
using System.IO;

namespace BriviVik.Base
{
    public static class CommonWorkDatas
    {
        private static string root;

        /// <summary>
        /// 用户数据根目录：环境变量 QUOTE_USERDATA_ROOT，缺省为用户目录下的 .dalnotia；测试时指向临时目录。
        /// </summary>
        public static string Root
        {
            get => root ?? (root = Environment.GetEnvironmentVariable("QUOTE_USERDATA_ROOT")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalnotia"));
            set => root = value;
        }
    }

    /// <summary>程序自带的资源（内置模板等）：程序目录下的 Resources</summary>
    public static class PredefinedResources
    {
        public static string TemplateDir => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Templates");
    }

    /// <summary>工作区数据：用户数据根下的 Workspaces/工作区名</summary>
    public static class WorkDatas
    {
        public static string GetWorkspaceRoot(string workspace) => Path.Combine(CommonWorkDatas.Root, "Workspaces", workspace ?? "Default");
    }

    public static class FileCommon
    {
        public static void EnsurePath(string dir) => Directory.CreateDirectory(dir);
    }

    public static class IOExtensions
    {
        /// <summary>确保目录存在，返回该目录</summary>
        public static string EnsureDirectoryExists(this string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void DirectoryCopy(string sourceDir, string targetDir, bool copySubDirs, bool overwrite)
        {
            Directory.CreateDirectory(targetDir);
            foreach (var file in Directory.GetFiles(sourceDir))
            {
                var target = Path.Combine(targetDir, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, true);
                }
            }
            if (copySubDirs)
            {
                foreach (var dir in Directory.GetDirectories(sourceDir))
                {
                    DirectoryCopy(dir, Path.Combine(targetDir, Path.GetFileName(dir)), true, overwrite);
                }
            }
        }
    }

    /// <summary>
    /// 生成不重复的缺省名称：前缀加序号（如 报价模板1、报价模板2）。
    /// </summary>
    public class NameResolverBase
    {
        protected readonly List<string> names;
        private readonly string prefix;

        public NameResolverBase(string prefix) : this(prefix, new List<string>())
        {
        }

        private NameResolverBase(string prefix, List<string> names)
        {
            this.prefix = prefix;
            this.names = names;
        }

        /// <summary>记下已用名称</summary>
        public void Cache(string name)
        {
            if (!string.IsNullOrEmpty(name) && !names.Contains(name))
            {
                names.Add(name);
            }
        }

        /// <summary>记下多个已用名称</summary>
        public void Cache(IEnumerable<string> names)
        {
            foreach (var name in names)
            {
                Cache(name);
            }
        }

        public bool Contains(string name) => names.Contains(name);

        /// <summary>下一个未用的“前缀+序号”</summary>
        public string New()
        {
            return Base(prefix);
        }

        /// <summary>以 name 为基础的未用名称：name 未用则原样返回，否则加序号；取出的名称记为已用</summary>
        public string Base(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = prefix;
            }
            var candidate = name;
            for (int i = 1; candidate == prefix || names.Contains(candidate); i++)
            {
                candidate = name + i;
            }
            // 取出的名称记入本范围，下次新建或复制不再给出
            names.Add(candidate);
            return candidate;
        }

        /// <summary>新建或复制时用的子范围：带着已用名称的副本，改动不回写</summary>
        public NameResolverBase CreateSubScope4NewOrCopy()
        {
            return new NameResolverBase(prefix, new List<string>(names));
        }
    }
}
