/*
 * Saves a DbContext and retries until SaveChanges succeeds. On a concurrency conflict, the
 * conflicting entries are reloaded from the database and the loop saves again; a conflict on a
 * newly added entry is rethrown. Validation failures are rethrown with every message joined into a
 * single text.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace CustomerData_DataInterface.EntityUtils
{
    public static class ContextUtil
    {
        public static void SaveContext(DbContext _context)
        {
            bool saveFailed;
            do
            {
                saveFailed = false;
                try
                {
                    _context.SaveChanges();
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    // The loop repeats for as long as conflicts keep occurring. Every conflicting
                    // entry is reloaded; an added entry has no stored row to reload, and saving it
                    // again would fail the same way, so its conflict is rethrown.
                    saveFailed = true;
                    //W przypadku napotkania wyjątku wyjątku ponawiany jest zapis do bazy danych
                    foreach (var entry in ex.Entries)
                    {
                        if (entry.State == EntityState.Added)
                            throw;
                        entry.Reload();
                    }
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException e)
                {
                    // Flattens each entity's validation errors into one list, so two errors "a"
                    // and "b" become "a; b".
                    var errors = e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                    var fullErrorMessage = string.Join("; ", errors);
                    var exceptionMessage = "Błędy walidacji: " + fullErrorMessage;
                    throw new System.Data.Entity.Validation.DbEntityValidationException(exceptionMessage, e.EntityValidationErrors);
                }
            }
            while (saveFailed);
        }
    }
}
