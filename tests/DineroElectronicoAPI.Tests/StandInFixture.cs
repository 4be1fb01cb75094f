/*
 * Gives each test its own database file under a new GUID name, seeded in the constructor and
 * deleted in Dispose, with both clients pointed at that file using the seeded credentials. xUnit
 * builds a fresh instance for every test, so no two tests share data.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Stubs;

namespace DineroElectronicoAPI.Tests
{
    /// <summary>A fresh stand-in database for each test, signed in to as a caller would.</summary>
    public abstract class StandInFixture : IDisposable
    {
        protected const string Card = "5000111122223333";
        protected readonly string Db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        protected readonly CLS_BACKEND_DE De;
        protected readonly CLS_BACKEND_BIONE Bio;

        protected StandInFixture()
        {
            StandInDb.Create(Db);
            De = new CLS_BACKEND_DE { UriApi = Db, IdProject = 1, UsrApi = "api", passApi = "secreto" };
            Bio = new CLS_BACKEND_BIONE { url = Db, clientKey = "clave-bio" };
        }

        protected List<Hashtable> Sql(string sql) => StandInDb.Query(Db, sql, null);

        public void Dispose() => File.Delete(Db);
    }
}
