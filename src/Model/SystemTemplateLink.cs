/*
 * Points to a system template by Id; both values serialize as XML attributes.
 */
using System;
using System.Xml.Serialization;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    public class SystemTemplateLink
    {
        [XmlAttribute]
        public Guid Id { get; set; }
        [XmlAttribute]
        public bool Own { get; set; }
    }
}
