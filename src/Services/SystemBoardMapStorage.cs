/*
 * Stores the board association data as one SystemBoardMapItem in a single fixed file. Loading
 * first reads the user's file. When that works, it merges in the built-in copy's maps if the
 * built-in version is newer. When it fails, it deletes the file, copies the default resource over
 * it and reads again. If that also fails, it falls back to SystemBoardMapItem.CreateDefault. Every
 * load yields exactly one entry, which GetTheOnlyOne returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;

using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using Log = TBUtils.Log;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 板块关联项存储提供程序
    /// </summary>
    public class SystemBoardMapStorage : TemplateStorageBase<SystemBoardMapItem>
    {
        public SystemBoardMapStorage() : base("板块关联持久化：") { }

        protected override string CreateFilePathFromTemplate(SystemBoardMapItem tmpl)
        {
            // Because this throws, AddOrEdit can only overwrite the loaded entry; an item with any
            // other Id fails before it reaches the map.
            throw new ApplicationException(logHeader + "只允许默认路径，不允许创建新的关联文件");
        }

        protected override Task<IEnumerable<PathTemplate>> LoadFromStorage()
        {
            var path = QuotesConfigs.Templates.DefaultPlateTemplateMapFilePath;

            var item = default(SystemBoardMapItem);

            if (TryReadFromOutterConfig(out item))
            {
                SyncFromInternal(item);

                return GetResult(item);
            }

            Log.Logger.Warn(logHeader + "读取用户关联文件`" + path + "`失败，即将降级使用默认数据");

            // A file that exists but reads as null is removed, so the copied default takes its
            // place.
            if (File.Exists(path))
            {
                Log.Logger.Warn(logHeader + "关联文件`" + path + "`存在，删除中");
                File.Delete(path);
            }

            Log.Logger.Warn(logHeader + "拷贝默认数据文件到用户目录");
            QuotesConfigs.Templates.CopyDefaultPlateMapFileResourceToUser();

            // Second read, of the freshly copied file; only if that also yields nothing is the
            // in-code default used, and that default is not written to disk here.
            return GetResult(TryReadFromOutterConfig(out item) ? item : DegradingDataFromInternal());

            Task<IEnumerable<PathTemplate>> GetResult(SystemBoardMapItem item_)
            {
                if (item_ == null)
                {
                    throw new ArgumentNullException("item_");
                }

                // Task.FromResult: the load runs synchronously and the task is already complete
                // when returned.
                return Task.FromResult<IEnumerable<PathTemplate>>(new[] { new PathTemplate(path, item_) });
            }

            bool TryReadFromOutterConfig(out SystemBoardMapItem item_)
            {
                if (!File.Exists(path))
                {
                    item_ = null;
                    return false;
                }

                // Success here means the deserialised item is not null.
                item_ = Serializer.XmlDeserializerFromFile<SystemBoardMapItem>(path);

                return item_ != null;
            }

            void SyncFromInternal(SystemBoardMapItem item_)
            {
                var internalItem = QuotesConfigs.Templates.ReadDefaultPlateMapFileResource();

                double internalVer;
                // The first character of the version text is dropped before parsing, so "v2.0"
                // gives 2.0; text that does not parse counts as 0.1.
                if (!double.TryParse(internalItem.Version.Substring(1), out internalVer))
                {
                    internalVer = 0.1;
                }

                double curVer;
                if (!double.TryParse(item_.Version.Substring(1), out curVer))
                {
                    curVer = 0.1;
                }

                // Merging runs only when the built-in version is strictly newer: built-in 2.0
                // against user 1.5 merges, while equal versions leave the user file untouched.
                if (internalVer > curVer)
                {
                    // Built-in system entries are keyed by native security id when present,
                    // otherwise by custom quote id; user-owned entries in the built-in file are
                    // ignored, and a later entry with the same key replaces an earlier one.
                    var internalDic = new Dictionary<string, MapRelationItem>();
                    foreach (var oldMap in internalItem.Maps)
                    {
                        if (oldMap.Owner == TemplateOwner.User)
                        {
                            continue;
                        }

                        if (string.IsNullOrEmpty(oldMap.Board.NativeSecDataID))
                        {
                            internalDic[oldMap.Board.CustomQuotesID] = oldMap;
                        }
                        else
                        {
                            internalDic[oldMap.Board.NativeSecDataID] = oldMap;
                        }
                    }

                    // The user file's own system-owned links are dropped. A built-in entry whose
                    // board the user linked is skipped; the others are appended after the loop.
                    item_.Maps.RemoveAll(x => x.Owner == TemplateOwner.System);

                    // Example: built-in system entries for boards A and B, and a user file holding
                    // a user link for B and a system link for C. C was removed above, B's built-in
                    // entry is dropped here, and only A is appended.
                    foreach (var curMap in item_.Maps)
                    {
                        if (string.IsNullOrEmpty(curMap.Board.NativeSecDataID))
                        {
                            if (!string.IsNullOrEmpty(curMap.Board.CustomQuotesID)
                                && internalDic.ContainsKey(curMap.Board.CustomQuotesID))
                            {
                                internalDic.Remove(curMap.Board.CustomQuotesID);
                            }
                        }
                        else
                        {
                            if (internalDic.ContainsKey(curMap.Board.NativeSecDataID))
                            {
                                internalDic.Remove(curMap.Board.NativeSecDataID);
                            }
                        }
                    }

                    if (internalDic.Count > 0)
                    {
                        // item is the object passed in as item_, so the built-in entries land in
                        // the map list that is saved and returned.
                        item.Maps.AddRange(internalDic.Values.ToList());
                    }

                    // Taking the built-in version before saving makes the merge run only once per
                    // newer built-in version.
                    item_.Version = internalItem.Version;
                    Serializer.XmlSerializerToFile(item_, path);
                }
            }

            SystemBoardMapItem DegradingDataFromInternal()
            {
                Log.Logger.Warn(logHeader + "降级策略，直接使用实例化数据");
                return SystemBoardMapItem.CreateDefault();
            }
        }

        /// <summary>
        /// Single throws unless exactly one item is stored; LoadFromStorage returns one, and
        /// CreateFilePathFromTemplate blocks a second Id.
        /// </summary>
        public SystemBoardMapItem GetTheOnlyOne() { return GetAll().Single(); }
    }
}
