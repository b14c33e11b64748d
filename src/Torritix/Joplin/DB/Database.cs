/*
 * Keeps five in-memory tables as ArrayLists of row objects, and callers choose a table by a
 * case-insensitive name: get, set, actions, boothdd or bootdevice. Most operations find a row
 * through GetIndex, which scans for the first row whose Id or Name matches. Select on the two boot
 * tables takes a zero-based row position instead. Insert and Update take their values by position,
 * in the order of the row constructors, and Synchronize copies one table's rows into another
 * through Update. GetIndex, Select, Insert, Update, Delete and Drop catch every exception and
 * report it only as -1, an empty string or false.
 */
using System;
using System.Collections;
namespace Torritix.Joplin.DB {
	/// <summary>
	/// Provides a simple relational style in-memory database holding BIOS setting name and value information
	/// Supports methods contained widely used in a typical RDBMS. e.g. Insert, Select, Update, Delete.
	/// Only the tables required by Joplin are supported. The generic nature of the Insert and Update routines
	/// could easily support more tables with a few code modifications.
	/// </summary>
	public class Database {
		/// <summary>
		/// Insert and Update compare the length of their value array against these column counts
		/// and do nothing when it differs. Each count must equal the parameter count of its row
		/// constructor: GetSetRow 6, ActionsRow 4, BootHddRow 7, BootDeviceRow 8.
		/// </summary>
		private const int m_NumGetSetTableColumn = 6;
		private const int m_NumActionsTableColumn = 4;
		private const int m_NumBootHddTableColumn = 7;
        private const int m_NumBootDeviceTableColumn = 8;
		
		/// <summary>
		/// Each list holds rows of one type only, because every read casts its items to that type.
		/// The get and set tables share GetSetRow but are separate lists.
		/// </summary>
		private ArrayList m_GetTable;
		private ArrayList m_SetTable;
		private ArrayList m_ActionsTable;
		private ArrayList m_BootDeviceTable;
        private ArrayList m_BootHddTable;

		/// <summary>
		/// Returns the position of the first row whose key matches name, ignoring case. It returns
		/// -1 when nothing matches, when the table name is unknown, or when the scan throws, as it
		/// does for a null name or a null compared field. Get, set and actions rows match on Id or
		/// Name; boot rows match on Name only. Example: with rows (Id "7", Name "Foo") and (Id "8",
		/// Name "7"), looking up "7" returns 0, because the first row's Id matches first.
		/// </summary>
		private int GetIndex(string name, string tableType)
		{
			int propIndex = -1;
			try
			{
				switch (tableType.ToLower())
				{
					case "get":
						for (int i = 0; i < m_GetTable.Count; i++)
						{
							if (name.ToLower() == ((GetSetRow)m_GetTable[i]).Id.ToLower() || name.ToLower() == ((GetSetRow)m_GetTable[i]).Name.ToLower())
							{
								propIndex = i;
								break;
							}
						}
						break;
					case "set":
						for (int i = 0; i < m_SetTable.Count; i++)
						{
							if (name.ToLower() == ((GetSetRow)m_SetTable[i]).Id.ToLower() || name.ToLower() == ((GetSetRow)m_SetTable[i]).Name.ToLower())
							{
								propIndex = i;
								break;
							}
						}
						break;
					case "actions":
						for (int i = 0; i < m_ActionsTable.Count; i++)
						{
							if (name.ToLower() == ((ActionsRow)m_ActionsTable[i]).Id.ToLower() || name.ToLower() == ((ActionsRow)m_ActionsTable[i]).Name.ToLower())
							{
								propIndex = i;
								break;
							}
						}
						break;
					case "boothdd":
						for (int i = 0; i < m_BootHddTable.Count; i++)
						{
							if (name.ToLower() == ((BootHddRow)m_BootHddTable[i]).Name.ToLower())
							{
								propIndex = i;
								break;
							}
						}
						break;
					case "bootdevice":
						for (int i = 0; i < m_BootDeviceTable.Count; i++)
						{
							if (name.ToLower() == ((BootDeviceRow)m_BootDeviceTable[i]).Name.ToLower())
							{
								propIndex = i;
								break;
							}
						}
						break;
				}
			}
			catch
			{
				//just go on
			}
			return propIndex;
		}

