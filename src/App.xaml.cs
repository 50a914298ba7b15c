/*
 * Entry point that allows one running instance: a named semaphore marks a running copy, and a
 * second launch shows a message and exits.
 */
using System;
using System.Threading;
using System.Windows;

namespace SettingsNotifyMe
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            bool createdNew;
            // Only the semaphore's existence is checked and it is never waited on; the using block
            // keeps it open until Run returns.
            using (Semaphore semaphore = new Semaphore(1, 1, ".NET Tips #3000 (C#)", out createdNew))
            {
                if (!createdNew)
                {
                    MessageBox.Show("It has already started.", ".NET TIPS #3000 (C#)", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                App app = new App();
                app.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
                app.InitializeComponent();
                // Blocks until the application shuts down.
                app.Run();
            }
        }
    }
}
