/*
 * Stand-in for Revit's transactions and failure handling. Start saves the document's state,
 * RollBack (or disposing an unfinished transaction) restores it, and Commit first hands the
 * failures posted during the transaction to the failure preprocessor. One transaction can be
 * started again after it ends. Only the members the add-in and CyveVik call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Keeps a document's edits undoable. Start snapshots a copy of every element and the list of
    /// parameter bindings, and it refuses to start while the document has another open transaction.
    /// RollBack, which Dispose also runs while the transaction is still started, empties the
    /// element table, copies each snapshot's fields back into the original element object by
    /// reflection up its base types, and restores the saved bindings, so elements added since Start
    /// are dropped. Commit passes posted failures to the preprocessor only when some exist and one
    /// is set, and ProceedWithRollBack turns the commit into a rollback. Both outcomes clear the
    /// failures and free the document, so the transaction can be started again.
    /// </summary>
    public class Transaction : IDisposable
    {
        readonly Document document;
        FailureHandlingOptions options = new FailureHandlingOptions();
        Dictionary<Element, Element> saved;
        List<(ExternalDefinition, Binding)> savedBindings;
        bool started;

        public Transaction(Document document) { this.document = document; }

        public TransactionStatus Start() => Start("");

        public TransactionStatus Start(string name)
        {
            if (document.openTransaction != null) throw new InvalidOperationException("Another transaction is already open.");
            saved = document.elements.Values.ToDictionary(e => e, e => e.Copy());
            savedBindings = document.ParameterBindings.bindings.ToList();
            document.openTransaction = this;
            started = true;
            return TransactionStatus.Started;
        }

        public bool HasStarted() => started;

        public TransactionStatus Commit()
        {
            if (!started) throw new InvalidOperationException("The transaction has not been started.");
            if (document.failures.Count > 0 && options.preprocessor != null)
            {
                var accessor = new FailuresAccessor(document);
                if (options.preprocessor.PreprocessFailures(accessor) == FailureProcessingResult.ProceedWithRollBack)
                {
                    RollBack();
                    return TransactionStatus.RolledBack;
                }
            }
            End();
            return TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            if (!started) throw new InvalidOperationException("The transaction has not been started.");
            document.elements.Clear();
            foreach (var pair in saved)
            {
                for (Type t = pair.Key.GetType(); t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(pair.Key, field.GetValue(pair.Value));
                document.elements[pair.Key.Id.IntegerValue] = pair.Key;
            }
            document.ParameterBindings.bindings = savedBindings;
            End();
            return TransactionStatus.RolledBack;
        }

        void End()
        {
            document.failures.Clear();
            document.openTransaction = null;
            started = false;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => this.options = options;

        public void Dispose()
        {
            if (started) RollBack();
        }
    }

    public enum TransactionStatus { Started, Committed, RolledBack }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor preprocessor;
        internal bool clearAfterRollback;

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            this.preprocessor = preprocessor;
            return this;
        }

        public FailureHandlingOptions SetClearAfterRollback(bool newValue)
        {
            clearAfterRollback = newValue;
            return this;
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailuresAccessor
    {
        readonly Document document;
        internal FailuresAccessor(Document document) { this.document = document; }

        public IList<FailureMessageAccessor> GetFailureMessages() => document.failures.ToList();

        /// <summary>Deleting elements is permitted for a failure that names failing elements.</summary>
        public bool IsFailureResolutionPermitted(FailureMessageAccessor failure, FailureResolutionType resolutionType) =>
            resolutionType == FailureResolutionType.DeleteElements && failure.failingElements.Count > 0;

        /// <summary>Carries out each failure's chosen resolution and removes it.</summary>
        public void ResolveFailures(IList<FailureMessageAccessor> failures)
        {
            foreach (var failure in failures.Where(f => f.resolution == FailureResolutionType.DeleteElements))
            {
                document.Delete(failure.failingElements);
                document.failures.Remove(failure);
            }
        }

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() == FailureSeverity.Warning) document.failures.Remove(failure);
        }
    }

    public class FailureMessageAccessor
    {
        readonly FailureDefinitionId id;
        readonly FailureSeverity severity;
        readonly string text;
        internal readonly ICollection<ElementId> failingElements;
        internal FailureResolutionType? resolution;

        public FailureMessageAccessor(FailureDefinitionId id, FailureSeverity severity, string text, ICollection<ElementId> failingElements)
        {
            this.id = id; this.severity = severity; this.text = text; this.failingElements = failingElements;
        }

        public FailureDefinitionId GetFailureDefinitionId() => id;
        public string GetDescriptionText() => text;
        public FailureSeverity GetSeverity() => severity;
        public void SetCurrentResolutionType(FailureResolutionType resolutionType) => resolution = resolutionType;
    }

    public class FailureDefinitionId
    {
        public Guid Guid { get; }
        public FailureDefinitionId(Guid guid) { Guid = guid; }
    }

    public static class BuiltInFailures
    {
        public static class ColumnInsideWallFailures
        {
            public static FailureDefinitionId ColumnInsideWall { get; } = new FailureDefinitionId(new Guid("00000000-0000-0000-0000-000000000001"));
        }
    }
}
