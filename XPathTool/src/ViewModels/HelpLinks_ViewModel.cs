/*
 * View model for the help links window. It exposes two commands built around this instance: one
 * passes a link string to Process.Start, and the other raises CloseLinks, which the window's
 * code-behind handles by closing itself.
 */
using System;
using System.Diagnostics;

namespace XPathTool.ViewModels
{
    public class HelpLinks_ViewModel : IHelpLinksVM, IXPathToolVm
    {
        private GoLinksCommand _GoLinksCommand;
        private CloseLinksCommand _CloseLinksCommand;
        public delegate void CloseCommandDlgt(object sender, EventArgs e);
        public event CloseCommandDlgt CloseLinks;

        public HelpLinks_ViewModel()
        {
            _GoLinksCommand = new GoLinksCommand(this);
            _CloseLinksCommand = new CloseLinksCommand(this);
        }

        public GoLinksCommand GoLinksCommand
        {
            get { return _GoLinksCommand; }
        }
        public CloseLinksCommand CloseLinksCommand
        {
            get { return _CloseLinksCommand; }
        }


        public bool GoLinksCommandCanExecute()
        {
            return true;
        }

        public void GoLinksCommandExecute(string uri)
        {
            // The string is handed to Process.Start as it is, so the shell opens it with its
            // default handler, such as a browser for a web address.
            Process.Start(uri);
        }

        public bool CloseLinksCommandCanExecute()
        {
            return true;
        }

        public void CloseLinksCommandExecute()
        {
            if (CloseLinks != null)
            {
                CloseLinks(this, new EventArgs());
            }
        }
    }
}
