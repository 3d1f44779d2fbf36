namespace SettExample
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Pixel.Modular.Engine.Utils;

	/// <summary>
	/// SettExample &lt;settings file&gt; [x y width height]: counts its runs and remembers a
	/// window's Location and Size in the settings file.
	/// </summary>
	class Program
	{
		static void Main(string[] args) {
			string path = args[0];
			Sett sett = new Sett();
			sett.Load(path);
			int runs = int.Parse(sett.GetSett("runs", "0")) + 1;
			sett.SetSett("runs", runs.ToString());

			Form form = new Form();
			form.Name = "MainForm";
			sett.LoadControl(form);
			Console.WriteLine("run " + runs + ", Location " + form.Location + ", Size " + form.Size);
			if ( args.Length == 5 ) {
				form.Location = new Point(int.Parse(args[1]), int.Parse(args[2]));
				form.Size = new Size(int.Parse(args[3]), int.Parse(args[4]));
			}
			sett.SaveControl(form, new[] { "Location", "Size", "WindowState" });
			sett.Save(path);
		}
	}
}
