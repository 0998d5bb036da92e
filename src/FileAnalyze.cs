/*
 * Base for the per-format document analyzers. factory picks a subclass by file extension, and that
 * subclass's Execute fills the public counters and text lists that Form1 shows and XmlSerializer
 * writes. Subclasses call Init first to reset every field and set filetype, then OpenFileInfo for
 * file-system metadata, then their own Open and Analyze. Collected texts go into shapTexts and
 * cellTexts, with matching page numbers in shapPages and cellPages. SetStrCount and SetStepCount
 * derive their totals from those lists, so they must run after the lists are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;

namespace WindowsFormsApplication1
{
    public abstract class FileAnalyze
    {
        public string filename;
        public string filesize;
        public string lastwrite;
        public string printSize;
        public string editTime;
        public Int32 strNum;
        public Int32 stepNum;
        public Int32 pageNum;
        public Int32 imgNum;
        public Int32 shapNum;
        public Int32 revisionNum;
        public Int32 sheetNum;
        public string filetype;
        public string creation;
        public string lastaccess;

        /// <summary>
        /// XmlElement without a wrapper writes each item as its own repeated shapText element
        /// directly under the root, not nested inside a list element; the three lists below follow
        /// the same pattern.
        /// </summary>
        [XmlElement("shapText")]
        public List<string> shapTexts = new List<string>();
        [XmlElement("cellText")]
        public List<string> cellTexts = new List<string>();
        /// <summary>
        /// XlsAnalyze stores page numbers here as 1000 per analyzed sheet plus the page within that
        /// sheet, e.g. 1002 for page 2 of the first sheet.
        /// </summary>
        [XmlElement("shapPage")]
        public List<int> shapPages = new List<int>();
        [XmlElement("cellPage")]
        public List<int> cellPages = new List<int>();
        /// <summary>
        /// Per-sheet scratch list of the rows where page breaks fall; XmlIgnore keeps it out of the
        /// serialized output.
        /// </summary>
        [XmlIgnore]
        public List<int> pages = new List<int>();

        /// <summary>
        /// \s matches any single whitespace character, so Replace(s, "") strips spaces, tabs and
        /// line breaks anywhere in a string; XmlIgnore keeps the Regex out of serialization.
        /// </summary>
        [XmlIgnore]
        public Regex regexSpace = new Regex(@"\s");

        public abstract void Execute(string path);
        public abstract void Open(string path);
        public abstract void Analyze();
        public abstract void Close();

        /// <summary>
        /// Matching is case-insensitive through ToLower, so ".DOCX" works too; any other extension
        /// returns null, which the caller reports as an unsupported file.
        /// </summary>
        public static FileAnalyze factory(string path) {
            string ext = Path.GetExtension(path).ToLower();
            if (ext.Equals(".xls")) {
                return new XlsAnalyze();
            }
            else if (ext.Equals(".doc"))
            {
                return new DocAnalyze();
            }
            else if (ext.Equals(".ppt"))
            {
                return new PptAnalyze();
            }
            else if (ext.Equals(".xlsx"))
            {
                return new XlsAnalyze();
            }
            else if (ext.Equals(".docx"))
            {
                return new DocAnalyze();
            }
            else if (ext.Equals(".pptx"))
            {
                return new PptAnalyze();
            }
            else if (ext.Equals(".txt"))
            {
                return new TxtAnalyze();
            }
            else if (ext.Equals(".java"))
            {
                return new TxtAnalyze();
            }
            else if (ext.Equals(".cs"))
            {
                return new TxtAnalyze();
            }
            else if (ext.Equals(".cpp"))
            {
                return new TxtAnalyze();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Blanks every counter, string and list so the instance reflects only the file it is run
        /// on; it must come before OpenFileInfo, which it would otherwise undo.
        /// </summary>
        public void Init(string type)
        {
            filetype = type;
            filename = "";
            filesize = "";
            lastwrite = "";
            printSize = "";
            editTime = "";
            strNum = 0;
            stepNum = 0;
            pageNum = 0;
            imgNum = 0;
            shapNum = 0;
            revisionNum = 0;
            sheetNum = 0;
            creation = "";
            lastaccess = "";

            shapTexts.Clear();
            cellTexts.Clear();
            shapPages.Clear();
            cellPages.Clear();
            pages.Clear();
        }

        /// <summary>
        /// The times are formatted with the current culture's default date format.
        /// </summary>
        public void OpenFileInfo(string path)
        {
            FileInfo fi = new FileInfo(path);
            creation = fi.CreationTime.ToString();
            lastaccess = fi.LastAccessTime.ToString();
            lastwrite = fi.LastWriteTime.ToString();
            filesize = fi.Length.ToString();
            filename = fi.Name;
        }

        /// <summary>
        /// Counts text elements rather than chars, so a surrogate pair or a base letter plus
        /// combining mark counts as one; e.g. shape texts "ab" and cell texts "cd" give 4.
        /// </summary>
        public void SetStrCount()
        {
            StringInfo stringinfo1 = new StringInfo(string.Join("", shapTexts.ToArray()));
            StringInfo stringinfo2 = new StringInfo(string.Join("", cellTexts.ToArray()));
            strNum = stringinfo1.LengthInTextElements + stringinfo2.LengthInTextElements;
        }

        /// <summary>
        /// One step per collected text entry, shape and cell entries alike.
        /// </summary>
        public void SetStepCount()
        {
            stepNum = shapTexts.Count + cellTexts.Count;
        }

        /// <summary>
        /// Revision number and total editing time (minutes) from Word's or PowerPoint's built-in
        /// document properties.
        /// </summary>
        public void SetDocumentProperties(object properties)
        {
            // The cast throws if the argument is not a DocumentProperties collection.
            Office.DocumentProperties props = (Office.DocumentProperties)properties;
            revisionNum = Convert.ToInt32(props["Revision Number"].Value);
            editTime = Convert.ToString(props["Total Editing Time"].Value);
        }

    }
}