		/// <summary>
		/// Synchronizes the Set table with the Get table, or Get table with the Set table.
		/// </summary>
		public void Synchronize(string table1, string table2, Database DB)
		{
			int i = 0;
      
			// Values flow from table2 of this instance into table1 of DB. With ("get", "set"),
			// each row of this Set table updates the row with the same key in DB's Get table, and
			// DB may be this same instance. Rows missing from the target are skipped, not added.
			// Any other pair of names does nothing.
			if (table1.ToLower() == "get" && table2.ToLower() == "set")
			{
				for (i = 0; i < m_SetTable.Count; i++)
				{
					// The values are passed through Update and its errorcode rule, rather than
					// sharing the row object.
					GetSetRow row = (GetSetRow)m_SetTable[i];
                    // The source row's Id is passed both as the lookup key and as the new Id, so
                    // the matched target keeps that Id. Its Name, Value, Outcome and IsChecked are
                    // replaced.
                    DB.Update("get", row.Id, row.Id, row.Name, row.Value, row.Outcome, row.Errorcode, row.IsChecked);
				}
			}
			else if (table1.ToLower() == "set" && table2.ToLower() == "get")
			{
				// The reverse direction: each row of this Get table updates the matching row in
				// DB's Set table.
				for (i = 0; i < m_GetTable.Count; i++)
				{
					GetSetRow row = (GetSetRow)m_GetTable[i];
                    DB.Update("set", row.Id, row.Id, row.Name, row.Value, row.Outcome, row.Errorcode, row.IsChecked);
				}
			}
		}

		/// <summary>
		/// Returns the row count of the named table, or -1 for an unknown name. It has no try
		/// block, so a null tableType throws to the caller.
		/// </summary>
		public int Count(string tableType)
		{
			int count = -1;
			switch (tableType.ToLower())
			{
				case "get":
					count =  m_GetTable.Count;
					break;
				case "set":
					count = m_SetTable.Count;
					break;
				case "actions":
					count = m_ActionsTable.Count;
					break;
				case "boothdd":
					count = m_BootHddTable.Count;
					break;
				case "bootdevice":
					count = m_BootDeviceTable.Count;
					break;
			}
			return count;
		}

		/// <summary>
		/// Wipes out all data of the specified table
		/// </summary>
		public bool Drop(string tableType)
		{
			// An unknown table name also returns true and leaves every table intact. It returns
			// false only when an exception is caught, such as for a null tableType.
			bool retVal = false;
			try
			{
				switch (tableType.ToLower())
				{
					case "get":
						m_GetTable.Clear();
						break;
					case "set":
						m_SetTable.Clear();
						break;
					case "actions":
						m_ActionsTable.Clear();
						break;
					case "boothdd":
						m_BootHddTable.Clear();
						break;
					case "bootdevice":
						m_BootDeviceTable.Clear();
						break;
				}
				retVal = true;
			}
			catch
			{
			}
			return retVal;
		}

        /// <summary>
        /// Removes only the first row GetIndex matches, so duplicate rows need repeated calls. A
        /// true result means no exception was thrown, not that a row was found and removed.
        /// </summary>
        public bool Delete(string tableType, string propName)
        {
            bool retVal = false;
            int propIndex = -1;
            try
            {
                switch (tableType.ToLower())
                {
                    case "get":
                        propIndex = GetIndex(propName, tableType);
                        if (propIndex > -1)
                            m_GetTable.RemoveAt(propIndex);
                        break;
                    case "set":
                        propIndex = GetIndex(propName, tableType);
                        if (propIndex > -1)
                            m_SetTable.RemoveAt(propIndex);
                        break;
                    case "actions":
                        propIndex = GetIndex(propName, tableType);
                        if (propIndex > -1)
                            m_ActionsTable.RemoveAt(propIndex);
                        break;
                    case "boothdd":
                        propIndex = GetIndex(propName, tableType);
                        if (propIndex > -1)
                            m_BootHddTable.RemoveAt(propIndex);
                        break;
                    case "bootdevice":
                        propIndex = GetIndex(propName, tableType);
                        if (propIndex > -1)
                            m_BootDeviceTable.RemoveAt(propIndex);
                        break;
                }
                retVal = true;
            }
            catch
            {
            }
            return retVal;
        }

