/*
 * Checks the DineroElectronico client on seeded data where Card belongs to Comercial del Norte SA
 * (client 7), with 1234.5 both in the tarjetas report table and at BIONE. The tests cover how a
 * card is shown and how its balance is read, which source supplies that balance, and what unknown
 * and unassigned cards yield. They also cover charges and credits through both stores, references
 * that apply only once, the RFC report and a refused login.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DineroElectronicoAPI.Tests
{
    public class CLS_BACKEND_DE_Tests : StandInFixture
    {
        /// <summary>
        /// A card whose lookups answer that no client is registered, rather than throwing.
        /// </summary>
        const string NoHolder = "5000444455556666";

        [Fact]
        public async Task GetTarjetaAsync_ShowsHolderAndBioneBalance()
        {
            await Bio.CargoCreditoBio(Card, "100", "abono", false);

            // 1234.5 plus the 100 credited above gives 1,334.50, so with the seeded provider the
            // displayed balance comes from BIONE.
            Assert.Equal("Usuario: Comercial del Norte SA" + Environment.NewLine +
                "Numero de tarjeta electrónico: " + Card + Environment.NewLine +
                "Saldo Actual: $1,334.50", await De.GetTarjetaAsync(Card));
        }

        [Fact]
        public async Task GetSaldo_ReturnsClientAccountNameAndBioneBalance()
        {
            await Bio.CargoCreditoBio(Card, "0.25", "cargo", true);

            Assert.Equal(new object[] { "7", "1105-007", "Comercial del Norte SA", "1234.25" }, await De.GetSaldo(Card));
        }

        [Fact]
        public async Task ProviderOtherThanBione_TakesBalanceFromReport()
        {
            // With provider 2 the balance is read from the tarjetas report instead: GetSaldo
            // returns it as stored, while the display rounds 99.999 to 100.00.
            Sql("UPDATE ConfiguracionDE SET IdProveedorTarjet = 2");
            Sql("UPDATE tarjetas SET SALDO = 99.999");

            Assert.Equal("99.999", (await De.GetSaldo(Card))[3]);
            Assert.EndsWith("Saldo Actual: $100.00", await De.GetTarjetaAsync(Card));
        }

        [Fact]
        public async Task UnknownCard_Throws_CardWithNoHolder_IsNotAssigned()
        {
            Assert.Contains("La tarjeta no existe!", (await Assert.ThrowsAsync<Exception>(() => De.GetTarjetaAsync("5000000000000000"))).Message);
            // An unknown card throws, but a known card with no holder returns a message instead.
            Assert.Equal("La tarjeta no existe!", (await Assert.ThrowsAsync<Exception>(() => De.GetSaldo("5000000000000000"))).Message);

            Assert.Equal("No hay cliente registrado", await De.GetTarjetaAsync(NoHolder));
            Assert.Equal(new object[] { "Tarjeta no asignada" }, await De.GetSaldo(NoHolder));
        }

        [Fact]
        public async Task CarCrePuntos_ChargesAndCredits_ReportAndBione()
        {
            // 1234.5 − 34.5 = 1200, then a credit of 10 gives 1210; each call also logs one row in
            // movimientos under the user passed.
            Assert.Equal("1200", await De.CarCrePuntos(Card, "PV01", "1001", 34.5, "api", true));
            Assert.Equal("1210", await De.CarCrePuntos(Card, "PV01", "1002", 10, "api", false));

            Assert.Equal(1210m, await Bio.GetSaldo(Card));
            Assert.Equal(2, Sql("SELECT * FROM movimientos WHERE USUARIO = 'api'").Count);
        }

        [Fact]
        public async Task CarCrePuntos_CardMissingAtBione_Fails()
        {
            Sql("DELETE FROM bio_tarjetas");

            Assert.Equal("Cargo fallido en BIONE", (await Assert.ThrowsAsync<Exception>(() => De.CarCrePuntos(Card, "PV01", "1", 5, "api", true))).Message);
            Assert.Equal("Credito de puntos fallido en BIONE", (await Assert.ThrowsAsync<Exception>(() => De.CarCrePuntos(Card, "PV01", "2", 5, "api", false))).Message);
        }

        [Fact]
        public async Task CarCreAply_AppliesAReferenceOnlyOnce()
        {
            // A reference already applied returns an empty string and changes neither balance.
            Assert.Equal("1334.5", await De.CarCreAply(Card, "77", "PV01", "100", false));
            Assert.Equal("", await De.CarCreAply(Card, "77", "PV01", "100", false));

            Assert.Equal(1334.5, Sql("SELECT SALDO FROM tarjetas WHERE CLIENTID = 7")[0]["SALDO"]);
            Assert.Equal(1334.5m, await Bio.GetSaldo(Card));
        }

        [Fact]
        public async Task ExecReportToDataTableAsync_ListsTheCardsOfTheRfc()
        {
            DataTable cards = await De.ExecReportToDataTableAsync("CNO010101AB1", 5);

            Assert.Equal(Card, Assert.Single(cards.Rows.Cast<DataRow>())["TARJETA"]);
        }

        [Fact]
        public async Task Login_WithWrongPassword_Throws()
        {
            De.passApi = "otra";

            Assert.StartsWith("DineroElectronico.Login", (await Assert.ThrowsAsync<Exception>(() => De.Login())).Message);
        }
    }
}
