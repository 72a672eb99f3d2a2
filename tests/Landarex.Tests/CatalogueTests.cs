using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClassDefinitions;
using CustomerData_DataInterface.EF_interface;
using CustomerData_DataInterface.EntityFramework;
using CustomerData_DataInterface.EntityUtils;
using Newtonsoft.Json;
using SqlServer;
using Xunit;
using Row = CustomerData_DataInterface.EntityFramework.SubgroupParameter;

namespace Landarex.Tests
{
    /// <summary>
    /// A fresh catalogue database for one test class: the sample Init.xml in a new current folder. The
    /// SQL Server stand-in creates its localhost.db with the sample catalogue on first use.
    /// </summary>
    public sealed class CatalogueDatabase : IDisposable
    {
        public const string Project = "Landarex";
        /// <summary>
        /// Captured at construction, before the folder changes, so Dispose can return to it.
        /// </summary>
        readonly string oldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// A new GUID per instance, so no fixture reuses another's database file.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "landarex-db-" + Guid.NewGuid().ToString("N"));

        public CatalogueDatabase()
        {
            Directory.CreateDirectory(folder);
            // Init.xml comes from the test binaries' folder, and the copy in the current folder is
            // the one the connection string is built from.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Init.xml"), Path.Combine(folder, "Init.xml"));
            Environment.CurrentDirectory = folder;
            // Cleared so the next use builds the connection string again from this folder's
            // Init.xml, not one built in another folder.
            Settings.connectionString = null;
        }

        public void Dispose()
        {
            // The old folder is made current again before the temporary one, with its
            // localhost.db, is deleted.
            Environment.CurrentDirectory = oldDirectory;
            Settings.connectionString = null;
            Directory.Delete(folder, true);
        }

        /// <summary>Group ids, each with its top-level subgroup ids: "1:10 2:20,21".</summary>
        public static string Shape(string json) => json == null ? null : string.Join(" ",
            JsonConvert.DeserializeObject<CustomerDataUpdate>(json).Groups.Select(g => g.Id + ":" + string.Join(",", g.Subgroups.Select(s => s.Id))));
    }

    /// <summary>Tests that need the database skip, with the reason, where its native library can't run.</summary>
    public sealed class DbFactAttribute : FactAttribute
    {
        /// <summary>
        /// Skip stays null, so the test runs, only on Linux x86_64; elsewhere the reason text
        /// becomes the skip message.
        /// </summary>
        public DbFactAttribute() => Skip = StandInConfiguration.NativeLibraryMissing;
    }

    public sealed class DbTheoryAttribute : TheoryAttribute
    {
        public DbTheoryAttribute() => Skip = StandInConfiguration.NativeLibraryMissing;
    }

    /// <summary>GetFromDB on the sample catalogue, which these tests leave unchanged.</summary>
    public class CatalogueReadTests : IClassFixture<CatalogueDatabase>
    {
        const string Project = CatalogueDatabase.Project;

        [DbFact]
        public void GetCurrentGroupListListsGroupsWithTopLevelSubgroupsOnly()
        {
            string json = GetFromDB.GetCurrentGroupList(Project);

            // Only top-level subgroups appear: group 1 lists 10 but not its children 11 and 12,
            // which AllCustomerData shows.
            Assert.Equal("1:10 2:20,21 3:30,31,32", CatalogueDatabase.Shape(json));
            // And each of those subgroups comes without parameters or nested subgroups.
            Assert.All(JsonConvert.DeserializeObject<CustomerDataUpdate>(json).Groups.SelectMany(g => g.Subgroups),
                s => Assert.Empty(s.Parameters.Concat<object>(s.Subgroups)));
        }

        [DbFact]
        public void UpdateCustomerDataGivesParametersAndNestedSubgroups()
        {
            // With version 2 only one group qualifies, and it comes with its nested subgroups and
            // parameters filled in.
            var group = JsonConvert.DeserializeObject<CustomerDataUpdate>(GetFromDB.UpdateCustomerData(Project, 2)).Groups.Single();

            Assert.Equal("Bloczki -block", group.Name);
            var block = group.Subgroups.Single().Subgroups.First();
            // Bloczek 240 hangs below subgroup 10; its parameters carry SubgroupId 11, its own id.
            Assert.Equal(("Bloczek 240", 10L), (block.Name, block.ParentId));
            var width = block.Parameters[1];
            Assert.Equal((new Guid("4b014338-15da-4e69-8a30-d7a9552a660f"), "Szerokość -width", "240", 1, 11L),
                (width.ParameterId, width.Name, width.Value, width.RevitGroupId, width.SubgroupId));
        }

