/*
 * Draws an immediate-mode RapidGUI editor for one xValue, choosing the widget from the value's
 * runtime type. Editable scalars write each frame's widget result back into the value's rx.Value,
 * and function values become buttons that call them. Tables either draw their children inline or
 * inside the Fold that InitTable creates, and each child draws itself through its own rgui
 * instance. Reserved keys in a table set column wrapping and the fold's initial state, and are
 * skipped when drawing.
 */
using System;
using System.Linq;
using UnityEngine;
using RapidGUI;
using UniRx;
using XLua;

namespace Sc {
	public class forRGUI {
		public const string C_Style_None = "none";
		public const string C_Style_Folder = "folder";
		public const string C_Param_ColumnSize = "__rgui_column_size";
		public const string C_Param_FolderDefaultOpen = "__rgui_folder_default_open";

		private xValue i_xval = null;
		public bool is_enabled;
		public bool is_readonly;
		public readonly Color col_readonly = Color.cyan;
		public bool is_blank;
		public bool as_label;

		public string style;
		public Fold folder;
		public bool is_horizontal;

		public System.Action preGenerateGuiItems = null;
		public System.Action postGenerateGuiItems = null;


		public forRGUI( xValue _xv ) {
			i_xval = _xv;
			this.InitDefault();
		}

		void InitDefault() {
			is_enabled = true;
			is_readonly = false;
			is_blank = false;
			as_label = false;
			style = C_Style_None;
			folder = null;
			is_horizontal = false;
			preGenerateGuiItems = null;
			postGenerateGuiItems = null;
		}

		public void InitTable( xTable _xt ) {
			style = C_Style_Folder;
			// The fold's content callback regenerates the table items whenever the fold draws its
			// body.
			folder = new Fold(i_xval.name);
			folder.Add(() => {
				this.GenerateTableItems(_xt);
			});
			if( style == C_Style_Folder ) {
				// The fold starts open only if the table holds an xBool under the reserved key and
				// that xBool is on.
				if( _xt.Get(C_Param_FolderDefaultOpen, false, true) is xBool xb ) {
					if( xb.is_on && !folder.isOpen ) {
						folder.Open();
					}
				}
			}
		}
		~forRGUI() {
			if( folder != null ) {
				folder = null;
			}
		}


		public void OnGUI() {
			// C# accepts a null resource in using, so a null here leaves the GUI state unchanged;
			// the disabled scope applies only when is_enabled is false.
			using( is_enabled ? null : new RGUI.EnabledScope(false) ) {
				// Only read-only non-table values get the red background.
				using( (is_readonly && !(i_xval is xTable)) ? new RGUI.BackgroundColorScope(Color.red) : null ) {
					if( is_blank ) {
						GUILayout.Label("");
						return;
					}
					if( as_label ) {
						GUILayout.Label(i_xval.str);
						return;
					}

					if(i_xval is xBool xb)     this.GuiProc_Bool(xb);
					if(i_xval is xInt xi)      this.GuiProc_Int(xi);
					if(i_xval is xDouble xd)   this.GuiProc_Double(xd);
					if(i_xval is xString xs)   this.GuiProc_String(xs);
					if(i_xval is xLuaFunc xlf) this.GuiProc_LuaFunc(xlf);
					if(i_xval is xAction xa)   this.GuiProc_Action(xa);
					if(i_xval is xTable xt)    this.GuiProc_Table(xt);
				}
			}
		}


