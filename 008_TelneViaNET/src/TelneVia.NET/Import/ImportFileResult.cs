using System.Collections.Generic;

namespace TelneVia.Import
{
    public class ImportFileResult
    {

        /// <summary>
        /// errors starts empty, so callers can add to it or check Count without a null check.
        /// </summary>
        public ImportFileResult()
        {
            this.errors = new List<string>();
        }
        /// <summary>
        /// if there are any errors
        /// </summary>
        public List<string> errors { get; set; }

        /// <summary>
        /// how much time took the import
        /// </summary>
        public int elapsedSeconds { get; set; }


        /// <summary>
        /// how many records were imported
        /// </summary>
        public int recordsImported { get; set; }
    }
}
