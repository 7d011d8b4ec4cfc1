using System.Windows;


namespace XPathAutoSuggest
{
    /// <summary>
    /// WPF application class with no behaviour beyond the base.
    /// </summary>
    public class App : System.Windows.Application
    {
        public App()
            : base()
        {
        }
    }
}
