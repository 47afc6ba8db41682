/*
 * Looks up an album cover for the current album name on a background thread and lets the user
 * queue the song, with or without that cover, into a DownLoadModule window. LoadWindow starts the
 * lookup. GetAlbumPicture fetches and parses the search page through Web, then passes its results
 * to the UI thread with Dispatcher.BeginInvoke. Buttons_Click reads the picurl and cb1 values that
 * this path sets. Closing only hides the window, so the same instance and its DownLoadModule are
 * reused.
 */
using DWMLib;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Net;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Threading;
using System.Windows.Threading;

namespace MusicDownloader
{
    /// <summary>
    /// AddTask.xaml 的交互逻辑
    /// </summary>
    public partial class AddTask : Window
    {
        public string albumname;
        public string picurl;
        public AddTask()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Holds the lookup started most recently; GetAlbumPicture compares it with its own thread
        /// to tell whether its results are still wanted.
        /// </summary>
        Thread thread;
        DownLoadModule d = new DownLoadModule();
        private void GetAlbumPicture()
        {
            // A newer LoadWindow replaces thread; results this lookup already queued are then dropped.
            Thread self = Thread.CurrentThread;
            string url = "http://api.douban.com/music/subjects?start-index=1&max-results=1&apikey=YOUR_DOUBAN_API_KEY&q=";
            url += Web.Encode(albumname);
            String code = Web.GetPageHTMLSource(url);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                album.Source = new BitmapImage(new Uri("\\Image\\music-default-medium.gif", UriKind.Relative));
            }));
            // Captures the href of the rel="image" link that follows a rel="alternate" link, and
            // only the first match is used. When the page is empty, as Web returns on failure,
            // nothing matches and the default image set above stays.
            Regex regex = new Regex("rel=\"alternate\"/>(.*?)<link href=\"(?<data>.*?)\" rel=\"image\"/>", RegexOptions.IgnoreCase);
            if (regex.IsMatch(code))
           
                try
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                       if (thread != self)
                           return;
                       // picurl keeps the rewritten address that goes on to the download task,
                       // while the image shown below uses the address as matched.
                       picurl =  regex.Match(code).Groups["data"].Value.Replace("/spic/", "/lpic/");
                       if (picurl == null)
                           return;
                        album.Source = new BitmapImage(new Uri(regex.Match(code).Groups["data"].Value, UriKind.Absolute));
                        cb1.IsEnabled = true;
                        cb1.IsChecked = true;
                    }));
                   
                }
                catch
                { }
           
        }

        public void LoadWindow()
        {
            if (albumname == null)
            {
                // Window_Closing cancels this close, so the window is only hidden.
                Close();
                return;
            }
            if (thread != null&&thread.IsAlive)
            {
                thread.Abort();
            }
            thread = new Thread(new ThreadStart(GetAlbumPicture));
            // Reset before the new lookup so that Buttons_Click cannot pass on a cover from the
            // previous album while the new one is pending.
            cb1.IsEnabled = false;
            cb1.IsChecked = false;
            picurl = null;
            thread.Start();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and hiding keeps the instance, its fields and d alive for the next
            // LoadWindow call.
            e.Cancel = true;
            this.Hide();
        }
        private void Buttons_Click(object sender, RoutedEventArgs e)
        {
            d.Show();
            // The text of the three labels and songname.Uid become the task, together with
            // whatever cover address and checkbox state the lookup has left.
            d.AddTaskToLst(songname.Content.ToString(), singer.Content.ToString(), albumlabel.Content.ToString(), songname.Uid, picurl, cb1.IsChecked.Value);
            this.Hide();
            
        }
        
    }

    public class Web
    {
        public static string GetPageHTMLSource(string url)
        {
            Stream response = null;
            try
            {
               WebClient MyWebClient = new WebClient();
               response = MyWebClient.OpenRead(url);
               // Lines are decoded as gb2312 and joined without line breaks, so the regex in
               // GetAlbumPicture sees one line. Any failure yields an empty string.
               StreamReader MyStreamReader = new StreamReader(response, Encoding.GetEncoding("gb2312"));
               string pagestr = "";
               while (true)
               {
                   string temp = MyStreamReader.ReadLine();
                   if (temp == null) break;
                   pagestr += temp;
               }
               MyStreamReader.Close();
               return pagestr;
            }
            catch{
                return "";
            }
            finally
            {
                // Also closes the response when a read fails, so its connection is not held.
                if (response != null)
                    response.Close();
            }
        }

        public static string Encode(string s)
        {
            try
            {
                StringBuilder rs = new StringBuilder();
                // Uses the bytes of Encoding.Default, so the result depends on the machine's
                // default encoding.
                byte[] bytes = Encoding.Default.GetBytes(s);
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes % followed by its lowercase hex digits with no padding;
                    // for example, byte 196 gives "%c4".
                    rs.Append("%" + Convert.ToString(bytes[i], 16));
                }
                return rs.ToString();
            }
            catch 
            {
                return "";
            }
        }
 
    }
}
