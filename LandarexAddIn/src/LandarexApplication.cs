/*
 * The add-in's shared state: the installed catalogue, the update list fetched from the customer
 * database through CustomerDataDataInterface, and the one browser form that every run of the
 * command shows.
 */
using System;
using System.IO;
using ClassDefinitions;
using CustomerData_DataInterface.EF_interface;
using Newtonsoft.Json;

namespace Landarex.AddIn
{
    public class LandarexApplication
    {
        /// <summary>The project name under which CustomerDataDataInterface finds its Init.xml.</summary>
        public const string ProjectName = "Landarex";

        static LandarexApplication instance;
        LandarexForm applicationForm;

        LandarexApplication()
        {
            this.Database = LandarexDatabase.Load(DatabaseFile);
        }

        public static LandarexApplication Instance
        {
            get
            {
                return instance ??= new LandarexApplication();
            }
        }

        /// <summary>The Data folder next to the add-in assembly: templates, shared parameters, families.</summary>
        public static string DataDirectory
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(typeof(LandarexApplication).Assembly.Location), "Data");
            }
        }

        /// <summary>Where the catalogue's "-rfa" paths start.</summary>
        public static string FilesDirectory
        {
            get
            {
                return DataDirectory;
            }
        }

        /// <summary>The installed catalogue file, beside the log in the user's local application data.</summary>
        public static string DatabaseFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Landarex", "Database.json");
            }
        }

        public LandarexDatabase Database { get; private set; }

        public CustomerDataUpdate UpdateList { get; set; }

        public LandarexForm ApplicationForm
        {
            get
            {
                return this.applicationForm ??= new LandarexForm();
            }
        }

        /// <summary>Every group of the customer catalogue with its top-level subgroups.</summary>
        public CustomerDataUpdate RetrieveUpdateList()
        {
            return JsonConvert.DeserializeObject<CustomerDataUpdate>(GetFromDB.GetCurrentGroupList(ProjectName));
        }

        /// <summary>Installs the database: it is saved locally and opens directly on later runs.</summary>
        public void SetDatabase(LandarexDatabase database)
        {
            database.Save(DatabaseFile);
            this.Database = database;
        }

        public static void Close()
        {
            instance?.applicationForm?.Dispose();
            instance = null;
        }
    }
}
