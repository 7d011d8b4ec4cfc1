/*
 * Saves XML through FileIOHelper into a new temporary folder, then checks that the dirty flag
 * clears, the status names the file, reading returns the same text, and a file never written reads
 * as an empty string.
 */
using System.IO;
using NUnit.Framework;
using XPathAutoSuggest;

namespace XPathToolTests
{
    [TestFixture]
    public class FileIOHelperTest
    {
        [Test]
        public void SaveToFile_Then_ReadFile_Round_Trips()
        {
            // A random folder name keeps runs from sharing files, and the finally block deletes it
            // with its contents.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string fileName = Path.Combine(folder, "sample.xml");
                string xml = "<bookstore>\n  <book />\n</bookstore>";
                bool isDirty = true;
                string status = string.Empty;
                FileIOHelper helper = new FileIOHelper();

                helper.SaveToFile(xml, fileName, ref isDirty, ref status);
                Assert.IsFalse(isDirty);
                Assert.AreEqual("Saved XML to " + fileName, status);
                Assert.AreEqual(xml, helper.ReadFile(fileName));

                Assert.AreEqual(string.Empty, helper.ReadFile(Path.Combine(folder, "missing.xml")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
