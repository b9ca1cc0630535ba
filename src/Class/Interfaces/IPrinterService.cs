/*
 * Printer contract: USB open and close with raw byte commands, plus Bluetooth scan, connect and
 * string commands.
 */
using System.Threading.Tasks;

namespace SistemaComedor.Class.Interfaces
{
    /// <summary>
    /// Without an access modifier it is internal to its assembly.
    /// </summary>
    interface IPrinterService
    {
        void IniciarUsb();
        void CerrarUsb();
        bool obtenerEstatus();
        bool EnviarImpresoraCommand(byte[] Content);
        void ConnectBluetooth();
        void ScanDevices();
        void onResumePrinter();
        Task<bool> SendImpresoraCommandB(string cadena);
        bool IsPrinterBlueEnabled();
        

    }
}
