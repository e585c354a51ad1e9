using System;
using System.Data;
using System.IO;
using System.Linq;
using DocAlias = TelneVia.DBClasses.documents.MDBDocumentAlias;

namespace TelneVia
{
	/// <summary>
	/// Documento del catalogo ($$DOCCAT_DOCUMENTS): file salvato sotto il percorso del suo alias.
	/// </summary>
	public class MDBDocument
	{
		private static readonly string[] c_ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tiff" };
		private MDBApplication m_Application;
		private int m_nAliasID, m_nTypeID, m_nCreatorID;
		private MDBDocumentCategories m_Categories;

		public MDBDocument(MDBApplication a_Application, DataRow a_Row)
		{
			m_Application = a_Application;
			try
			{
				ID = MDBUtilities.ToInt(a_Row["ID"]);
				DocKey = MDBUtilities.ToString(a_Row["DOC_KEY"]);
				m_nAliasID = MDBUtilities.ToInt(a_Row["ALIAS_ID"]);
				m_nTypeID = MDBUtilities.ToInt(a_Row["TYPE_ID"]);
				m_nCreatorID = MDBUtilities.ToInt(a_Row["CREATOR_ID"]);
				OriginalName = MDBUtilities.ToString(a_Row["ORIGINAL_NAME"]);
				StoredName = MDBUtilities.ToString(a_Row["STORED_NAME"]);
				Description = MDBUtilities.ToString(a_Row["DESCRIPTION"]);
				Notes = MDBUtilities.ToString(a_Row["NOTES"]);
				long l_nCreation = Convert.ToInt64(a_Row["CREATION_TIME"] == DBNull.Value ? 0 : a_Row["CREATION_TIME"]);
				CreationTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(l_nCreation).ToLocalTime();
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBDocument]: can't load document", ex);
			}
		}

		public int ID { get; private set; }
		public string DocKey { get; private set; }
		public string OriginalName { get; private set; }
		public string StoredName { get; private set; }
		public string Description { get; private set; }
		public string Notes { get; private set; }
		public DateTime CreationTime { get; private set; }

		/// <summary>
		/// Chiave del record a cui è legato il documento (DOC_KEY = "tabella!chiave").
		/// </summary>
		public string RecordKey
		{
			get { return DocKey == null || DocKey.IndexOf('!') < 0 ? DocKey : DocKey.Substring(DocKey.IndexOf('!') + 1); }
		}

		public DocAlias Alias
		{
			get { return m_Application.DocumentCatalog.Aliases.FirstOrDefault(a => a.ID == m_nAliasID); }
		}

		public MDBDocumentType Type
		{
			get { return m_Application.DocumentCatalog.Types.GetItemById(m_nTypeID); }
		}

		public MDBUser Creator
		{
			get { return m_Application.Security.Users.FirstOrDefault(u => u.ID == m_nCreatorID); }
		}

		public bool IsImage
		{
			get { return c_ImageExtensions.Contains(Path.GetExtension(StoredName ?? string.Empty).ToLowerInvariant()); }
		}

		/// <summary>
		/// Categorie del documento ($$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS).
		/// </summary>
		public MDBDocumentCategories Categories
		{
			get
			{
				if (m_Categories == null)
				{
					m_Categories = new MDBDocumentCategories();
					string l_sSQL = string.Format("select {0} from {1} where {2}={3}", m_Application.Vn("CATEGORY_ID"),
						m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS"), m_Application.Vn("DOCUMENT_ID"), m_Application.Vv(ID));
					foreach (int l_nCategory in m_Application.DbProvider.GetData<int>(l_sSQL))
					{
						MDBDocumentCategory l_Category = m_Application.DocumentCatalog.Categories.GetItemById(l_nCategory);
						if (l_Category != null)
							m_Categories.Add(l_Category);
					}
				}
				return m_Categories;
			}
		}

		/// <summary>
		/// Permessi dell'utente corrente sul documento.
		/// </summary>
		public MDBUser.MDBDocumentPermissions Permission
		{
			get { return m_Application.CurrentUser.DocumentPermissions(this); }
		}

		public string GetFullPath()
		{
			return Path.Combine(Alias?.PATH ?? string.Empty, StoredName ?? string.Empty);
		}

		/// <summary>
		/// Elimina il documento dal catalogo e sposta il file nella cartella "_deleted" dell'alias
		/// (solo se nessun altro documento usa lo stesso file).
		/// </summary>
		public void DeleteAndMove()
		{
			try
			{
				m_Application.DbProvider.BeginTransaction();
				m_Application.DbProvider.ExecuteCommand(string.Format("delete from {0} where {1}={2}",
					m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS"), m_Application.Vn("DOCUMENT_ID"), m_Application.Vv(ID)));
				m_Application.DbProvider.ExecuteCommand(string.Format("delete from {0} where {1}={2}",
					m_Application.Vn("$$DOCCAT_DOCUMENTS"), m_Application.Vn("ID"), m_Application.Vv(ID)));
				int l_nOthers = MDBUtilities.ToInt(m_Application.DbProvider.ExecuteScalar(string.Format("select count(1) from {0} where {1}={2} and {3}={4}",
					m_Application.Vn("$$DOCCAT_DOCUMENTS"), m_Application.Vn("ALIAS_ID"), m_Application.Vv(m_nAliasID),
					m_Application.Vn("STORED_NAME"), m_Application.Vv(StoredName))));
				string l_sPath = GetFullPath();
				if (l_nOthers == 0 && !string.IsNullOrEmpty(StoredName) && File.Exists(l_sPath))
				{
					string l_sDest = Path.Combine(Alias.PATH, "_deleted", StoredName);
					Directory.CreateDirectory(Path.GetDirectoryName(l_sDest));
					if (File.Exists(l_sDest))
						File.Delete(l_sDest);
					File.Move(l_sPath, l_sDest);
				}
				m_Application.DbProvider.CommitTransaction();
				m_Application.DocumentCatalog.Documents.Delete(this);
			}
			catch (Exception ex)
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException("[MDBDocument]: can't delete document " + ID, ex);
			}
		}
	}
}
