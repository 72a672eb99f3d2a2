/*
 * An EF6 database-first context over the Group, Subgroup and SubgroupParameter tables. It also
 * wraps two stored procedures that each return a next sequence value. A context can be built from
 * a connection string, from the configuration entry named revitEntities, or over an existing
 * connection.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;

namespace CustomerData_DataInterface.EntityFramework
{
    public class revitEntities : DbContext
    {
        public revitEntities(string sConnectionString) : base(sConnectionString)
        {
        }

        /// <summary>
        /// contextOwnsConnection decides whether disposing the context also disposes
        /// existingConnection.
        /// </summary>
        public revitEntities(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
        }

        /// <summary>
        /// Reads the revitEntities entry from the application configuration file.
        /// </summary>
        public revitEntities()
            : base("name=revitEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here means the model can only come from the EDMX metadata named in an
            // entity connection string; a plain SQL connection string fails.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Group> Group { get; set; }
        public virtual DbSet<Subgroup> Subgroup { get; set; }
        public virtual DbSet<SubgroupParameter> SubgroupParameter { get; set; }
    
        /// <summary>
        /// Runs the stored procedure through the underlying ObjectContext. The ObjectResult can be
        /// enumerated only once, and its value may be null.
        /// </summary>
        public virtual ObjectResult<Nullable<long>> p_GetNextSequence_GroupIdSeq()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<long>>("p_GetNextSequence_GroupIdSeq");
        }
    
        public virtual ObjectResult<Nullable<long>> p_GetNextSequence_SubGroupParameterIdSeq()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<long>>("p_GetNextSequence_SubGroupParameterIdSeq");
        }
    }
}
