/*
 * Builds a text summary of an electronic card's holder and current balance. It logs in, finds the
 * API_TarjetasDisponibles report, and runs it with the card number as @TARJETA. It then reads the
 * first row of the ConfiguracionDE book to pick the balance source: a CLS_BACKEND_BIONE query when
 * IdProveedorTarjet equals 1, otherwise the report's SALDO column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DineroElectronicoAPI
{
    public partial class CLS_BACKEND_DE
    {
        public async Task<string> GetTarjetaAsync(string numTarjeta)
        {
            try
            {
                // Awaited before any backEnd query is made.
                await Login();
                var report = await backEnd.GetReportsAsync("nombre = 'API_TarjetasDisponibles'");
                if (report == null) throw new Exception("No existe reporte API_TarjetasDisponibles!");
                // Only the first matching report is used, and its id is parsed from text.
                int reportId = Convert.ToInt32(report[0]["id"].ToString());
                // A null card number is sent to the report as an empty string.
                List<Hashtable> _params = new List<Hashtable> { new Hashtable { { "name", "@TARJETA" }, { "value", numTarjeta ?? "" } } };
                var data = await backEnd.ExecReportAsync(reportId, _params, true);
                if(data != null)
                {
                    var client = data[0]["CLIENTID"];
                    if (client == null) throw new Exception("La tarjeta no existe!");
                    // A negative CLIENTID means the card exists but has no client, so a message is
                    // returned instead of an exception.
                    if (Convert.ToInt32(data[0]["CLIENTID"].ToString()) < 0) return "No hay cliente registrado";
                    string razonSocial = data[0]["RAZONSOCIAL"].ToString();
                    var book = await backEnd.GetBooksAsync("des_bloq = 'ConfiguracionDE'");
                    if (book == null) throw new Exception("No existe el book ConfiguracionDE!");
                    int Id = Convert.ToInt32(book[0]["cve_bloq"].ToString());
                    var rows = await backEnd.GetBookRowsAsync(Id, "", "");
                    string vClientKeyBio = rows[0]["ClientKeyBio"].ToString();
                    string vUrlBIO = rows[0]["UrlBIO"].ToString();
                    string vIdProv = rows[0]["IdProveedorTarjet"].ToString();
                    // The provider id is compared numerically, so a value of 1 selects the
                    // external balance lookup.
                    if (Convert.ToDouble(vIdProv) == 1)
                    {
                        try {
                            var _Bio = new CLS_BACKEND_BIONE
                            {
                                url = vUrlBIO,
                                clientKey = vClientKeyBio
                            };
                            Decimal saldo = await _Bio.GetSaldo(numTarjeta);
                            return "Usuario: " + razonSocial + Environment.NewLine +
                                "Numero de tarjeta electrónico: " + numTarjeta + Environment.NewLine +
                                "Saldo Actual: " + saldo.ToString("$###,##0.00");
                        }
                        catch (Exception ex) { throw new Exception("DineroElectronico.GetTarjetaAsync() " + ex); }
                    }
                    else
                    {
                        // A SALDO of 1234.567 rounds to 1234.57 and is formatted as $1,234.57.
                        double saldo = Math.Round(Convert.ToDouble(data[0]["SALDO"].ToString()), 2);
                        return "Usuario: " + razonSocial + Environment.NewLine +
                            "Numero de tarjeta electrónico: " + numTarjeta + Environment.NewLine +
                            "Saldo Actual: " + saldo.ToString("$###,##0.00");
                    }
                }
                // Reached only when the report execution returns null data.
                return "Ocurrio un error durante el proceso";
            }
            catch (Exception ex)
            {
                // Wraps every failure, including ones already wrapped in the provider block, so
                // the prefix can appear twice in a message.
                throw new Exception("DineroElectronico.GetTarjetaAsync " + ex);
            }
        }
    }
}
