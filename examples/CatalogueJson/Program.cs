/*
 * Example of CustomerDataDataInterface as a library: prints the catalogue's group list, then the
 * update from the version given on the command line on, both as JSON, from the database that the
 * Init.xml in the program's folder names.
 * Usage: CatalogueJson.exe <version>
 */
using System;
using CustomerData_DataInterface.EF_interface;

namespace CatalogueJson
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Settings reads Init.xml from the current folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Console.WriteLine(GetFromDB.GetCurrentGroupList("Landarex"));
            Console.WriteLine(GetFromDB.UpdateCustomerData("Landarex", int.Parse(args[0])));
        }
    }
}
