/*
 * Orders ListView rows by the text of one column, ignoring case, for use as a ListView's item
 * sorter. The ListView passes its own items to Compare, so both arguments must be ListViewItems
 * that have that column.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace MelviNix
{
    class ListViewItemComparer : IComparer
    {
        private int col;
        private bool sortAscending;

        public ListViewItemComparer()
        {
            this.col = 0;
            this.sortAscending = true;
        }

        public ListViewItemComparer(int col)
        {
            this.col = col;
            this.sortAscending = true;
        }

        public ListViewItemComparer(int col, bool sortAscending)
        {
            this.col = col;
            this.sortAscending = sortAscending;
        }

        /// <summary>
        /// Descending order comes from swapping the arguments. With "a" and "B", ascending returns
        /// a negative value, so "a" comes first; descending returns a positive one, so "B" comes
        /// first.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (this.sortAscending)
            {
                return String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text, true);
            }
            else
            {
                return String.Compare(((ListViewItem)y).SubItems[col].Text, ((ListViewItem)x).SubItems[col].Text, true);
            }
        }
    }
}
