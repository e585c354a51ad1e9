// Stand-in for the AutoCAD members that only AutoCAD Map code (007) calls and that the AutoCAD stand-in in stubs/AutoCAD
// does not have: handles and object ids, transactions, document locks, selection sets, filters and prompts, the working
// database, and the formatted WriteMessage. Members of AutoCAD's own classes are extension members here.
// The stand-in drawing holds no entities of its own: a selection returns the implied selection, if any.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode { Operator = -4, Start = 0, LayerName = 8, BlockName = 2 }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
    }

    public struct ObjectId
    {
        public ObjectId(Handle handle) { Handle = handle; }
        public Handle Handle { get; }
    }

    public class Transaction : IDisposable
    {
        public bool Committed { get; private set; }
        public void Commit() { Committed = true; }
        public void Abort() { Committed = false; }
        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() { return new Transaction(); }
    }

    public static class MapDatabaseExtensions
    {
        private static readonly ConditionalWeakTable<Database, TransactionManager> s_Managers = new ConditionalWeakTable<Database, TransactionManager>();

        extension(HostApplicationServices)
        {
            // The database of the active drawing.
            public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
        }

        extension(Database database)
        {
            public TransactionManager TransactionManager => s_Managers.GetValue(database, d => new TransactionManager());
            public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int reserved) => new ObjectId(handle);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public static class MapDocumentExtensions
    {
        public static DocumentLock LockDocument(this Document document) { return new DocumentLock(); }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    using Autodesk.AutoCAD.DatabaseServices;

    public enum PromptStatus { Error = -5001, Cancel = -5002, OK = 5100 }

    public class PromptSelectionOptions
    {
        public bool SingleOnly { get; set; }
        public string MessageForAdding { get; set; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] m_Ids;
        public SelectionSet(IEnumerable<ObjectId> ids) { m_Ids = ids.ToArray(); }
        public int Count { get { return m_Ids.Length; } }
        public ObjectId[] GetObjectIds() { return m_Ids.ToArray(); }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values) { Values = values; }
        public TypedValue[] Values { get; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public static class MapEditorExtensions
    {
        private static readonly ConditionalWeakTable<Editor, SelectionSet> s_Implied = new ConditionalWeakTable<Editor, SelectionSet>();

        public static void WriteMessage(this Editor editor, string format, params object[] args) { editor.WriteMessage(string.Format(format, args)); }

        public static void SetImpliedSelection(this Editor editor, ObjectId[] ids) { editor.SetImpliedSelection(new SelectionSet(ids)); }

        public static void SetImpliedSelection(this Editor editor, SelectionSet set)
        {
            s_Implied.Remove(editor);
            if (set != null)
                s_Implied.Add(editor, set);
        }

        public static PromptSelectionResult GetSelection(this Editor editor, PromptSelectionOptions options)
        {
            SelectionSet set;
            if (s_Implied.TryGetValue(editor, out set) && set.Count > 0)
                return new PromptSelectionResult(PromptStatus.OK, set);
            editor.WriteMessage(options.MessageForAdding + "\n*Nessun oggetto selezionato*\n");
            return new PromptSelectionResult(PromptStatus.Error, null);
        }

        public static PromptSelectionResult GetSelection(this Editor editor, PromptSelectionOptions options, SelectionFilter filter) { return editor.GetSelection(options); }
    }
}
