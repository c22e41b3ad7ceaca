/*
 * Progress dialog whose Value and Maximum pass straight through to the DownloadProgress bar, while
 * SetWaitStr sets the status text. The window can be dragged with the mouse.
 */
using System.Windows;
using System.Windows.Input;

namespace MuLauncher
{
    /// <summary>
    /// Interaction logic for ProgressWindow_norvefen.xaml
    /// </summary>
    public partial class ProgressWindow_norvefen : Window
    {
        public ProgressWindow_norvefen()
        {
            InitializeComponent();
        }

        public double Value
        {
            get { return DownloadProgress.Value; }
            set { DownloadProgress.Value = value; }
        }

        public double Maximum
        {
            get { return DownloadProgress.Maximum; }
            set { DownloadProgress.Maximum = value; }
        }

        public void SetWaitStr(string text)
        {
            WaitText.Text = text;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is not pressed, so any exception is ignored.
                this.DragMove();
            }
            catch { }
        }
    }
}
