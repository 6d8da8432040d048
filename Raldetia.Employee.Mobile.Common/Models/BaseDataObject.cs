/*
 * Base for synced records, giving each one a string Id serialized under the JSON name Id.
 */
using Newtonsoft.Json;
using System;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public abstract class BaseDataObject
    {
        private string _id;
        protected BaseDataObject()
        {
        }

        /// <summary>
        /// Object Identifier
        /// </summary>
        [JsonProperty("Id")]
        public string Id
        {
            // An unset Id becomes a new GUID on first read and then stays.
            get => _id ?? (_id = Guid.NewGuid().ToString());
            set => _id = value;
        }
    }
}
