/*
 * Declares the platform-service contract that shared code calls for device-local storage, logging,
 * configuration, connectivity, device metrics and app lifecycle. Most members are string-based
 * save/read pairs, so callers pass and receive serialized text. Only makePing returns a Task;
 * every other member, including those whose names end in Async, has a synchronous signature.
 */
using System;
using System.Threading.Tasks;

namespace SistemaComedor.Class.Interfaces
{
    public interface IOpenAppService
    {

        string ReadFile();
        bool SaveNumDispo(string value);
        void SaveLog(String value);
        void SaveLogConfig(bool LogIsActive);
        void CreateLog();
        void CreateConfig();
        void CloseApp();
        void CloseError();
        bool IsLogActive();
        bool clearCache();
        Task<bool> makePing(String url);
        /// <summary>
        /// Save, read and delete act on one string of marcaciones, while the NotAsync pair below
        /// has save and read but no delete member.
        /// </summary>
        void SaveMarcacionesAsync(String marcaciones);
        String ReadMarcacionesAsync();
        void DeleteMarcacionesAsync();
        void SaveMarcacionesNotAsync(String marcacion);
        String ReadMarcacionesNotAsync();
        void ToastMessage(String msg);
        String GetStringSql();
        bool ModoPrueba();
        bool AndroidVersionNewest();
        void SavePrinterConf(String data);
        void SaveTypePrinter(String type);
        String GetConfigPrinter();
        void Savetoday();
        String Gettoday();
        String GetAndroidId();
        void SaveConnection(String data);
        String GetConnection();
        bool IsNetworkActive();
        float CpuStatus();
        int BatteryStatus();
        void SaveReintentos(int num);
        int GetReintentos();
        float MemoryStatus();
        float DiscStatus();
        /// <summary>
        /// Images are keyed by id alone, dishes by id and concepto together, and ExistDish returns
        /// a string rather than a bool.
        /// </summary>
        void SaveImage(string id, string data);
        bool ExistImage(string id);
        void SaveDish(string id, string data, string concepto);
        string ExistDish(string id, string concepto);
        void SaveConfigDevice(string opcion);
        string GetConfigDevice();
        void SaveTimeoutOptions(string tiempo);
        string GetTimeoutOptions();
        void SaveTimeRequest(string tiempo);
        string GetTimeRequest();
        string GetFirstConfig();
        void SaveFirstConfig(string data);
        string GetLocalResources(string rsc);
        void SaveLocalResources(string rsc,string data);
        string getUseLocalResources();
        void setUseLocalResources(string useRsc);
    }
}