        /// <summary>
        /// Rows give version, group, subgroup and the expected shape. Version 2 keeps only group 1.
        /// A group id keeps that group, and a top-level subgroup id keeps just that subgroup. A
        /// nested one such as 11 keeps its group but lists no top-level subgroup ("1:"). An unknown
        /// group 9, or subgroup 10 asked for under group 2, gives null.
        /// </summary>
        [DbTheory]
        [InlineData(1, null, null, "1:10 2:20,21 3:30,31,32")]
        [InlineData(2, null, null, "1:10")]
        [InlineData(1, 2, null, "2:20,21")]
        [InlineData(1, null, 21, "2:21")]
        [InlineData(1, 2, 21, "2:21")]
        [InlineData(1, null, 11, "1:")]
        [InlineData(1, 9, null, null)]
        [InlineData(1, 2, 10, null)]
        public void UpdateCustomerDataFiltersByVersionGroupAndSubgroup(int version, int? groupId, int? subgroupId, string expected)
        {
            Assert.Equal(expected, CatalogueDatabase.Shape(GetFromDB.UpdateCustomerData(Project, version, groupId, subgroupId)));
        }

        [DbFact]
        public void AllCustomerDataGivesTheWholeTree()
        {
            var data = GetFromDB.AllCustomerData(Project);

            // The top-level shape is the same as GetCurrentGroupList's, but here the levels below
            // are filled in.
            Assert.Equal("1:10 2:20,21 3:30,31,32", CatalogueDatabase.Shape(JsonConvert.SerializeObject(data)));
            Assert.Equal(new long[] { 11, 12 }, data.Groups[0].Subgroups[0].Subgroups.Select(s => s.Id));
            // 23 parameters, counted on top-level subgroups and their direct children only.
            Assert.Equal(23, data.Groups.SelectMany(g => g.Subgroups).Sum(s => s.Parameters.Count + s.Subgroups.Sum(c => c.Parameters.Count)));
        }
    }

    /// <summary>The calls that write, each on subgroups of its own.</summary>
    public class CatalogueWriteTests : IClassFixture<CatalogueDatabase>
    {
        const string Project = CatalogueDatabase.Project;

        /// <summary>
        /// Reads one subgroup of group 2 back through UpdateCustomerData; Single fails unless
        /// exactly one group with exactly one subgroup comes back.
        /// </summary>
        static ClassDefinitions.Subgroup Read(int subgroupId) => JsonConvert.DeserializeObject<CustomerDataUpdate>(
            GetFromDB.UpdateCustomerData(Project, 0, 2, subgroupId)).Groups.Single().Subgroups.Single();

        /// <summary>
        /// Writes a subgroup named Test in group 2 directly through the EF context, with ids the
        /// caller picks; its rows are inserted with it by the one SaveChanges.
        /// </summary>
        static void Save(long subgroupId, IEnumerable<Row> rows)
        {
            using var context = new revitEntities(Settings.CreateConnectionString(Project));
            var subgroup = new CustomerData_DataInterface.EntityFramework.Subgroup { Id = subgroupId, GroupId = 2, Name = "Test" };
            foreach (var row in rows)
                subgroup.SubgroupParameter.Add(row);
            context.Subgroup.Add(subgroup);
            context.SaveChanges();
        }

        [DbFact]
        public void SequencesGiveOneMoreOnEachCall()
        {
            // Each of the two sequences is read once to learn its current value.
            long group = GetFromDB.GetGroupId(Project), parameter = GetFromDB.GetSubgroupParameterId(Project);

            // A second read of each gives exactly one more, with neither sequence moving the
            // other.
            Assert.Equal((group + 1, parameter + 1), (GetFromDB.GetGroupId(Project), GetFromDB.GetSubgroupParameterId(Project)));
        }

        [DbFact]
        public void UpdateGroupFromExcelSavesVersionTreeAndParameters()
        {
            // Two tree nodes, 40 and its child 41, both at version 5, with ids above any in the
            // sample catalogue.
            var tree = new ArrayList
            {
                new RevitFamilyModel.ExcelTree { name = "Płyty PIR", idTree = 40, version = 5 },
                new RevitFamilyModel.ExcelTree { name = "PIR 100", idTree = 41, idParent = 40, version = 5 },
            };
            var guid = Guid.NewGuid();
            // One parameter on node 41, whose value 0,022 is text with a decimal comma.
            var parameters = new ArrayList { new RevitFamilyModel.ExcelParameter { name = "Lambda -conduct", val = "0,022", Guid = guid, group = 1, instance = 1, idTree = 41 } };
            // The parameter sequence's current value, used to check that the saved row takes the
            // next one.
            long lastId = GetFromDB.GetSubgroupParameterId(Project);

            SaveToDB.UpdateGroupFromExcel(Project, tree, parameters, 5, "Izolacja -insulation");

            var group = JsonConvert.DeserializeObject<CustomerDataUpdate>(GetFromDB.UpdateCustomerData(Project, 5, 2, 40)).Groups.Single();
            var leaf = group.Subgroups.Single().Subgroups.Single();
            // The group's version becomes 5, and node 41 comes back under 40 with the tree's
            // version.
            Assert.Equal((5, "PIR 100", 41L, 40L, 5), (group.Version, leaf.Name, leaf.Id, leaf.ParentId, leaf.Version));
            var parameter = leaf.Parameters.Single();
            // The value stays the text 0,022, typed StringType.
            Assert.Equal((guid, "0,022", 1, 1, ValType.StringType), (parameter.ParameterId, parameter.Value, parameter.RevitGroupId, parameter.InstanceType, parameter.Type));
            using var context = new revitEntities(Settings.connectionString);
            // The new row's id came from the parameter sequence, one past lastId.
            Assert.Equal(lastId + 1, context.SubgroupParameter.Single(p => p.SubgroupId == 41).Id);

            // The same ids again: the save fails, the caller is told, and nothing is written.
            Assert.ThrowsAny<System.Data.Entity.Infrastructure.DbUpdateException>(() => SaveToDB.UpdateGroupFromExcel(Project, tree, new ArrayList(), 6, "Izolacja -insulation"));
            Assert.Equal(5, context.Group.Single(g => g.Id == 2).Version);
        }

