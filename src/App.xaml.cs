using System.Windows;

namespace MusicDownloader
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AddTask a = new AddTask();
            a.songname.Content = e.Args[0];
            a.singer.Content = e.Args[1];
            a.albumlabel.Content = e.Args[2];
            a.albumname = e.Args[2];
            a.songname.Uid = e.Args[3];
            a.LoadWindow();
            a.ShowDialog();
            // Without OK the download list, the main window, never showed, so nothing could close it.
            if (!MainWindow.IsVisible)
                Shutdown();
        }
    }
}
