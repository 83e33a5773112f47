using System;
using System.Diagnostics;
using System.Windows;

namespace FennoLin.Utils
{
    public static class ProcessUtils
    {
        /// <summary>
        /// Opens the url in the default browser (through explorer.exe). A link that is not a normal
        /// site link must be an absolute http(s) address; when the url can't be opened the message
        /// is shown instead.
        /// </summary>
        public static void StartDefaultBrowser(string url, string message, bool isNormalUrlTypeLink)
        {
            Uri uri;
            bool valid = isNormalUrlTypeLink || (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps));
            try
            {
                if (valid)
                {
                    Process.Start(new ProcessStartInfo("explorer.exe", "\"" + url + "\""));
                    return;
                }
            }
            catch (Exception)
            {
            }
            ShowMessage(message);
        }

        private static void ShowMessage(string message)
        {
            MessageBox.Show(message, "FennoLin");
        }
    }

    public static class WindowExtensions
    {
        /// <summary>
        /// Places the window in the bottom-right corner of the desktop's work area.
        /// </summary>
        public static void SetPositionToDesktopBottomRightCorner(this Window window)
        {
            Rect workArea = SystemParameters.WorkArea;
            window.Left = workArea.Right - window.ActualWidth;
            window.Top = workArea.Bottom - window.ActualHeight;
        }
    }
}
