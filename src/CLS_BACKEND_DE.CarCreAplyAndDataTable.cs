/*
 * Runs backend reports through a shared CLS_BackEndMinetra instance, logging in before each call.
 * CarCreAply finds the charges-and-credits report by name, runs it for a card and reference, and
 * calls CarCrePuntos only when that run returns null. ExecReportToDataTableAsync runs a
 * caller-chosen report filtered by RFC and returns the rows as a DataTable.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using BackEndCore;
using System.Threading.Tasks;

namespace DineroElectronicoAPI
{
    public partial class CLS_BACKEND_DE
    {
        /// <summary>
        /// Created once per CLS_BACKEND_DE instance and shared by both methods.
        /// </summary>
        private CLS_BackEndMinetra backEnd = new CLS_BackEndMinetra();

        public async Task<string> CarCreAply(string tarjeta, string numRef, string centro, string importe, bool CAOCR)
        {
            try
            {
                await Login();

                //ENVIO VALORES COMO PARAMETROS
                List<Hashtable> parametros = new List<Hashtable>
                {
                new Hashtable{ { "name", "@NUMREF" }, { "value", numRef?? "" }, { "type", "TEXTO" }, { "fields", null } },
                new Hashtable{ { "name", "@TARJETA" }, { "value", tarjeta?? "" }, { "type", "TEXTO" }, { "fields", null } },
                };

                //Saldos y creditos.
                var reportCarCreApply = await backEnd.GetReportsAsync("nombre = 'API_CargosYCreditosAplicados'");

                // Only null is checked; the first element of the returned list is then used as the
                // report.
                if (reportCarCreApply == null)
                    throw new Exception("No existe reporte API_CargosYCreditosAplicados!");

                int idCarCreApply = Convert.ToInt32(reportCarCreApply[0 /*Es el único que llega, no busca por nombre como el anterior*/]["id"].ToString()); //Id del reporte actual


                var resultCarCreApply = await backEnd.ExecReportAsync(idCarCreApply, parametros, true);


                // A null result sends the request to CarCrePuntos with importe parsed as a double
                // (e.g. "12.5" becomes 12.5); any non-null result returns an empty string.
                if (resultCarCreApply == null)
                    return await CarCrePuntos(tarjeta, centro, numRef, Convert.ToDouble(importe), UsrApi, CAOCR);

                return "";
            }
            catch (Exception ex)
            {
                // Rethrows only the message, so the original exception type and stack trace are
                // dropped.
                throw new Exception(ex.Message);
            }

        }

        public async Task<DataTable> ExecReportToDataTableAsync(string RFCFac, int idreport)
        {
            try
            {
                await Login();

                List<Hashtable> parametros = new List<Hashtable>();

                Hashtable parametroRfc = new Hashtable();
                // Only name and value are set here, unlike the typed entries built in CarCreAply.
                parametroRfc.Add("name", "@RFC");
                parametroRfc.Add("value", RFCFac);

                parametros.Add(parametroRfc);

                return await backEnd.ExecReportToDataTableAsync(idreport, parametros, true);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
