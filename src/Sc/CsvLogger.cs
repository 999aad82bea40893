/*
 * Writes a fixed set of cValue items as CSV rows through a TextLogWriter created with the "csv"
 * extension. Create returns null when that writer cannot be made. Items are registered with
 * AddItem. Each Write call emits one row of their str values, in list order. WriteHeader is handed
 * to the writer as a callback and emits each item's name in the same order, so the header columns
 * line up with the row values only if items are added before the writer asks for the header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sc
{
    //---------------------------------------------
    /// <summary>
    /// CSV 形式でログ出力を行うクラス
    /// </summary>
    public class CsvLogger {
        //! ログ出力
        private LogWriter i_log;
        //! ファイルに書き出す
        private TextLogWriter i_writer;

        //! 表示対象のオブジェクトのリスト
        private List<cValue> i_list;

        public TextLogWriter writer { get { return i_writer; } }


        //---------------------------------------------
        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_dirname">保存するディレクトリ名</param>
        /// <param name="_filename">保存するファイル名</param>
        /// <param name="_dir_type">ディレクトリのタイプ /  デフォルトの場合、大きくチェンジが起きる前で全部破棄する</param>
        /// <param name="_filename_type">ファイル名のタイプ / デフォルトの場合、大きくチェンジが起きる前で全部破棄する</param>
        /// <returns></returns>
        public static CsvLogger Create(string _dirname, string _filename, DateFile.DirType _dir_type=DateFile.DirType.None, DateFile.FilenameType _filename_type=DateFile.FilenameType.DateOnly)
        {
            CsvLogger obj = new CsvLogger();
            if (!obj.Init(_dirname, _filename, _dir_type, _filename_type)) { return null; }

            return obj;
        }

        private bool Init(string _dirname, string _filename, DateFile.DirType _dir_type, DateFile.FilenameType _filename_type)
        {
            // The log writer is made first so the failure branch below can report through it.
            i_log = LogWriter.Create(this, null);
            i_writer = TextLogWriter.Create(_dirname, _filename, _dir_type, _filename_type, "csv");
            // Init's result is whatever Error returns, and a false result makes Create return
            // null.
            if (i_writer==null) { return i_log.Error("Create", "failed", false); }
            // The writer calls this back whenever it needs a header, so the column names come from
            // i_list at that moment.
            i_writer.WriteHeader = WriteHeader;
            i_list = new List<cValue>();
            return true;
        }

        //---------------------------------------------
        /// <summary>
        /// 表示対象のオブジェクトを追加する
        /// </summary>
        /// <param name="_cval"></param>
        /// <returns></returns>
        public bool AddItem(cValue _cval)
        {
            // Rejecting null keeps every list entry safe to dereference in Write and WriteHeader.
            if (_cval==null) { return false; }
            i_list.Add(_cval);
            return true;
        }

        //---------------------------------------------
        /// <summary>
        /// 書き込む
        /// </summary>
        /// <returns></returns>
        public bool Write()
        {
            // Values are joined with a comma and a space; for example, items showing "1" and
            // "23.5" give "1, 23.5". A null str, as a cvString can return, is written as an empty
            // field.
            i_writer.Write(string.Join(", ", i_list.Select(x => x.str)), true);
            return true;
        }

        //---------------------------------------------
        /// <summary>
        /// ヘッダを書き込むように、TextLogWriter へ登録しているもの
        /// </summary>
        /// <param name="_csv"></param>
        /// <returns></returns>
        private bool WriteHeader(CsvWriter _csv)
        {
            foreach (var val in i_list) {
                _csv.WriteString(val.name);
            }
            return true;
        }

    }

}
