/*
 * Keeps each board's layout as XML files on disk: one main layout file per board, and one template
 * file per board and template id, both located through QuotesConfigs.Layouts from the board's
 * unique id. TryLoad reads either file back and migrates old indicator settings on the main
 * layout. Save writes the main file and then the template file on a background task under a shared
 * lock, while Delete removes both files synchronously.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.Model;
using TBUtils.Log;

namespace DalnoTia.Modules.Quote.Services.Layouts
{
    public class LayoutStorage
    {
        private const string LogHeader = "布局持久化：";

        /// <summary>
        /// Static, so writes from every LayoutStorage instance are serialized and two saves never
        /// write the files at the same time.
        /// </summary>
        private static readonly object SaveLock = new object();

        #region > 工具

        /// <summary>
        /// The board id keys both file paths, so boards with equal unique ids share files; a null
        /// board throws before any path is built.
        /// </summary>
        private string GetBoardId(QuotesType board)
        {
            if (board == null) throw new ArgumentNullException(nameof(board));

            return board.GetUniqueId();
        }


        private string GetItemPath(QuotesType board)
        {
            return QuotesConfigs.Layouts.GetLayoutFile(GetBoardId(board));
        }

        private string GetItemPath(LayoutItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));


            return GetItemPath(item.Board);
        }

        private string GetItemTemplatePath(QuotesType board, Guid templateID)
        {
            return QuotesConfigs.Layouts.GetLayoutTemplateFile(GetBoardId(board), templateID.ToPathString());
        }

        /// <summary>
        /// Reads item.SysTemplate.Id, so the template file is named after the item's system
        /// template rather than after the TemplateLayout that Save writes into it.
        /// </summary>
        private string GetItemTemplatePath(LayoutItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            return GetItemTemplatePath(item.Board, item.SysTemplate.Id);
        }


        #endregion

        /// <summary>
        /// Returns false both when the file is missing and when it deserializes to null; in both
        /// cases item is null.
        /// </summary>
        public bool TryLoad(QuotesType board, out LayoutItem item)
        {
            var path = GetItemPath(board);
            if (!File.Exists(path))
            {
                item = null;
                return false;
            }
            
            item = path.XmlDeserializerFromFile<LayoutItem>();
            // 旧版（v1.0）的指标设置读入时迁移
            item?.Grid.IndexGroups.ForEach(g => g.IndexSetting.EnsureMigrate());

            return item != null;
        }

        public bool TryLoad(QuotesType board, Guid templateID, out TemplateLayout item)
        {
            var path = GetItemTemplatePath(board, templateID);
            if (!File.Exists(path))
            {
                item = null;
                return false;
            }

            item = path.XmlDeserializerFromFile<TemplateLayout>();

            return item != null;
        }

        /// <summary>
        /// Checks only the main layout file; this method does not check the template file, and
        /// DeleteLayoutFile does not remove it.
        /// </summary>
        public bool ExistsLayoutFile(QuotesType board)
        {
            return File.Exists(GetItemPath(board));
        }

        public void DeleteLayoutFile(QuotesType board)
        {
            var path = GetItemPath(board);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 保存单个。
        /// </summary>
        /// <param name="item"></param>
        public Task Save(LayoutItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            // Work runs in the background; callers can await the write but do not see its errors.
            return Task.Run(() =>
            {
                lock (SaveLock)
                {
                    // Paths are computed inside the task, so they reflect the item's Board and
                    // SysTemplate when the task runs, not when Save was called.
                    var path = GetItemPath(item);
                    var tpath = GetItemTemplatePath(item);

                    try
                    {
                        // The main file is written first: if that write throws, the template file
                        // is not written and neither log line runs.
                        item.XmlSerializerToFile(path);
                        Logger.Info(LogHeader + "保存文件`" + path + "`");
                        item.Grid.TemplateLayout.XmlSerializerToFile(tpath);
                        Logger.Info(LogHeader + "保存文件`" + tpath + "`");
                    }
                    catch
                    {
                        
                    }
                }
            });
        }

        public void Delete(LayoutItem item)
        {
            if(item == null) throw new ArgumentNullException(nameof(item));

            var path = GetItemPath(item);
            if (File.Exists(path))
            {
                File.Delete(path);
                Logger.Info(LogHeader + "删除文件`" + path + "`");
            }
            path = GetItemTemplatePath(item);
            if (File.Exists(path))
            {
                File.Delete(path);
                Logger.Info(LogHeader + "删除文件`" + path + "`");
            }
        }
    }
}
