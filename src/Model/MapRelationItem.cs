/*
 * Links a board to a system template Id and a KChart template Id, with an owner that separates
 * default entries from the user's own. Two comparers are provided: BoardEqualsComparer treats
 * items with the same board as equal, and AllEqualsComparer compares all four fields.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Services.Layouts;

namespace DalnoTia.Modules.Quote.Model
{
    public class MapRelationItem
    {
        public static readonly IEqualityComparer<MapRelationItem> BoardEqualsComparer = EqualityComparerExtensions.Create<MapRelationItem, QuotesType>(x => x.Board);

        public static readonly IEqualityComparer<MapRelationItem> AllEqualsComparer = new MapRelationItemAllEuqalityComparer();

        class MapRelationItemAllEuqalityComparer : IEqualityComparer<MapRelationItem>
        {
            /// <summary>
            /// Throws ArgumentNullException for a null item on either side instead of treating two
            /// nulls as equal, so a null entry in a collection that uses this comparer fails on
            /// comparison.
            /// </summary>
            public bool Equals(MapRelationItem x, MapRelationItem y)
            {
                if (x == null)
                    throw new ArgumentNullException(nameof(x));
                if (y == null)
                    throw new ArgumentNullException(nameof(y));

                return EqualityComparer<QuotesType>.Default.Equals(x.Board, y.Board)
                   && x.SystemTemplateId.Equals(y.SystemTemplateId)
                   && x.KChartTemplateId.Equals(y.KChartTemplateId)
                   && x.Owner == y.Owner;
            }

            /// <summary>
            /// Combines the same four fields that Equals checks by repeated multiply-and-add, so
            /// items that are equal under Equals hash alike.
            /// </summary>
            public int GetHashCode(MapRelationItem obj)
            {
                int hashCode = -1092688350;
                hashCode = hashCode * -1521134295 + EqualityComparer<QuotesType>.Default.GetHashCode(obj.Board);
                hashCode = hashCode * -1521134295 + EqualityComparer<Guid>.Default.GetHashCode(obj.SystemTemplateId);
                hashCode = hashCode * -1521134295 + EqualityComparer<Guid>.Default.GetHashCode(obj.KChartTemplateId);
                hashCode = hashCode * -1521134295 + EqualityComparer<TemplateOwner>.Default.GetHashCode(obj.Owner);
                return hashCode;
            }
        }

        public MapRelationItem() { }

        /// <summary>
        /// Copies the four fields. Board is copied as a reference, not cloned.
        /// </summary>
        public MapRelationItem(MapRelationItem source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            Board = source.Board;
            SystemTemplateId = source.SystemTemplateId;
            KChartTemplateId = source.KChartTemplateId;
            Owner = source.Owner;
        }

        public QuotesType Board { get; set; }

        /// <summary>
        /// 为 Guid.Empty 时禁用
        /// </summary>
        public Guid SystemTemplateId { get; set; }

        /// <summary>
        /// 为 Guid.Empty 时禁用
        /// </summary>
        public Guid KChartTemplateId { get; set; }

        /// <summary>
        /// 出处 用于 区分 默认 Default 用户 own
        /// </summary>
        public TemplateOwner Owner { get; set; }

        /// <summary>
        /// True when both template Ids are Guid.Empty, which the property comments define as
        /// disabled.
        /// </summary>
        public bool IsAllTemplateEmpty()
        {
            return SystemTemplateId.Equals(Guid.Empty) && KChartTemplateId.Equals(Guid.Empty);
        }
    }
}
