// Stands in for DevExpress.Printing / DevExpress.Data / DevExpress.Utils (look and feel) / DevExpress.XtraSplashScreen:
// the printing enums and options the reports use, the data-member resolution of report bindings over a DataSet, the
// default look and feel, and the wait form (a no-op: the stand-in does its work on the calling thread).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DevExpress.XtraPrinting
{
    [Flags]
    public enum BorderSide { None = 0, Left = 1, Top = 2, Right = 4, Bottom = 8, All = Left | Top | Right | Bottom }

    public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public enum PageInfo { None, Number, NumberOfTotal, DateTime }

    public enum CommandVisibility { None, Toolbar, Menu, All }

    public enum PrintingSystemCommand { Print, PrintDirect, ExportFile, SendFile, Open, Save, PageSetup, Watermark }

    public class PdfExportOptions
    {
        public bool ExportEditingFieldsToAcroForms { get; set; }
    }

    /// <summary>The preview's commands: the stand-in's preview window has none to show or hide.</summary>
    public class PrintingSystem
    {
        public void SetCommandVisibility(PrintingSystemCommand command, CommandVisibility visibility) { }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager
    {
        public static void ShowDefaultWaitForm(string caption, string description) { }
        public static void CloseDefaultWaitForm() { }
    }
}

namespace DevExpress.Data
{
    /// <summary>
    /// Resolves a binding's data member ("Table.Relation.Column", "Relation.Column" or "Column") against a DataSet and the
    /// rows being printed (outermost first).
    /// </summary>
    public static class DataMemberResolver
    {
        private static string[] Split(string member) => (member ?? string.Empty).Split('.');

        public static DataTable Table(object dataSource, string dataMember)
        {
            if (dataSource is DataTable table)
                return table;
            if (!(dataSource is DataSet ds) || ds.Tables.Count == 0)
                return null;
            string first = Split(dataMember)[0];
            return ds.Tables.Contains(first) ? ds.Tables[first] : ds.Tables[0];
        }

        /// <summary>Child rows of a detail report band: the relation named last in its data member, from the current row of its parent table.</summary>
        public static List<DataRow> ChildRows(object dataSource, string dataMember, List<DataRow> context)
        {
            string[] path = Split(dataMember);
            if (dataSource is DataSet ds && path.Length > 1 && ds.Relations.Contains(path[path.Length - 1]))
            {
                DataRelation relation = ds.Relations[path[path.Length - 1]];
                DataRow parent = context.LastOrDefault(r => r.Table == relation.ParentTable);
                return parent == null ? new List<DataRow>() : parent.GetChildRows(relation).ToList();
            }
            DataTable table = Table(dataSource, dataMember);
            return table == null ? new List<DataRow>() : table.Rows.Cast<DataRow>().ToList();
        }

        /// <summary>The value of the column named last in the member, from the innermost current row that has it
        /// (or from the first row of a table named in the member that is not being printed, e.g. the parameters).</summary>
        public static object Value(object dataSource, string dataMember, List<DataRow> context)
        {
            string[] path = Split(dataMember);
            string column = path[path.Length - 1];
            for (int i = context.Count - 1; i >= 0; i--)
                if (context[i].Table.Columns.Contains(column))
                    return context[i][column];
            if (dataSource is DataSet ds && path.Length > 1 && ds.Tables.Contains(path[0]) && ds.Tables[path[0]].Rows.Count > 0
                && ds.Tables[path[0]].Columns.Contains(column))
                return ds.Tables[path[0]].Rows[0][column];
            return null;
        }
    }
}
