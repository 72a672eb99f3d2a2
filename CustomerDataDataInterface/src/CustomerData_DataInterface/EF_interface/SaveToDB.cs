/*
 * Imports a spreadsheet tree and its parameters into an existing group in a single save. The group
 * is found by name and given the new version. Each tree node is added as a Subgroup that keeps its
 * spreadsheet id. Each parameter is added as a SubgroupParameter under the subgroup whose Id
 * equals its idTree.
 */
using CustomerData_DataInterface.EntityUtils;
using System.Linq;
using System.Collections;
using System;
using System.Data.Entity;
using System.Globalization;

namespace CustomerData_DataInterface.EF_interface
{
    public static class SaveToDB
    {
        public static void UpdateGroupFromExcel(string projectName, ArrayList tree, ArrayList parameters, int version, string groupName)
        {
            using (var _context = new CustomerData_DataInterface.EntityFramework.revitEntities(string.IsNullOrEmpty(Settings.connectionString) ?
                CustomerData_DataInterface.EntityUtils.Settings.CreateConnectionString(projectName) : CustomerData_DataInterface.EntityUtils.Settings.connectionString))
            {
                // With lazy loading off, navigation properties are not fetched when they are
                // touched.
                _context.Configuration.LazyLoadingEnabled = false;
                /////GRUPA

                var group = _context.Group.Where(s => s.Name == groupName).FirstOrDefault();
                // If no group is named groupName, group is null and this assignment throws before
                // anything is saved.
                group.Version = version;
                // The group is already tracked from the query; marking it Modified makes the save
                // update all of its columns.
                _context.Group.Attach(group);
                _context.Entry(group).State = EntityState.Modified;



                /////Drzewo katalogów

                foreach (RevitFamilyModel.ExcelTree item in tree)
                {
                    // Ids come from idTree, so parameter rows below can point at these subgroups
                    // by the same number before anything is saved.
                    var element = new EntityFramework.Subgroup()
                    {
                        Id = item.idTree,
                        GroupId = group.Id,
                        Name = item.name,
                        ParentId = item.idParent == null ? (long?)null : (long?)item.idParent,
                        Version = item.version
                    };

                    _context.Subgroup.Add(element);
                }



                /////PARAMETRY RODZINY

                foreach (RevitFamilyModel.ExcelParameter item in parameters)
                {
                    // One Id is requested from GetFromDB.GetSubgroupParameterId per row.
                    // Convert.ToString on a dynamic picks the overload for the runtime type; the
                    // invariant culture writes a double 2.5 as "2.5" on every machine.
                    var element = new EntityFramework.SubgroupParameter()
                    {
                        Id = GetFromDB.GetSubgroupParameterId(projectName),
                        SubgroupId = item.idTree,
                        Name = item.name,
                        Value = Convert.ToString((dynamic)item.val, CultureInfo.InvariantCulture),
                        InstanceType = item.instance,
                        ValueType = 0,
                        ParameterId = item.Guid,
                        RevitGroupId = item.group
                    };

                    _context.SubgroupParameter.Add(element);

                }


                // Any save failure, including the validation exception that SaveContext rethrows,
                // reaches the caller, so an import that wrote nothing is not taken for done.
                ContextUtil.SaveContext(_context);
            }
        }
    }
}
