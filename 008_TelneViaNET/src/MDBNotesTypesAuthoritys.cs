/*
 * Builds one MDBNoteTypeAuthority per pair of user group and note type, by cross joining
 * $$S_Groups with $$NOTES_TYPES and left joining any authority row for the pair, ordered by group
 * ID.
 */
using System;
using System.Data;
using TelneVia.DbProviderModels;

namespace TelneVia
{
	public class MDBNoteTypeAuthoritys : MDBCollection<MDBNoteTypeAuthority>
	{
		public MDBNoteTypeAuthoritys(MDBApplication a_Application)
		{
			try
			{
				string notetypes = a_Application.DbProvider.ValidateName("$$NOTES_TYPES");
				string groups = a_Application.DbProvider.ValidateName("$$S_Groups");
				string notetypeskey = a_Application.DbProvider.ValidateName("$$NOTES_TYPES_AUTHORITY");
				// Pairs with no authority row get PERMISSION_ID 0 from isnull and a null authority
				// ID column; for example, 3 groups and 4 note types yield at least 12 rows.
				string strSql = string.Format("select {0}.ID as ID_Gruppo, {1}.ID as IDNote, {2}.NomeTabella, {3}.DESCRIZIONE, {4}.TESTO_PREDEFINITO, isnull(MAX({5}.[PERMISSION_ID]), 0) as PERMISSION_ID, [$$NOTES_TYPES_AUTHORITY].ID from {6} cross join {7} left join {8} on {9}.ID = {10}.ID_NOTE_TYPE and {11}.ID_GROUP = {12}.ID group by {13}.ID,  {14}.ID, {15}.NomeTabella, {16}.DESCRIZIONE, {17}.TESTO_PREDEFINITO, [$$NOTES_TYPES_AUTHORITY].ID order by {18}.ID", groups, notetypes, notetypes, notetypes, notetypes, notetypeskey, notetypes, groups, notetypeskey, notetypes, notetypeskey, notetypeskey, groups, groups, notetypes, notetypes, notetypes, notetypes, groups);
				foreach (DataRow r in a_Application.DbProvider.GetTableData(strSql).Rows)
				{
					this.Add(new MDBNoteTypeAuthority(a_Application, r));
				}
			}
			catch (MDBException prex)
			{
				throw new MDBException("[MDBNotesTypes]: can't load records", prex);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBNotesTypes]: can't load records", ex);
			}

		}

	}
}
