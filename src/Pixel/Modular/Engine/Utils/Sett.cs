/*
 * Keeps named settings in an in-memory typed DataSet: each group row in SettingsSet owns Settings
 * rows that hold a name, a text Value and a binary DataValue, and "general" is the default group.
 * SetSett, GetSett and GetSettData read and write single entries. SaveObject and LoadObject use
 * reflection to copy chosen properties of an object into and out of a group named after it. Load
 * and Save move the whole set to and from XML, and Load(string) also fixes the file that autoSave
 * and the parameterless Load use.
 */
namespace Pixel.Modular.Engine.Utils
{
	using System;
	using System.IO;
	using Pad2MIDI.Properties;
	using System.Text;
	using System.Data;
	using System.Globalization;
	using Pad2MIDI.Utils;
	using System.Windows.Forms;
		
	public class Sett : IDisposable
	{
		
		/// <summary>
		/// This file is the target of autoSave and of Load(); the relative name resolves against
		/// the current directory until Load(string) replaces it.
		/// </summary>
		string fileName = "settings.xml";
		private Pad2MIDI.Data.SettDataSet settDataSet = new Pad2MIDI.Data.SettDataSet();
		/// <summary>
		/// When true, SetSett and SaveObject write the whole set to fileName after each change.
		/// </summary>
		bool autoSave = false;

		public Sett() {
			autoSave = false;
		}
		/// <summary>
		/// Nulling the field makes a second call do nothing.
		/// </summary>
		public void Dispose() {
			if ( settDataSet != null ) {
				settDataSet.Dispose();
				settDataSet = null;
			}
		}

		public Sett(bool auto) {
			autoSave = auto;
		}

		/// <summary>
		/// DataTable.Select takes a filter expression in which string literals sit in single
		/// quotes, so an embedded quote is doubled: a name like it's becomes the filter Name =
		/// 'it''s'.
		/// </summary>
		private static string EscapeFilterValue(string value){
			if ( value == null )
				return null;
			return value.Replace("'", "''");
		}

		public void SetSett(string propName, string val){
			this.SetSett("general", propName, val, new byte[] {});
		}
		public void SetSett(string propName, byte[] valData){
			this.SetSett("general", propName, "", valData);
		}

		/// <summary>
		/// Finds the group by name and creates it when absent, then updates the entry named
		/// propName in place or adds it, so this path keeps one entry per name. Both Value and
		/// DataValue are written, so the two-argument overloads clear whichever one they do not
		/// set. When two groups share setName, nothing is stored.
		/// </summary>
		public void SetSett(string setName, string propName, string val, byte[] valData){
			DataRow[] dr = settDataSet.SettingsSet.Select("Name = '" + EscapeFilterValue(setName) + "'");
			Pad2MIDI.Data.SettDataSet.SettingsSetRow settingsSetRow = null;
			if ( dr.Length == 0){
				dr = new DataRow[] { settDataSet.SettingsSet.AddSettingsSetRow(setName) };
			}
			if ( dr.Length == 1 ){
				settingsSetRow = (Pad2MIDI.Data.SettDataSet.SettingsSetRow) dr[0];
				// ищим по настройкам
				bool foundSettg = false;
				Pad2MIDI.Data.SettDataSet.SettingsRow settRow = null;
				// Смотрим по строкам в сете и ищим заданный объект
				foreach( Pad2MIDI.Data.SettDataSet.SettingsRow currSetting in settingsSetRow.GetSettingsRows()) {
					if ( currSetting.Name == propName ) {
						foundSettg = true;
						settRow = currSetting;
						break;
					}
				}
				if ( foundSettg ) {
					settRow.Value = val;
					settRow.DataValue = valData;
				} else {
					settDataSet.Settings.AddSettingsRow(propName, val, settingsSetRow, valData);
				}
				if ( autoSave ) {
					settDataSet.AcceptChanges();
					this.Save(fileName);
				}

			}
		}

		public byte[] GetSettData(string propName){
			return this.GetSettData("general", propName);
		}
		/// <summary>
		/// Returns the DataValue of the first matching entry; a missing or duplicated group, or an
		/// absent entry, gives an empty array.
		/// </summary>
		public byte[] GetSettData(string setName, string propName){
			DataRow[] dr = settDataSet.SettingsSet.Select("Name = '" + EscapeFilterValue(setName) + "'");
			Pad2MIDI.Data.SettDataSet.SettingsSetRow settingsSetRow = null;
			if ( dr.Length == 1 ){
				settingsSetRow = (Pad2MIDI.Data.SettDataSet.SettingsSetRow) dr[0];
				// ищим по настройкам
				foreach( Pad2MIDI.Data.SettDataSet.SettingsRow currSetting in settingsSetRow.GetSettingsRows()) {
					if ( currSetting.Name == propName ) {
						return currSetting.DataValue;
					}
				}
				
			}
			return new byte[] {};
		}


