using System; 
using System.Runtime.InteropServices; 
using System.Windows.Forms; 

namespace FormatDefinition.Utility
{ 
	/// <summary>
	/// Field order and 32-bit widths must match the native FLASHWINFO layout that FlashWindowEx
	/// reads.
	/// </summary>
	public struct FLASHWINFO 
	{ 
		public Int32 cbSize; //The size of the structure in bytes. 
		public IntPtr hwnd; //A Handle to the Window to be Flashed. The window can be either opened or minimized. 
		public Int32 dwFlags; //The Flash Status. 
		public Int32 uCount; // number of times to flash the window 
		public Int32 dwTimeout; //The rate at which the Window is to be flashed, in milliseconds. If Zero, the function uses the default cursor blink rate. 
	} 
	
	public class FlashWindowWin32 
	{ 
		#region Win32 API constants and structs 
		// Flash the window caption. 
		const Int32 FLASHW_CAPTION = 0x00000001; 
		// Flash the taskbar button. 
		const Int32 FLASHW_TRAY = 0x00000002; 
		/// <summary>
		/// 0x5 combines FLASHW_CAPTION (0x1) with 0x4.
		/// </summary>
		const Int32 FLASHW_TIMERNOFG = 0x00000005; 
		// Flash both the window caption and the taskbar button. 
		const Int32 FLASHW_ALL = (FLASHW_CAPTION | FLASHW_TRAY); 
		#endregion Win32 API constants and structs 
		
		[DllImport("user32.dll")] 
		static extern Int32 FlashWindowEx(ref FLASHWINFO pfwi); 

		/* 
		* Flashes the Window of the Form specified for the specified number of Times 
		* Params: 
		* form - The form, whose associated window will be flashed. 
		* null throws a NullReference Exception. 
		* */ 
		public static void FlashWindow(Form form) 
		{ 
			// Make a FLASHWINFO struct and set its parameters. 
			FLASHWINFO fInfo = new FLASHWINFO(); 
			//The size of the structure in bytes. 
			fInfo.cbSize = (Int32)Marshal.SizeOf(fInfo); 
			//A Handle to the Window to be Flashed. The window can be either opened or minimized. 
			fInfo.hwnd = form.Handle; 
			//Flash both the window caption and the taskbar button. 
			fInfo.dwFlags = FLASHW_ALL; 
			//Flash the window three times. 
			fInfo.uCount = 3; 
			//The rate at which the window is to be flashed, in milliseconds. 
			//If Zero, the function uses the default cursor blink rate. 
			fInfo.dwTimeout = 1000; 
			// Any exception from the native call is swallowed, so the caller never learns that
			// flashing failed.
			try 
			{ 
				FlashWindowEx(ref fInfo); 
			} 
			catch(Exception ) 
			{ 
				//Just swallow it. Flashing is a cosmetic functionality, and 
				//should not hinder an application. 
			} 
		} 
	} 
}
