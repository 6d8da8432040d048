/*
 * Content item deserialized from ContentElement.json; besides link and display fields it holds the
 * country and persona names and the date window used to filter it.
 */
using System;
using System.Collections.Generic;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public class ContentCategoryElement : BaseDataObject
    {
        public string Name { get; set; }
        public List<string> Countries { get; set; }
        public List<string> Personae { get; set; }
        public string Category { get; set; }
        public string Link { get; set; }
        public string Content { get; set; }
        public string Icon { get; set; }
        public string LinkType { get; set; }
        public bool IsLink { get; set; }
        public string AppLink { get; set; }
        /// <summary>
        /// PersonaService treats an element as active while StartDate &lt;= UtcNow &lt; EndDate.
        /// </summary>
        public DateTime EndDate { get; set; }
        public DateTime StartDate { get; set; }
        public bool IsPopular { get; set; }
        public bool RequiresLogin { get; set; }
        public int Order { get; set; }
    }
}
