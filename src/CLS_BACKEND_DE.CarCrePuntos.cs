/*
 * Posts a points movement on a card. It logs in, finds the API_CargoyCredito report and reads its
 * settings from the first row of the ConfiguracionDE book, then runs the report with six named
 * parameters. When CACR is true, the points go into @CARGO and @CREDITO is "0"; when false, the
 * two are swapped. If the book's IdProveedorTarjet value is 1, the same movement is also sent
 * through CLS_BACKEND_BIONE, and the report's first result value is returned as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DineroElectronicoAPI
{
    public partial class CLS_BACKEND_DE
    {
        public async Task<string> CarCrePuntos(string tarjeta, string centro, string refer, double puntos, string usuario, bool CACR)
        {
            // The outer catch rethrows every failure as a plain Exception carrying only the
            // message, so callers see neither the original exception type nor its stack trace.
            try
            {
                // Login must finish before any backEnd lookup below is made.
                await Login();
                dynamic reports = await backEnd.GetReportsAsync("nombre = 'API_CargoyCredito'");
                if(reports == null){ throw new Exception("No existe reporte API_CargoyCredito!"); }
                // Only the first matching report is used; its id is converted through its string
                // form, so a non-numeric id throws and is rewrapped by the outer catch.
                int idReport = Convert.ToInt32(reports[0]["id"].ToString());
                
                dynamic books = await backEnd.GetBooksAsync("des_bloq = 'ConfiguracionDE'");
                if(books == null){ throw new Exception("No existe el book ConfiguracionDE!"); }
                int cve_bloq = Convert.ToInt32(books[0]["cve_bloq"].ToString());
                // The key of the first matching book selects its rows, with empty strings for the
                // other two arguments; only row 0 supplies the settings.
                dynamic bookRows = await backEnd.GetBookRowsAsync(cve_bloq, "", "");
                string ClientKey = bookRows[0]["ClientKeyBio"].ToString();
                string UrlBio = bookRows[0]["UrlBIO"].ToString();
                string IdProveedor = bookRows[0]["IdProveedorTarjet"].ToString();
                // A value of "1" parses to 1.0 and enables the BIONE call in either branch; any
                // other number skips it, and non-numeric text throws.
                double Proveedor = Convert.ToDouble(IdProveedor);

                dynamic data;

                if (CACR)
                {
                    // Each entry holds name, value, type and a null fields slot; null text
                    // arguments become empty strings so every value is non-null.
                    List<Hashtable> L_datos = new List<Hashtable>() {
                    new Hashtable() {
                        { "name", "@TARJETA" }, { "value", tarjeta??"" }, { "type", "TEXTO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@PVENTA" }, { "value", centro??"" }, { "type", "TEXTO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@NUMREF" }, { "value", refer??"" }, { "type", "NUMERO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@CARGO" }, { "value", puntos.ToString() }, { "type", "NUMERO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@CREDITO" }, { "value", "0" }, { "type", "NUMERO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@USUARIO" }, { "value", usuario??"" }, { "type", "TEXTO" }, { "fields", null }
                    }
                };

                    // The report runs before BIONE is contacted, so a BIONE failure is thrown only
                    // after this call has completed.
                    data = await backEnd.ExecReportAsync(idReport, L_datos, true);

                    if (Proveedor == 1)
                    {
                        CLS_BACKEND_BIONE bio = new CLS_BACKEND_BIONE();

                        bio.url = UrlBio;
                        bio.clientKey = ClientKey;

                        try
                        {
                            // This branch passes true, and the same points and reference that went
                            // to the report.
                            await bio.CargoCreditoBio(tarjeta, puntos.ToString(), refer, true);
                        }

                        catch (Exception)
                        {
                            // The BIONE exception detail is dropped in favour of this fixed
                            // message.
                            throw new Exception("Cargo fallido en BIONE");

                        }
                    }

                }

                else
                {
                    // Same list with the amounts swapped: for example, puntos 50 gives @CARGO "0"
                    // and @CREDITO "50".
                    List<Hashtable> L_datos = new List<Hashtable>() {
                    new Hashtable() {
                        { "name", "@TARJETA" }, { "value", tarjeta??"" }, { "type", "TEXTO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@PVENTA" }, { "value", centro??"" }, { "type", "TEXTO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@NUMREF" }, { "value", refer??"" }, { "type", "NUMERO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@CARGO" }, { "value", "0" }, { "type", "NUMERO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@CREDITO" }, { "value", puntos.ToString() }, { "type", "NUMERO" }, { "fields", null }
                    },
                    new Hashtable() {
                        { "name", "@USUARIO" }, { "value", usuario??"" }, { "type", "TEXTO" }, { "fields", null }
                    }
                };

                    data = await backEnd.ExecReportAsync(idReport, L_datos, true);
                    if (Proveedor == 1)
                    {
                        CLS_BACKEND_BIONE bio = new CLS_BACKEND_BIONE();

                        bio.url = UrlBio;
                        bio.clientKey = ClientKey;

                        try
                        {
                            // This branch passes false, so the flag tracks CACR.
                            await bio.CargoCreditoBio(tarjeta, puntos.ToString(), refer, false);
                        }

                        catch (Exception)
                        {
                            throw new Exception("Credito de puntos fallido en BIONE");

                        }
                    }
                }

                // Column1 of the first row returned by whichever branch ran is the method's
                // result.
                return data[0]["Column1"].ToString();

            }
            catch (Exception e){ throw new Exception(e.Message); }
        }
    }
}
