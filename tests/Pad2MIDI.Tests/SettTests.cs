/*
 * These xUnit tests cover Sett: text and byte settings kept under named sets, saving to and
 * loading from files (including auto-save), loading from serialized XML and writers, and copying
 * chosen properties of a Form or a plain object into settings and back. Each test builds its own
 * Sett. Tests that touch disk use unique temporary paths and delete those files at the end.
 */
namespace Pad2MIDI.Tests
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using Pixel.Modular.Engine.Utils;
	using Xunit;

	public class SettTests
	{
		/// <summary>
		/// The property types are Boolean, Int32 and Int64, which are among the type names
		/// Misc.GetObjectFromString converts, plus a float, which is the type
		/// Misc.GetObjectFromData reads.
		/// </summary>
		public class Thing
		{
			public bool On { get; set; }
			public int Count { get; set; }
			public long Big { get; set; }
			public float Ratio { get; set; }
		}

		static string TempPath() {
			// A fresh Guid keeps parallel tests and repeated runs from sharing a file. Nothing is
			// created on disk here.
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
		}

		[Fact]
		public void TextSettingsAreKeptPerSetAndReplaced() {
			Sett sett = new Sett();
			sett.SetSett("color", "red");
			// A second write to the same name replaces the first value instead of adding a row.
			sett.SetSett("color", "blue");
			sett.SetSett("window", "color", "green", new byte[] {});
			Assert.Equal("blue", sett.GetSett("color", "none"));
			Assert.Equal("green", sett.GetSett("window", "color", "none"));
			// A missing name in an existing set and a missing set both give the default.
			Assert.Equal("none", sett.GetSett("window", "size", "none"));
			Assert.Equal("none", sett.GetSett("missing", "color", "none"));
		}

		[Fact]
		public void BinarySettingsComeBackAndUnknownGivesEmpty() {
			Sett sett = new Sett();
			sett.SetSett("key", new byte[] { 1, 2, 3 });
			Assert.Equal(new byte[] { 1, 2, 3 }, sett.GetSettData("key"));
			// The two-argument overload stores into a set named "general", as this lookup shows.
			Assert.Equal(new byte[] { 1, 2, 3 }, sett.GetSettData("general", "key"));
			// A byte-only setting still exists, so its text reads as "" rather than the default.
			Assert.Equal("", sett.GetSett("key", "none"));
			// An unknown name gives an empty array, not null.
			Assert.Empty(sett.GetSettData("other"));
			Assert.Empty(sett.GetSettData("missing", "key"));
		}

		[Fact]
		public void SettingsFileSavesLoadsAndAutoSaves() {
			string path = TempPath();
			Sett sett = new Sett();
			sett.SetSett("name", "value");
			sett.SetSett("key", new byte[] { 9, 8 });
			sett.Save(path);
			Sett loaded = new Sett();
			loaded.Load(path);
			Assert.Equal("value", loaded.GetSett("name", "none"));
			Assert.Equal("", loaded.GetSett("key", "none"));
			Assert.Equal(new byte[] { 9, 8 }, loaded.GetSettData("key"));
			Assert.Empty(loaded.GetSettData("name"));

			string autoPath = TempPath();
			// With auto-save on, loading a path with no file leaves the settings empty. The next
			// SetSett writes the file at once, so the following Load sees "saved" without any Save
			// call.
			Sett auto = new Sett(true);
			auto.Load(autoPath);
			Assert.Equal("none", auto.GetSett("name", "none"));
			auto.SetSett("name", "saved");
			loaded.Load(autoPath);
			Assert.Equal("saved", loaded.GetSett("name", "none"));

			// A value cut inside an emoji cannot be written: the error is reported and the old files stay.
			string cut = "\U0001F600".Substring(0, 1);
			// Taking one char of a character above U+FFFF leaves a lone surrogate. ThrowsAny
			// accepts any ArgumentException subtype, for both the explicit Save and the
			// auto-saving SetSett.
			sett.SetSett("name", cut);
			Assert.ThrowsAny<ArgumentException>(() => sett.Save(path));
			Assert.ThrowsAny<ArgumentException>(() => auto.SetSett("name", cut));
			loaded.Load(path);
			Assert.Equal("value", loaded.GetSett("name", "none"));
			loaded.Load(autoPath);
			Assert.Equal("saved", loaded.GetSett("name", "none"));
			File.Delete(path);
			File.Delete(autoPath);
		}

		[Fact]
		public void XmlTextAndBytesReplaceWhatWasThere() {
			Sett sett = new Sett();
			sett.SetSett("set", "name", "value", new byte[] { 5 });
			Sett other = new Sett();
			other.SetSett("old", "gone");
			// Loading bytes replaces every earlier setting, so "old" is gone.
			other.Load(Encoding.UTF8.GetBytes(sett.SerializeXml()));
			Assert.Equal("none", other.GetSett("old", "none"));
			Assert.Equal("value", other.GetSett("set", "name", "none"));
			Assert.Equal(new byte[] { 5 }, other.GetSettData("set", "name"));

			StringWriter writer = new StringWriter();
			sett.SetSett("set", "name", "next", new byte[] {});
			// Save(ref writer) writes the XML into the StringWriter, which is then read back
			// through its text.
			sett.Save(ref writer);
			other.Load(Encoding.UTF8.GetBytes(writer.ToString()));
			Assert.Equal("next", other.GetSett("set", "name", "none"));

			DataSet dataSet = new DataSet("Data");
			dataSet.Tables.Add("Row").Columns.Add("Cell");
			dataSet.Tables["Row"].Rows.Add("text");
			Assert.Contains("<Cell>text</Cell>", Sett.GetDataSetXmlString(dataSet));
		}

		[Fact]
		public void FormPropertiesAreSavedAndRestored() {
			Sett sett = new Sett();
			Form form = new Form();
			form.Name = "MainForm";
			// Manual placement makes the form keep the Location set here.
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(10, 20);
			form.Size = new Size(300, 200);
			form.WindowState = FormWindowState.Minimized;
			form.Text = "Title";
			// Only the listed properties are stored, and the Form keeps its Text in the same way
			// as the rest. The restored form is given the same Name before LoadControl.
			sett.SaveControl(form, new[] { "Location", "Size", "WindowState", "Text" });
			Form restored = new Form();
			restored.Name = "MainForm";
			sett.LoadControl(restored);
			Assert.Equal(new Point(10, 20), restored.Location);
			Assert.Equal(new Size(300, 200), restored.Size);
			Assert.Equal(FormWindowState.Minimized, restored.WindowState);
			Assert.Equal("Title", restored.Text);
		}

		[Fact]
		public void ObjectPropertiesAreRestoredAndBadTextIsSkipped() {
			Sett sett = new Sett();
			// 1L << 40 is 1099511627776, above Int32.MaxValue, so Big must come back as an Int64.
			// 1.25f is exact in binary, so Equal can compare it directly.
			Thing thing = new Thing { On = true, Count = 42, Big = 1L << 40, Ratio = 1.25f };
			sett.SaveObject(thing, "thing", new[] { "On", "Count", "Big", "Ratio" });
			Thing restored = new Thing();
			sett.LoadObject(restored, "thing");
			Assert.True(restored.On);
			Assert.Equal(42, restored.Count);
			Assert.Equal(1L << 40, restored.Big);
			Assert.Equal(1.25f, restored.Ratio);

			// "many" does not parse as an Int32. LoadObject leaves Count at 7 and throws nothing.
			sett.SetSett("thing", "Count", "many", new byte[] {});
			restored.Count = 7;
			sett.LoadObject(restored, "thing");
			Assert.Equal(7, restored.Count);
		}
	}
}
