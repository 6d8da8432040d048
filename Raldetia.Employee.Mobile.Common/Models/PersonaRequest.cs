/*
 * Display wrapper for a persona with a colour; the name and ToString are null when Persona is
 * unset.
 */
using System.Drawing;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public class PersonaRequest
    {
        public override string ToString() => Persona?.Name;

        public Persona Persona { get; set; }

        public string PersonaName => Persona?.Name;

        public Color BackgroundColor { get; set; }
    }
}
