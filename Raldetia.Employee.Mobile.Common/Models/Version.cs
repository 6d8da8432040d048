/*
 * Record holding one timestamp alongside the inherited Id.
 */
using System;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public class Version : BaseDataObject
    {
        public DateTime VersionStamp { get; set; }
    }
}
