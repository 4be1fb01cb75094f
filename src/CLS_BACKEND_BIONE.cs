/*
 * Wraps one shared backend client and gives it three operations: balance lookup, registration, and
 * charge or reversal. Each operation first calls Login, which copies url into the client's Uri and
 * passes clientKey to KeyTransaction, so both properties must be set beforehand. Any failure is
 * rethrown as a plain Exception whose message is the method label followed by the original
 * exception text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using BackEndBioCore;

namespace DineroElectronicoAPI
{
   public class CLS_BACKEND_BIONE
   {
        public string clientKey { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Every call uses this single instance, and each Login overwrites its Uri.
        /// </summary>
        CLS_BackEndBione backBio = new CLS_BackEndBione();

        public async Task Login()
        {
            try
            {
                backBio.Uri = url;
                await backBio.KeyTransaction(clientKey);
            }
            catch (Exception ex)
            {

                throw new Exception("CLS_FUNCTIONS_APIBIONE.Login " + ex.ToString());
            }
        }
        public async Task<decimal> GetSaldo(String Tarjeta)
        {
            try
            {
                await Login();
                dynamic objBio = await backBio.InCardBalance(clientKey, Tarjeta);
                // The result is parsed from its string form using the current culture, then
                // rounded to two places with banker's rounding, so "12.345" becomes 12.34.
                return Math.Round(Convert.ToDecimal(objBio.ToString()), 2);

            }
            catch (Exception ex)
            {

                throw new Exception("CLS_FUNCTIONS_APIBIONE.GetSaldo " + ex.ToString());
            }
        }
        public async Task<String> InRegisterPlataform(String UserCard, String PassCard, String EmailCard, String CustomCamp, String KeyCompany, String BinCard, String MoyeCard)
        {
            try
            {
                await Login();
                dynamic objBio = await backBio.InRegisterPlatform(clientKey, UserCard, PassCard, EmailCard, CustomCamp, KeyCompany);
                // The text returned by registration becomes the user id for the card call.
                String IdUser = objBio.ToString();
                // Login runs again before the second request.
                await Login();
                dynamic objTar = await backBio.InCardPlatform(clientKey, IdUser, UserCard, BinCard, MoyeCard, KeyCompany);
                return objTar.ToString();

            }
            catch (Exception ex)
            {

                throw new Exception("CLS_FUNCTIONS_APIBIONE.InRegisterPlataform " + ex.ToString());

            }
        }

        public async Task CargoCreditoBio(String bincard, String monto, String descripcion, Boolean carycred)
        {
            try
            {
                await Login();
                // A true flag sends ApplyPay and a false flag sends ReversePay.
                if (carycred)
                {
                    // Keeps only the last eight characters, so "1234567890" becomes "34567890"; a
                    // shorter value is kept whole.
                    string bincardFiltrada = new string(bincard.Reverse().Take(8).Reverse().ToArray());
                    await backBio.ApplyPay(clientKey, bincardFiltrada, monto, descripcion);

                }
                else
                {
                    string bincardFiltrada = new string(bincard.Reverse().Take(8).Reverse().ToArray());
                    await backBio.ReversePay(clientKey, bincardFiltrada, monto, descripcion);
                }

            }
            catch (Exception ex)
            {

                throw new Exception("CLS_FUNCTIONS_APIBIONE.CargoCreditoBio " + ex.ToString());
            }
        }
    }
}