		public string GetSett(string propName, string defaultValue){
			return this.GetSett("general", propName, defaultValue);
		}
		/// <summary>
		/// Returns defaultValue when the group is missing, appears more than once, or has no entry
		/// named propName; otherwise the first matching row wins.
		/// </summary>
		public string GetSett(string setName, string propName, string defaultValue){
			string returnValue = defaultValue;
			DataRow[] dr = settDataSet.SettingsSet.Select("Name = '" + EscapeFilterValue(setName) + "'");
			Pad2MIDI.Data.SettDataSet.SettingsSetRow settingsSetRow = null;
			if ( dr.Length == 1 ){
				settingsSetRow = (Pad2MIDI.Data.SettDataSet.SettingsSetRow) dr[0];
				// ищим по настройкам
				foreach( Pad2MIDI.Data.SettDataSet.SettingsRow currSetting in settingsSetRow.GetSettingsRows()) {
					if ( currSetting.Name == propName ) {
						returnValue = currSetting.Value;
						break;
					}
				}
			}
			return returnValue;
		}
		public string SerializeXml()
		{
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture);
			settDataSet.WriteXml(sw);
			sw.Close();

			return sb.ToString();
		}

		/// <summary>
		/// Грузит настройки в строку
		/// </summary>
		public void Save(ref StringWriter writer){
			settDataSet.WriteXml(writer, XmlWriteMode.IgnoreSchema);
		}

		/// <summary>
		/// Грузит настройки в файл
		/// </summary>
		/// <param name="filePath"></param>
		public void Save(string filePath){
			// Written beside the old file first, so a failed write keeps the old file and is
			// reported to the caller.
			string tempPath = filePath + ".tmp";
			try{
				settDataSet.WriteXml(tempPath, XmlWriteMode.IgnoreSchema);
			}
			catch( Exception ){
				// The partial temporary file is removed, and throw; rethrows the original
				// exception with its stack trace.
				if ( System.IO.File.Exists(tempPath) )
					System.IO.File.Delete(tempPath);
				throw;
			}
			// File.Move refuses an existing destination, so the old file is deleted first.
			if ( System.IO.File.Exists(filePath) )
				System.IO.File.Delete(filePath);
			System.IO.File.Move(tempPath, filePath);
		}

		/// <summary>
		/// Грузит настройки из байт-потока	
		/// </summary>
		public void Load(byte[]data){
			
			// Clearing first makes the byte content replace the current settings; StreamReader
			// detects the encoding from a byte-order mark and otherwise reads UTF-8.
			settDataSet.Clear();

			System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
			System.IO.TextReader reader = new StreamReader(stream);
			settDataSet.ReadXml(reader, XmlReadMode.IgnoreSchema);
			reader.Dispose();
			stream.Dispose();
		}

		/// <summary>
		/// Грузит настройки из файла
		/// </summary>
		/// <param name="filePath"></param>
		public void Load(string filePath){

			settDataSet.Clear();
			if ( File.Exists(filePath) )
				settDataSet.ReadXml(filePath, XmlReadMode.IgnoreSchema);
			// Set even when the file is absent, which leaves the set empty, so a later autoSave
			// creates the file at this path.
			this.fileName = filePath;
		}
		/// <summary>
		/// Грузит настройки из установленного файла
		/// </summary>
		public void Load(){
			// Unlike the other Load overloads, this one does not clear the set before reading.
			if ( File.Exists(fileName) )
				settDataSet.ReadXml(fileName, XmlReadMode.IgnoreSchema);
		}

		/// <summary>
		/// Applies a group only when it is found exactly once; each entry sets the public property
		/// of obj with the same name, and entries without such a property are skipped.
		/// </summary>
		public void LoadObject(object obj, string objName){
			DataRow[] dr = settDataSet.SettingsSet.Select("Name = '" + EscapeFilterValue(objName) + "'");
			Pad2MIDI.Data.SettDataSet.SettingsSetRow settingsSetRow = null;
			if ( dr.Length == 1 ){
				settingsSetRow = (Pad2MIDI.Data.SettDataSet.SettingsSetRow) dr[0];
				Type type = obj.GetType();
				// Смотрим по строкам в сете и ищим заданный объект
				foreach( Pad2MIDI.Data.SettDataSet.SettingsRow currSetting in settingsSetRow.GetSettingsRows()) {
					System.Reflection.PropertyInfo pi = type.GetProperty(currSetting.Name);
					if ( pi != null ) {
						object value = null;
						// The current value is passed to the converter only for a property whose
						// type is named ObjectTransform; other types get null there.
						if ( pi.PropertyType.Name == "ObjectTransform" ) {
							value = pi.GetValue(obj, new object[] {});					
						} 
						object setValue = null;
						// The "_od" marker written by SaveObject for Single properties means the
						// value is held as bytes in DataValue; an empty DataValue falls back to
						// parsing the text.
						if ( currSetting.Value == "_od" &&  currSetting.DataValue.Length > 0 ) {
							setValue = Pad2MIDI.Utils.Misc.GetObjectFromData(currSetting.DataValue, pi.PropertyType, value);
						} else {
							setValue = Pad2MIDI.Utils.Misc.GetObjectFromString(currSetting.Value, pi.PropertyType, value);					
						}
						// A null result from the converter leaves the property as it is; a
						// read-only property is only reported to debug output.
						if ( setValue != null ) {
							if ( pi.CanWrite ) 
								pi.SetValue(obj, setValue, new object[] {});
							else 
								System.Diagnostics.Debug.WriteLine("Object Load: Could no assign property: " + pi.Name);
						}
					}
				}
			}
		}
		/// <summary>
		/// The control's Name is the group name, so controls that share a Name share one group.
		/// </summary>
		public void LoadControl(Control cont){
			this.LoadObject(cont, cont.Name);
		}
		

