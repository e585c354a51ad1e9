// Stand-in for the AutoCAD-only members the plug-ins call (acmgd, acdbmgd, accoremgd, AdWindows): the runtime exception,
// the command string sent to the command line, the MENUNAME system variable, the product registry key, the ribbon
// button and text box of AdWindows; and one empty type in each namespace a plug-in names only in a using line.
// For AutoCAD Map code (007) also handles and object ids, transactions, document locks, selection sets, filters and
// prompts, the working database and the formatted WriteMessage. The stand-in drawing holds no entities of its own:
// a selection returns the implied selection, if any.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.Runtime
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class Document
    {
        // AutoCAD runs the string after the current command ends; the stand-in only echoes it on the command line.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand) Editor.WriteMessage("Command: " + command.TrimEnd() + "\n");
        }

        public DocumentLock LockDocument() { return new DocumentLock(); }
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    namespace Core
    {
        public static partial class Application
        {
            // MENUNAME: the main customization file (no extension), "acad" in the first support folder.
            public static object GetSystemVariable(string name)
            {
                if (string.Equals(name, "MENUNAME", StringComparison.OrdinalIgnoreCase))
                    return Path.Combine(DatabaseServices.HostApplicationServices.Current.m_SupportPath[0], "acad");
                throw new Runtime.Exception("eInvalidInput");
            }
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        public string UserRegistryProductRootKey => @"Software\Autodesk\AutoCAD\R25.0\ACAD-8001:409";

        // The database of the active drawing.
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
    }

    public partial class Database
    {
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int reserved) { return new ObjectId(handle); }
    }

    public enum DxfCode { Operator = -4, Start = 0, LayerName = 8, BlockName = 2 }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { }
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
        public void Commit() { }
        public void Abort() { }
        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() { return new Transaction(); }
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

    // The stand-in does not apply the filter: there are no entities to filter.
    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values) { }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public partial class Editor
    {
        private SelectionSet m_Implied;

        public void WriteMessage(string format, params object[] args) { WriteMessage(string.Format(format, args)); }

        public void SetImpliedSelection(ObjectId[] ids) { SetImpliedSelection(new SelectionSet(ids)); }
        public void SetImpliedSelection(SelectionSet set) { m_Implied = set; }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            if (m_Implied != null && m_Implied.Count > 0)
                return new PromptSelectionResult(PromptStatus.OK, m_Implied);
            WriteMessage(options.MessageForAdding + "\n*Nessun oggetto selezionato*\n");
            return new PromptSelectionResult(PromptStatus.Error, null);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter) { return GetSelection(options); }
    }
}

namespace Autodesk.Windows
{
    public class RibbonButton { public object CommandParameter { get; set; } }
    public class RibbonTextBox { public string TextValue { get; set; } }
}

namespace Autodesk.AutoCAD.Geometry { public struct Point3d { } }
namespace Autodesk.AutoCAD.Colors { public class Color { } }
namespace Autodesk.AutoCAD.GraphicsInterface { public class Drawable { } }
namespace Autodesk.AutoCAD.GraphicsSystem { public class Manager { } }
