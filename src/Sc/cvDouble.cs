using System;
using XLua;

namespace Sc
{
    //---------------------------------------------
    /// <summary>
    /// Value
    /// </summary>
    public class cvDouble : cValue
    {
        //! 表示形式
        private string i_format;

        //! ------------------------------------

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public new static cvDouble Create(string _path, string _name=null, bool _be_exist=true)
        {
            cvDouble obj = new cvDouble();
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
        public new static cvDouble Create(Cres _cres, string _path, string _name=null, bool _be_exist=true)
        {
            cvDouble obj = new cvDouble();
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
            if (!base.Init(_cres, _path, _name, _be_exist)) { return false; }

            // The format is chosen by a substring of the name, and the last match wins. "Pow"
            // gives 3 decimals, "Temp" or "Humi" gives 1, and other names use "G". For example,
            // 21.456 with F1 prints "21.5".
            i_format = "G";
            if (0<=name.IndexOf("Pow")) {i_format = "F3";}
            if (0<=name.IndexOf("Temp")) {i_format = "F1";}
            if (0<=name.IndexOf("Humi")) {i_format = "F1";}

            return true;
        }

        /// <summary>
        /// 値を返す
        /// </summary>
        protected override dynamic GetVal()
        {
            return i_cres.Get<double>(path_full, be_exist);
        }

        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="_value">値</param>
        protected override void SetVal(dynamic _val)
        {
            i_cres.Set<double>(path_full, _val);
        }

        /// <summary>
        /// 文字列を返す
        /// </summary>
        protected override string GetStr()
        {
            // The text comes from the double's ToString with the current culture, so the decimal
            // mark can vary by machine.
            return GetVal().ToString(i_format);
        }

        /// <summary>
        /// フォーマットを指定
        /// </summary>
        /// <param name="_value">値</param>
        protected override bool SetFormat(string _value)
        {
            // The format is not checked here. A bad format string throws later, from GetStr.
            i_format = _value;
            return true;
        }

    }
}
