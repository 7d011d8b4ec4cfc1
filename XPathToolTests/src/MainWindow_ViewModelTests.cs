/*
 * Exercises the main window view model by setting its properties, calling one command method and
 * reading the properties it changes: FormattedXml, StatusInfo, FileName, QuerySuggestions or
 * XPathResults. XML work goes through a real XmlHelper. File access goes through an NSubstitute
 * substitute of IFileIoHelper, so opening a file needs no disk or dialog. Each test builds its own
 * view model. The tests share only the read-only sample string.
 */
using System;
using System.Linq;
using NUnit.Framework;
using NSubstitute;
using XPathAutoSuggest;

namespace XPathToolTests
{
    /// <summary>
    /// The view model is a WPF DependencyObject, which needs PresentationCore: Windows only.
    /// </summary>
    [TestFixture]
    [Platform("Win")]
    public class MainWindow_ViewModelTests
    {
        /// <summary>
        /// The second book holds only a CDATA section and no title. "Learning XML" therefore sits
        /// in the third book element, which is why the indexed suggestion below expects book[3].
        /// </summary>
        private string _SampleXml = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?>
                                    <bookstore>
                                        <!--Comment-->
                                        <book>
                                          <title lang=""eng"">Harry Potter</title>
                                          <price>29.99</price>
                                        </book>
                                        <book>
                                            <![CDATA[
                                            function matchwo(a,b)
                                            {
                                            if (a < b && a < 0) then
                                              {
                                              return 1;
                                              }
                                            else
                                              {
                                              return 0;
                                              }
                                            }
                                            ]]>
                                        </book>

                                        <book>
                                          <title lang=""eng"">Learning XML</title>
                                          <price>39.95</price>
                                        </book>
                                        <book>
                                          <title lang=""fr"">Nodes for Dummies</title>
                                          <price>3.95</price>
                                        </book>

                                    </bookstore>";
          
          /// <summary>
          /// Checks a successful open and then a cancelled one. The cancelled open is modelled by
          /// the file helper returning an empty file name.
          /// </summary>
          [Test]
        public void OpenCommandExecute_Sets_Status_And_Xml()
        {
            IFileIoHelper fileIoHelp = Substitute.For<IFileIoHelper>();
            string simpleXml = "<Bookstore />";
            // ReadFile returns the same text for any path. The test therefore checks what ends up
            // in the editor, not which path was read.
            fileIoHelp.ReadFile(Arg.Any<string>()).Returns(simpleXml);

            string outFileName = "MyFileName";
            // The second open is cancelled.
            fileIoHelp.GetOpenFileName().Returns(outFileName, string.Empty);

            IXPathUtility xpUtil = new XmlHelper();
            var viewModel = new ModelView_MainWindow(xpUtil, fileIoHelp);

            viewModel.OpenCommandExecute();
            // The third argument is only the message shown when the assertion fails.
            Assert.AreEqual(simpleXml, viewModel.FormattedXml, simpleXml);
            // The status line quotes the name returned by GetOpenFileName, not the text that was
            // read.
            Assert.AreEqual("Loaded file '" + outFileName +"'", viewModel.StatusInfo, "File name not set correctly");

            // A cancelled open keeps the file name and the edited text.
            viewModel.FormattedXml = "<Edited />";
            viewModel.OpenCommandExecute();
            Assert.AreEqual("<Edited />", viewModel.FormattedXml);
            Assert.AreEqual(outFileName, viewModel.FileName);
        }

        [Test]
        public void NewCommand_Resets_FileName_And_Xml()
        {
          // Both dependencies are null. NewExecute must therefore reset the state without touching
          // the XML utility or the file helper.
          var viewModel = new ModelView_MainWindow(null, null);
          viewModel.FileName = "MyFileName";
          viewModel.FormattedXml = "<Bookstore />";

          viewModel.NewExecute();
          Assert.AreEqual(string.Empty, viewModel.FormattedXml, "Failed to reset the Formmated XML when New command was issued");
          Assert.AreEqual(string.Empty, viewModel.FileName);
        }

        [Test]
        public void SuggestExecute_Test()
        {
            XmlHelper helper = new XmlHelper();
            var viewModel = new ModelView_MainWindow(helper, null);
            // SelectedXml and SelectionStart describe the selection the way the editor would.
            // SelectionStart is an offset into the very string assigned to FormattedXml, so the
            // three values must agree.
            viewModel.SelectedXml = "Learning XML";
            viewModel.SelectionStart = _SampleXml.IndexOf("Learning XML");
            viewModel.FormattedXml = _SampleXml;
            viewModel.SuggestExecute();
            // Three suggestions are expected: the plain path, the positional path and the path
            // filtered on the node's value.
            Assert.AreEqual(viewModel.QuerySuggestions.Count, 3);
            Assert.IsTrue(viewModel.QuerySuggestions.Any(qp => qp.Query == "/bookstore/book/title"), 
              "Suggestion list does not have basic XPath query");

            // Positions count every book, including the CDATA-only one. The third book is
            // therefore book[3], not book[2].
            Assert.IsTrue(viewModel.QuerySuggestions.Any(qp => qp.Query == "/bookstore[1]/book[3]/title[1]"),
              "Suggestion list does not have an indexed suggestion");

            Assert.IsTrue(viewModel.QuerySuggestions.Any(qp => qp.Query == "/bookstore/book[title=\"Learning XML\"]/title"),
              "Suggestion list does not have a suggestion utilizing node value");
        }

        [Test]
        public void FormatCommandValidate_Test()
        {
            XmlHelper helper = new XmlHelper();
            var viewModel = new ModelView_MainWindow(helper, null);
            viewModel.FormattedXml = _SampleXml;
            // Message boxes are switched off for the test. The check below reads only StatusInfo,
            // which stays empty when the sample is well formed.
            viewModel.ShowMessageBoxes = false;

            viewModel.ValidateXmlCommandExecute();
            
            Assert.AreEqual(viewModel.StatusInfo, string.Empty, "XML not valid after formatting");

            // Format indents anew, whatever the old line breaks.
            viewModel.FormattedXml = "<a>\n<b>x</b>   <c /></a>";
            viewModel.FormatCommandExecute();
            // The expected text uses two-space indentation and Environment.NewLine. The stray
            // spaces between the elements disappear, and every child element gets its own line.
            Assert.AreEqual(string.Join(Environment.NewLine, "<a>", "  <b>x</b>", "  <c />", "</a>"), viewModel.FormattedXml);
        }

        [Test]
        public void EvaluateExecute_XPath_Is_Correct()
        {
            var helper = new XmlHelper();
            var viewModel = new ModelView_MainWindow(helper, null);
            viewModel.FormattedXml = _SampleXml;

            // The result is the text of the first match plus the total number of matches. Three
            // books have a title; the CDATA book has none.
            viewModel.EvaluateExecute("/bookstore/book/title");
            Assert.AreEqual("Harry Potter (3 total hits)", viewModel.XPathResults);
        }
    }
}
