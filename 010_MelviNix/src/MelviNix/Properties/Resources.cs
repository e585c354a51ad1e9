using System.Drawing;

namespace MelviNix.Properties
{
    /// <summary>
    /// Immagini dei menu dei report. Le immagini originali non sono nel repository: segnaposto vuoti 16x16.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Blank() => new Bitmap(16, 16);

        internal static Bitmap business_report => Blank();
        internal static Bitmap business_reportL0 => Blank();
        internal static Bitmap business_report_add => Blank();
        internal static Bitmap business_report_delete => Blank();
        internal static Bitmap business_report_edit => Blank();
        internal static Bitmap business_report_editL0 => Blank();
        internal static Bitmap business_report_history => Blank();
    }
}
