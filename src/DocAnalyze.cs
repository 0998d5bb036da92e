/*
 * Opens a Word document through Office automation, read-only and hidden, and fills the inherited
 * counters and lists. It collects the page count, non-empty paragraph and shape texts, picture and
 * shape counts, properties and paper size. Execute calls Init, OpenFileInfo, Open and Analyze in
 * that order, and Close always runs afterwards, even when a step throws. Open sets the three Word
 * fields, Analyze reads them and Close releases them.
 */
using System;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices;

namespace WindowsFormsApplication1
{
    public class DocAnalyze : FileAnalyze
    {
        private Word.Application oWD;
        private Word.Documents oDocs;
        private Word.Document oDoc;
        /// <summary>
        /// Passed by reference wherever an optional argument is left to Word's default.
        /// </summary>
        private object missing = Type.Missing;

        public override void Execute(string path)
        {
            try
            {
                Init("Word");
                OpenFileInfo(path);
                Open(path);
                Analyze();
            }
            catch (Exception e)
            {
                Console.WriteLine("docAnalyze excute error!");
                Console.WriteLine("{0} Exception caught.", e);
                // The caller receives a new Exception with no message or inner exception; the
                // cause is only written to the console above.
                throw new Exception();
            }
            finally
            {
                Close();
            }
        }

        /*
         * Open
         */
        public override void Open(string path)
        {
            oWD = new Word.Application();
            oWD.Visible = false;
            oDocs = oWD.Documents;
            // ConfirmConversions false and ReadOnly true. The file is never saved back.
            object fileName = path;
            object confirm = false;
            object readOnly = true;
            oDoc = oDocs.Open(ref fileName, ref confirm, ref readOnly);
        }

        /*
         * 終了処理
         */
        public override void Close()
        {
            // Each field is checked for null because Close also runs from finally when Open failed
            // before setting it; the document is released first, then its collection, then the
            // application.
            if (oDoc != null)
            {
                object saveChanges = false;
                oDoc.Close(ref saveChanges, ref missing, ref missing);
                Marshal.ReleaseComObject(oDoc);
            }

            if (oDocs != null)
            {
                Marshal.ReleaseComObject(oDocs);
            }

            if (oWD != null)
            {
                oWD.Quit(ref missing, ref missing, ref missing);
                Marshal.ReleaseComObject(oWD);
            }
        }

        /*
         * Analyze
         */
        public override void Analyze()
        {
            pageNum = oDoc.ComputeStatistics(Word.WdStatistic.wdStatisticPages, ref missing);

            foreach (Word.Paragraph para in oDoc.Paragraphs)
            {
                // Every match of regexSpace is removed and a paragraph left empty is skipped, so
                // blank paragraphs add nothing.
                string tex = regexSpace.Replace(para.Range.Text, "");
                if (tex != "")
                {
                    cellTexts.Add(tex);
                }
            }

            // 浮動図形: 画像と、テキストを持つ図形
            foreach (Word.Shape shp in oDoc.Shapes)
            {
                // A picture counts only in imgNum; every other floating shape counts in shapNum,
                // whether or not it has text.
                if (shp.Type == Office.MsoShapeType.msoPicture)
                {
                    imgNum++;
                    continue;
                }
                shapNum++;
                // HasText is an integer here, -1 for true and 0 for false, so any non-zero value
                // means the frame has text.
                if (shp.TextFrame.HasText != 0)
                {
                    string shapText = regexSpace.Replace(shp.TextFrame.TextRange.Text, "");
                    if (shapText != "")
                    {
                        shapTexts.Add(shapText);
                    }
                }
            }

            // Only inline pictures are counted; other inline shapes, such as charts, add nothing.
            foreach (Word.InlineShape ishp in oDoc.InlineShapes)
            {
                if (ishp.Type == Word.WdInlineShapeType.wdInlineShapePicture)
                {
                    imgNum++;
                }
            }

            SetDocumentProperties(oDoc.BuiltInDocumentProperties);
            // Keeps the enum name after its prefix, so wdPaperA4 becomes A4.
            printSize = oDoc.PageSetup.PaperSize.ToString().Substring("wdPaper".Length);

            // These run last, after every list and count above is filled.
            SetStrCount();
            SetStepCount();
        }
    }
}
