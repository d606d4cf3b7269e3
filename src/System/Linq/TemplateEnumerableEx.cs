/*
 * Sorts templates by Owner descending, then by Name within each owner, as a deferred LINQ
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model.Templates;

namespace System.Linq
{
	public static class TemplateEnumerableEx
	{
		//TemplateBase基础排序方法
		public static IEnumerable<T> OrderByTemplateOwner<T>(this IEnumerable<T> source)
			where T : TemplateBase
		{
			//个人模板
			return source
			.OrderByDescending(x => x.Owner)//模板种类
			.ThenBy(x => x.Name);//模板名称排序
		}
	}
}
