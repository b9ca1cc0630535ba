/*
 * Plain data holder for a selectable option with ID, type and flag.
 */
namespace SistemaComedor.Class
{
    public class ItemCalificacion
    {
        public string ID { get; set; }
        public string Tipo { get; set; }

        public string Opcion { get; set; }

        public bool Selected { get; set; }
    }
}
