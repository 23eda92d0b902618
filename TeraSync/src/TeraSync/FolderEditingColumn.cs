/*
 * Gives a DataGridView column whose cells edit a folder path in a text box with a "..." button
 * docked at its right. The column's cell template names FolderEditingControl as its EditType, and
 * that control opens a folder browser and writes the chosen path back to the cell.
 */
using System;
using System.Windows.Forms;

namespace TeraSyncGui.CustomCtrl
{
    /// <summary>
    /// フォルダのパスを入力する列。編集中のセルの右端の「...」ボタンでフォルダを選べます
    /// </summary>
    public class FolderEditingColumn : DataGridViewColumn
    {
        public FolderEditingColumn() : base(new FolderEditingCell())
        {
        }
    }

    public class FolderEditingCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get { return typeof(FolderEditingControl); }
        }
    }

    public class FolderEditingControl : DataGridViewTextBoxEditingControl
    {
        private Button m_BtnBrowse = new Button();

        public FolderEditingControl()
        {
            m_BtnBrowse.Text = "...";
            m_BtnBrowse.Dock = DockStyle.Right;
            m_BtnBrowse.Width = 24;
            // Set so the button shows an arrow instead of taking the text box's I-beam cursor.
            m_BtnBrowse.Cursor = Cursors.Default;
            m_BtnBrowse.Click += new EventHandler(Browse_Click);
            Controls.Add(m_BtnBrowse);
        }

        private void Browse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.SelectedPath = Text;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Text = dialog.SelectedPath;
                // Both calls are needed for the grid to treat the programmatic Text change as an
                // edit and commit it; on Cancel the text is left as it was.
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }
    }
}
