/*
 * Wraps file access and WinForms file dialogs for the XML editor. One method writes text and
 * reports the result through ref parameters, two show the open and save dialogs and return the
 * chosen path, and one reads a whole file. An empty string means "no file": both dialogs return it
 * on cancel, and ReadFile returns it for a missing path, so a missing file and an empty one look
 * the same.
 */
using System.IO ;
using System.Windows ;
using System.Windows.Forms ;

namespace XPathAutoSuggest
{
    public class FileIOHelper: IFileIoHelper
    {

        public void SaveToFile(string formattedXml, string fileName, ref bool isDirty,
            ref string statusInfo)
        {            
            // CreateText creates the file or truncates an existing one. If writing throws, isDirty
            // and statusInfo below stay unchanged.
            using( StreamWriter sw = File.CreateText(fileName))
            {
                sw.Write(formattedXml);
            }

            // reset isDirty
            isDirty = false;

            // show the status of the save
            statusInfo = "Saved XML to " + fileName;
        }

        /// <summary>
        /// Throws a file open dialog and returns the selected file name 
        /// </summary>
        /// <returns></returns>
        public string GetOpenFileName()
        {
            string fileName = string.Empty;            
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "XML Files|*.xml|All Files|*.*";
            // Any result other than OK, such as Cancel, leaves fileName empty.
            DialogResult result = openFileDlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                fileName = openFileDlg.FileName;
            }
            return fileName;
        }

        public string GetSaveFileName()
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();

            // initialize the dialog filters
            saveFileDlg.Filter = "XML Files|*.xml|All Files|*.*";
            // Name offered in the save dialog before the user picks one.
            saveFileDlg.FileName = @"XpathSample1.xml";
            // Asks the user before replacing a file that already exists.
            saveFileDlg.OverwritePrompt = true;

            // show the dialog box and get file names
            DialogResult result = saveFileDlg.ShowDialog();

            if (result == DialogResult.OK)
            {
                return saveFileDlg.FileName;
            }
            else
            {
                return string.Empty;
            }
        }

        public string ReadFile(string inFileName)
        {
            // File.Exists is false for null, empty or invalid paths, so these give an empty string
            // instead of throwing.
            if (File.Exists(inFileName))
            {
                using (StreamReader sr = File.OpenText(inFileName))
                {
                    return sr.ReadToEnd();
                }
            }
            
            return string.Empty;
        }
        

    }
}
