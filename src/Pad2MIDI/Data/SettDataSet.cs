/*
 * Keeps named groups of settings and their entries in two linked tables that can be written to and
 * read from XML as one document. A group row must exist before its entries, because each new entry
 * copies that group's generated key through SetParentRow. Both tables override GetRowType and
 * NewRowFromBuilder, so NewRow and GetChildRows hand back the typed row classes that the casts in
 * this file rely on.
 */
namespace Pad2MIDI.Data
{
	using System;
	using System.Data;

	/// <summary>
	/// Typed DataSet behind Sett: SettingsSet rows (Name), each holding its Settings rows (Name,
	/// Value, DataValue) through a nested relation, so the XML keeps a set's settings inside it.
	/// The key columns are hidden and numbered on their own.
	/// </summary>
	public class SettDataSet : DataSet
	{
		SettingsSetDataTable tableSettingsSet = new SettingsSetDataTable();
		SettingsDataTable tableSettings = new SettingsDataTable();

		public SettDataSet() {
			this.DataSetName = "SettDataSet";
			this.Tables.Add(tableSettingsSet);
			this.Tables.Add(tableSettings);
			// Adding this relation with the default constructor also makes the parent key unique.
			// A child key must then be null or match an existing group.
			DataRelation relation = new DataRelation("SettingsSet_Settings", tableSettingsSet.Columns["SettingsSet_Id"], tableSettings.Columns["SettingsSet_Id"]);
			// Nesting makes WriteXml put each Settings element inside its SettingsSet element.
			// ReadXml uses that nesting to rebuild the link.
			relation.Nested = true;
			this.Relations.Add(relation);
		}

		public SettingsSetDataTable SettingsSet {
			get { return tableSettingsSet; }
		}
		public SettingsDataTable Settings {
			get { return tableSettings; }
		}

		public class SettingsSetDataTable : DataTable
		{
			public SettingsSetDataTable() : base("SettingsSet") {
				DataColumn id = this.Columns.Add("SettingsSet_Id", typeof(int));
				// AutoIncrement fills the key as each row is created, counting from the default
				// seed of 0 in steps of 1. Callers never set it.
				id.AutoIncrement = true;
				id.ColumnMapping = MappingType.Hidden;
				this.Columns.Add("Name", typeof(string));
			}
			public SettingsSetRow AddSettingsSetRow(string name){
				// The cast holds because NewRowFromBuilder below builds a SettingsSetRow.
				SettingsSetRow row = (SettingsSetRow) this.NewRow();
				row["Name"] = name;
				this.Rows.Add(row);
				return row;
			}
			protected override Type GetRowType() {
				return typeof(SettingsSetRow);
			}
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
				return new SettingsSetRow(builder);
			}
		}

		public class SettingsDataTable : DataTable
		{
			public SettingsDataTable() : base("Settings") {
				this.Columns.Add("Name", typeof(string));
				this.Columns.Add("Value", typeof(string));
				this.Columns.Add("DataValue", typeof(byte[]));
				this.Columns.Add("SettingsSet_Id", typeof(int)).ColumnMapping = MappingType.Hidden;
			}
			public SettingsRow AddSettingsRow(string name, string value, SettingsSetRow parent, byte[] dataValue){
				SettingsRow row = (SettingsRow) this.NewRow();
				row.Name = name;
				row.Value = value;
				row.DataValue = dataValue;
				// SetParentRow copies the parent's SettingsSet_Id into this row. That link is what
				// GetSettingsRows and the nested XML follow.
				row.SetParentRow(parent);
				this.Rows.Add(row);
				return row;
			}
			protected override Type GetRowType() {
				return typeof(SettingsRow);
			}
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
				return new SettingsRow(builder);
			}
		}

		public class SettingsSetRow : DataRow
		{
			internal SettingsSetRow(DataRowBuilder builder) : base(builder) {
			}
			public SettingsRow[] GetSettingsRows(){
				// The array cast works because DataTable types the child-row array by the child
				// table's GetRowType, which is SettingsRow.
				return (SettingsRow[]) this.GetChildRows("SettingsSet_Settings");
			}
		}

		public class SettingsRow : DataRow
		{
			internal SettingsRow(DataRowBuilder builder) : base(builder) {
			}
			/// <summary>
			/// Each getter casts the raw cell, so a cell holding DBNull throws InvalidCastException
			/// instead of returning null.
			/// </summary>
			public string Name {
				get { return (string) this["Name"]; }
				set { this["Name"] = value; }
			}
			public string Value {
				get { return (string) this["Value"]; }
				set { this["Value"] = value; }
			}
			public byte[] DataValue {
				get { return (byte[]) this["DataValue"]; }
				set { this["DataValue"] = value; }
			}
		}
	}
}