		/// <summary>
		/// Select the value for the specified column in the specified table at
		/// the specified index. Esentially to Select a single column value at a specified rowID
		/// </summary>
		public string Select(string tableType, string propName, string selectValue)
		{
			// Returns the empty string when the table, row or column name is unknown or any
			// exception is caught. Such a result looks the same as a stored empty string.
			string retValue = "";
			int propIndex = -1;
			try
			{
				switch (tableType.ToLower())
				{
					case "get":
						propIndex = GetIndex(propName, tableType);
						if (propIndex > -1)
						{
							// Column names are compared ignoring case, and a name not listed here
							// leaves the empty default.
							if (selectValue.ToLower() == "id")
							retValue = ((GetSetRow)m_GetTable[propIndex]).Id;
							else if (selectValue.ToLower() == "name")
							retValue = ((GetSetRow)m_GetTable[propIndex]).Name;
							else if (selectValue.ToLower() == "value")
								retValue = ((GetSetRow)m_GetTable[propIndex]).Value;
							else if (selectValue.ToLower() == "outcome")
								retValue = ((GetSetRow)m_GetTable[propIndex]).Outcome;
							else if (selectValue.ToLower() == "errorcode")
								retValue = ((GetSetRow)m_GetTable[propIndex]).Errorcode;
							else if (selectValue.ToLower() == "ischecked")
								retValue = ((GetSetRow)m_GetTable[propIndex]).IsChecked;
						}
						break;
					case "set":
						propIndex = GetIndex(propName, tableType);
						if (propIndex > -1)
						{
							if (selectValue.ToLower() == "id")
								retValue = ((GetSetRow)m_SetTable[propIndex]).Id;
							else if (selectValue.ToLower() == "name")
								retValue = ((GetSetRow)m_SetTable[propIndex]).Name;
							else if (selectValue.ToLower() == "value")
								retValue = ((GetSetRow)m_SetTable[propIndex]).Value;
							else if (selectValue.ToLower() == "outcome")
								retValue = ((GetSetRow)m_SetTable[propIndex]).Outcome;
							else if (selectValue.ToLower() == "errorcode")
								retValue = ((GetSetRow)m_SetTable[propIndex]).Errorcode;
							else if (selectValue.ToLower() == "ischecked")
								retValue = ((GetSetRow)m_SetTable[propIndex]).IsChecked;
						}
						break;
					case "actions":
						propIndex = GetIndex(propName, tableType);
						if (propIndex > -1)
						{
							// Actions rows have no outcome or errorcode column, so asking for
							// either returns the empty string.
							if (selectValue.ToLower() == "id")
								retValue = ((ActionsRow)m_ActionsTable[propIndex]).Id;
							else if (selectValue.ToLower() == "name")
								retValue = ((ActionsRow)m_ActionsTable[propIndex]).Name;
							else if (selectValue.ToLower() == "value")
								retValue = ((ActionsRow)m_ActionsTable[propIndex]).Value;
							else if (selectValue.ToLower() == "ischecked")
								retValue = ((ActionsRow)m_ActionsTable[propIndex]).IsChecked;
						}
						break;
					case "boothdd":
						// Here propName is a zero-based row position, not a name:
						// Select("boothdd", "1", "priority") returns the Priority of the second
						// row. Non-numeric text or a position past the end throws inside the try
						// and yields the empty string. A negative number skips the lookup.
						propIndex = Convert.ToInt32(propName);
						if (propIndex > -1)
						{
							if (selectValue.ToLower() == "name")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).Name;
							else if (selectValue.ToLower() == "index")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).Index;
							else if (selectValue.ToLower() == "priority")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).Priority;
							else if (selectValue.ToLower() == "outcome")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).Outcome;
							else if (selectValue.ToLower() == "errorcode")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).Errorcode;
							else if (selectValue.ToLower() == "ischecked")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).IsChecked;
							else if (selectValue.ToLower() == "isactive")
								retValue = ((BootHddRow)m_BootHddTable[propIndex]).IsActive;
						}
						break;
					case "bootdevice":
						// Uses the same positional lookup as the boothdd case; "status" is the
						// column only this table has.
						propIndex = Convert.ToInt32(propName);
						if (propIndex > -1)
						{
							if (selectValue.ToLower() == "name")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).Name;
							else if (selectValue.ToLower() == "index")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).Index;
							else if (selectValue.ToLower() == "status")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).Status;
							else if (selectValue.ToLower() == "priority")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).Priority;
							else if (selectValue.ToLower() == "outcome")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).Outcome;
							else if (selectValue.ToLower() == "errorcode")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).Errorcode;
							else if (selectValue.ToLower() == "ischecked")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).IsChecked;
							else if (selectValue.ToLower() == "isactive")
								retValue = ((BootDeviceRow)m_BootDeviceTable[propIndex]).IsActive;
						}
						break;
				}
			}
			catch
			{
				//just go on
			}
			return retValue;
		}

		/// <summary>
		/// Table agnostic insert statement. Useful when we don't need to key insertions off the ID.
		/// This assumes the indices of the values match up to those of the table columns order.
		/// Note: The caller MUST know the table name and thus the number of columns, as this Insert()
		/// checks that the number of Columns matches the number of Values provided.
		/// </summary>
		public bool Insert(string tableType, params string[] insertValues)
		{
			// Returns true whenever no exception occurs. That includes a value count that does not
			// match the table and an unknown table name, in both of which nothing is added.
			bool retVal = false;
             
			try
			{
                switch (tableType.ToLower())
                {
                    case "get":
                        // There is no uniqueness check. Inserting an existing Id or Name adds a
                        // second row, and GetIndex-based lookups then reach only the first one.
                        if (insertValues.Length == m_NumGetSetTableColumn)
                        {
                            GetSetRow newRow = new GetSetRow(insertValues[0], insertValues[1], insertValues[2], insertValues[3], insertValues[4], insertValues[5]);
                            m_GetTable.Add(newRow);
                        }
                        break;
                    case "set":
                        if (insertValues.Length == m_NumGetSetTableColumn)
                        {
                            GetSetRow newRow = new GetSetRow(insertValues[0], insertValues[1], insertValues[2], insertValues[3], insertValues[4], insertValues[5]);
                            m_SetTable.Add(newRow);
                        }
                        break;
                    case "actions":
                        if (insertValues.Length == m_NumActionsTableColumn)
                        {
                            ActionsRow newRow = new ActionsRow(insertValues[0], insertValues[1], insertValues[2], insertValues[3]);
                            m_ActionsTable.Add(newRow);
                        }
                        break;
                    case "boothdd":
                        if (insertValues.Length == m_NumBootHddTableColumn)
                        {
                            // Values come in the order name, index, priority, outcome, errorcode,
                            // isChecked, isActive; boot rows carry no Id.
                            BootHddRow newRow = new BootHddRow(insertValues[0], insertValues[1], insertValues[2], insertValues[3], insertValues[4], insertValues[5], insertValues[6]);
                            m_BootHddTable.Add(newRow);
                        }
                        break;
                    case "bootdevice":
                        if (insertValues.Length == m_NumBootDeviceTableColumn)
                        {
                            // Values come in the order name, index, status, priority, outcome,
                            // errorcode, isChecked, isActive.
                            BootDeviceRow newRow = new BootDeviceRow(insertValues[0], insertValues[1], insertValues[2], insertValues[3], insertValues[4], insertValues[5], insertValues[6], insertValues[7]);
                            m_BootDeviceTable.Add(newRow);
                        }
                        break;

                }
				retVal = true;
			}
			catch
			{
				//continue
			}
			return retVal;
		}

		/// <summary>
		/// Updates based off of matching the row's id or name with the propName value; You do not have to provide a value for
		/// every column in the table, but you do have to provide the correct number of columns noting their order.
		/// </summary>
		public bool Update(string tableType, string propName, params string[] newValues)
		{
			// Returns true unless an exception is caught. A missing row, a wrong value count or an
			// unknown table still reports success while changing nothing.
			bool retVal = false;
			int propIndex = -1;
			try
			{
                switch (tableType.ToLower())
                {
                    case "get":
                        if (newValues.Length == m_NumGetSetTableColumn)
                        {
                            // The row is found by propName before any value is written, so
                            // newValues[0] can give it a new Id. Later lookups must then use the
                            // new Id or the new Name.
                            propIndex = GetIndex(propName, tableType);
                            if (propIndex > -1)
                            {
                                ((GetSetRow)m_GetTable[propIndex]).Id = newValues[0];
                                ((GetSetRow)m_GetTable[propIndex]).Name = newValues[1];
                                ((GetSetRow)m_GetTable[propIndex]).Value = newValues[2];
                                ((GetSetRow)m_GetTable[propIndex]).Outcome = newValues[3];
                                // Errorcode is the one column that can be left as it is: null or
                                // "curr", in any case, keeps the stored code, while every other
                                // column is overwritten, even with null. Example: Update("get",
                                // "5", "5", "Foo", "1", "ok", "curr", "true") sets Value "1" and
                                // Outcome "ok" and keeps the earlier errorcode.
                                if (newValues[4] != null && newValues[4].ToLower() != "curr")
                                    ((GetSetRow)m_GetTable[propIndex]).Errorcode = newValues[4];
                                ((GetSetRow)m_GetTable[propIndex]).IsChecked = newValues[5];
                            }
                        }
                        break;
                    case "set":
                        if (newValues.Length == m_NumGetSetTableColumn)
                        {
                            propIndex = GetIndex(propName, tableType);
                            if (propIndex > -1)
                            {
                                ((GetSetRow)m_SetTable[propIndex]).Id = newValues[0];
                                ((GetSetRow)m_SetTable[propIndex]).Name = newValues[1];
                                ((GetSetRow)m_SetTable[propIndex]).Value = newValues[2];
                                ((GetSetRow)m_SetTable[propIndex]).Outcome = newValues[3];
                                if (newValues[4] != null && newValues[4].ToLower() != "curr")
                                    ((GetSetRow)m_SetTable[propIndex]).Errorcode = newValues[4];
                                ((GetSetRow)m_SetTable[propIndex]).IsChecked = newValues[5];
                            }
                        }
                        break;
                    case "actions":
                        if (newValues.Length == m_NumActionsTableColumn)
                        {
                            propIndex = GetIndex(propName, tableType);
                            if (propIndex > -1)
                            {
                                ((ActionsRow)m_ActionsTable[propIndex]).Id = newValues[0];
                                ((ActionsRow)m_ActionsTable[propIndex]).Name = newValues[1];
                                ((ActionsRow)m_ActionsTable[propIndex]).Value = newValues[2];
                                ((ActionsRow)m_ActionsTable[propIndex]).IsChecked = newValues[3];
                            }
                        }
                        break;
                    case "boothdd":
                        if (newValues.Length == m_NumBootHddTableColumn)
                        {
                            // Boot rows are found by Name here, although Select reaches them by
                            // position.
                            propIndex = GetIndex(propName, tableType);
                            if (propIndex > -1)
                            {
                                ((BootHddRow)m_BootHddTable[propIndex]).Name = newValues[0];
                                ((BootHddRow)m_BootHddTable[propIndex]).Index = newValues[1];
                                ((BootHddRow)m_BootHddTable[propIndex]).Priority = newValues[2];
                                ((BootHddRow)m_BootHddTable[propIndex]).Outcome = newValues[3];
                                if (newValues[4] != null && newValues[4].ToLower() != "curr")
                                    ((BootHddRow)m_BootHddTable[propIndex]).Errorcode = newValues[4];
                                ((BootHddRow)m_BootHddTable[propIndex]).IsChecked = newValues[5];
                                ((BootHddRow)m_BootHddTable[propIndex]).IsActive = newValues[6];
                            }
                        }
                        break;
                    case "bootdevice":
                        if (newValues.Length == m_NumBootDeviceTableColumn)
                        {
                            propIndex = GetIndex(propName, tableType);
                            if (propIndex > -1)
                            {
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).Name = newValues[0];
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).Index = newValues[1];
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).Status = newValues[2];
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).Priority = newValues[3];
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).Outcome = newValues[4];
                                // In this table the Status column moves errorcode to position 5,
                                // so the keep-unchanged check looks there.
                                if (newValues[5] != null && newValues[5].ToLower() != "curr")
                                    ((BootDeviceRow)m_BootDeviceTable[propIndex]).Errorcode = newValues[5];
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).IsChecked = newValues[6];
                                ((BootDeviceRow)m_BootDeviceTable[propIndex]).IsActive = newValues[7];
                            }
                        }
                        break;
                }
				retVal = true;
			}
			catch
			{
				//continue
			}
			return retVal;
		}

		/// <summary>
		/// Starts all five tables empty. Until rows are inserted, Count returns 0 and lookups
		/// return -1 or the empty string.
		/// </summary>
		public Database()
		{
			m_GetTable = new ArrayList();
			m_SetTable = new ArrayList();
			m_ActionsTable = new ArrayList();
			m_BootDeviceTable = new ArrayList();
            m_BootHddTable = new ArrayList();
		}
	}
}
