/*
 * Item with a title, an icon string and a target Type.
 */
using System;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public Type TargetType { get; set; }
    }
}
