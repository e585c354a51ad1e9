/*
 * Maps a row of a link table keyed on ID that pairs a DOCUMENT_ID with a CATEGORY_ID. Both
 * constructors set up the mapping, and the parameterless one does so without an application.
 */
namespace TelneVia.NET.DBClasses.documents
{
	[EVTAFEN_DBClass_Def(TableName = "$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS", KeyFieldName = "ID")]
	public class EVTAFENDocumentCategoriesDocuments : EVTAFEN_DBClass
	{
		#region [ PROPRIETA ]

		[EVTAFEN_DBColumn()]
		public int ID { get; set; }

		[EVTAFEN_DBColumn()]
		public int DOCUMENT_ID { get; set; }

		[EVTAFEN_DBColumn()]
		public int CATEGORY_ID { get; set; }
		#endregion

		#region [ COSTRUTTORI ]

		public EVTAFENDocumentCategoriesDocuments() {
			Initialize(this);
		}

		public EVTAFENDocumentCategoriesDocuments(EVTAFENApplication p_Application) : base(p_Application)
		{
			Initialize(this);
		}

		#endregion

	}
}
