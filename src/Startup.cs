using System;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using SAPbouiCOM;

namespace FormatDefinition
{
	//Represent the SAP Addon Startup Class
	public class Startup 
	{
		
		#region == local Sap Objects==
		/// <summary>
		/// Every member is static, so one UI API connection serves all the form threads started
		/// from the menu.
		/// </summary>
		private static SAPbouiCOM.Application SBO_Application;
		#endregion
		#region == All Opened forms ==
		/// <summary>
		/// Keyed by the name of the thread that opened the form. A Hashtable is used from several
		/// threads here, but it only allows a single writer at a time, so writers and the shutdown
		/// enumeration lock its SyncRoot.
		/// </summary>
		private static Hashtable htAllFDForms = new Hashtable();
		public static Hashtable AllFDForms{get{return htAllFDForms;}}
		#endregion
		[STAThread]
		static void Main()
		{
			SetApplication();
			AddMenuItems();
			SBO_Application.MenuEvent += SBO_Application_MenuEvent;
			SBO_Application.AppEvent += SBO_Application_AppEvent;
			System.Windows.Forms.Application.Run();
		}
		//creates the conection with SAP
		//All other Objects are retrived using this connection
		//!!must be called before any other object is referenced
		private static void SetApplication()
		{
			SAPbouiCOM.SboGuiApi SboGuiApi = null;
			string sConnectionString = null;

			SboGuiApi = new SAPbouiCOM.SboGuiApi();
			// Index 1 is the first argument after the program path, so a launch with no arguments
			// throws here, before the try block.
			sConnectionString = Convert.ToString(Environment.GetCommandLineArgs().GetValue(1));
			try
			{
				SboGuiApi.AddonIdentifier = "<ADDON_IDENTIFIER>";
				SboGuiApi.Connect(sConnectionString);
				SBO_Application = SboGuiApi.GetApplication(-1);
			}
			catch (Exception ex)
			{
				String sErrMsg;
				sErrMsg= ex.Message;
				// The exception message is overwritten, so every connection failure is shown as a
				// licence problem.
				sErrMsg = "Connection license not valid";
				System.Windows.Forms.MessageBox.Show(sErrMsg, "SAP Business One Format Definition", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
				// The add-on cannot work without the connection, so the process exits instead of
				// continuing with a null application.
				Environment.Exit(0);
			}
		}
		//Adds menu for use availablitly in SAP
		private static void AddMenuItems() 
		{
			// Get the menu collection
			Menus oMenus = null;
			SAPbouiCOM.MenuItem oMenuItem = null;
			oMenus = SBO_Application.Menus;
			MenuCreationParams oCreationPackage = null;
			oCreationPackage = (MenuCreationParams)(SBO_Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams));
			// The new popup is created under the existing menu with this UID. AddMenuItems and
			// RemoveMenuItems must use the same parent.
			oMenuItem = SBO_Application.Menus.Item("4864");		
			oCreationPackage.Type = BoMenuType.mt_POPUP;
			oCreationPackage.UniqueID = "FDSubMenu";
			oCreationPackage.String = "Format Definition";
			oCreationPackage.Enabled = true;
			oCreationPackage.Position = 15;
			oMenus = oMenuItem.SubMenus;
			try
			{
				// Removing the popup before adding it lets this method run again after a language
				// change without adding a duplicate entry.
				if(oMenus.Exists("FDSubMenu"))
				{
					oMenus.RemoveEx("FDSubMenu");
				}
				oMenus.AddEx(oCreationPackage);
			}
			catch
			{
				SBO_Application.MessageBox("Menu Already Exists", 1, "Ok", "",""); 
			}
		}
		//removes the menu
		//should be called before Addon terminates
		private static void RemoveMenuItems()
		{
			SAPbouiCOM.MenuItem mItem;
			Menus oMenus;
			mItem = SBO_Application.Menus.Item("4864");

			oMenus = mItem.SubMenus;
			if (oMenus.Exists("FDSubMenu"))
			{
				oMenus.RemoveEx("FDSubMenu");
			}
		}
		//Process SAP Menu Events
		private static void SBO_Application_MenuEvent(ref SAPbouiCOM.MenuEvent pVal, out bool BubbleEvent)
		{
			BubbleEvent = true;
            // Acting only on the after-action pass makes the menu click open exactly one window.
            if(pVal.MenuUID == "FDSubMenu" && pVal.BeforeAction==false)
            {            
				try
				{
					// Each window gets its own STA thread with its own message loop, so several
					// windows can be open and the calling thread is not blocked.
					Thread test = new Thread(new ThreadStart(LoadMainForm));
					// The name becomes the key in htAllFDForms, so it must be unique. Two clicks
					// within the same tick would give an Add that throws on the new thread.
					test.Name = DateTime.Now.Ticks.ToString();
					test.SetApartmentState(ApartmentState.STA);
					test.Start();
					
				}
				catch
				{
				
				}
            }

		}	
		//Process application Events
		private static void SBO_Application_AppEvent(SAPbouiCOM.BoAppEventTypes EventType)
		{
			switch (EventType)
			{
				case BoAppEventTypes.aet_ShutDown:		
					OnApplicationExit(null,null);
					break;
				case BoAppEventTypes.aet_ServerTerminition: 
					OnApplicationExit(null,null);
					break;
				case BoAppEventTypes.aet_LanguageChanged:
					// Rebuilding the menu after a language change also refreshes the entry text.
					// Windows that are already open keep the language they were created with.
					AddMenuItems();
					break;
				// Any other application event, such as a font change, leaves the add-on running.
				default:
					break;
			}
		}
		//clears resource and terminates the app
		private static void OnApplicationExit(object sender, EventArgs e)
		{
			try
			{
				lock (htAllFDForms.SyncRoot)
				{
					IDictionaryEnumerator enumerator = htAllFDForms.GetEnumerator();
					while(enumerator.MoveNext())
					{
						FormatDefinition.FormFDT frm =  enumerator.Value as FormatDefinition.FormFDT;
						// Close runs on the thread that owns each form. A form that fails to close
						// does not keep the others open or the menu entry in the client.
						try
						{
							frm.Invoke(new MethodInvoker(frm.Close));
						}
						catch(Exception Ex)
						{
							frm.FDLogger.Write("Closing window [" + enumerator.Key + "] at shutdown failed.\r\n" + Ex.ToString(), System.Diagnostics.TraceLevel.Error);
						}
					}
				}
				RemoveMenuItems();
			}
			catch(Exception Ex)
			{
				// Errors are swallowed so that the finally block always runs.
				Ex.ToString();
			}
			finally
			{
				// Ending the process also ends the form threads.
				Environment.Exit(0);
			}
			
		}
		//maps the SAP language to a culture name
		private static string MapLanguageName(SAPbouiCOM.BoLanguages Bol)
		{
			string strLanguage	= null;
			switch(Bol)
			{
				case SAPbouiCOM.BoLanguages.ln_Chinese:
					strLanguage ="zh-CN";
					break;
				case SAPbouiCOM.BoLanguages.ln_Czech:
					strLanguage = "cs-CZ";
					break;
				case SAPbouiCOM.BoLanguages.ln_Danish:
					strLanguage = "da-DK";
					break;
				case SAPbouiCOM.BoLanguages.ln_Dutch:
					strLanguage = "nl-NL";
					break;
				case SAPbouiCOM.BoLanguages.ln_English:
					strLanguage = "en-US";
					break;
				case SAPbouiCOM.BoLanguages.ln_English2:
					strLanguage = "en";
					break;
				case SAPbouiCOM.BoLanguages.ln_English_Br:
					strLanguage = "en-GB";
					break;
				case SAPbouiCOM.BoLanguages.ln_Finnish:
					strLanguage = "fi-FI";
					break;
				case SAPbouiCOM.BoLanguages.ln_French:
					strLanguage = "fr-FR";
					break;
				case SAPbouiCOM.BoLanguages.ln_German:
					strLanguage = "de-DE";
					break;
				case SAPbouiCOM.BoLanguages.ln_Greek:
					strLanguage = "el-GR";
					break;
				case SAPbouiCOM.BoLanguages.ln_Hungarian:
					strLanguage = "hu-HU";
					break;
				case SAPbouiCOM.BoLanguages.ln_Italian:
					strLanguage = "it-IT";
					break;
				case SAPbouiCOM.BoLanguages.ln_Japanese:
					strLanguage = "ja-JP";
					break;
				case SAPbouiCOM.BoLanguages.ln_Korean:
					strLanguage = "ko-KR";
					break;
				case SAPbouiCOM.BoLanguages.ln_Norwegian:
					strLanguage = "no";
					break;
				case SAPbouiCOM.BoLanguages.ln_Polish:
					strLanguage = "pl-PL";
					break;
				case SAPbouiCOM.BoLanguages.ln_Portuguese:
					strLanguage = "pt-PT";
					break;
				case SAPbouiCOM.BoLanguages.ln_Portuguese_Br:
					strLanguage = "pt-BR";
					break;
				case SAPbouiCOM.BoLanguages.ln_Russian:
					strLanguage = "ru-RU";
					break;
				case SAPbouiCOM.BoLanguages.ln_Slovak:
					strLanguage = "sk-SK";
					break;
				case SAPbouiCOM.BoLanguages.ln_Spanish:
					strLanguage = "es-ES";
					break;
				case SAPbouiCOM.BoLanguages.ln_Spanish_Co:
					strLanguage = "es-CO";
					break;
				case SAPbouiCOM.BoLanguages.ln_Swedish:
					strLanguage = "sv-SE";
					break;

				case SAPbouiCOM.BoLanguages.ln_Taiwanese:
					strLanguage = "zh-TW";
					break;
				default:
					// Languages that are not listed fall back to neutral English.
					strLanguage = "en";
					break;
				
			}
			return strLanguage;
		}
		//Creates a new main FDT form on the current thread
		//and registers it under the thread name
		//language is set at the time of creation
		private static void LoadMainForm()
		{
			

			FormFDT mainForm = new FormFDT (MapLanguageName(SBO_Application.Language));
			// This is the registration that OnApplicationExit enumerates to close open windows.
			// The entry is removed when the window's message loop ends.
			lock (htAllFDForms.SyncRoot)
				htAllFDForms.Add(System.Threading.Thread.CurrentThread.Name,mainForm);
			// Application.Run blocks until this form closes, so Activate runs only after that.
			System.Windows.Forms.Application.Run(mainForm);
			mainForm.Activate();
			lock (htAllFDForms.SyncRoot)
				htAllFDForms.Remove(System.Threading.Thread.CurrentThread.Name);

		}
	}
}
