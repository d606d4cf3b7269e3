/*
 * Builds the file-system paths for quote data and keeps the template folders stocked. Templates
 * resolves Index, System and KChart template folders plus a Mapper folder under
 * CommonWorkDatas.Root/Quotes/Templates. Its static constructor copies the predefined resource
 * templates into these folders the first time any Templates member is used. Layouts places layout
 * files under Root/Quotes/Layouts and creates that folder on first use, while WorkspaceInstances
 * puts index settings under each workspace's own root. Files are named by id plus a type-specific
 * extension, and the enumerate methods list only top-level files with that extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BriviVik.Base;
using static BriviVik.Common.Serializer;
using DalnoTia.Modules.Quote.Model;

namespace BriviVik.Common.Quote
{
    public static class QuotesConfigs
    {
        /// <summary>
        /// This is the first path segment under the common data root, under each workspace root and
        /// under the predefined resource template folder.
        /// </summary>
        const string QuotesMark = "Quotes";

        public static class Templates
        {
            const string TemplateMark = "Templates";

            #region 指标模板

            const string IndexTemplateMark = "Index";
            const string IndexFileExt = ".it";

            #endregion

            #region 板块模板

            const string SystemTemplateMark = "System";
            const string SystemFileExt = ".st";

            #endregion

            #region KChart模板

            const string KChartTemplateMark = "KChart";
            const string KChartFileExt = ".kt";

            #endregion

            #region 板块指标映射
            /// <summary>
            /// 板块指标映射模板文件夹
            /// </summary>
            const string PlateTemplateMapMark = "Mapper";
            /// <summary>
            /// 板块指标映射模板文件扩展名
            /// </summary>
            const string PlateTemplateMapFileExt = ".ptm";

            /// <summary>
            /// 默认板块指标映射文件
            /// </summary>
            const string DefaultPlateTemplateMapFileName = "DefaultMap";
            static readonly string DefaultPlateTemplateMapFileNameWithExt = DefaultPlateTemplateMapFileName + PlateTemplateMapFileExt;

            const string DefaultKChartTemplateRelationFileName = "DefaultKChartRelation";
            /// <summary>
            /// It reuses the plate-map extension, so the file is DefaultKChartRelation.ptm in the
            /// same Mapper folder as DefaultMap.ptm.
            /// </summary>
            static readonly string DefaultKChartTemplateRelationFileNameWithExt = DefaultKChartTemplateRelationFileName + PlateTemplateMapFileExt;
            #endregion

            #region 路径

            /// <summary>
            /// Static field initializers run before the static constructor body, so these paths are
            /// already set when TryCopyResources uses them. For example, the index folder becomes
            /// Root/Quotes/Templates/Index.
            /// </summary>
            static readonly string CommonTemplateDir = Path.Combine(CommonWorkDatas.Root, QuotesMark, TemplateMark);
            static readonly string CommonIndexTemplateDir = Path.Combine(CommonTemplateDir, IndexTemplateMark);
            static readonly string CommonSystemTemplateDir = Path.Combine(CommonTemplateDir, SystemTemplateMark);
            static readonly string CommonKChartTemplateDir = Path.Combine(CommonTemplateDir, KChartTemplateMark);
            public static readonly string CommonPlateTemplateMapDir = Path.Combine(CommonTemplateDir, PlateTemplateMapMark);
            public static readonly string DefaultPlateTemplateMapFilePath = Path.Combine(CommonPlateTemplateMapDir, DefaultPlateTemplateMapFileNameWithExt);
            public static readonly string DefaultKChartTemplateRelationFilePath = Path.Combine(CommonPlateTemplateMapDir, DefaultKChartTemplateRelationFileNameWithExt);

            #endregion


            /// <summary>
            /// 枚举指标模板文件
            /// </summary>
            public static IEnumerable<string> EnumerateAllIndexTemplateFilePaths() => Directory.EnumerateFiles(CommonIndexTemplateDir, $"*{IndexFileExt}", SearchOption.TopDirectoryOnly);

            /// <summary>
            /// Renames in place, so a.it becomes a.it.bak and no longer matches the *.it
            /// enumeration pattern. File.Move throws if a.it.bak already exists.
            /// </summary>
            public static void BackupTemplateFile(string path) => File.Move(path, path + ".bak");

            /// <summary>
            /// 删除指标模板文件
            /// </summary>
            public static void DeleteTemplateFile(string path) => File.Delete(path);

            /// <summary>
            /// Builds the path only and does not check that the file exists; id abc gives
            /// Index/abc.it.
            /// </summary>
            public static string GetIndexTemplateFilePathById(string tmplId) => Path.Combine(CommonIndexTemplateDir, tmplId + IndexFileExt);


            /// <summary>
            /// 枚举板块模板文件
            /// </summary>
            public static IEnumerable<string> EnumerateAllSystemTemplateFilePaths() => Directory.EnumerateFiles(CommonSystemTemplateDir, $"*{SystemFileExt}", SearchOption.TopDirectoryOnly);


            public static string GetSystemTemplateFilePathById(string tmplId) => Path.Combine(CommonSystemTemplateDir, tmplId + SystemFileExt);

            /// <summary>
            /// 枚举KChart模板文件
            /// </summary>
            public static IEnumerable<string> EnumerateAllKChartTemplateFilePaths() => Directory.EnumerateFiles(CommonKChartTemplateDir, $"*{KChartFileExt}", SearchOption.TopDirectoryOnly);

            public static string GetKChartTemplateFilePathById(string tmplId) => Path.Combine(CommonKChartTemplateDir, tmplId + KChartFileExt);

            /// <summary>
            /// 尝试同步资源指标模板与已存在指标模板
            /// </summary>
            static void TryCopyResources()
            {
                // Each folder is created even when no resource exists, because
                // Directory.EnumerateFiles throws on a missing directory and the enumerate methods
                // rely on it.
                CommonIndexTemplateDir.EnsureDirectoryExists();
                if (Directory.Exists(TemplateResources.IndexDir))
                    IOExtensions.DirectoryCopy(TemplateResources.IndexDir, CommonIndexTemplateDir, false, true);

                CommonSystemTemplateDir.EnsureDirectoryExists();
                if (Directory.Exists(TemplateResources.SystemDir))
                    IOExtensions.DirectoryCopy(TemplateResources.SystemDir, CommonSystemTemplateDir, false, true);

                CommonKChartTemplateDir.EnsureDirectoryExists();
                if (Directory.Exists(TemplateResources.KChartDir))
                    IOExtensions.DirectoryCopy(TemplateResources.KChartDir, CommonKChartTemplateDir, false, true);

                // Also seeds the Mapper folder with the default map files.
                CopyDefaultPlateMapFileResourceToUser();
            }

            /// <summary>
            /// Mirrors the user-side layout under PredefinedResources.TemplateDir; the literal
            /// folder names match the Index, System and KChart marks.
            /// </summary>
            static class TemplateResources
            {
                public static readonly string IndexDir = Path.Combine(PredefinedResources.TemplateDir, $"{QuotesMark}", "Index");
                public static readonly string SystemDir = Path.Combine(PredefinedResources.TemplateDir, $"{QuotesMark}", "System");
                public static readonly string KChartDir = Path.Combine(PredefinedResources.TemplateDir, $"{QuotesMark}", "KChart");
                public static readonly string DefaultPlateTemplateMapFilePath = Path.Combine(PredefinedResources.TemplateDir, $"{QuotesMark}", PlateTemplateMapMark, DefaultPlateTemplateMapFileNameWithExt);
                public static readonly string DefaultKChartTemplateRelationFilePath = Path.Combine(PredefinedResources.TemplateDir, $"{QuotesMark}", PlateTemplateMapMark, DefaultKChartTemplateRelationFileNameWithExt);
            }

            /// <summary>
            /// 尝试从资源中复制默认板块模板映射
            /// </summary>
            public static void CopyDefaultPlateMapFileResourceToUser()
            {
                CommonPlateTemplateMapDir.EnsureDirectoryExists();
                // Copies only when the user file is absent, so an existing or edited map is never
                // overwritten; a missing resource leaves the user file missing too.
                if (!File.Exists(DefaultPlateTemplateMapFilePath) && File.Exists(TemplateResources.DefaultPlateTemplateMapFilePath))
                    File.Copy(TemplateResources.DefaultPlateTemplateMapFilePath, DefaultPlateTemplateMapFilePath);
                if (!File.Exists(DefaultKChartTemplateRelationFilePath) && File.Exists(TemplateResources.DefaultKChartTemplateRelationFilePath))
                    File.Copy(TemplateResources.DefaultKChartTemplateRelationFilePath, DefaultKChartTemplateRelationFilePath);
            }

            /// <summary>
            /// 读默认板块模板映射资源
            /// </summary>
            public static SystemBoardMapItem ReadDefaultPlateMapFileResource() => XmlDeserializerFromFile<SystemBoardMapItem>(TemplateResources.DefaultPlateTemplateMapFilePath);


            /// <summary>
            /// Like the plate-map reader, this deserializes the shipped resource file rather than
            /// the copy in CommonPlateTemplateMapDir, so user edits are not seen here.
            /// </summary>
            public static KChartTemplateRelation ReadDefaultKChartRelationFileResource() => XmlDeserializerFromFile<KChartTemplateRelation>(TemplateResources.DefaultKChartTemplateRelationFilePath);

            /// <summary>
            /// Runs once, on first access to any Templates member, so path and read calls see the
            /// folders already created and seeded.
            /// </summary>
            static Templates()
            {
                TryCopyResources();
            }

        }

        public static class Layouts
        {

            const string LayoutMark = "Layouts";
            const string LayoutFileExt = ".layout";
            const string LayoutTemplateFileExt = ".lt";

            static readonly string LayoutDir;

            static Layouts()
            {
                LayoutDir = Path.Combine(CommonWorkDatas.Root, QuotesMark, LayoutMark);
                // Created up front so EnumerateAllLayoutFiles does not throw on a missing folder.
                LayoutDir.EnsureDirectoryExists();
            }

            public static string GetLayoutFile(string plateId) => Path.Combine(LayoutDir, plateId + LayoutFileExt);

            /// <summary>
            /// Creates a per-plate subfolder on every call; plate p1 and template t2 give
            /// Layouts/p1/t2.lt.
            /// </summary>
            public static string GetLayoutTemplateFile(string plateId, string templateID)
            {
                var dir = Path.Combine(LayoutDir, plateId);
                FileCommon.EnsurePath(dir);
                return Path.Combine(dir, templateID + LayoutTemplateFileExt);
            }

            /// <summary>
            /// Lists only top-level .layout files in the shared Layouts folder; the .lt files in
            /// per-plate subfolders are not included.
            /// </summary>
            public static IEnumerable<string> EnumerateAllLayoutFiles(string workspace) => Directory.EnumerateFiles(LayoutDir, $"*{LayoutFileExt}", SearchOption.TopDirectoryOnly);
        }

        public static class WorkspaceInstances
        {
            const string IndexMark = "Indices";
            const string IndexFileExt = ".is";
            
            /// <summary>
            /// Unlike the other paths, this one depends on the workspace: workspace
            /// root/Quotes/Indices.
            /// </summary>
            static string GetIndexSettingDir(string workspace) => Path.Combine(WorkDatas.GetWorkspaceRoot(workspace), QuotesMark, IndexMark);

            /// <summary>
            /// Does not create the folder; only EnumerateAllIndexSettingFiles ensures that it
            /// exists.
            /// </summary>
            public static string GetIndexSettingFile(string workspace, string plateId) => Path.Combine(GetIndexSettingDir(workspace), plateId + IndexFileExt);

            /// <summary>
            /// EnsureDirectoryExists returns the folder path, which is then searched for *.is
            /// files.
            /// </summary>
            public static IEnumerable<string> EnumerateAllIndexSettingFiles(string workspace) => Directory.EnumerateFiles(GetIndexSettingDir(workspace).EnsureDirectoryExists(), $"*{IndexFileExt}", SearchOption.TopDirectoryOnly);
        }
    }
}
