/*
 * Logs in to a remote back end: set the four connection properties, then await Login, which points
 * backEnd at UriApi and rewraps any failure.
 */
using System.Threading.Tasks;
using BackEndCore;

namespace DineroElectronicoAPI
{
    public partial class CLS_BACKEND_DE
    {
        public string UriApi { get; set; }
        public int IdProject { get; set; }
        public string UsrApi { get; set; }
        public string passApi { get; set; }

        public async Task Login()
        {
            try
            {
                // The address is assigned before LoginAsync so the login call uses the current
                // UriApi.
                backEnd.Uri = UriApi;
                await backEnd.LoginAsync(IdProject, UsrApi, passApi);
            }
            catch(System.Exception ex)
            {
                // The new message carries the full ex.ToString() text, stack trace included, as
                // plain text.
                throw new System.Exception("DineroElectronico.Login " + ex.ToString());
            }
        }
    }
}
