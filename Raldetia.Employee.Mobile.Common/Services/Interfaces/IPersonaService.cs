/*
 * Contract for the persona list of a country, implemented by PersonaService.
 */
using System.Collections.Generic;
using Raldetia.Employee.Mobile.Common.Models;

namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface IPersonaService
    {
        List<Persona> GetPersonasAsync(string country);
    }
}
