/*
 * The installed catalogue: the customer data groups downloaded through the updater, kept in a local
 * JSON file in the ClassDefinitions shape that CustomerDataDataInterface sends. Roots gives the
 * groups as DbNode trees.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClassDefinitions;
using Newtonsoft.Json;

namespace Landarex.AddIn
{
    public class LandarexDatabase
    {
        public LandarexDatabase(CustomerDataUpdate data)
        {
            this.Data = data;
            this.Roots = data.Groups.Select(g => new DbNode(g)).ToList();
        }

        public CustomerDataUpdate Data { get; }

        public List<DbNode> Roots { get; }

        public bool IsEmpty()
        {
            return this.Roots.Count == 0;
        }

        /// <summary>The top-level group whose name carries the tag, e.g. "-beams"; null when none does.</summary>
        public DbNode FindGroup(string tag)
        {
            return this.Roots.FirstOrDefault(n => n.Taglist.ContainsKey(tag));
        }

        /// <summary>A missing file gives an empty database.</summary>
        public static LandarexDatabase Load(string file)
        {
            return new LandarexDatabase(File.Exists(file) ? JsonConvert.DeserializeObject<CustomerDataUpdate>(File.ReadAllText(file)) : new CustomerDataUpdate());
        }

        public void Save(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(this.Data));
        }
    }
}
