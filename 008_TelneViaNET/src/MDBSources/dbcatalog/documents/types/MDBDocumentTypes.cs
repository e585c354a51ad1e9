/*
 * Loads every document type into a collection and resolves types by name, by ID or by file
 * extension. GetByExtension normalises the extension and falls back to the type named "non
 * definito", then to ID 1, and throws only when neither exists.
 */
using System;
using System.Linq;
using System.Data;

namespace TelneVia 
{
    public class MDBDocumentTypes : MDBCollection<MDBDocumentType>
    {
        /// <summary>
        /// Any failure while reading or wrapping rows is rethrown as an MDBException.
        /// </summary>
        public MDBDocumentTypes(MDBApplication a_Application) 
        {
            try {
                MDBTable tbl = a_Application.GetTable("$$DOCCAT_DOCUMENT_TYPES", false);
                tbl.Fill();
                foreach (DataRow row in tbl.Rows)
                    Add(new MDBDocumentType(a_Application, row));
            }
            catch (MDBException ex) {
                throw new MDBException("[MDBDocumentTypes]: records reading error", ex);
            }
            catch (Exception ex) {
                throw new MDBException("[MDBDocumentTypes]: records reading error", ex);
            }
        }

        /// <summary>
        /// Matches names exactly and case-sensitively and returns null when none matches.
        /// </summary>
        public MDBDocumentType this[string a_sName] 
        {
            get {
                foreach (MDBDocumentType type in this) 
                    if (type.Name == a_sName) return type; 
                return null;
            }
        }

        public MDBDocumentType GetItemById(int a_nID) 
        {
            foreach (MDBDocumentType type in this) 
                if (type.ID == a_nID) return type;
            return null;
        }

        protected override string GetIndexingProperty(MDBDocumentType a_Type) { return a_Type.ID.ToString(); }


        /// <summary>
        /// Adds a missing leading dot, so "pdf" becomes ".pdf", and compares lowercased text. The
        /// first type whose list contains the extension as a whole entry wins.
        /// </summary>
        public MDBDocumentType GetByExtension(string p_extension)
        {
            if (!p_extension.StartsWith(".")) 
            { p_extension = string.Format(".{0}", p_extension); }
            
            var r = this.FirstOrDefault(p => p.Extentions != null && HasExtension(p.Extentions.ToLower(), p_extension.ToLower()));
            
            if (r == null) { r = this.FirstOrDefault(p => string.Equals("non definito", p.Name, StringComparison.OrdinalIgnoreCase)); }
            if (r == null) { r = GetItemById(1); }
            
            if (r == null) { throw new Exception("default MDBDocumentType not defined"); }
            return r;
        }

        /// <summary>
        /// Tries each occurrence of a_sExt in turn and accepts it only if it ends the list or is
        /// followed by a character that is not a letter or digit. For example, in ".docx;.doc" the
        /// extension ".doc" first matches at 0, where the next character 'x' rejects it, and then
        /// at 6, where it ends the list, so the result is true.
        /// </summary>
        private static bool HasExtension(string a_sList, string a_sExt)
        {
            int i = a_sList.IndexOf(a_sExt, StringComparison.Ordinal);
            while (i >= 0)
            {
                int end = i + a_sExt.Length;
                if (end == a_sList.Length || !char.IsLetterOrDigit(a_sList[end])) return true;
                i = a_sList.IndexOf(a_sExt, i + 1, StringComparison.Ordinal);
            }
            return false;
        }
    }


}
