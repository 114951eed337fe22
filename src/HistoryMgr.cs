/*
 * Keeps a list of visited addresses in memory, backed by a text file with one address per line,
 * and filters that list by host prefix. One shared instance is created the first time the class is
 * used. Loading reads the whole file into the list. Adding a new address puts it both in the list
 * and at the end of the file. Both file methods create the file if it is missing, so it exists
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace swiftbrowser
{
    public class HistoryMgr
    {
        //The one and only single instance
        public static HistoryMgr instance
        {
            get { return _instance; }
        }
        //---------------------------------------------------
        #region MgrMethods
        public void add_address_to_history(string url)
        {
            // Exact, case-sensitive match; a repeat address changes neither the list nor the file.
            if (_urls.Contains(url)) return;

            _urls.Add(url);

            string history_file_path = _base_path + "\\" + _history_file_name;
            FileInfo info = new FileInfo(history_file_path);
            FileStream stream = null;
            // A new file is created; an existing one is opened for append. FileShare.ReadWrite
            // lets other handles keep reading and writing it.
            if (!info.Exists)
            {
                stream = info.Create();
            }
            else
            {
                stream = info.Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            }

            // Closing the writer flushes the buffered line to disk. The line ends in CRLF, which
            // load_historys splits on, on every platform.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(url + "\r\n");
            writer.Close();
            stream.Close();
        }
        void load_historys()
        {
            string history_file_path = _base_path + "\\" + _history_file_name;
            FileInfo info = new FileInfo(history_file_path);
            FileStream stream = null;
            if (!info.Exists)
            {
                stream = info.Create();
            }
            else
            {
                stream = info.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            }

            StreamReader reader = new StreamReader(stream);
            string content = reader.ReadToEnd();
            // Splits on CRLF, which matches what add_address_to_history writes. Empty entries are
            // dropped, so a trailing newline or blank lines add nothing. Lines are added without a
            // duplicate check.
            string[] urls = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string url in urls)
            {
                _urls.Add(url);
            }
            reader.Close();
            stream.Close();
        }
        public List<string> filter_urls(string prefix)
        {
            string url_prefix = "http://" + prefix;
            string url_prefix_s = "https://" + prefix;
            List<string> lst = new List<string>();

            int cnt = _urls.Count;
            for (int i = 0; i < cnt; i++)
            {
                if(_urls[i].StartsWith(url_prefix) || _urls[i].StartsWith(url_prefix_s))
                {
                    lst.Add(_urls[i]);
                }
            }

            return lst;
        }
        #endregion
        //----------------------------------------------
        #region Data
        private string _history_file_name = "history.db";
        /// <summary>
        /// The folder the application was loaded from, so the history file sits next to the
        /// program.
        /// </summary>
        private string _base_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        private List<string> _urls = new List<string>();
        #endregion
        //--------------------------------------------
        #region SingleTonProcess
        private static HistoryMgr _instance = new HistoryMgr();
        private HistoryMgr()
        {
            load_historys();
        }
        #endregion
    }
}
