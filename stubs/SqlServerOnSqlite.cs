// Stand-in for SQL Server: SQLite runs the SQL that Entity Framework's own SQL Server provider writes.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ClinicInTheClouds.Stubs
{
    public class SqlServerOnSqlite : DbProviderServices
    {
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // Always reports SQL Server 2005, whereas the real SQL Server provider reads the
            // version from the server it connects to.
            return "2005";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            string text = sqlCommand.CommandText.Replace("[dbo].", "").Replace("INSERT [", "INSERT INTO [");
            // Splits an insert from its follow-up select, replacing @@ROWCOUNT and
            // scope_identity() with SQLite's changes() and last_insert_rowid().
            text = Regex.Replace(text, @"(?s)\s+SELECT (.*)@@ROWCOUNT(.*)scope_identity\(\)", ";\nSELECT $1changes()$2last_insert_rowid()");
            text = Regex.Replace(text, @"(?s)^SELECT TOP \((\d+)\)(.*)", "SELECT$2 LIMIT $1");
            var command = new SqliteCommand(text);
            foreach (DbParameter parameter in sqlCommand.Parameters)
            {
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.DbType) { Value = parameter.Value });
            }
            return CreateCommandDefinition(command);
        }
    }

    public class SqlServerOnSqliteConfiguration : DbConfiguration
    {
        public SqlServerOnSqliteConfiguration()
        {
            SetProviderServices("Mono.Data.Sqlite", new SqlServerOnSqlite());
        }
    }
}
