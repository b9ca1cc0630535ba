/*
 * Contract for short alerts, Wi-Fi state checks and getting or setting font size.
 */
namespace SistemaComedor.Class.Interfaces
{
    public interface IMessage
    {
        void ShortAlert(string message);
        void StateWifi();
        int GetFontSize();
        void SetFontSize();
    }
}
