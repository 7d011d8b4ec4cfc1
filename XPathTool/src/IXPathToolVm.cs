namespace XPathTool
{
    /// <summary>
    /// Marks a view model that the tool's commands can be built on; each command casts it to the
    /// interface or class it calls into.
    /// </summary>
    public interface IXPathToolVm
    {
    }
}
