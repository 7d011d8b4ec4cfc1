/*
 * Contract for the help-links view: opening a link by URI and closing the view.
 */
using System.Windows;

namespace XPathTool
{            
    public interface IHelpLinksVM
    {
        void GoLinksCommandExecute(string uri);

        bool GoLinksCommandCanExecute();

        bool CloseLinksCommandCanExecute();

        void CloseLinksCommandExecute();
    }
}
