using System;

namespace FormatDefinition.UserControls
{
	/// <summary>
	/// Carries the cell a grid column is about to edit; a CheckEnabledEventHandler sets EnableValue
	/// to say whether the edit may start.
	/// </summary>
	public class DataGridEnableEventArgs : EventArgs
	{
		private int m_row;
		private int m_column;
		private bool m_enableValue;

		public DataGridEnableEventArgs(int row, int column, bool enableValue)
		{
			m_row = row;
			m_column = column;
			m_enableValue = enableValue;
		}

		public int RowNumber
		{
			get { return m_row; }
		}

		public int Column
		{
			get { return m_column; }
		}

		public bool EnableValue
		{
			get { return m_enableValue; }
			set { m_enableValue = value; }
		}
	}
}
