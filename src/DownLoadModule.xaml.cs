/*
 * Lists song downloads, one row per task, with a status that moves from Downloading to Done or
 * Failed. AddTaskToLst adds the row before checking the URL, so even a rejected task stays
 * visible, then saves the song and optionally its cover picture.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace MusicDownloader
{
    /// <summary>
    /// DownLoadModule.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadModule : Window
    {
        public DownLoadModule()
        {
            InitializeComponent();
        }

        public void AddTaskToLst(string songname, string singer, string album, string songurl, string picurl, bool savepic)
        {
            // Also the base of both file names: singer "A" and song "B" give "A - B.mp3" and "A -
            // B.jpg".
            string name = singer + " - " + songname;
            string text = name + " (" + album + "): ";
            ListBoxItem row = new ListBoxItem();
            lst.Items.Add(row);
            Uri uri;
            // A malformed or relative song URL ends here, so the picture is never fetched either.
            if (!Uri.TryCreate(songurl, UriKind.Absolute, out uri))
            {
                row.Content = text + "Failed";
                return;
            }
            row.Content = text + "Downloading";
            // One WebClient per download: a WebClient runs only one operation at a time.
            WebClient song = new WebClient();
            // Raised on the UI thread, where the download was started.
            song.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
            {
                row.Content = text + (e.Error == null ? "Done" : "Failed");
            };
            song.DownloadFileAsync(uri, name + ".mp3");
            if (savepic && picurl != null)
                new WebClient().DownloadFileAsync(new Uri(picurl), name + ".jpg");
        }
    }
}
