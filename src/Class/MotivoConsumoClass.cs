/*
 * Plain data holder for a selectable option: ID, type, text and flag.
 */
namespace SistemaComedor.Class
{
    public class MotivoConsumoClass
    {
        public string ID { get; set; }
        public  string Tipo { get; set; }
        public string Opcion { get; set; }
        public bool Selected { get; set; }
    }
}
