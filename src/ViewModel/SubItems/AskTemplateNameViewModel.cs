/*
 * Keeps the template name typed into a naming dialog and checks it against names already held by a
 * resolver scope that each instance creates for itself. Init seeds both the original name and the
 * editable name. CheckName accepts the unchanged original name, and otherwise accepts only names
 * the resolver does not contain. Before Init both names are null, so CheckName returns true.
 */
using System.ComponentModel.Composition;
using System.Linq;
using BriviVik.Base;
using BriviVik.Base.SearchNamePatterns;
using BriviVik.Modules.Common;
using DalnoTia.Modules.Quote.Services;
using System;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 提问模板名称对话框
    /// </summary>
    [Export(typeof(AskTemplateNameViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AskTemplateNameViewModel
    {
        private NameResolverBase nameResolver;
        [ImportingConstructor]
        public AskTemplateNameViewModel()
        {
            nameResolver = SystemTemplateNameResolver.Instance.CreateSubScope4NewOrCopy();
        }

        public void Init(string name)
        {
            // The name passes through nameResolver.Base first, so the editable name and the
            // reference name start out equal.
            OrignalName = TemplateName = nameResolver.Base(name);
        }

        private string OrignalName { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }

        public bool CheckName()
        {
            // Keeping the original name is allowed even though the resolver may already hold it.
            if (string.Compare(OrignalName, TemplateName) == 0)
            {
                return true;
            }
            else
            {
                if (nameResolver.Contains(TemplateName))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
