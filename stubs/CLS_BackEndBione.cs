// Stand-in for the BIONE card provider's client, BackEndBioCore.CLS_BackEndBione, which can't be had:
// its address (Uri) is the path of a SQLite database made by Stubs.StandInDb.Create from seed.sql,
// whose bio_* tables hold the keys it accepts, its users and its cards.
using System;
using System.Threading.Tasks;
using Stubs;

namespace BackEndBioCore
{
    public class CLS_BackEndBione
    {
        public string Uri { get; set; }

        public Task KeyTransaction(string clientKey)
        {
            if (StandInDb.Query(Uri, "SELECT 1 FROM bio_claves WHERE clave = @k", new[] { StandInDb.Param("@k", clientKey) }) == null)
                throw new UnauthorizedAccessException("Clave de cliente no registrada");
            return Task.CompletedTask;
        }

        /// <summary>Stores the user; returns its new id.</summary>
        public Task<object> InRegisterPlatform(string clientKey, string user, string password, string email, string customField, string keyCompany) =>
            Insert("INSERT INTO bio_usuarios (usuario, password, email, campo, empresa) VALUES (@u, @p, @e, @c, @k)",
                StandInDb.Param("@u", user), StandInDb.Param("@p", password), StandInDb.Param("@e", email), StandInDb.Param("@c", customField), StandInDb.Param("@k", keyCompany));

        /// <summary>Links the card numbered binCard to the user, with a balance of zero; returns the card's id.</summary>
        public Task<object> InCardPlatform(string clientKey, string idUser, string userCard, string binCard, string moyeCard, string keyCompany) =>
            Insert("INSERT INTO bio_tarjetas (idUsuario, usuario, tarjeta, moye, empresa, saldo) VALUES (@i, @u, @t, @m, @k, 0)",
                StandInDb.Param("@i", idUser), StandInDb.Param("@u", userCard), StandInDb.Param("@t", binCard), StandInDb.Param("@m", moyeCard), StandInDb.Param("@k", keyCompany));

        public Task<object> InCardBalance(string clientKey, string card)
        {
            var rows = StandInDb.Query(Uri, "SELECT saldo FROM bio_tarjetas WHERE tarjeta = @t", new[] { StandInDb.Param("@t", card) });
            if (rows == null) throw new ArgumentException("La tarjeta no existe en BIONE");
            return Task.FromResult(rows[0]["saldo"]);
        }

        /// <summary>Lowers by amount the balance of the card whose number ends with card.</summary>
        public Task ApplyPay(string clientKey, string card, string amount, string description) => Move(card, "-", amount);

        /// <summary>Raises by amount the balance of the card whose number ends with card.</summary>
        public Task ReversePay(string clientKey, string card, string amount, string description) => Move(card, "+", amount);

        /// <summary>Runs the insert; returns the new row's id.</summary>
        Task<object> Insert(string sql, params System.Collections.Hashtable[] parameters) =>
            Task.FromResult(StandInDb.Query(Uri, sql + "; SELECT last_insert_rowid() AS id", parameters)[0]["id"]);

        Task Move(string card, string sign, string amount)
        {
            var changed = StandInDb.Query(Uri, "UPDATE bio_tarjetas SET saldo = saldo " + sign + " @m WHERE substr(tarjeta, -length(@t)) = @t; SELECT changes() AS n",
                new[] { StandInDb.Param("@m", amount), StandInDb.Param("@t", card) });
            if (Convert.ToInt64(changed[0]["n"]) == 0) throw new ArgumentException("La tarjeta no existe en BIONE");
            return Task.CompletedTask;
        }
    }
}
