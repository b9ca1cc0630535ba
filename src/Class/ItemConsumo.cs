/*
 * Selectable option items plus a header-labelled group of them. ListItemConsumo is itself the item
 * list, and ItemsConsumo returns that same instance.
 */
using System.Collections.Generic;

namespace SistemaComedor.Class
{
    public class ItemConsumo
    {
        public string id { get; set; }

        public string Tipo { get; set; }

        public string Opcion { get; set; }

        public bool Selected { get; set; }
    }

    public class ListItemConsumo : List<ItemConsumo>
    {
        public string Cabecera { get; set; }

        public List<ItemConsumo> ItemsConsumo => this;
    }
}
