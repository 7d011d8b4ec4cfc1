/*
 * Defines the New, Open, Save, Close and Save As file commands on top of CommandBase. Each one
 * casts its stored view model to IFileIoCommands and forwards CanExecute and Execute to the
 * matching pair of methods, ignoring the command parameter. So the view model given to the
 * constructor must implement IFileIoCommands as well as IXPathToolVm, or the first query or call
 * throws InvalidCastException.
 */
using XPathTool;

namespace XPathAutoSuggest
{    
    public class NewCommand : CommandBase
    {
        public NewCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Decides whether a New button or menu item bound to this command is enabled.
            return ((IFileIoCommands)_MV).NewCanExecute();
        }

        /// <summary>
        /// Nothing here checks CanExecute first, so a direct call runs even when the view model
        /// would report it disabled.
        /// </summary>
        public override void Execute(object parameter)
        {            
            ((IFileIoCommands)_MV).NewExecute();
        }
    }

   
    public class OpenCommand : CommandBase
    {
        public OpenCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Called again on each RequerySuggested, so this should stay cheap.
            return ((IFileIoCommands)_MV).OpenCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IFileIoCommands)_MV).OpenCommandExecute() ;
        }        
    }


    public class SaveCommand : CommandBase
    {
        public SaveCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Save and Save As have separate enablement checks, so either can be disabled without
            // the other.
            return ((IFileIoCommands)_MV).SaveCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IFileIoCommands)_MV).SaveCommandExecute() ;
        }

    }

    public class CloseCommand : CommandBase
    {
        public CloseCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Close routes through the same view model, which owns whatever open-file state this
            // acts on.
            return ((IFileIoCommands)_MV).CloseCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IFileIoCommands)_MV).CloseCommandExecute() ;
        }

    }

    public class SaveAsCommand : CommandBase
    {
        public SaveAsCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Enablement for Save As comes only from the view model.
            return ((IFileIoCommands)_MV).SaveAsCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
           ((IFileIoCommands)_MV).SaveAsCommandExecute();
        }
    }
}
