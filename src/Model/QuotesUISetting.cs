/*
 * Holds a quote identifier, group identifiers and a template name as plain settable properties.
 */
using System.Collections.Generic;
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.Model
{
    public class QuotesUISetting
    {
        public string QuotesID { get; set; } 

        /// <summary>
        /// Stays null until assigned, since the constructor initializes nothing.
        /// </summary>
        public List<GroupID> GroupIds { get; set; }

        public string TemplateName { get; set; } 

        public QuotesUISetting()
        {
        }
    }
}
