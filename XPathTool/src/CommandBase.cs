/*
 * Wraps view-model methods as WPF ICommand objects for menu and link bindings. Each command gets
 * the view model as IXPathToolVm through CommandBase, which keeps it in _MV. The subclasses
 * override CanExecute and Execute to cast _MV to IMainModelView or to
 * ViewModels.HelpLinks_ViewModel and call the matching pair of methods. The constructors do not
 * check the type, so a view model without the cast target throws InvalidCastException only when
 * WPF first queries or runs the command. WPF's CommandManager, not the view model, decides when
 * CanExecute is checked again.
 */
#region

using System;
using System.Windows.Input;

#endregion

namespace XPathTool
{
    /// <summary>
    /// Base defaults keep a command disabled and inert: CanExecute returns false and Execute does
    /// nothing, so a subclass must override both to be usable.
    /// </summary>
    public class CommandBase : ICommand
    {
        #region public members

        #region public methods

        public CommandBase(IXPathToolVm newModelView)
        {
            _MV = newModelView;
        }

        public virtual bool CanExecute(object parameter)
        {
            return false;
        }

        /// <summary>
        /// Subscriptions go straight to CommandManager.RequerySuggested, so bound controls call
        /// CanExecute again whenever WPF detects input or focus changes. A view-model change that
        /// should enable a command without user input needs
        /// CommandManager.InvalidateRequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual void Execute(object parameter)
        {
        }

        #endregion

        #endregion

        #region protected members

        /// <summary>
        /// Set once by the base constructor and read by every subclass. It is never null-checked,
        /// so a null view model throws at the first CanExecute call.
        /// </summary>
        protected IXPathToolVm _MV;

        #endregion
    }

    /// <summary>
    /// Evaluation is the only menu command that uses its parameter.
    /// </summary>
    public class EvaluateCommand : CommandBase
    {
        #region public members

        #region public methods

        public EvaluateCommand(IXPathToolVm newVm) : base(newVm)
        {
            _MV = newVm;
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).EvaluateCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            // A string parameter is passed to the query overload. Null or any other type fails the
            // 'is string' test and falls through to the parameterless overload.
            if (parameter is string)
                ((IMainModelView)_MV).EvaluateExecute(parameter as string);
            else ((IMainModelView)_MV).EvaluateExecute();
        }

        #endregion

        #endregion
    }

    public class SuggestCommand : CommandBase
    {
        #region public members

        #region public methods

        /// <summary>
        /// Relies on the base constructor alone to store the view model, as do the commands below.
        /// </summary>
        public SuggestCommand(IXPathToolVm newVm) : base(newVm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView) _MV).SuggestCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).SuggestExecute();
        }

        #endregion

        #endregion
    }

    public class NewCommand : CommandBase
    {
        #region public members

        #region public methods

        public NewCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView) _MV).NewCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).NewExecute();
        }

        #endregion

        #endregion
    }

    public class OpenCommand : CommandBase
    {
        #region public members

        #region public methods

        public OpenCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView) _MV).OpenCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).OpenCommandExecute();
        }

        #endregion

        #endregion
    }

    public class SaveCommand : CommandBase
    {
        #region public members

        #region public methods

        public SaveCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).SaveCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView) _MV).SaveCommandExecute();
        }

        #endregion

        #endregion
    }

    public class CloseCommand : CommandBase
    {
        #region public members

        #region public methods

        public CloseCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).CloseCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).CloseCommandExecute();
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Forwards to FormatCommandCanExecute and FormatCommandExecute.
    /// </summary>
    public class FormattCommand : CommandBase
    {
        #region public members

        #region public methods

        public FormattCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).FormatCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).FormatCommandExecute();
        }

        #endregion

        #endregion
    }

    public class ShowLinksCommand : CommandBase
    {
        #region public members

        #region public methods

        public ShowLinksCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).ShowLinksCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).ShowLinksCommandExecute();
        }

        #endregion

        #endregion
    }

    public class AboutCommand : CommandBase
    {
        #region public members

        #region public methods

        public AboutCommand(IXPathToolVm newModelView) : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).AboutCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).AboutCommandExecute();
        }

        #endregion

        #endregion
    }

    public class SaveAsCommand : CommandBase
    {
        #region public members

        #region public methods

        public SaveAsCommand(IXPathToolVm newModelView)
            : base(newModelView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((IMainModelView)_MV).SaveAsCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            ((IMainModelView)_MV).SaveAsCommandExecute();
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Unlike the menu commands, the link commands cast _MV to the concrete
    /// ViewModels.HelpLinks_ViewModel rather than to IHelpLinksVM, so they work only with that
    /// class or a subclass of it.
    /// </summary>
    public class GoLinksCommand : CommandBase
    {
        #region public members

        #region public methods

        public GoLinksCommand(IXPathToolVm newView) : base(newView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((ViewModels.HelpLinks_ViewModel)_MV).GoLinksCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            // CommandBase.Execute is empty, so this call adds nothing. The next line casts the
            // parameter to string: null reaches GoLinksCommandExecute as null, and any non-string
            // parameter throws InvalidCastException.
            base.Execute(parameter);
            ((ViewModels.HelpLinks_ViewModel) _MV).GoLinksCommandExecute((string)parameter);
        }

        #endregion

        #endregion
    }

    public class CloseLinksCommand : CommandBase
    {
        #region public members

        #region public methods

        public CloseLinksCommand(IXPathToolVm newView) : base(newView)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ((ViewModels.HelpLinks_ViewModel)_MV).CloseLinksCommandCanExecute();
        }

        public override void Execute(object parameter)
        {
            // The base call is again a no-op, and the parameter is ignored.
            base.Execute(parameter);
            ((ViewModels.HelpLinks_ViewModel)_MV).CloseLinksCommandExecute();
        }

        #endregion

        #endregion
    }
}
