/*
 * A notice row control: SetText puts a title into its NoticeText label, and SetTag stores the
 * row's index in that label's Tag.
 */
using System.Windows.Controls;

namespace MuLauncher.Controls
{
    /// <summary>
    /// Interaction logic for NoticeCell.xaml
    /// </summary>
    public partial class NoticeCell : UserControl
    {
        public NoticeCell()
        {
            InitializeComponent();
        }

        public void SetText(string title)
        {
            NoticeText.Content = title;
        }

        public void SetTag(int index)
        {
            NoticeText.Tag = index;
        }
    }
}
