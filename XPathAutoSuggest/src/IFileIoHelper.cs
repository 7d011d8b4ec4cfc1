namespace XPathAutoSuggest
{
    /// <summary>
    /// File dialogs and file reading and writing for the main view model.
    /// </summary>
    public interface IFileIoHelper
    {
        void SaveToFile(string formattedXml, string fileName, ref bool isDirty, ref string statusInfo);

        string GetOpenFileName();

        string GetSaveFileName();

        string ReadFile(string inFileName);
    }
}
