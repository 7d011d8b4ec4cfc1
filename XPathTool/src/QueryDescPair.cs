namespace XPathTool
{
    /// <summary>
    /// One suggested XPath query and what it selects by.
    /// </summary>
    public class QueryDescPair
    {
        public string Query { get; set; }

        public string Description { get; set; }
    }
}
