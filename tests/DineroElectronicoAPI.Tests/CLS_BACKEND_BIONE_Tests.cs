/*
 * Checks the BIONE client against seeded data: registering a user returns the new card's id,
 * charges and credits move the balance, and an unknown card or client key is refused.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace DineroElectronicoAPI.Tests
{
    public class CLS_BACKEND_BIONE_Tests : StandInFixture
    {
        [Fact]
        public async Task InRegisterPlataform_StoresUserAndLinksCard_ReturnsCardId()
        {
            Assert.Equal("2", await Bio.InRegisterPlataform("ana", "clave", "ana@correo.mx", "", "CNO", "5000777788889999", "MXN"));

            var card = Sql("SELECT u.usuario, u.email, t.saldo FROM bio_tarjetas t JOIN bio_usuarios u ON u.id = t.idUsuario WHERE t.tarjeta = '5000777788889999'")[0];
            Assert.Equal("ana", card["usuario"]);
            Assert.Equal("ana@correo.mx", card["email"]);
            Assert.Equal(0m, await Bio.GetSaldo("5000777788889999"));
        }

        [Fact]
        public async Task CargoCreditoBio_ChargeLowersCreditRaises_FindsCardByLastEightDigits()
        {
            // Card holds 1234.5 in the seed, so this charge of 0.375 leaves 1234.125. The number
            // passed shares only its last eight digits with Card, so the test expects the client
            // to match the card on those digits.
            await Bio.CargoCreditoBio("9999999922223333", "0.375", "cargo", true);
            // 1234.125 rounds half to even.
            Assert.Equal(1234.12m, await Bio.GetSaldo(Card));

            await Bio.CargoCreditoBio("22223333", "1", "abono", false);
            Assert.Equal(1235.12m, await Bio.GetSaldo(Card));
        }

        [Fact]
        public async Task UnknownKeyOrCard_IsRefused()
        {
            // ThrowsAsync<Exception> requires that exact type, so the client's errors must reach
            // the caller as plain Exception objects whose message still carries the underlying
            // text.
            var unknownCard = await Assert.ThrowsAsync<Exception>(() => Bio.GetSaldo("5000000000000000"));
            Assert.Contains("La tarjeta no existe en BIONE", unknownCard.Message);

            Bio.clientKey = "otra";
            var ex = await Assert.ThrowsAsync<Exception>(() => Bio.GetSaldo(Card));
            Assert.Contains("CLS_FUNCTIONS_APIBIONE.Login", ex.Message);
        }
    }
}
