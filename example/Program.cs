/*
 * Runs one pass through both card clients against a newly seeded SQLite file. It registers a card
 * with BIONE, credits it and reads its balance. It then uses the DineroElectronico client to show
 * a card, charge it, apply a credit reference, read its balance and list the cards of one RFC.
 * Every call reads and writes the same file, so each printed balance already includes the moves
 * made before it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DineroElectronicoAPI;
using Stubs;

class Program
{
    static async Task Main()
    {
        // A fresh stand-in database, which is the address of both back ends.
        string db = Path.Combine(Path.GetTempPath(), "dinero-ejemplo.db");
        // Create deletes any file left by an earlier run before seeding, so each run starts from
        // the same data.
        StandInDb.Create(db);

        var bio = new CLS_BACKEND_BIONE { url = db, clientKey = "clave-bio" };
        Console.WriteLine("BIONE InRegisterPlataform, card id: " + await bio.InRegisterPlataform("ana", "clave", "ana@correo.mx", "", "CNO", "5000777788889999", "MXN"));
        await bio.CargoCreditoBio("5000777788889999", "250.75", "recarga", false);
        Console.WriteLine("BIONE CargoCreditoBio(credit 250.75), then GetSaldo: " + await bio.GetSaldo("5000777788889999"));

        var de = new CLS_BACKEND_DE { UriApi = db, IdProject = 1, UsrApi = "api", passApi = "secreto" };
        const string card = "5000111122223333";
        Console.WriteLine("GetTarjetaAsync:" + Environment.NewLine + await de.GetTarjetaAsync(card));
        Console.WriteLine("CarCrePuntos(charge 34.5), new balance: " + await de.CarCrePuntos(card, "PV01", "1001", 34.5, "api", true));
        Console.WriteLine("CarCreAply(ref 1002, credit 100), new balance: " + await de.CarCreAply(card, "1002", "PV01", "100", false));
        Console.WriteLine("GetSaldo: " + string.Join(" | ", await de.GetSaldo(card)));
        DataTable cards = await de.ExecReportToDataTableAsync("CNO010101AB1", 5);
        Console.WriteLine("ExecReportToDataTableAsync(RFC CNO010101AB1): " +
            string.Join("; ", cards.Rows.Cast<DataRow>().Select(r => r["TARJETA"] + " = " + r["SALDO"])));
    }
}
