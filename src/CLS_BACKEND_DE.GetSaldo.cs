/*
 * Looks up a card's client and balance through a report-and-book backend. After logging in, it
 * runs the API_GetSaldo report filtered by card and checks the returned client id. For a positive
 * id it reads the ConfiguracionDE book to decide whether the balance comes from the BIONE service
 * or from the report's SALDO column. Errors are rethrown with only their message.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace DineroElectronicoAPI
{
    public partial class CLS_BACKEND_DE
    {
        /// <summary>
        /// Returns clientId, CVECTACONTABLE, RAZONSOCIAL and balance as four strings in that order.
        /// Returns a one-item list when the client id is not positive, or null when the report run
        /// yields nothing.
        /// </summary>
        public async System.Threading.Tasks.Task<List<object>> GetSaldo(string tarjeta )
	    {
            try
            {
                await Login();

                var reporte = await backEnd.GetReportsAsync("nombre = 'API_GetSaldo'");
                // Only the first matching report's id is used, and the null check does not cover
                // an empty result.
                if (reporte == null) { throw new Exception("No existe reporte API_GetSaldo!"); } else { int idReporte = Convert.ToInt32(reporte[0]["id"].ToString());
                    // A null card is sent to the @TARJETA filter as an empty string.
                    List<Hashtable> filters = new List<Hashtable>() { new Hashtable() { { "name", "@TARJETA" }, { "value", tarjeta ?? "" } } };
                    dynamic data = await backEnd.ExecReportAsync(idReporte, filters, true);
                    if (data != null)
                    {
                        if (data[0]["CLIENTID"] == null) { throw new Exception("La tarjeta no existe!"); }
                        string clientId = data[0]["CLIENTID"].ToString();
                        // For example, CLIENTID "0" takes the "Tarjeta no asignada" branch, while
                        // non-numeric text throws a FormatException here.
                        if (Convert.ToInt32(clientId) > 0)
                        {
                            dynamic book = await backEnd.GetBooksAsync("des_bloq = 'ConfiguracionDE'");
                            if (book == null) { throw new Exception("No existe el book ConfiguracionDE!"); } else { int idBlock = Convert.ToInt32(book[0]["cve_bloq"].ToString());
                                var row = await backEnd.GetBookRowsAsync(idBlock, "", "");
                                string clientKey = row[0]["ClientKeyBio"].ToString();
                                string urlBio = row[0]["UrlBIO"].ToString();
                                string saldo;
                                // A provider value of 1 on the first configuration row sends the
                                // balance query to BIONE, using that row's URL and key. Any other
                                // value uses the report's SALDO.
                                if(Convert.ToDouble(row[0]["IdProveedorTarjet"].ToString())== 1)
                                {
                                    try{
                                        CLS_BACKEND_BIONE backEndBio = new CLS_BACKEND_BIONE() { url = urlBio, clientKey = clientKey };
                                        saldo = (await backEndBio.GetSaldo(tarjeta)).ToString();

                                    }catch(Exception){
                                        // The BIONE error is replaced by this fixed message.
                                        throw new Exception("Cargo fallido en BIONE");
                                    }                   
                                }
                                else
                                {
                                    saldo = data[0]["SALDO"].ToString();
                                }
                                
                                List<object> dataList = new List<object>();
                                string cveContable = data[0]["CVECTACONTABLE"].ToString();
                                string razonSocial = data[0]["RAZONSOCIAL"].ToString();
                                dataList.Add(clientId);
                                dataList.Add(cveContable);
                                dataList.Add(razonSocial);
                                dataList.Add(saldo);
                                return dataList;
                            }
                        } else {
                            List<object> dataList = new List<object>();
                            dataList.Add("Tarjeta no asignada");
                            return dataList;
                        }
                    }
                }
                // Reached only when ExecReportAsync returns null.
                return null;
            }
            catch (Exception ex)
            {
                // Only the message is carried over, not the original exception type or stack
                // trace.
                throw new Exception(ex.Message);
            }
        }
    }

}
