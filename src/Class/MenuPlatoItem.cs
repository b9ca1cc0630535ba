/*
 * Plain data holder for a dish: name, concepto and img string.
 */
namespace SistemaComedor.Class
{
    public class MenuPlatoItem
    {
        public string nombrePlato { get; set; }

        public string concepto { get; set; }

        public string img { get; set; }
    }
}
