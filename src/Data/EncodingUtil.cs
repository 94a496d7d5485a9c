using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using FormatDefinition;

namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for Encoding.
	/// </summary>
	public class EncodingUtil
	{
		public EncodingUtil()
		{

		}
		#region Encoding class related functions

		/// <summary>
		/// Get the appropriate Java encoding counterpart.
		/// </summary>
		/// <param name="e">Windows code page</param>
		public static string GetJavaEncodingString(int e)
		{
			string jenc = "";
			switch (e)
			{
				case 932:
					jenc = "Shift_JIS";
					break;
				case 936:
					jenc = "GBK";
					break;
				case 949:
					jenc = "x-windows-949";
					break;
				case 950:
					jenc = "x-windows-950";
					break;
				case 1250:
					jenc = "windows-1250";
					break;
				case 1251:
					jenc = "windows-1251";
					break;
				case 1252:
					jenc = "windows-1252";
					break;
				case 1254:
					jenc = "windows-1254";
					break;
				case 1253:
					jenc = "windows-1253";
					break;
				case 1255:
					jenc = "windows-1255";
					break;
				case 1256:
					jenc = "windows-1256";
					break;
				case 1257:
					jenc = "windows-1257";
					break;
				case 1258:
					jenc = "windows-1258";
					break;
				case 10002:
					jenc = "Big5";
					break;
				case 20127:
					jenc = "US-ASCII"; // US-ASCII encoding is an alias for the ASCII encoding
					break;
				case 20866:
					jenc = "KOI8-R";
					break;
				case 20936:
					jenc = "x-EUC-CN";
					break;
				case 28591:
					jenc = "ISO-8859-1";
					break;
				case 28592:
					jenc = "ISO-8859-2";
					break;
				case 28593:
					jenc = "ISO-8859-3";
					break;
				case 28594:
					jenc = "ISO-8859-4";
					break;
				case 28595:
					jenc = "ISO-8859-5";
					break;
				case 28596:
					jenc = "ISO-8859-6";
					break;
				case 28597:
					jenc = "ISO-8859-7";
					break;
				case 28598:
					jenc = "ISO-8859-8";
					break;
				case 28599:
					jenc = "ISO-8859-9";  // IBM920
					break;
				case 28605:
					jenc = "ISO-8859-15";
					break;
				case 50222:
					jenc = "ISO-2022-JP";
					break;
				case 50225:
					jenc = "ISO-2022-KR";
					break;
				case 51932:
					jenc = "EUC-JP";
					break;
				case 51949:
					jenc = "EUC-KR";
					break;
				case 54936:
					jenc = "GB18030";
					break;
				case 65001:
					jenc = "UTF-8";  // IBM1208
					break;
				case 70000:
					jenc = "UTF-16";  // UTF-16 byte order mark based
					break;
				case 70001:
					jenc = "UTF-16BE";
					break;
				case 70002:
					jenc = "UTF-16LE";
					break;
				default:
					jenc = "ISO-8859-1";
					break;
			} // end case

			return jenc;
		} // end getJavaEncodingString()
		#endregion

		#region I/O
		/// <summary>
		/// Reads the whole file with the given encoding.
		/// </summary>
		/// <param name="path">path to the file</param>
		/// <param name="encode">encoding value to read</param>
		/// <param name="rm">the resources of this applicaion</param>
		/// <returns>the content of the file</returns>
		public static string ReadFile(string path, int encode, ResourceManager rm)
		{
			TextReader tr = null;
			StringBuilder sb = new StringBuilder();
			System.Text.Encoding en = null;

			try
			{
				// Any code below 70000 goes to Encoding.GetEncoding, which throws for unknown
				// pages; the catch below reports that. Codes above 70002 leave en null.
				if (encode < 70000)
				{
					en = System.Text.Encoding.GetEncoding(encode);
				}
				else if (encode == 70000)
				{
					// Little-endian unless the byte order mark says otherwise.
					en = new System.Text.UnicodeEncoding(false, false);
				}
				else if (encode == 70001)
				{
					en = new System.Text.UnicodeEncoding(true, false);
				}
				else if (encode == 70002)
				{
					en = new System.Text.UnicodeEncoding(false, false);
				}

				// Only 70000 takes the byte order from the byte order mark (little-endian when
				// there is none); the other codes always apply as chosen here.
				tr = new System.IO.StreamReader(path, en, encode == 70000);
				if (encode >= 70000 && encode <= 70002 && tr.Peek() == 0xFEFF)
				{
					// skip the preamble ("0xFFFE" for Unicode, "0xFEFF" for Reverse Unicode)
					tr.Read(new char[1], 0, 1);
				}
				sb.Append(tr.ReadToEnd());
			}
			catch (System.Exception e)
			{
				// A file that cannot be opened or read is reported with its own reason, not as a
				// wrong encoding.
				bool bFileError = e is IOException || e is System.UnauthorizedAccessException;
				string msg = string.Format(rm.GetString("FD_TXT_WRONG_ENCODING_100"), rm.GetString("FD_TXT_ENCODING_"
					+ encode.ToString() +"_60"));
				ExceptionHelper.PopupErrorMessage(bFileError ? e.Message : msg);
				FormFDT main = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
				if (main != null)
				{
					// log in English
					CultureInfo us = new CultureInfo("en");
					msg = rm.GetString("FD_TXT_WRONG_ENCODING_100", us);
					msg = string.Format(msg, rm.GetString("FD_TXT_ENCODING_" + encode.ToString()	+"_60", us));
					main.FDLogger.Write(bFileError ? e.ToString() : msg, TraceLevel.Error);
				}
			}
			finally
			{
				if (tr != null)
				{
					tr.Close();
				}
			}

			return sb.ToString();
		}
		#endregion

		// all supported encodings in xml document
		public static int[] SupportedEncodingList = new int[] {
					932, 936, 949, 950, // multibytes
					1250, 1251, 1252, 1253, 1254, 1255, 1256, 1257, 1258,
					10002, 20127, 20866, 20936,
					28591, 28592, 28593, 28594, 28595, 28596, 28597, 28598, 28599, 28605,
					50222, 50225, 51932, 51949, 54936, 
					65001, 70000, 70001, 70002
					};
	}
}
