/*
 * Sorts ListView rows by the text of one sub-item column, as an IComparer that can be assigned to
 * a ListView's ListViewItemSorter. Setting Column to a new index sorts ascending, and setting the
 * same index again flips the direction.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;


namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>ＬｉｓｔＶｉｅｗ用クラス</summary>
    public class SimpleListViewComparer : IComparer 
    {
        private int m_Column;
        private bool m_Ascending = true;


        public SimpleListViewComparer()
        {
        }


        public int Column
        {
            get { return m_Column; }
            set
            {
                // m_Column starts at 0 and ascending, so the first assignment of 0 flips to
                // descending instead of keeping ascending.
                if (m_Column == value)
                {
                    m_Ascending = !m_Ascending;
                }
                else
                {
                    m_Column    = value;
                    m_Ascending = true;
                }
            }
        }


        public int Compare(object inLhs, object inRhs)
        {
            int ret = 0;        // 等価
            if (inLhs == null && inRhs == null)
            {
                ret = 0;
            }
            else if (inLhs == null)
            {
                // A null item ranks first in either direction, because the null branches are not
                // multiplied by the direction sign.
                ret = -1;
            }
            else if (inRhs == null)
            {
                ret = 1;
            }
            else
            {
                string lhs = ((ListViewItem)inLhs).SubItems[this.m_Column].Text;
                string rhs = ((ListViewItem)inRhs).SubItems[this.m_Column].Text;
                // string.Compare uses the current culture and compares digits as text, so "10"
                // sorts before "9".
                ret = string.Compare(lhs, rhs) * (m_Ascending ? 1 : -1);
            }
            return ret;
        }
    }
}
