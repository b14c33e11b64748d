/*
 * Defines the four row types that Database stores: one shared by the get and set tables, one for
 * actions and one for each boot table. Every field is a string, flags and numbers included. Each
 * constructor takes its values in the same order that Database.Insert and Update read them from
 * their value arrays. The properties are plain read-write accessors, so Database changes a stored
 * row in place rather than replacing it.
 */
using System;

namespace Torritix.Joplin.DB
{
	/// <summary>
	/// Contains the get and set fields that represent
	/// generic table rows containing bios name, value, outcome, and errorcode.
	/// </summary>
	public class GetSetRow
	{
		private string m_Id;
		private string m_Name;
		private string m_Value;
		private string m_Outcome;
		private string m_Errorcode;
		/// <summary>
		/// Held as text like every other column, because Database passes all values as strings.
		/// </summary>
		private string m_IsChecked;

		public string Id
		{
			get{return m_Id;} set{m_Id = value;}
		}

		public string Name
		{
			get{return m_Name;}set{m_Name = value;}
		}

		public string Value
		{
			get{return m_Value;}set{m_Value = value;}
		}

		public string Outcome
		{
			get{return m_Outcome;}set{m_Outcome = value;}
		}

		public string Errorcode
		{
			get{return m_Errorcode;}set{m_Errorcode = value;}
		}

		public string IsChecked
		{
			get{return m_IsChecked;}set{m_IsChecked=value;}
		}

		/// <summary>
		/// The parameter order id, name, value, outcome, errorcode, isChecked is the column order
		/// Database uses for this row. Reordering it would shift every positional Insert and
		/// Update.
		/// </summary>
		public GetSetRow(string id, string name, string val, string outcome, string errorcode, string isChecked)
		{
			m_Id = id;
			m_Name = name;
			m_Value = val;
			m_Outcome = outcome;
			m_Errorcode = errorcode;
			m_IsChecked = isChecked;
		}
	}
	
	/// <summary>
	/// Row of the actions table. It has the id, name, value and isChecked columns of GetSetRow but
	/// no outcome or errorcode, so Database.Update applies no errorcode-keeping rule to it.
	/// </summary>
	public class ActionsRow
	{
		private string m_Id;
		private string m_Name;
		private string m_Value;
		private string m_IsChecked;

		public string Id
		{
			get{return m_Id;}set{m_Id = value;}
		}

		public string Name
		{
			get{return m_Name;}set{m_Name = value;}
		}

		public string Value
		{
			get{return m_Value;}set{m_Value = value;}
		}

		public string IsChecked
		{
			get{return m_IsChecked;}set{m_IsChecked=value;}
		}

		public ActionsRow(string id, string name, string val, string isChecked)
		{
			m_Id = id;
			m_Name = name;
			m_Value = val;
			m_IsChecked = isChecked;
		}
	}
	
	/// <summary>
	/// Row of the boothdd table. It has no Id, so Database finds it by Name in Update and Delete
	/// and by list position in Select.
	/// </summary>
	public class BootHddRow
	{
		private string m_Name;
		private string m_Index;
		private string m_Priority;
		private string m_Outcome;
		private string m_Errorcode;
		private string m_IsChecked;
		private string m_IsActive;

		public string Name
		{
			get{return m_Name;}set{m_Name = value;}
		}

		public string Index
		{
			get{return m_Index;}set{m_Index = value;}
		}

		public string Priority
		{
			get{return m_Priority;}set{m_Priority = value;}
		}

		public string Outcome
		{
			get{return m_Outcome;}set{m_Outcome = value;}
		}

		public string Errorcode
		{
			get{return m_Errorcode;}set{m_Errorcode = value;}
		}

		public string IsChecked
		{
			get{return m_IsChecked;}set{m_IsChecked=value;}
		}

		public string IsActive
		{
			get{return m_IsActive;}set{m_IsActive=value;}
		}

		public BootHddRow(string name, string index, string priority, string outcome, string errorcode, string isChecked, string isActive)
		{
			m_Name = name;
			m_Index = index;
			m_Priority = priority;
			m_Outcome = outcome;
			m_Errorcode = errorcode;
			m_IsChecked = isChecked;
			m_IsActive = isActive;
		}
	}

    /// <summary>
    /// Row of the bootdevice table. It is like BootHddRow but has a Status column third, which
    /// moves errorcode to the sixth position in Database's value arrays.
    /// </summary>
    public class BootDeviceRow
    {
        private string m_Name;
        private string m_Index;
        private string m_Status;
        private string m_Priority;
        private string m_Outcome;
        private string m_Errorcode;
        private string m_IsChecked;
        private string m_IsActive;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        public string Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public string Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public string Outcome
        {
            get { return m_Outcome; }
            set { m_Outcome = value; }
        }

        public string Errorcode
        {
            get { return m_Errorcode; }
            set { m_Errorcode = value; }
        }

        public string IsChecked
        {
            get { return m_IsChecked; }
            set { m_IsChecked=value; }
        }

        public string IsActive
        {
            get { return m_IsActive; }
            set { m_IsActive = value; }
        }

        public BootDeviceRow(string name, string index, string status, string priority, string outcome, string errorcode, string isChecked, string isActive)
        {
            m_Name = name;
            m_Index = index;
            m_Status = status;
            m_Priority = priority;
            m_Outcome = outcome;
            m_Errorcode = errorcode;
            m_IsChecked = isChecked;
            m_IsActive = isActive;
        }
    }
}
