using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weldemex.Dashboard.Setup
{
    /// <summary>
    /// Installer window: shows the log and the progress of the current step, raised by the installer from any thread.
    /// </summary>
    public class Display : Form
    {
        TextBox logTextBox;
        ProgressBar progressBar;

        public Display(ref ProgressHandler progressChanged)
        {
            InitializeComponent();
            progressChanged += OnProgressChanged;
        }

        public bool Initialized { get; private set; }

        void InitializeComponent()
        {
            logTextBox = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9f)
            };
            progressBar = new ProgressBar
            {
                Dock = DockStyle.Bottom,
                Maximum = 100
            };
            Controls.Add(logTextBox);
            Controls.Add(progressBar);
            Text = "ELLATRO BI Serwer - instalator";
            ClientSize = new Size(720, 420);
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Paint now, and after each change below: the installer may end at once, and Mono
            // aborts this thread at exit, which fails when it is caught in the middle of painting.
            Refresh();
            Initialized = true;
        }

        void OnProgressChanged(string message, float? progress)
        {
            if (InvokeRequired)
            {
                Invoke(new ProgressHandler(OnProgressChanged), message, progress);
                return;
            }
            if (message != null)
            {
                logTextBox.AppendText(message.Replace("\n", Environment.NewLine) + Environment.NewLine);
                logTextBox.Update();
            }
            if (progress != null)
            {
                // PowerShell reports -1 when the part done is unknown
                progressBar.Value = Math.Max(0, Math.Min(100, (int)(progress.Value * 100)));
                progressBar.Update();
            }
        }
    }
}
