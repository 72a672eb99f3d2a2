/*
 * Each test makes a fresh temporary folder the current directory, writes Init.xml into it and
 * calls Settings.CreateConnectionString. It then takes the Entity Framework string apart with
 * EntityConnectionStringBuilder and SqlConnectionStringBuilder. Parallel test runs are disabled
 * for the assembly because the current directory and the cached Settings.connectionString are
 * shared by the whole process.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using CustomerData_DataInterface.EntityUtils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Landarex.Tests
{
    /// <summary>Settings.CreateConnectionString reads Init.xml from the current folder.</summary>
    public class SettingsTests : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;
        readonly string folder = Path.Combine(Path.GetTempPath(), "landarex-settings-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        public SettingsTests()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
        }

        /// <summary>
        /// Restores the directory before deleting the folder, and clears the cached string so the
        /// next test starts without one.
        /// </summary>
        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            Settings.connectionString = null;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The relative path puts Init.xml in the test's folder; Kod selects the password and
        /// IntegratedSecurity selects the login mode.
        /// </summary>
        static void WriteInit(string integratedSecurity, string kod) =>
            File.WriteAllText("Init.xml", $@"<root><ConnStr><Adres>srv\SQLEXPRESS</Adres><Baza>catalogue</Baza>
<IntegratedSecurity>{integratedSecurity}</IntegratedSecurity><UserName>architect</UserName>
<Password>filepass</Password><Kod>{kod}</Kod></ConnStr></root>");

        /// <summary>
        /// Unwraps the SQL Server string nested inside the entity connection string.
        /// </summary>
        static SqlConnectionStringBuilder Provider(string entityString) =>
            new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(entityString).ProviderConnectionString);

        /// <summary>
        /// Each known Kod brings its own password in place of the file's; an unknown Kod keeps
        /// filepass from Init.xml.
        /// </summary>
        [Theory]
        [InlineData("landarex", "<PASSWORD_1>")]
        [InlineData("ixberia", "<PASSWORD_2>")]
        [InlineData("default", "<PASSWORD_3>")]
        [InlineData("unknown", "filepass")]
        public void SqlLoginTakesThePasswordOfTheKod(string kod, string password)
        {
            WriteInit("False", kod);
            string result = Settings.CreateConnectionString("Landarex");

            var entity = new EntityConnectionStringBuilder(result);
            Assert.Equal("System.Data.SqlClient", entity.Provider);
            Assert.Equal("res://*/", entity.Metadata);
            var sql = Provider(result);
            Assert.Equal(@"srv\SQLEXPRESS", sql.DataSource);
            Assert.Equal("catalogue", sql.InitialCatalog);
            Assert.False(sql.IntegratedSecurity);
            Assert.Equal("architect", sql.UserID);
            Assert.Equal(password, sql.Password);
            // The result is also kept in Settings.connectionString.
            Assert.Equal(result, Settings.connectionString);
        }

        [Fact]
        public void IntegratedSecurityLeavesTheLoginOut()
        {
            // With integrated security, the user name and password from the file are left out.
            WriteInit("True", "landarex");
            var sql = Provider(Settings.CreateConnectionString("Landarex"));
            Assert.True(sql.IntegratedSecurity);
            Assert.Equal("", sql.UserID);
            Assert.Equal("", sql.Password);
        }

        [Fact]
        public void WithoutInitXmlTheFileIsNotFound()
        {
            // FileNotFoundException, or DirectoryNotFoundException when the ProgramData folder is missing too.
            Assert.ThrowsAny<IOException>(() => Settings.CreateConnectionString("NoSuchProject" + Guid.NewGuid().ToString("N")));
        }
    }
}