        [DbFact]
        public void ValueTypeNumbersBecomeValTypesAndUnknownOnesStringType()
        {
            // Type numbers 0 to 6 plus an unknown 9, saved as rows 500 to 507 with fresh Guids;
            // ParameterId is nullable, hence .Value below.
            var rows = new[] { 0, 1, 2, 3, 4, 5, 6, 9 }.Select((type, i) => new Row { Id = 500 + i, ParameterId = Guid.NewGuid(), ValueType = type }).ToList();
            Save(50, rows);

            var parameters = Read(50).Parameters;
            // The parameters come back in the order they were saved.
            Assert.Equal(rows.Select(r => r.ParameterId.Value), parameters.Select(p => p.ParameterId));
            // 0 to 6 map to String, Int, Decimal, Boolean, Guid, ImagePath and PDFUrl in turn; 9
            // falls back to StringType.
            Assert.Equal(new[] { ValType.StringType, ValType.IntType, ValType.DecimalType, ValType.BooleanType, ValType.GuidType,
                ValType.ImagePathType, ValType.PDFUrlType, ValType.StringType }, parameters.Select(p => p.Type).ToArray());
        }

        [DbFact]
        public void ParameterRowWithoutParameterIdThrows()
        {
            // A row with a Name but ParameterId left unset saves without error; only reading it
            // back throws.
            Save(60, new[] { new Row { Id = 600, Name = "No id" } });

            Assert.Throws<InvalidOperationException>(() => Read(60));
        }
    }

    /// <summary>Settings' connection checks; pelrotraEntities2 in App.config names localhost.db in the current folder.</summary>
    public class ConnectionTests : IClassFixture<CatalogueDatabase>
    {
        [DbFact]
        public void ConnectoToDbWithEf6ReadsTheGroups()
        {
            // The test passes as long as connecting and reading the groups throws nothing.
            Settings.ConnectoToDbWithEf6(CatalogueDatabase.Project);
        }

        [DbFact]
        public void TestConnectionEFGivesNullWhenTheServerAnswers()
        {
            // Null means no error text came back; a failed connection gives the text asserted in
            // the tests below.
            Assert.Null(Settings.TestConnectionEF());
        }

        [DbFact]
        public void TestConnectionEFTriesTheServerInitXmlConfigured()
        {
            // Init.xml names other.db, a folder SQLite can't open; the config's localhost.db would answer.
            Directory.CreateDirectory(Path.Combine("configured", "other.db"));
            // A copy of Init.xml whose Adres points at other.db, which is a folder.
            File.WriteAllText(Path.Combine("configured", "Init.xml"), File.ReadAllText("Init.xml").Replace("<Adres>localhost.db", "<Adres>other.db"));
            Environment.CurrentDirectory = "configured";
            try
            {
                // Builds the connection string from this folder's Init.xml, which TestConnectionEF
                // then tries.
                Settings.CreateConnectionString(CatalogueDatabase.Project);
                Assert.EndsWith(" \n Błąd połączenia z bazą danych!", Settings.TestConnectionEF());
            }
            finally
            {
                Environment.CurrentDirectory = "..";
                // Cleared so later tests don't get the string built from other.db.
                Settings.connectionString = null;
            }
        }

        [DbFact]
        public void TestConnectionEFGivesTheErrorTextWhenTheServerIsUnreachable()
        {
            // The stand-in's server is the file: here localhost.db is a folder, which SQLite can't open.
            Directory.CreateDirectory(Path.Combine("unreachable", "localhost.db"));
            Environment.CurrentDirectory = "unreachable";
            try
            {
                // The error text follows whatever comes before it, so only its ending is checked.
                Assert.EndsWith(" \n Błąd połączenia z bazą danych!", Settings.TestConnectionEF());
            }
            finally
            {
                Environment.CurrentDirectory = "..";
            }
        }
    }
}
