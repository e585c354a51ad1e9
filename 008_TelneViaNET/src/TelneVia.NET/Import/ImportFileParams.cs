using System;

namespace TelneVia.Import
{
    /// <summary>
    /// progressHandler receives two ints. Per its note, the percentage is lines read over line
    /// count, so 250 of 1000 lines gives 25%.
    /// </summary>
    public class ImportFileParams
    {
        /// <summary>
        /// location file to import
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// table to import data into
        /// </summary>
        public string tableName { get; set; }

        /// <summary>
        /// append to the table or creates a new one, dropping any other data.
        /// </summary>
        public enumImportFileMode mode { get; set; }


        /// <summary>
        /// latitude if applicable
        /// </summary>
        public string columnLat { get; set; }

        /// <summary>
        /// longitude if applicable
        /// </summary>
        public string columnLng { get; set; }

        /// <summary>
        /// name of the geometry column.
        /// </summary>
        public string columnGeometry { get; set; }

        /// <summary>
        /// provider progress notification
        /// progress percentaje is obtained by dividing the lines read by the line count.
        /// </summary>
        public Action<int, int> progressHandler { get; set; }
    }
}
