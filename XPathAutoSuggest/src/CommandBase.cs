/*
 * Turns view-model methods into WPF ICommand objects. Each command keeps the view model passed to
 * its constructor, casts it to a concrete view-model type, and forwards CanExecute and Execute to
 * methods on it. The base class reports "not executable" and does nothing. Its CanExecuteChanged
 * is tied to CommandManager.RequerySuggested, so WPF re-queries every command whenever it suggests
 * a requery, not on a signal from one command.
 */
using System;
using System.Windows.Input;
using XPathTool;

namespace XPathAutoSuggest
{
    public class CommandBase : ICommand
    {
        /// <summary>
        /// Shared by every derived command; the constructor stores it as given, and each subclass
        /// casts it before use.
        /// </summary>
        protected IXPathToolVm _MV;
        public CommandBase(IXPathToolVm newModelView)
        {
            _MV = newModelView;
        }

        /// <summary>
        /// A subclass that does not override this stays disabled in any bound control.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are held by CommandManager's static event, not by this command instance.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual void Execute(object parameter)
        {

        }
    }
    
    public class GoLinksCommand : CommandBase
    {
        public GoLinksCommand(IXPathToolVm newView) : base(newView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Throws InvalidCastException if the constructor got anything other than a
            // HelpLinks_ViewModel.
            return ((ViewModels.HelpLinks_ViewModel)_MV).GoLinksCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            // The command parameter must be a string (the link to open); any other type throws
            // InvalidCastException.
            base.Execute(parameter);
            ((ViewModels.HelpLinks_ViewModel)_MV).GoLinksCommandExecute((String)parameter); 
        }
    }


    public class CloseLinksCommand : CommandBase
    {
        public CloseLinksCommand(IXPathToolVm newView)
            : base(newView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((ViewModels.HelpLinks_ViewModel)_MV).CloseLinksCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            ((ViewModels.HelpLinks_ViewModel)_MV).CloseLinksCommandExecute();
        }
    }

    public class ValidateXmlCommand : CommandBase
    {
        public ValidateXmlCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Needs a ModelView_MainWindow as the view model, or this cast throws.
            return ((ModelView_MainWindow)_MV).ValidateXmlCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((ModelView_MainWindow)_MV).ValidateXmlCommandExecute();
        }
    }
}
