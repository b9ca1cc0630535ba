/*
 * Data holder for one record of an employee's meal: identity, department, chosen menu, photos,
 * ticket, authorization and delivery state. It also composes several display strings from those
 * fields. Each instance takes its font size from whatever IMessage implementation
 * DependencyService resolves when it is constructed.
 */
using System;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;

namespace SistemaComedor.Class
{
    public class ConsumoObjectClass
    {
        public string bandera { get; set; }

        public string id_emp { get; set; }

        public string identificacion { get; set; }

        public string apellido { get; set; }

        public string nombre { get; set; }

        /// <summary>
        /// Null parts concatenate as empty, so nombre "Ana" and apellido "Ruiz" give "Ana Ruiz",
        /// and both null give " ".
        /// </summary>
        public string nombreComplete => nombre + " " + apellido;

        public string ubicacion { get; set; }

        public string nombre_depto { get; set; }

        public string clasificacion { get; set; }

        public string concepto { get; set; }

        public DateTime fecha_hora_s { get; set; }

        public int secuencial_transaccion { get; set; }

        public int ticket_consumo_1 { get; set; }

        public byte[] foto { get; set; }

        public string menu_seleccionado { get; set; }
        public string descrip_seleccionado { get; set; }
        public int FontsizeP { get; set; }

        public int opcion { get; set; }

        public string descripcion { get; set; }
        public byte[] foto_menu { get; set; }

        public int secuencial { get; set; }

        public bool EstadoEntrega { get; set; }

        public string autoriza { get; set; }

        /// <summary>
        /// Because the constructor is private, outside code cannot create instances with new.
        /// </summary>
        private ConsumoObjectClass()
        {
            // Read once per instance, so later changes to the stored size do not reach existing
            // objects. On Android this is the "fontsize" preference, which defaults to 30.
            FontsizeP = DependencyService.Get<IMessage>().GetFontSize();
        }

        /// <summary>
        /// Joins identificacion and concepto with an underscore, e.g. "A1" and "B" give "A1_B".
        /// </summary>
        public string DishConsult => string.Format("{0}_{1}", identificacion, concepto);

        public string OpcionConcepto => string.Format("{0} - {1}", menu_seleccionado, concepto);

        /// <summary>
        /// The ticket number is written as a plain integer, e.g. autoriza "X" with ticket 5 gives
        /// "X &amp; 5".
        /// </summary>
        public string AutorizaEstado => string.Format("{0} & {1}", autoriza, ticket_consumo_1);
    }
}
