/*
 * Window that starts one background analysis per command-line path or per dropped file, then shows
 * the result as a plain-text report. getAnalyzeData writes a progress message and hands a copy of
 * the current path to a new thread. On that thread, analyzeExe picks an analyzer through
 * FileAnalyze.factory, runs Execute, and marshals the report back with Invoke. The report layout
 * depends on the filetype string the analyzer set in Init.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        string path;
        public Form1()
        {
            InitializeComponent();

            // args[0] is the program's own path, so only entries from index 1 onward are files.
            string[] args = Environment.GetCommandLineArgs();
            // Each extra argument starts its own analysis thread with its own path.
            if (1 < args.Length)
            {
                // Invoke needs the window handle, and a result can come before the form is shown.
                CreateHandle();
                for (int i = 1; i < args.Length; i++)
                {
                    // Each iteration overwrites the shared path field before getAnalyzeData copies
                    // it. Several files may therefore be analyzed at once, and the thread that
                    // finishes last decides what the text box shows.
                    path = args[i];
                    getAnalyzeData();
                }
            }
            else
            {
                // With no file given there is nothing to analyze, so confirming the message ends
                // the process.
                DialogResult result = MessageBox.Show("ファイルをDrag&Dropしてください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button2);
                if(result == DialogResult.OK) {
                    Environment.Exit(0);
                }
            }
        }

        // 解析呼出し
        private void getAnalyzeData()
        {
            textBox1.Text = path + " 解析中......";
            textBox1.SelectionLength = 0;
            // Refresh repaints immediately; otherwise the UI thread would not paint the message
            // before this handler returns.
            textBox1.Refresh();
            this.Cursor = Cursors.Default;
            // The lambda captures this local rather than the field, so a later drop or loop
            // iteration that changes path cannot change the file this thread analyzes.
            string target = path;
            // A new Thread is a foreground thread by default, so the process stays alive until
            // each analysis finishes.
            Thread thread1 = new Thread(() => analyzeExe(target));
            thread1.Start();
        }

        /*
         * 解析実行
         */
        private void analyzeExe(string path)
        {
            FileAnalyze analyze;
            try
            {
                // null means the extension is unsupported; otherwise Execute fills the fields the
                // report below reads.
                analyze = FileAnalyze.factory(path);
                if (analyze != null)
                {
                    analyze.Execute(path);
                    
                    // Using the runtime type lets the serializer see the subclass's fields without
                    // an XmlInclude on the base class.
                    XmlSerializer serializer = new XmlSerializer(analyze.GetType());
                    StringWriter writer = new StringWriter();
                    serializer.Serialize(writer, analyze);
                    
                    // Control properties must be set on the UI thread; Invoke runs this delegate
                    // there and blocks the worker until it returns.
                    MethodInvoker mi = new MethodInvoker(
                        delegate
                        {
                            switch (analyze.filetype)
                            {
                                // Word and PowerPoint reports end with editing time, while Excel
                                // adds the sheet count instead. Any other type, such as Text,
                                // shows only file metadata plus line and character counts.
                                case "Word":
                                case "PowerPoint":
                                    textBox1.Text =
                                        "ファイルパス         = " + path + "\r\n" +
                                        "ファイル名           = " + analyze.filename + "\r\n" +
                                        "ファイルタイプ       = " + analyze.filetype + "\r\n" +
                                        "ファイルサイズ(byte) = " + analyze.filesize + "\r\n" +
                                        "作成日時             = " + analyze.creation + "\r\n" +
                                        "最終更新日           = " + analyze.lastwrite + "\r\n" +
                                        "最終アクセス日       = " + analyze.lastaccess + "\r\n" +
                                        "ページ数             = " + analyze.pageNum + "\r\n" +
                                        "行数                 = " + analyze.stepNum + "\r\n" +
                                        "文字数               = " + analyze.strNum + "\r\n" +
                                        "オートシェイプ数     = " + analyze.shapNum + "\r\n" +
                                        "画像数               = " + analyze.imgNum + "\r\n" +
                                        "改訂数               = " + analyze.revisionNum + "\r\n" +
                                        "印刷サイズ           = " + analyze.printSize + "\r\n" +
                                        "編集時間             = " + analyze.editTime;
                                    break;
                                case "Excel":
                                    textBox1.Text =
                                        "ファイルパス         = " + path + "\r\n" +
                                        "ファイル名           = " + analyze.filename + "\r\n" +
                                        "ファイルタイプ       = " + analyze.filetype + "\r\n" +
                                        "ファイルサイズ(byte) = " + analyze.filesize + "\r\n" +
                                        "作成日時             = " + analyze.creation + "\r\n" +
                                        "最終更新日           = " + analyze.lastwrite + "\r\n" +
                                        "最終アクセス日       = " + analyze.lastaccess + "\r\n" +
                                        "ページ数             = " + analyze.pageNum + "\r\n" +
                                        "行数                 = " + analyze.stepNum + "\r\n" +
                                        "文字数               = " + analyze.strNum + "\r\n" +
                                        "シート数             = " + analyze.sheetNum + "\r\n" +
                                        "オートシェイプ数     = " + analyze.shapNum + "\r\n" +
                                        "画像数               = " + analyze.imgNum + "\r\n" +
                                        "改訂数               = " + analyze.revisionNum + "\r\n" +
                                        "印刷サイズ           = " + analyze.printSize;
                                    break;
                                default:
                                    textBox1.Text =
                                        "ファイルパス         = " + path + "\r\n" +
                                        "ファイル名           = " + analyze.filename + "\r\n" +
                                        "ファイルタイプ       = " + analyze.filetype + "\r\n" +
                                        "ファイルサイズ(byte) = " + analyze.filesize + "\r\n" +
                                        "作成日時             = " + analyze.creation + "\r\n" +
                                        "最終更新日           = " + analyze.lastwrite + "\r\n" +
                                        "最終アクセス日       = " + analyze.lastaccess + "\r\n" +
                                        "行数                 = " + analyze.stepNum + "\r\n" +
                                        "文字数               = " + analyze.strNum + "\r\n";
                                    break;
                            }
                        }
                    );
                    this.Invoke(mi);
                    
                    writer.Close();
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate { textBox1.Text = "このツールでは解析できないファイルです。"; }));
                }
            }
            finally
            {
				// Runs whether or not Execute threw, forcing a collection after every analysis.
				System.GC.Collect();
            }
        }
        

        
        private void textBox1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file-list drags get the copy cursor; other data is refused, so DragDrop fires
            // only for files.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        private void textBox1_DragDrop(object sender, DragEventArgs e)
        {
            textBox1.Clear();
            // Only the first dropped file is analyzed; any further files in the same drop are
            // ignored.
            string[] s = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            path = s[0];
            textBox1.Text = path + " 解析中......";
            
            getAnalyzeData();
        }
        private void copyright_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Marks the link as visited so it is drawn in the visited colour.
            copyright.LinkVisited = true;
            string url = "http://www.ellenor.example/?m=0001";
            try
            {
                // Passes the URL to the shell to open in the default handler; a Win32Exception
                // falls through to the xdg-open call below.
                System.Diagnostics.Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Mono 6.6 and later no longer hand a URL to the desktop's opener.
                System.Diagnostics.Process.Start("xdg-open", url);
            }
        }
    }
}
