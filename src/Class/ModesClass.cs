/*
 * Plain data holder for a mode: ID, icon, name and selection flag.
 */
namespace SistemaComedor.Class
{
    public class ModesClass
    {
        public string ID { get; set; }

        public string Icono { get; set; }

        public string Modo { get; set; }
        public bool Selected { get; set; }
    }
}
