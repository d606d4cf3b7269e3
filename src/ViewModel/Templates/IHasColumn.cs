/*
 * IHasColumn gives a view item an Id and a TemplateColumnItem, and ICanApply adds an Applied flag
 * whose changes are announced through AppliedChanged.
 */
using System;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.ViewModel.Templates
{
    /// <summary>
    /// 带有一列的视图项
    /// </summary>
    public interface IHasColumn
    {
        string Id { get; }

        TemplateColumnItem Data { get; }
    }

    /// <summary>
    /// 可勾选应用的视图项
    /// </summary>
    public interface ICanApply : IHasColumn
    {
        bool Applied { get; set; }

        event EventHandler<bool> AppliedChanged;
    }
}
