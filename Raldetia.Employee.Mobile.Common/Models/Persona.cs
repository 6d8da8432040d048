/*
 * Persona record from Personae.json; PersonaService matches personas by Name.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class Persona : BaseDataObject
    {
        public string Name { get; set; }
    }
}
