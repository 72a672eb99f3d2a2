/*
 * Reads customer data from a per-project database through Entity Framework and copies the entity
 * rows into a ClassDefinitions tree of groups, subgroups and parameters. Each public method opens
 * its own revitEntities context and disposes it before returning. The context uses
 * Settings.connectionString when that is set, and otherwise one built from the project name.
 * getTreeAsJson does the filtered read behind GetCurrentGroupList and UpdateCustomerData and
 * serializes the tree, while AllCustomerData builds the unfiltered tree and returns the object.
 * Both fill parameters and nested subgroups through GetSubGroupParameters and GetSubGroups, which
 * reuse the caller's open context and so must run inside its using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using CustomerData_DataInterface.EntityFramework;
using CustomerData_DataInterface.EntityUtils;
using Newtonsoft.Json;

namespace CustomerData_DataInterface.EF_interface
{
    public static class GetFromDB
    {
        public static long GetGroupId(string projectName)
        {
            using (revitEntities context1 = new revitEntities(String.IsNullOrEmpty(Settings.connectionString) ? Settings.CreateConnectionString(projectName) : Settings.connectionString))
            {
                // Lazy loading is off in every context here, so navigation properties are not
                // filled on access and related rows are read with explicit queries instead.
                context1.Configuration.LazyLoadingEnabled = false;
                ObjectResult<long?> sequence = context1.p_GetNextSequence_GroupIdSeq();
                // Single throws unless the procedure returns exactly one row, and the cast to long
                // throws if that row is null, so the method either returns a number or throws.
                return (long)sequence.Single();
            }
        }

        /// <summary>
        /// Get the next Id for a subgroup parameter
        /// </summary>
        public static long GetSubgroupParameterId(string projectName)
        {
            using (revitEntities context1 = new revitEntities(String.IsNullOrEmpty(Settings.connectionString) ? Settings.CreateConnectionString(projectName) : Settings.connectionString))
            {
                context1.Configuration.LazyLoadingEnabled = false;
                // Same pattern as GetGroupId, drawing from the subgroup parameter sequence
                // instead.
                ObjectResult<long?> sequence = context1.p_GetNextSequence_SubGroupParameterIdSeq();
                return (long)sequence.Single();
            }
        }

        /// <summary>
        /// Update on first request the current Customer Data 
        /// </summary>
        public static string GetCurrentGroupList(string projectName)
        {
            // Version 0 with no Id filters takes every group whose Version is 0 or more.
            // onlyCurrentList keeps only groups and their top-level subgroups, leaving their
            // Parameters and Subgroups as the constructors' empty lists.
            return getTreeAsJson(projectName, 0, null, null, true);
        }

        /// <param name="pVersion">current version of the user, the new version is vUser+1 = Actual version</param>
        /// <param name="pGroupId">the id of the current group of the user (if null the absolute version is exported)</param>
        /// <param name="pSubGroupId">the id of the current subgroup of the user (if null the absolute version is exported)</param>
        public static String UpdateCustomerData(string projectName, int pVersion, int? pGroupId = null, int? pSubGroupId = null)          
        {
            // Only rows whose Version is at least pVersion are returned. For example, with
            // pVersion 3 and groups at versions 2, 3 and 5, the groups at 3 and 5 come back with
            // full parameters and nested subgroups.
            return getTreeAsJson(projectName, pVersion, pGroupId, pSubGroupId, false);
        }


        /// <summary>
        /// getTree from Table cd_Groups
        /// </summary>
        public static string getTreeAsJson(string projectName, int pVersion, int? pGroupId = null, int? pSubGroupId = null, bool onlyCurrentList=false)
        {
            using (revitEntities context = new revitEntities(String.IsNullOrEmpty(Settings.connectionString) ? Settings.CreateConnectionString(projectName) : Settings.connectionString))
            {
                context.Configuration.LazyLoadingEnabled = false;

                // The Groups list starts empty, so when no group matches the JSON holds an empty
                // Groups array rather than null.
                ClassDefinitions.CustomerDataUpdate update = new ClassDefinitions.CustomerDataUpdate();
                List<Group> resultGroup = new List<Group>();

                //Get GroupList
                if (pGroupId == null)
                {
                    // Without a group Id, either every group at or above pVersion is taken, or,
                    // when a subgroup Id is given, the groups joined to that subgroup, where the
                    // version test applies to the subgroup and not to the group.
                    if (pSubGroupId == null)
                        resultGroup = context.Group.Where(s => s.Version >= pVersion).ToList();
                    else
                        resultGroup = (from s in context.Group join c in context.Subgroup on s.Id equals c.GroupId where c.Id == pSubGroupId && c.Version >= pVersion select s).ToList();
                }
                else
                {
                    Group gContainer;
                    // With a group Id, only that group is read. The version test applies to the
                    // group itself unless a subgroup Id is given; then it applies to the subgroup,
                    // which must belong to that group.
                    if (pSubGroupId == null)
                        gContainer = context.Group.Where(s => s.Id == pGroupId && s.Version >= pVersion).FirstOrDefault();
                    else
                        gContainer = (from s in context.Group join c in context.Subgroup on s.Id equals c.GroupId where c.Id == pSubGroupId && s.Id == pGroupId && c.Version >= pVersion select s).FirstOrDefault();

                    // A missing group ends the call with null instead of JSON, so callers must
                    // handle a null string.
                    if(gContainer == null)
                        return null;
                    resultGroup.Add(gContainer);
                }

                // Each entity is copied field by field into a plain ClassDefinitions object, so
                // only these fields reach the JSON.
                foreach (var group in resultGroup)
                {
                    ClassDefinitions.Group tGroup = new ClassDefinitions.Group();

                    tGroup.Description = group.Description;
                    tGroup.Id = group.Id;
                    tGroup.Name = group.Name;
                    tGroup.Version = group.Version;

                    // Only top-level subgroups (ParentId null) are taken here, filtered by version
                    // and the optional subgroup Id, so a subgroup Id that names a nested subgroup
                    // matches nothing at this level.
                    List<Subgroup> resultSubgroup = new List<Subgroup>();
                    //Get SubgroupList of each group
                    if (pSubGroupId == null)
                        resultSubgroup = context.Subgroup.Where(s => s.GroupId == group.Id && s.ParentId == null && s.Version >= pVersion).ToList();
                    else
                        resultSubgroup = context.Subgroup.Where(s => s.GroupId == group.Id && s.Id == pSubGroupId && s.ParentId == null && s.Version >= pVersion).ToList();

                    foreach (var subgroup in resultSubgroup)
                    {
                        ClassDefinitions.Subgroup tSubgroup = new ClassDefinitions.Subgroup();
                        tSubgroup.Id = subgroup.Id;
                        tSubgroup.Name = subgroup.Name;
                        tSubgroup.Description = subgroup.Description;
                        tSubgroup.GroupId = subgroup.GroupId;
                        tSubgroup.Version = subgroup.Version;
                        tSubgroup.ParentId = subgroup.ParentId;

                        // With onlyCurrentList set, the parameter and child queries are skipped
                        // and each top-level subgroup goes out with empty lists.
                        if (!onlyCurrentList)
                        {
                            //Get Parameters of subgroup
                            tSubgroup.Parameters = GetSubGroupParameters(subgroup.Id, context);
                            //Get SubgroupList inside own subgroup
                            tSubgroup.Subgroups = GetSubGroups(subgroup.Id, context);
                        }
                        // Subgroups was created by the Group constructor, so Add needs no null
                        // check.
                        tGroup.Subgroups.Add(tSubgroup);
                    }

                    update.Groups.Add(tGroup);
                }

                return JsonConvert.SerializeObject(update);
            }
        }

        /// <summary>
        /// Get Parameters in subgroup
        /// </summary>
        private static List<ClassDefinitions.Param> GetSubGroupParameters(long pIdSubgroup, revitEntities context)
        {
            // Copies every parameter row of one subgroup into a Param, ordered by Id so the list
            // order is the same on every call. The context belongs to the caller and is not
            // disposed here.
            List<ClassDefinitions.Param> values = new List<ClassDefinitions.Param>();

            var parameterRows = context.SubgroupParameter.Where(s=>s.SubgroupId==pIdSubgroup).OrderBy(s=>s.Id).ToList();

            foreach (var rElem in parameterRows)
            {
                ClassDefinitions.Param param = new ClassDefinitions.Param();
                param.Name = rElem.Name;
                // ParameterId is nullable on the entity but required here, and .Value throws
                // InvalidOperationException on a row without one.
                param.ParameterId = rElem.ParameterId.Value;
                param.SubgroupId = rElem.SubgroupId;
                param.Value = rElem.Value;
                param.RevitGroupId = rElem.RevitGroupId;
                param.InstanceType = rElem.InstanceType;

                // Maps the stored number to ValType, from 0 for StringType to 6 for PDFUrlType.
                // Any other number matches no case and leaves Type at its default, StringType, the
                // enum's first member.
                switch (rElem.ValueType)
                {
                    case 0:
                        param.Type = ClassDefinitions.ValType.StringType;
                        break;
                    case 1:
                        param.Type = ClassDefinitions.ValType.IntType;
                        break;
                    case 2:
                        param.Type = ClassDefinitions.ValType.DecimalType;
                        break;
                    case 3:
                        param.Type = ClassDefinitions.ValType.BooleanType;
                        break;
                    case 4:
                        param.Type = ClassDefinitions.ValType.GuidType;
                        break;
                    case 5:
                        param.Type = ClassDefinitions.ValType.ImagePathType;
                        break;
                    case 6:
                        param.Type = ClassDefinitions.ValType.PDFUrlType;
                        break;

                }
                values.Add(param);
            }
            return values;
        }

        /// <summary>
        /// Get Subgroups in subgroup
        /// </summary>
        private static List<ClassDefinitions.Subgroup> GetSubGroups(long pIdSubgroup, revitEntities context)
        {
            // Builds the subtree under one subgroup depth first: for each direct child it reads
            // the parameters, then recurses into that child, stopping where a subgroup has no
            // children. No version filter applies at these levels, so a top-level subgroup that
            // passes the filter carries its whole subtree.
            List<ClassDefinitions.Subgroup> listSubgroup = new List<ClassDefinitions.Subgroup>();

            var subgroup = context.Subgroup.Where(s => s.ParentId == pIdSubgroup).ToList();
            foreach (var elem in subgroup)
            {
                ClassDefinitions.Subgroup tSubgroup = new ClassDefinitions.Subgroup();
                tSubgroup.Name = elem.Name;
                tSubgroup.Id = elem.Id;
                tSubgroup.Description = elem.Description;
                tSubgroup.GroupId = elem.GroupId;
                tSubgroup.Version = elem.Version;
                tSubgroup.ParentId = elem.ParentId;
                tSubgroup.Parameters = GetSubGroupParameters(elem.Id, context);
                tSubgroup.Subgroups = GetSubGroups(elem.Id, context);

                listSubgroup.Add(tSubgroup);
            }
            return listSubgroup;
        }


        /// <summary>
        /// Read all CustomerData for Backup
        /// </summary>
        public static ClassDefinitions.CustomerDataUpdate AllCustomerData(string projectName)
        {
            // Builds the same tree as getTreeAsJson but with no version or Id filter, always
            // including parameters and nested subgroups, and returns the object rather than JSON.
            using (revitEntities context = new revitEntities(String.IsNullOrEmpty(Settings.connectionString) ? Settings.CreateConnectionString(projectName) : Settings.connectionString))
            {
                context.Configuration.LazyLoadingEnabled = false;

                ClassDefinitions.CustomerDataUpdate update = new ClassDefinitions.CustomerDataUpdate();
                List<Group> resultGroup = new List<Group>();

                //Get Grouplist
                resultGroup = context.Group.Select(s => s).ToList();

                foreach (var group in resultGroup)
                {
                    ClassDefinitions.Group tGroup = new ClassDefinitions.Group();

                    tGroup.Description = group.Description;
                    tGroup.Id = group.Id;
                    tGroup.Name = group.Name;
                    tGroup.Version = group.Version;

                    List<Subgroup> resultSubgroup = new List<Subgroup>();
                    //Get SubgroupList of each group
                    resultSubgroup = context.Subgroup.Where(s => s.GroupId == group.Id && s.ParentId == null).ToList();

                    foreach (var subgroup in resultSubgroup)
                    {
                        ClassDefinitions.Subgroup tSubgroup = new ClassDefinitions.Subgroup();
                        tSubgroup.Name = subgroup.Name;
                        tSubgroup.Id = subgroup.Id;
                        tSubgroup.Description = subgroup.Description;
                        tSubgroup.GroupId = subgroup.GroupId;
                        tSubgroup.Version = subgroup.Version;
                        tSubgroup.ParentId = subgroup.ParentId;

                        //Get Parameters of subgroup
                        tSubgroup.Parameters = GetSubGroupParameters(subgroup.Id, context);
                        //Get SubgroupList inside own subgroup
                        tSubgroup.Subgroups = GetSubGroups(subgroup.Id, context);

                        tGroup.Subgroups.Add(tSubgroup);
                    }

                    update.Groups.Add(tGroup);
                }

                // The result holds only copied values, not entities, so it stays usable after the
                // context is disposed.
                return update;
            }
        }
    }
}
