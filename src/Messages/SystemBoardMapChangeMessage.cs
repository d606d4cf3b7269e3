/*
 * Carries the map relations added, removed and changed in one system board mapping update. All
 * three collections are required, so an update with no changes must pass empty sequences, not
 * null.
 */
using System.Collections.Generic;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.Messages
{
    /// <summary>
    /// 系统版面映射发送变化时发出通知
    /// </summary>
    public class SystemBoardMapChangeMessage
    {
        public IEnumerable<MapRelationItem> Added { get; }

        public IEnumerable<MapRelationItem> Removed { get; }

        public IEnumerable<MapRelationItem> Changed { get; }

        public SystemBoardMapChangeMessage(IEnumerable<MapRelationItem> added, IEnumerable<MapRelationItem> removed, IEnumerable<MapRelationItem> changed)
        {
            // Checked in the order added, removed, changed, so the exception names the first null
            // argument.
            Added = added ?? throw new System.ArgumentNullException("added"); 
            Removed = removed ?? throw new System.ArgumentNullException("removed");
            Changed = changed ?? throw new System.ArgumentNullException("changed");
        }
    }
}
