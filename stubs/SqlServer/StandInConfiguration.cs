/*
 * Stand-in for Microsoft SQL Server, which can't be had here. Entity Framework's provider name
 * System.Data.SqlClient is handed to SQLite, and the database is a SQLite file: the Data Source of the
 * connection string (Init.xml's Adres) is its path. A file without tables gets Schema.sql and the
 * sample catalogue of Seed.tsv. The stored procedures p_GetNextSequence_<sequence> give the next value
 * of a sequence kept in the Sequences table. The configuration is named only by the config of the
 * programs and tests: <entityFramework codeConfigurationType="SqlServer.StandInConfiguration, SqlServer"/>.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SqlServer
{
    public class StandInConfiguration : DbConfiguration, IDbProviderFactoryResolver
    {
        public StandInConfiguration()
        {
            SetProviderFactory("System.Data.SqlClient", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SqlClient", new StandInServices());
            // The netstandard SQLiteConnection names no factory of its own.
            SetProviderFactoryResolver(this);
            AddInterceptor(new Attach());
        }

        /// <summary>
        /// Null where the native SQLite library that the stand-in ships, SQLite.Interop.dll for Linux on
        /// x86_64, can run; elsewhere the reason why the database can't be had.
        /// </summary>
        public static string NativeLibraryMissing =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && RuntimeInformation.ProcessArchitecture == Architecture.X64 ? null
            : $"The SQL Server stand-in's SQLite.Interop.dll is built for Linux on x86_64 only; this is {RuntimeInformation.OSDescription} on {RuntimeInformation.ProcessArchitecture}.";

        public DbProviderFactory ResolveProviderFactory(DbConnection connection) =>
            connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
    }

    /// <summary>
    /// SQLite's provider services under the SQL Server provider name. System.Data.SQLite.EF6 is loaded
    /// on first use only: it carries .csdl, .ssdl and .msl resources of its own, which res://*/ would
    /// take in if the assembly were loaded when the model is read.
    /// </summary>
    sealed class StandInServices : DbProviderServices
    {
        static readonly Lazy<DbProviderServices> sqlite = new(() =>
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices)));
        // BinaryGUID=True: Guid parameters and columns are stored as 16 bytes, as the connection writes them.
        static readonly Lazy<Manifest> manifest = new(() => new Manifest(sqlite.Value.GetProviderManifest("BinaryGUID=True")));

        protected override string GetDbProviderManifestToken(DbConnection connection) => "2012";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => manifest.Value;

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            commandTree is DbFunctionCommandTree procedure
                ? new NextValue(procedure.EdmFunction.Name.Substring("p_GetNextSequence_".Length))
                : sqlite.Value.CreateCommandDefinition(manifest.Value.Sqlite, commandTree);
    }

    /// <summary>
    /// SQLite's store types plus SQL Server's bigint, which SQLite's manifest lacks; bigint is SQLite's integer.
    /// </summary>
    sealed class Manifest : DbXmlEnabledProviderManifest
    {
        public readonly DbProviderManifest Sqlite;

        public Manifest(DbProviderManifest sqlite) : base(XmlReader.Create(new StringReader(new StreamReader(typeof(SQLiteProviderFactory).Assembly
            .GetManifestResourceStream("System.Data.SQLite.SQLiteProviderServices.ProviderManifest.xml")).ReadToEnd()
            .Replace("</Types>", "<Type Name=\"bigint\" PrimitiveTypeKind=\"Int64\" /></Types>"))))
        {
            Sqlite = sqlite;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType) => storeType.EdmType.Name == "bigint"
            ? TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToEdmPrimitiveType["bigint"])
            : Sqlite.GetEdmType(storeType);

        public override TypeUsage GetStoreType(TypeUsage edmType) => Sqlite.GetStoreType(edmType);

        protected override XmlReader GetDbInformation(string informationType) => Sqlite.GetInformation(informationType);
    }

    /// <summary>
    /// The stored procedure p_GetNextSequence_{sequence}: one more than the sequence's last value, kept as the new last value.
    /// </summary>
    sealed class NextValue : DbCommandDefinition
    {
        readonly string sequence;

        public NextValue(string sequence) => this.sequence = sequence;

        public override DbCommand CreateCommand()
        {
            var command = new SQLiteCommand("UPDATE Sequences SET Value = Value + 1 WHERE Name = @name RETURNING Value");
            command.Parameters.AddWithValue("@name", sequence);
            return command;
        }
    }

    /// <summary>
    /// Runs when Entity Framework gives a connection its string. SQL Server logins are not kept: SQLite
    /// would take the Password as the key of an encrypted file. The connection is opened once, so that,
    /// as with SqlConnection, DataSource is known before the caller opens it (SQLite gives the file name
    /// without its extension), and a database without tables gets the schema and the sample catalogue.
    /// </summary>
    sealed class Attach : IDbConnectionInterceptor
    {
        public void ConnectionStringSet(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
            if (builder.Remove("Password"))
                connection.ConnectionString = builder.ConnectionString;
            connection.Open();
            try
            {
                if ((long)Execute(connection, "SELECT count(*) FROM sqlite_master") == 0)
                    Create(connection);
            }
            finally
            {
                connection.Close();
            }
        }

        static void Create(DbConnection connection)
        {
            using var transaction = connection.BeginTransaction();
            Execute(connection, Resource("Schema.sql"));
            foreach (var row in Resource("Seed.tsv").Split('\n').Where(line => line.Length > 0 && line[0] != '#').Select(line => line.TrimEnd('\r').Split('\t')))
                Execute(connection, $"INSERT INTO [{row[0]}] VALUES ({string.Join(", ", row.Skip(1).Select((_, i) => "@p" + i))})",
                    row.Skip(1).Select(field => field == "" ? null : Guid.TryParse(field, out var guid) ? guid : (object)field).ToArray());
            transaction.Commit();
        }

        static object Execute(DbConnection connection, string sql, params object[] values)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command.ExecuteScalar();
        }

        static string Resource(string name)
        {
            using var reader = new StreamReader(typeof(Attach).Assembly.GetManifestResourceStream(name));
            return reader.ReadToEnd();
        }

        public void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
        public void BeginningTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
        public void Closed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void Closing(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void ConnectionStringGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void ConnectionStringGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void ConnectionStringSetting(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext) { }
        public void ConnectionTimeoutGetting(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext) { }
        public void ConnectionTimeoutGot(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext) { }
        public void DatabaseGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void DatabaseGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void DataSourceGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void DataSourceGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void Disposed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void Disposing(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void EnlistedTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext) { }
        public void EnlistingTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext) { }
        public void Opened(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void Opening(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void ServerVersionGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void ServerVersionGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext) { }
        public void StateGot(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext) { }
    }
}
