/*
 * Reads a whole text or source file in the encoding chosen by MyEncoding.GetCode, then counts its
 * non-blank lines and the characters left after whitespace is removed. Close has nothing to
 * release, because the reader is disposed as soon as the text is read.
 */
using System;
using System.IO;
using System.Text;

namespace WindowsFormsApplication1
{
    public class TxtAnalyze : FileAnalyze
    {
        private string strAll = "";
        public override void Execute(string path)
        {
            try
            {
                Init("Text");
                OpenFileInfo(path);
                Open(path);
                Analyze();
            }
            catch
            {
                Console.WriteLine("txtAnalyze excute error");
                // Any failure is logged to the console and rethrown as a plain Exception, so the
                // caller sees none of the original error's detail.
                throw new Exception();
            }
        }

        /*
         * Open
         */
        public override void Open(string path)
        {
            using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding(MyEncoding.GetCode(path))))
            {
                strAll = sr.ReadToEnd();
            }
        }

        /*
         * Analyze
         */
        public override void Analyze()
        {
            using (StringReader sr = new StringReader(strAll))
            {
                string s = "";
                while ((s = sr.ReadLine()) != null)
                {
                    // Whitespace is stripped before the blank test, so lines of only spaces or
                    // tabs are skipped; e.g. "  int x = 1; " becomes "intx=1;" and adds 7 to
                    // strNum.
                    s = regexSpace.Replace(s, "");
                    if (s != "")
                    {
                        cellTexts.Add(s);
                        strNum += s.Length;
                    }
                }
            }
            stepNum = cellTexts.Count;
        }

        /*
         * 終了処理
         */
        public override void Close()
        {
        }
    }
}
