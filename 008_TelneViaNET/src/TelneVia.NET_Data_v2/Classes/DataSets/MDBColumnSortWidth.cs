/*
 * Two plain holders that pair a column with a sort type or a width.
 */
namespace TelneVia
{
    public class MDBColumnsSort
    {
        public MDBColumn MDBColumn;
        public SortType SortType;
    }

    public class MDBColumnsWidth
    {
        public MDBColumn MDBColumn;
        public int ColumnWidth;
    }
}
