/*
 * Tests the Sc helpers inside the game's working directory. VMap is checked for loading YAML,
 * reading and writing by path, saving and dumping. The cValue wrappers are checked bound to Lua
 * paths, with format strings, and logged through CsvLogger. DateFile name building, CsvWriter and
 * TextLogWriter output, and CsvWriterLog's error log are checked too. Temp gives a test its own
 * new folder under Game.work, so the dated files it writes don't collide.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Sc;
using Xunit;

namespace MazeWalker.Tests
{
	/// The Sc library's own calls: VMap, cValue and its kinds with CsvLogger, DateFile and the writers.
	[Collection("Game")]
	public class ScLibTests
	{
		static string Temp()
		{
			var d = Path.Combine(Game.work, "tmp", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(d);
			return d;
		}

		[Fact]
		public void VMapMergesConvertsWalksPathsSavesAndDumps()
		{
			// Relative paths resolve under the working Program folder, as the dump path below
			// shows.
			var v = VMap.Load("Test/vmap.yaml");
			Assert.Equal(("x", 1, "after"), ((string)v["child.b"], (int)v["child.a"], (string)v["child.c"]));
			Assert.Equal("mine", v["later.b"]);
			// Scalars come back typed as int, double, bool or string, not as raw text.
			Assert.Equal(new object[] { 10, 1.5, 31, true, false, "yes" }, new[] { "i", "d", "h", "t", "f", "s" }.Select(k => v["values." + k]));
			Assert.Equal(3, ((dynamic)v["list"])[0]);
			Assert.Null(v["values.none"]);
			// An empty path segment, a path that descends into a scalar, and a missing key all
			// read as null.
			Assert.Null(v["values..i"]);
			Assert.Null(v["values.i.x"]);
			Assert.Null(v["values.n"]);
			var culture = CultureInfo.CurrentCulture;
			// Under de-DE the decimal separator is a comma, yet 1.5 must still load, so number
			// parsing cannot depend on the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try { Assert.Equal(1.5, VMap.Load("Test/vmap.yaml")["values.d"]); }
			finally { CultureInfo.CurrentCulture = culture; }

			v["values.i"] = 5;
			// Writing below a missing parent does not create that parent.
			v["none.x"] = 1;
			Assert.Equal(5, v["values.i"]);
			Assert.Null(v["none"]);
			Assert.True(v.Save("Test/out.yaml"));
			Assert.Equal(5, VMap.Load("Test/out.yaml")["values.i"]);
			v.Dump("Test/dump.txt");
			var dump = File.ReadAllLines(Path.Combine(Game.work, "Program", "Test", "dump.txt"));
			Assert.Contains("values", dump);
			Assert.Contains("    i = 5 (Int32)", dump);
			Assert.Contains("    [0] 3 (Int32)", dump);

			// A missing file gives an empty map rather than an exception.
			Assert.Null(VMap.Load("Test/none.yaml")["values.i"]);
			Assert.Equal("mine", VMap.Load<System.Collections.Generic.Dictionary<string, object>>("Test/vmap.yaml")["later.b"]);
		}

		[Fact]
		public void ValuesBoundToLuaPathsWithFormats()
		{
			var c = Cres.Create("cv");
			c.DoString("t = { b = true, i = 42, d = 1.25, s = 'txt', sub = {} }");
			var b = cvBool.Create(c, "t.b");
			// A bool with no format shows as "1". A format of "off, on" gives the two labels.
			Assert.Equal("1", b.str);
			b.format = "off, on";
			Assert.Equal("on", b.str);
			// A format with three parts or an empty label is ignored and leaves "off, on" in
			// place.
			b.format = "a,b,c";
			b.format = "x, ";
			Assert.Equal("on", b.str);
			b.val = false;
			Assert.Equal("off", b.str);
			// Setting val writes through to the Lua table.
			Assert.False(c.Get<bool>("t.b", out var bv) && bv);

			var i = cvInt.Create(c, "t", "i");
			Assert.Equal(("t.i", "i", 42), (i.path_full, i.name, (int)i.val));
			i.format = "D5";
			Assert.Equal("00042", i.str);
			i.val = 7;
			Assert.Equal(7, c.Get<int>("t.i"));
			var d = cvDouble.Create(c, "t.d");
			d.format = "F3";
			Assert.Equal(1.25.ToString("F3"), d.str);
			Assert.Equal("txt", cvString.Create(c, "t.s").str);
			// Passing false creates a wrapper even for a missing key. Its str is null until a
			// value is set.
			Assert.Null(cvString.Create(c, "t", "none", false).str);

			// A path to a table, a path with a missing parent, and a path with no dot give no
			// wrapper.
			Assert.Null(cvInt.Create(c, "t.sub"));
			Assert.Null(cvInt.Create(c, "none.x"));
			Assert.Null(cvInt.Create(c, "nodot"));
			var n = cvInt.Create(c, "t", "n", false).SetValueIfNotExist(5);
			Assert.Equal(5, n.val);
			// SetValueIfNotExist leaves an existing value alone, so 5 stays.
			n.SetValueIfNotExist(9);
			Assert.Equal(5, c.Get<int>("t.n"));

			var dir = Temp();
			var csv = CsvLogger.Create(dir, "vals");
			csv.AddItem(i);
			csv.AddItem(b);
			// A null item is rejected.
			Assert.False(csv.AddItem(null));
			csv.Write();
			i.val = 8;
			csv.Write();
			// The file name is the base name plus today's date.
			var lines = File.ReadAllLines(Path.Combine(dir, "vals_" + DateTime.Now.ToString("yyyy-MM-dd") + ".csv"));
			Assert.Equal(3, lines.Length);
			// The header row is two empty columns followed by the item names. Each Write adds a
			// row of the items' formatted strings: D5 turns 7 into 00007.
			Assert.Equal(", , i, b", lines[0]);
			Assert.EndsWith(", 00007, off", lines[1]);
			Assert.EndsWith(", 00008, off", lines[2]);
		}

		[Fact]
		public void DateFilesAndWriters()
		{
			var dir = Temp();
			var t = new DateTime(2024, 1, 5, 9, 8, 7);
			var p = DateFile.GetNowFilename(t, dir, DateFile.DirType.YYYYMM, DateFile.FilenameType.DateTime, "log", "x", "txt");
			// With YYYYMM, the file goes in year/month folders, which are created, and the name is
			// prefix_date_time_suffix.
			Assert.Equal(dir + "/2024/01/log_2024-01-05_090807_x.txt", p);
			Assert.True(Directory.Exists(dir + "/2024/01"));
			// A trailing slash is not doubled, and an empty prefix with a null suffix leaves just
			// the date.
			Assert.Equal(dir + "/2024-01-05.txt", DateFile.GetNowFilename(t, dir + "/", DateFile.DirType.None, DateFile.FilenameType.DateOnly, "", null, "txt"));

			var w = CsvWriter.Create(dir + "/w.csv", false);
			w.WriteInt(5);
			w.WriteDouble(1.5, "F2");
			w.WriteString("s");
			w.Next();
			w.delimiter = ';';
			w.WriteString("a");
			w.WriteString("b");
			w.Next();
			// Open while a file is already open fails and sets error_msg. The first file keeps
			// what was written to it.
			Assert.False(w.Open(dir + "/other.csv", false));
			Assert.StartsWith("sc.CsvWriter.Open() : failed", w.error_msg);
			w.Close();
			// Writes after Close fail.
			Assert.False(w.WriteString("late"));
			// Fields are joined by the delimiter plus a space, so switching to ';' gives "a; b".
			Assert.Equal(new[] { "5, " + 1.5.ToString("F2") + ", s", "a; b" }, File.ReadAllLines(dir + "/w.csv"));

			var log = TextLogWriter.Create(dir, "t");
			log.Write("m1");
			log.Write("m2", false);
			var lines = File.ReadAllLines(Path.Combine(dir, "t_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
			Assert.Equal(3, lines.Length);
			// The log starts with a ", " header line. Writing with false leaves out the timestamp
			// columns.
			Assert.Equal(", ", lines[0]);
			Assert.Matches(@"^\d{4}/\d\d/\d\d, \d\d:\d\d:\d\d\.\d{3}, m1$", lines[1]);
			Assert.Equal("m2", lines[2]);

			CsvWriterLog.Write("oops");
			// CsvWriterLog appends to errorlog.txt in the current directory, which the fixture set
			// to Game.work.
			Assert.EndsWith(", oops", File.ReadLines(Path.Combine(Game.work, "errorlog.txt")).Last());
		}
	}
}