		void GuiProc_Bool( xBool _x ) {
			// In read-only mode the field is still drawn, but its return value is discarded, so
			// user edits never reach the value.
			if( is_readonly ) {
				using( new RGUI.ColorScope(col_readonly) ) {
					RGUI.Field(_x.is_true, _x.name);
				}
				return;
			}

			_x.rx.Value = RGUI.Field(_x.is_true, _x.name);
		}
		void GuiProc_Int( xInt _x ) {
			if( is_readonly ) {
				using( new RGUI.ColorScope(col_readonly) ) {
					RGUI.Field<int>(_x.rx.Value, _x.name);
				}
				return;
			}

			_x.rx.Value = RGUI.Field<int>(_x.rx.Value, _x.name);
		}
		void GuiProc_Double( xDouble _x ) {
			if( is_readonly ) {
				using( new RGUI.ColorScope(col_readonly) ) {
					RGUI.Field<double>(_x.rx.Value, _x.name);
				}
				return;
			}

			_x.rx.Value = RGUI.Field<double>(_x.rx.Value, _x.name);
		}
		void GuiProc_String( xString _x ) {
			if( is_readonly ) {
				using( new RGUI.ColorScope(col_readonly) ) {
					RGUI.Field<string>(_x.rx.Value, _x.name);
				}
				return;
			}

			_x.rx.Value = RGUI.Field<string>(_x.rx.Value, _x.name);
		}
		void GuiProc_LuaFunc( xLuaFunc _x ) {
			LuaFunction lf = _x.val;
			// A missing function adds a "(null)" suffix to the label, and clicking that button
			// does nothing.
			if( GUILayout.Button($"{_x.name}{((lf == null)? "(null)" : "")}")) {
				lf?.Call();
			}
		}
		void GuiProc_Action( xAction _x ) {
			System.Action a = _x.val;
			if( GUILayout.Button($"{_x.name}{((a == null)? "(null)" : "")}")) {
				a?.Invoke();
			}
		}
		void GuiProc_Table( xTable _x ) {
			switch( style ) {
				case C_Style_Folder: {
					folder.DoGUI();
					break;
				}
				default: {
					this.GenerateTableItems(_x);
					break;
				}
			}
		}
		void GenerateTableItems( xTable _x ) {
			// Holds the open row scope while column wrapping is active.
			GUILayout.HorizontalScope hs = null;
			int columnSize = this.GetColumnSize(_x);
			int currentColumn = 0;
			using( is_horizontal ? new GUILayout.HorizontalScope() : null) {
				using( !is_horizontal ? new GUILayout.VerticalScope() : null) {
					preGenerateGuiItems?.Invoke();

					// Example: with columnSize 3 and seven visible items, the row closes after the
					// third and sixth items and a new row opens each time. The seventh item sits
					// in the last row, which is disposed after the loop. With exactly six items,
					// an empty final row is opened and then disposed.
					if( 0 < columnSize ) {
						hs = new GUILayout.HorizontalScope();
					}
					foreach(xValue xv in _x.dic.Values) {
						if( this.IsIgnoreItem(xv.name) ) {
							continue;
						}

						xv.rgui.OnGUI();

						if( 0 < columnSize ) {
							currentColumn++;
							if( columnSize <= currentColumn ) {
								hs.Dispose();
								hs = new GUILayout.HorizontalScope();
								currentColumn = 0;
							}
						}
					}
					if( 0 < columnSize ) {
						if( hs != null ) {
							hs.Dispose();
							hs = null;
						}
					}
					postGenerateGuiItems?.Invoke();
				}
			}
		}
		int GetColumnSize( xTable _xt ) {
			if( is_horizontal ) {
				return 0;
			}

			xValue d = _xt.Get(C_Param_ColumnSize, false, true);
			// Only an xDouble greater than 1 sets the column count, truncated so 3.7 becomes 3. A
			// value of 1 or less, any other type, or horizontal layout gives 0, which means no
			// wrapping.
			return (d is xDouble && 1 < d.val)? (int)d.val : 0;
		}
		bool IsIgnoreItem( string _name ) {
			var n = new[] {
				forRGUI.C_Param_ColumnSize,
				forRGUI.C_Param_FolderDefaultOpen,
			};
			// Returns true when the name matches any reserved key.
			return 0 < n.Select(s => ((_name == s)? 1 : 0)).Sum();
		}
	}
}