		/// <summary>
		/// Replaces the whole group: old entries are deleted and committed before the new ones are
		/// added, so a property left out of propNames is no longer stored.
		/// </summary>
		public void SaveObject(object obj, string objName, string[] propNames){
			
			DataRow[] dr = settDataSet.SettingsSet.Select("Name = '" + EscapeFilterValue(objName) + "'");
			Pad2MIDI.Data.SettDataSet.SettingsSetRow settingsSetRow = null;
			if ( dr.Length == 1 ){
				settingsSetRow = (Pad2MIDI.Data.SettDataSet.SettingsSetRow) dr[0];
			} else {
				settingsSetRow = settDataSet.SettingsSet.AddSettingsSetRow(objName);
			}
			
			//удаляем предыдущие настройки
			foreach (Pad2MIDI.Data.SettDataSet.SettingsRow currSrow in settingsSetRow.GetSettingsRows() ){
				currSrow.Delete();
			}
			// к изменениям применим только удаление
			settDataSet.AcceptChanges();
			
			// записываем заданные 
			Type objType = obj.GetType();
			foreach( string propName in propNames ) {
				System.Reflection.PropertyInfo pi = objType.GetProperty(propName);
				if ( pi != null ) {
					// Types are matched by their short name only; a property of any other type, or
					// a name with no public property, is skipped without notice.
					switch (pi.PropertyType.Name){
							
						case "Point":
							settDataSet.Settings.AddSettingsRow(pi.Name, Misc.GetStringFromValue(pi.GetValue(obj, new object[] {})), settingsSetRow, new byte[] {});
							break;
						case "Size":
							settDataSet.Settings.AddSettingsRow(pi.Name, Misc.GetStringFromValue(pi.GetValue(obj, new object[] {})), settingsSetRow, new byte[] {});
							break;
						case "FormWindowState":
							settDataSet.Settings.AddSettingsRow(pi.Name, pi.GetValue(obj, new object[] {}).ToString(), settingsSetRow, new byte[] {});
							break;
						case "Boolean":
							settDataSet.Settings.AddSettingsRow(pi.Name, pi.GetValue(obj, new object[] {}).ToString(), settingsSetRow, new byte[] {});
							break;
						case "String":
							settDataSet.Settings.AddSettingsRow(pi.Name, pi.GetValue(obj, new object[] {}).ToString(), settingsSetRow, new byte[] {});
							break;
						case "Int64":
						case "Int32":
							settDataSet.Settings.AddSettingsRow(pi.Name, pi.GetValue(obj, new object[] {}).ToString(), settingsSetRow, new byte[] {});
							break;
						case "Single":
							float fVal = (float) pi.GetValue(obj, new object[] {});
							// Single is stored as bytes from Conv.SingleData, and "_od" stands in
							// Value so that LoadObject decodes DataValue instead of the text.
							settDataSet.Settings.AddSettingsRow(pi.Name, "_od", settingsSetRow, Conv.SingleData(fVal));
							break;
					}
				}
			}
			if ( autoSave )
				this.Save(fileName);
		}
		public void SaveControl(Control cont, string[] propNames){
			this.SaveObject(cont, cont.Name, propNames);
		}
		/// <summary>
		/// Writes the rows of any DataSet as XML without a schema and returns the text collected in
		/// sb.
		/// </summary>
		public static string GetDataSetXmlString(DataSet dataSet)
		{
			StringBuilder sb = new StringBuilder();
			TextWriter sw = new StringWriter(sb);
			dataSet.WriteXml(sw, XmlWriteMode.IgnoreSchema);
			sw.Dispose();		
			
			return sb.ToString();
		}
		

	}
}
