/*
 * Stores the board-to-template relation list as a template record. New instances get a random Id.
 * CreateDefault returns one with a fixed Id, so the default map can be found again by that Id, and
 * it starts with an empty Maps list.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    public class SystemBoardMapItem : TemplateBase
    {
        private static readonly Guid DefaultId = Guid.Parse("{2B34914E-05D4-40AD-B9B9-AD45CB2774BF}");

        public override string Type { get; set; } = nameof(SystemBoardMapItem);

        /// <summary>
        /// 市场与系统模板、K线模板的关系集合（一对多）
        /// </summary>
        public List<MapRelationItem> Maps { get; set; } = new List<MapRelationItem>();

        public SystemBoardMapItem()
        {
            Id = Guid.NewGuid();
        }

        public static SystemBoardMapItem CreateDefault()
        {
            return new SystemBoardMapItem()
            {
                Id = DefaultId
            };
        }
    }
}
