using UnityEngine;

namespace Sc {
	/// アサーション
	public static class LOG {
		/// A failed assertion is reported through the engine's log as an error.
		public static void Assert(bool _condition) {
			if (!_condition) {
				Debug.LogError("Assertion failed.\n" + System.Environment.StackTrace);
			}
		}
	}

	/// 文字列変換 (Cnv)
	public static class StringConv {
	}
}
