// Stand-in for the reporting back end's client, BackEndCore.CLS_BackEndMinetra, which can't be had:
// its address (Uri) is the path of a SQLite database made by Stubs.StandInDb.Create from seed.sql,
// and every call answers from that file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Stubs;

namespace BackEndCore
{
    public class CLS_BackEndMinetra
    {
        public string Uri { get; set; }

        public Task LoginAsync(int idProject, string user, string password)
        {
            var users = StandInDb.Query(Uri, "SELECT 1 FROM usuarios WHERE idproyecto = @p AND usuario = @u AND password = @w",
                new[] { StandInDb.Param("@p", idProject), StandInDb.Param("@u", user), StandInDb.Param("@w", password) });
            if (users == null) throw new UnauthorizedAccessException("Usuario o contraseña incorrectos");
            return Task.CompletedTask;
        }

        /// <summary>The filter is a SQL condition on the reportes table; null when no report matches.</summary>
        public Task<List<Hashtable>> GetReportsAsync(string filter) => Task.FromResult(StandInDb.Query(Uri, "SELECT * FROM reportes WHERE " + filter, null));

        /// <summary>The filter is a SQL condition on the books table; null when no book matches.</summary>
        public Task<List<Hashtable>> GetBooksAsync(string filter) => Task.FromResult(StandInDb.Query(Uri, "SELECT * FROM books WHERE " + filter, null));

        /// <summary>
        /// The rows of the book's table, which is named as the book (des_bloq). The library always
        /// passes "", "" for the two strings, which are not read.
        /// </summary>
        public Task<List<Hashtable>> GetBookRowsAsync(int cveBloq, string notUsed1, string notUsed2)
        {
            var book = StandInDb.Query(Uri, "SELECT des_bloq FROM books WHERE cve_bloq = @id", new[] { StandInDb.Param("@id", cveBloq) });
            if (book == null) throw new ArgumentException("No existe el book " + cveBloq);
            return Task.FromResult(StandInDb.Query(Uri, "SELECT * FROM \"" + book[0]["des_bloq"] + "\"", null));
        }

        /// <summary>
        /// Runs the report's stored SQL with the parameters bound by name; null when it yields no
        /// rows. The library always passes true for the flag, which is not read.
        /// </summary>
        public Task<List<Hashtable>> ExecReportAsync(int id, List<Hashtable> parameters, bool notUsed) =>
            Task.FromResult(StandInDb.Query(Uri, ReportSql(id), parameters));

        public Task<DataTable> ExecReportToDataTableAsync(int id, List<Hashtable> parameters, bool notUsed) =>
            Task.FromResult(StandInDb.Run(Uri, ReportSql(id), parameters, reader =>
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }));

        string ReportSql(int id)
        {
            var report = StandInDb.Query(Uri, "SELECT consulta FROM reportes WHERE id = @id", new[] { StandInDb.Param("@id", id) });
            if (report == null) throw new ArgumentException("No existe el reporte " + id);
            return (string)report[0]["consulta"];
        }
    }
}
