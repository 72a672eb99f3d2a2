/*
 * Builds and caches the Entity Framework connection string from an Init.xml file, and checks that
 * the database server can be reached. CreateConnectionString reads the server, database,
 * authentication and credential nodes. It builds a SQL Server string, wraps it in an EF entity
 * string and stores the result in the static connectionString field. Other code reuses that field
 * once it is set. TestConnectionEF pings the host part of the configured server, or of the
 * config's pelrotraEntities2 before one is configured, before opening a connection. ListItem pairs
 * display text with any value.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml;
using System.Xml.XPath;
using CustomerData_DataInterface.EntityFramework;

namespace CustomerData_DataInterface.EntityUtils
{
    public static class Settings
    {
        /// <summary>
        /// Empty until CreateConnectionString runs; callers test it with IsNullOrEmpty to decide
        /// whether to build it.
        /// </summary>
        public static string connectionString;

        /// <summary>
        /// Returns an unopened SqlConnection for a provider string; the caller owns the connection.
        /// </summary>
        private static System.Data.Common.DbConnection CreateConnection(string connectionString)
        {
            return new System.Data.SqlClient.SqlConnection(connectionString);
        }

        /// <summary>
        /// Tworzenie stringa połączenia
        /// </summary>
        /// <returns>String połączenia</returns>
        public static string CreateConnectionString(string projectName)
        {
            string server = "", dbase = "", user = "", pass = "", code="";
            bool winAuth = false;

            // A relative path, so it is first resolved against the process's current directory.
            string initFile = "Init.xml";
            
            if (!File.Exists(initFile)) //when no inicialization file in the main folder
            {
                // The fallback is the all-users application data folder, then a subfolder named
                // after projectName, then Init.xml.
                initFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)+"\\"+projectName+
                    "\\Init.xml";
            }

            // FileMode.Open throws FileNotFoundException when neither location holds the file.
            // The file and its reader are closed when this method returns.
            using FileStream file = new FileStream(initFile, FileMode.Open, FileAccess.Read);

            if (file == null)
                throw new Exception("Couldn't find configuration file Init.xml");
            using XmlTextReader reader = new XmlTextReader(file);
            // With no resolver, the reader does not fetch external resources such as referenced
            // DTDs.
            reader.XmlResolver = null;

            XPathDocument document = new XPathDocument(reader);
            XPathNavigator navigator = document.CreateNavigator();

            // Each value is the text of the first node matching its path under root/ConnStr.
            XPathNodeIterator iterator = navigator.Select("root/ConnStr/Adres");
            iterator.MoveNext();
            server = iterator.Current.Value;
            iterator = navigator.Select("root/ConnStr/Baza");
            iterator.MoveNext();
            dbase = iterator.Current.Value;
            iterator = navigator.Select("root/ConnStr/IntegratedSecurity");
            iterator.MoveNext();
            // Only "true", in any letter case, turns on Windows authentication; any other text
            // means a SQL login.
            winAuth = iterator.Current.Value.ToLower() == "true";
            iterator = navigator.Select("root/ConnStr/UserName");
            iterator.MoveNext();
            user = iterator.Current.Value;
            iterator = navigator.Select("root/ConnStr/Password");
            iterator.MoveNext();
            pass = iterator.Current.Value;
            // A recognised Kod value replaces the Password read above; any other value leaves that
            // password unchanged.
            iterator = navigator.Select("root/ConnStr/Kod");
            if (iterator != null)
            {
                iterator.MoveNext();
                code = iterator.Current.Value;
                switch(code)
                {
                    case "landarex":
                        pass = "<PASSWORD_1>";
                        break;
                    case "ixberia":
                        pass = "<PASSWORD_2>";
                        break;
                    case "default":
                        pass = "<PASSWORD_3>";
                        break;
                }
            }

            // With a SQL login the builder carries UserID and Password; with Windows
            // authentication both are left out. PersistSecurityInfo keeps the password in the
            // connection string after a connection opens.
            SqlConnectionStringBuilder sqlBuilder = (winAuth == false) ?
                new SqlConnectionStringBuilder()
                {
                    DataSource = server,
                    InitialCatalog = dbase,
                    IntegratedSecurity = winAuth,
                    MultipleActiveResultSets = false,
                    PersistSecurityInfo = true,
                    UserID = user,
                    Password = pass
                }
                : new System.Data.SqlClient.SqlConnectionStringBuilder()
                {
                    DataSource = server,
                    InitialCatalog = dbase,
                    IntegratedSecurity = winAuth,
                    MultipleActiveResultSets = false,
                    PersistSecurityInfo = true
                };

            EntityConnectionStringBuilder entityBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder()
            {
                Metadata = "res://*/",
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = sqlBuilder.ConnectionString
            };
            // Cached so that later contexts reuse it without reading the file again.
            connectionString = entityBuilder.ToString();
            return connectionString;
        }
        


        /// <summary>
        /// Opens a context with the cached or newly built string and enumerates every Group, which
        /// forces a query against the database. Nothing is changed, so SaveChanges has nothing to
        /// write.
        /// </summary>
        public static void ConnectoToDbWithEf6(string projectName)
        {
            using (var _context = new revitEntities(String.IsNullOrEmpty(connectionString) ? Settings.CreateConnectionString(projectName) : Settings.connectionString))
            {
                foreach (Group group in _context.Group)
                {

                }
                _context.SaveChanges();
            }
            return;
            
        }


               
        /// <summary>
        /// Sprawdzenie połączenia z bazą danych
        /// </summary>
        /// <returns>String - błąd połącznia lub string.empty - połącznie zakończone powodzeniem</returns>
        public static string TestConnectionEF()
        {
            try
            {
                // The server CreateConnectionString configured from Init.xml, once it has run;
                // before that, the connection named pelrotraEntities2 in the program's config.
                using (var _context = new revitEntities(String.IsNullOrEmpty(connectionString) ? "pelrotraEntities2" : connectionString))
                {
                    string dataSource = _context.Database.Connection.DataSource;
                    // Drops a protocol prefix, a named instance and a port before pinging:
                    // "tcp:srv\SQLEXPRESS,1433" pings "srv", and a plain host name is pinged whole.
                    dataSource = dataSource.Substring(dataSource.IndexOf(':') + 1);
                    int instanceIndex = dataSource.IndexOfAny(new[] { '\\', ',' });
                    if (TryPing(instanceIndex < 0 ? dataSource : dataSource.Substring(0, instanceIndex)))
                    {
                        _context.Database.Connection.Open();
                        if (_context.Database.Connection.State == System.Data.ConnectionState.Open)
                        {
                            _context.Database.Connection.Close();
                            // Success is reported as null.
                            return null;
                        }
                    }
                }
                // Reached when the ping fails or the connection does not reach the Open state.
                return "Błąd połączenia z bazą danych!";

            }
            catch (Exception e)
            {
                // Any exception, from the ping, the context or the login, comes back as text
                // instead of being thrown.
                return e.Message + " \n Błąd połączenia z bazą danych!";
            }

        }

        /// <summary>
        /// Ping.Send throws when the host can't be resolved, and TestConnectionEF catches that.
        /// Only IPStatus.Success counts as reachable, so a server that does not answer ICMP fails
        /// the test.
        /// </summary>
        public static bool TryPing(string serverName)
        {
            using (Ping myPing = new Ping())
            {
                PingReply reply = myPing.Send(serverName);
                return reply.Status == IPStatus.Success;
            }
        }

        /// <summary>
        /// A text and value pair; the parameterless constructor gives empty text and a null value.
        /// </summary>
        public class ListItem
        {
            private string text;
            private object value;

            public ListItem(string p_tekst, object p_value)
            {
                this.text = p_tekst;
                this.value = p_value;
            }

            public ListItem()
            {
                this.text = "";
                this.value = null;
            }

            public string Text
            {
                get
                {
                    return text;
                }
                set
                {
                    text = value;
                }
            }

            public object Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                }
            }
        }
    }
}
