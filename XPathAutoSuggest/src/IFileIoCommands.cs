namespace XPathAutoSuggest
{
    /// <summary>
    /// The file-menu operations the commands in FileCommand.cs call into, each a CanExecute query
    /// paired with an Execute action.
    /// </summary>
    public interface IFileIoCommands
    {
        bool NewCanExecute();

        void NewExecute();

        bool OpenCommandCanExecute();

        void OpenCommandExecute();

        bool SaveCommandCanExecute();

        void SaveCommandExecute();

        bool CloseCommandCanExecute();

        void CloseCommandExecute();

        bool SaveAsCommandCanExecute();

        void SaveAsCommandExecute();
    }
}
