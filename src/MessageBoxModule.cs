/*
 * Shows a message box with a fixed caption and the given buttons, returning the user's choice.
 */
using System.Windows;

namespace MuLauncher
{
    public static class MessageBoxModule
    {
        public static MessageBoxResult ShowMessage(string str, MessageBoxButton type)
        {
            return MessageBox.Show(str, "提示", type);
        }
    }
}
