using System;
using System.Windows;


namespace XPathAutoSuggest
{
    /// <summary>
    /// WPF application class; its Main runs the program with the main window.
    /// </summary>
    public class App : System.Windows.Application
    {
        public App()
            : base()
        {
        }

        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }
    }
}
