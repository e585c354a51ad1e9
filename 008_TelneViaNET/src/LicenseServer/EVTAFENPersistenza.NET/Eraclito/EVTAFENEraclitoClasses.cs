/*
 * Loads every row of the "$$Eraclito" table into a collection of EVTAFENEraclitoClass items, keyed
 * by each item's MDBClassID as a string, so GetItemById finds items by that key; any load failure
 * is rethrown wrapped in an EVTAFENException.
 */
using System;
using TelneVia;

namespace TelneVia
{
    public class EVTAFENEraclitoClasses : MDBCollection<EVTAFENEraclitoClass>
    {
        protected EVTAFENEraclitoClass this[string a_sIndexingProperty]
        {
            get
            {
                throw new Exception("Method is not implemented.");
            }
        }
        public EVTAFENEraclitoClasses(EVTAFENApplication a_Application)
        {
            try
            {
                EVTAFENTable table = a_Application.GetTable("$$Eraclito", false);
                // Fill must run before Rows is read, so the loop sees the stored records.
                table.Fill();

                foreach (System.Data.DataRow item in table.Rows)
                {
                    this.Add(new EVTAFENEraclitoClass(a_Application, item));
                }
            }
            catch (EVTAFENException evtafenEx) { throw new EVTAFENException("[EVTAFENEraclitoClasses]: records loading error", evtafenEx); }
            catch (Exception ex) { throw new EVTAFENException("[EVTAFENEraclitoClasses]: records loading error", ex); }
        }

        public EVTAFENEraclitoClass GetItemById(int a_nEVTAFENClassID)
        {
            // The id is turned into text to match the key from GetIndexingProperty, e.g. id 7
            // looks up "7".
            return base[a_nEVTAFENClassID.ToString()];
        }

        /// <summary>
        /// Gives the base collection the key for each added item.
        /// </summary>
        protected override string GetIndexingProperty(EVTAFENEraclitoClass a_Class)
        {
            return a_Class.MDBClassID.ToString();
        }
    }
}
