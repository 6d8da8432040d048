/*
 * An observable list of content category elements that carries a group name and icon, for grouped
 * list views. Both values are fixed at construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Raldetia.Employee.Mobile.Common.Models;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class Grouping : ObservableCollection<ContentCategoryElementRequest>
    {
        public string Name { get; }
        public string Icon { get; }

        public Grouping(string name, string icon)
        {
            Name = name;
            Icon = icon;
        }

        /// <summary>
        /// The base constructor copies the source items into the new collection, so later changes
        /// to the source are not reflected.
        /// </summary>
        public Grouping(string name, string icon, IEnumerable<ContentCategoryElementRequest> source) : base(source)
        {
            Name = name;
            Icon = icon;
        }
    }
}
