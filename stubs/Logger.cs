// Small working replacement of the add-on logging library (namespace SAPB1.Addon), which is not
// available here. It appends time-stamped lines to a log file in the program's temporary folder.
using System;
using System.Diagnostics;
using System.IO;

namespace SAPB1.Addon
{
	public class Logger
	{
		private static readonly Logger s_logger = new Logger();
		private readonly string m_path;

		private Logger()
		{
			// A folder named after the add-on in the temporary folder.
			string tempDir = Environment.GetEnvironmentVariable("temp");
			if (tempDir == null || tempDir.Length == 0)
			{
				tempDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)).Parent.FullName + "\\temp";
			}
			tempDir += @"\FormatDefinition";
			Directory.CreateDirectory(tempDir);
			m_path = tempDir + "\\FormatDefinition.log";
		}

		public static Logger GetLogger()
		{
			return s_logger;
		}

		public void Write(string message, TraceLevel level)
		{
			string line = level == TraceLevel.Off ? message
				: DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message;
			lock (this)
			{
				File.AppendAllText(m_path, line + Environment.NewLine);
			}
		}
	}
}
