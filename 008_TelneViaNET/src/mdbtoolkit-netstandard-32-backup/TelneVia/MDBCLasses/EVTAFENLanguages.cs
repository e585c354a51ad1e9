/*
 * Loads the languages stored in $$S_Languages into a collection keyed by language name.
 * EVTAFENLanguages fills the table once in its constructor and wraps each row as an
 * EVTAFENLanguage that holds its ID and Name. Lookups by ID or by name scan the collection in
 * order. ShortFormat turns a language name into a two-letter code by matching it against the
 * cultures that .NET knows.
 */
using System;
using System.Data;
using System.Globalization;

namespace TelneVia
{
    public class EVTAFENLanguage
    {
        EVTAFENApplication m_Application;
        int m_nID;
        string m_sName;

        internal EVTAFENLanguage(EVTAFENApplication a_Application)
        {
            m_Application = a_Application;
        }

        internal EVTAFENLanguage(EVTAFENApplication a_Application, int a_nID, string a_sLanguageName)
            : this(a_Application)
        {
            m_nID = a_nID;
            m_sName = a_sLanguageName;
        }

        internal EVTAFENLanguage(EVTAFENApplication a_Application, DataRow a_Row)
            : this(a_Application)
        {
            // The ID is parsed from its text form, so an ID column that is not numeric throws
            // here.
            m_nID = Convert.ToInt32(a_Row["ID"].ToString());
            m_sName = a_Row["Name"].ToString();
        }

        public EVTAFENApplication Application
        {
            get { return m_Application; }
        }

        public int ID
        {
            get { return m_nID; }
        }

        public string Name
        {
            get { return m_sName; }
        }

        public string ShortFormat
        {
            get { return GetTwoLetterLanguageName(m_sName); }
        }

        internal string GetTwoLetterLanguageName(string name)
        {
            // The fallback is the first two letters of the name, lowercased; for example, a name
            // that matches no culture, such as Klingon, gives kl. Names shorter than two
            // characters make Substring throw.
            string lang = name.ToLower().Substring(0, 2);
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                // Neutral cultures and the culture with an empty name have no region, so
                // RegionInfo is created only for specific cultures.
                RegionInfo ri = ci.IsNeutralCulture || string.IsNullOrEmpty(ci.Name) ? null : new RegionInfo(ci.TextInfo.CultureName);
                // Matches the lowercased name against the culture's native or English name, or its
                // region's native or English name. The first culture that matches provides the
                // code; for example, English gives en.
                if ((ri != null && (ri.NativeName.ToLower() == name.ToLower() || ri.EnglishName.ToLower() == name.ToLower())) ||
                    ci.NativeName.ToLower() == name.ToLower() || ci.EnglishName.ToLower() == name.ToLower())
                {
                    lang = ci.TwoLetterISOLanguageName;
                    break;
                }
            }
            return lang;
        }

    }

    public class EVTAFENLanguages : MDBCollection<EVTAFENLanguage>
    {
        //Oggetto dell'applicazione.
        EVTAFENApplication m_Application;

        public EVTAFENLanguages(EVTAFENApplication a_Application)
        {
            // The whole table is filled at construction, so later changes to it are not seen by
            // this collection.
            EVTAFENTable TB = new EVTAFENTable(a_Application, "$$S_Languages");
            TB.Fill();

            foreach (DataRow r in TB.Rows)
            {
                Add(new EVTAFENLanguage(a_Application, r));
            }

            m_Application = a_Application;
        }

        /// <summary>
        /// Scans in order and returns the first item with that ID, or null when none matches.
        /// </summary>
        public EVTAFENLanguage GetItemById(int a_nID)
        {
            foreach (EVTAFENLanguage item in this)
            {
                if (item.ID == a_nID)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares names exactly and case-sensitively, returning the first match or null.
        /// </summary>
        public EVTAFENLanguage GetItemByName(string a_name)
        {
            foreach (EVTAFENLanguage item in this)
            {
                if (item.Name == a_name)
                {
                    return item;
                }
            }
            return null;
        }

        protected override string GetIndexingProperty(EVTAFENLanguage a_Language)
        {
            // Language names serve as the collection's keys.
            return a_Language.Name;
        }

        public EVTAFENApplication Application
        {
            get { return m_Application; }
        }
    }
}
