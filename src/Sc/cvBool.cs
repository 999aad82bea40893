/*
 * Binds a cValue to a bool stored in a Cres table at path_full. Reads go through Cres.Get with an
 * out parameter and writes through Set<bool>. GetStr turns the value into one of two labels, which
 * start as "0" for false and "1" otherwise. SetFormat swaps those labels for a comma-separated
 * pair. Callers reach these overrides through the base class's val, str and format properties,
 * which hold the shared lock.
 */
using System;
using XLua;

namespace Sc
{
    //---------------------------------------------
    /// <summary>
    /// Value
    /// </summary>
    public class cvBool : cValue
    {
        //! 文字列リスト
        private string[] i_str_list;

        //! ------------------------------------

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public new static cvBool Create(string _path, string _name=null, bool _be_exist=true)
        {
            cvBool obj = new cvBool();
            if (!obj.Init(null, _path, _name, _be_exist)) { return null; }
            return obj;
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_cres">Cres</param>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public new static cvBool Create(Cres _cres, string _path, string _name=null, bool _be_exist=true)
        {
            cvBool obj = new cvBool();
            if (!obj.Init(_cres, _path, _name, _be_exist)) { return null; }
            return obj;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="_cres">Cres</param>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        private new bool Init(Cres _cres, string _path, string _name, bool _be_exist)
        {
            // The base step splits and stores the paths and, when be_exist is set, checks them
            // against Cres. Any failure there makes Create return null before the labels are set.
            if (!base.Init(_cres, _path, _name, _be_exist)) { return false; }

            // Index 0 is the label for false and index 1 is the label for every other value.
            i_str_list = new string[] {"0","1"};

            return true;
        }

        /// <summary>
        /// 値を返す
        /// </summary>
        protected override dynamic GetVal()
        {
            bool val;
            // be_exist is passed on to the lookup, so a value created as new is read the same way
            // it was registered.
            i_cres.Get(path_full, out val, be_exist);
            return val;
        }

        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="_value">値</param>
        protected override void SetVal(dynamic _val)
        {
            i_cres.Set<bool>(path_full, _val);
        }

        /// <summary>
        /// 文字列を返す
        /// </summary>
        protected override string GetStr()
        {
            // The dynamic comparison picks index 1 for any result that does not equal false.
            if (!(GetVal()==false)) {return i_str_list[1];}
            return i_str_list[0];
        }

        /// <summary>
        /// フォーマットを指定
        /// </summary>
        /// <param name="_format">フォーマット</param>
        protected override bool SetFormat(string _format)
        {
            if (_format == null) { return i_log.Error("SetFormat", 
                "bad parameter - name="+name+", format=null", false);
            }
            // For example, "OFF, ON" splits into "OFF" and " ON", which the loop below trims.
            // Input with one part or three parts is rejected.
            string[] strList = _format.Split(new char[] {','});
            if (strList==null || strList.Length!=2) { return i_log.Error("SetFormat", 
                "bad parameter - name="+name+", format="+_format, false);
            }

            for (int i=0; i<strList.Length; ++i) { 
                strList[i] = strList[i].Trim();
                // An empty part, as in "A," or " ,B", fails here. On any failure the old labels
                // stay, because i_str_list is only replaced after every check passes.
                if (strList[i].Length<1) { return i_log.Error("SetFormat", 
                    "bad parameter - name="+name+", format="+_format, false);
                }
            }
            i_str_list = strList;

            return true;
        }

    }
}
