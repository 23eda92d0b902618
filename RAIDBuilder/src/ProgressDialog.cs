/*
 * Fixed-size topmost dialog without a control box. Setting Title, Message or Value forces an
 * immediate repaint through Refresh and Application.DoEvents, because the thread that owns the
 * dialog is busy running scripts. Setting Minimum or Maximum does not repaint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RAIDBuilder
{
    /// <summary>
    /// The progress window shown while a script runs. The caller blocks the UI thread while the
    /// scripts run, so every change is painted at once.
    /// </summary>
    class ProgressDialog : Form
    {
        private Label label = new Label();
        private ProgressBar bar = new ProgressBar();

        public ProgressDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(360, 80);
            label.SetBounds(12, 12, 336, 20);
            bar.SetBounds(12, 40, 336, 23);
            Controls.Add(label);
            Controls.Add(bar);
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; Repaint(); }
        }

        public string Message
        {
            get { return label.Text; }
            set { label.Text = value; Repaint(); }
        }

        public int Minimum
        {
            get { return bar.Minimum; }
            set { bar.Minimum = value; }
        }

        public int Maximum
        {
            get { return bar.Maximum; }
            set { bar.Maximum = value; }
        }

        public int Value
        {
            get { return bar.Value; }
            // ProgressBar throws ArgumentOutOfRangeException for a value outside Minimum..Maximum,
            // so set the range before the value.
            set { bar.Value = value; Repaint(); }
        }

        private void Repaint()
        {
            Refresh();
            // DoEvents also processes pending input for every window on this thread.
            Application.DoEvents();
        }
    }
}
