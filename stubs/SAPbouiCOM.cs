// Plain stand-in for the host ERP desktop client's UI API (namespace SAPbouiCOM), which is not
// available here. It holds only what Startup calls: a small host window whose menu holds the
// parent menu "4864" and what the add-on adds under it, a language picker and the menu and
// application events. No licensing: the add-on identifier is only stored.
using System;
using System.Threading;
using System.Windows.Forms;

namespace SAPbouiCOM
{
	public enum BoCreatableObjectType { cot_MenuCreationParams }

	public enum BoMenuType { mt_STRING, mt_POPUP, mt_SEPERATOR }

	public enum BoAppEventTypes { aet_ShutDown, aet_CompanyChanged, aet_LanguageChanged, aet_ServerTerminition }

	public enum BoLanguages
	{
		ln_English, ln_English2, ln_English_Br, ln_Chinese, ln_Czech, ln_Danish, ln_Dutch, ln_Finnish,
		ln_French, ln_German, ln_Greek, ln_Hungarian, ln_Italian, ln_Japanese, ln_Korean, ln_Norwegian,
		ln_Polish, ln_Portuguese, ln_Portuguese_Br, ln_Russian, ln_Slovak, ln_Spanish, ln_Spanish_Co,
		ln_Swedish, ln_Taiwanese
	}

	public delegate void MenuEventHandler(ref MenuEvent pVal, out bool BubbleEvent);

	public delegate void AppEventHandler(BoAppEventTypes EventType);

	public class MenuEvent
	{
		public string MenuUID;
		public bool BeforeAction;
	}

	public class MenuCreationParams
	{
		public BoMenuType Type;
		public string UniqueID;
		public string String;
		public bool Enabled;
		public int Position;
	}

	public class SboGuiApi
	{
		private Application m_application;

		public string AddonIdentifier { get; set; }

		public void Connect(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
				throw new ArgumentException("No connection string was given.");
			m_application = new Application();
		}

		public Application GetApplication(int index)
		{
			return m_application;
		}
	}

	public class MenuItem
	{
		internal readonly System.Windows.Forms.MenuItem Item;

		public Menus SubMenus { get; private set; }

		internal MenuItem(System.Windows.Forms.MenuItem item, Application application)
		{
			Item = item;
			SubMenus = new Menus(item, application);
		}
	}

	public class Menus
	{
		private readonly Menu m_owner;
		private readonly Application m_application;
		private readonly System.Collections.Hashtable m_items = new System.Collections.Hashtable();

		internal Menus(Menu owner, Application application)
		{
			m_owner = owner;
			m_application = application;
		}

		/// <summary>Finds a menu entry by its UID anywhere below this collection.</summary>
		public MenuItem Item(string uid)
		{
			MenuItem found = Find(uid);
			if (found == null)
				throw new ArgumentException("Menu " + uid + " does not exist.");
			return found;
		}

		public bool Exists(string uid)
		{
			return Find(uid) != null;
		}

		private MenuItem Find(string uid)
		{
			if (m_items.Contains(uid))
				return (MenuItem)m_items[uid];
			foreach (MenuItem item in m_items.Values)
			{
				MenuItem found = item.SubMenus.Find(uid);
				if (found != null)
					return found;
			}
			return null;
		}

		public MenuItem AddEx(MenuCreationParams creationParams)
		{
			if (m_items.Contains(creationParams.UniqueID))
				throw new InvalidOperationException("Menu " + creationParams.UniqueID + " already exists.");
			System.Windows.Forms.MenuItem winItem = new System.Windows.Forms.MenuItem(creationParams.String);
			winItem.Enabled = creationParams.Enabled;
			string uid = creationParams.UniqueID;
			winItem.Click += delegate { m_application.ActivateMenuItem(uid); };
			m_owner.MenuItems.Add(Math.Max(0, Math.Min(creationParams.Position, m_owner.MenuItems.Count)), winItem);
			MenuItem item = new MenuItem(winItem, m_application);
			m_items[uid] = item;
			return item;
		}

		public void RemoveEx(string uid)
		{
			MenuItem item = (MenuItem)m_items[uid];
			if (item == null)
				throw new ArgumentException("Menu " + uid + " does not exist.");
			m_owner.MenuItems.Remove(item.Item);
			m_items.Remove(uid);
		}

		internal MenuItem Register(string uid, System.Windows.Forms.MenuItem winItem)
		{
			m_owner.MenuItems.Add(winItem);
			MenuItem item = new MenuItem(winItem, m_application);
			m_items[uid] = item;
			return item;
		}
	}

	public class Application
	{
		private readonly Form m_window;
		private readonly Thread m_hostThread;
		private bool m_pumping;

		public Menus Menus { get; private set; }

		public BoLanguages Language { get; private set; }

		public event MenuEventHandler MenuEvent;

		public event AppEventHandler AppEvent;

		internal Application()
		{
			Language = BoLanguages.ln_English;
			MainMenu mainMenu = new MainMenu();
			Menus = new Menus(mainMenu, this);
			Menus.Register("4864", new System.Windows.Forms.MenuItem("&Tools"));

			Label label = new Label();
			label.Dock = DockStyle.Fill;
			System.Windows.Forms.MenuItem languages = new System.Windows.Forms.MenuItem("&Language");
			foreach (BoLanguages language in Enum.GetValues(typeof(BoLanguages)))
			{
				BoLanguages chosen = language;
				languages.MenuItems.Add(language.ToString(), delegate
				{
					SetLanguage(chosen);
					label.Text = "Client language: " + Language;
				});
			}
			mainMenu.MenuItems.Add(languages);
			label.Text = "Client language: " + Language;

			m_window = new Form();
			m_window.Text = "Host client stand-in";
			m_window.Menu = mainMenu;
			m_window.ClientSize = new System.Drawing.Size(320, 40);
			m_window.Controls.Add(label);
			m_window.FormClosed += delegate { RaiseAppEvent(BoAppEventTypes.aet_ShutDown); };
			// The host client runs in a process of its own, so the add-on's Application.Exit never
			// closes it. Mono calls Application.Exit when an exception reaches a window's message
			// loop or Load on any thread, and that would dispose this window too.
			m_window.FormClosing += delegate(object sender, FormClosingEventArgs e)
			{
				if (e.CloseReason == CloseReason.ApplicationExitCall)
					e.Cancel = true;
			};
			m_window.Show();

			m_hostThread = Thread.CurrentThread;
			System.Windows.Forms.Application.Idle += PumpHostMessages;
		}

		/// <summary>
		/// Mono's X11 driver lets any thread that waits for events take every event of the display;
		/// a window that scrolls on another thread then waits forever for the event this thread
		/// took. So the host's thread never waits for events: it handles its own every 20 ms.
		/// </summary>
		private void PumpHostMessages(object sender, EventArgs e)
		{
			if (Thread.CurrentThread != m_hostThread || m_pumping)
				return;
			m_pumping = true;
			while (!m_window.IsDisposed)
			{
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep(20);
			}
			m_pumping = false;
		}

		public object CreateObject(BoCreatableObjectType type)
		{
			return new MenuCreationParams();
		}

		public int MessageBox(string text, int defaultButton, string button1, string button2, string button3)
		{
			System.Windows.Forms.MessageBox.Show(m_window, text);
			return 1;
		}

		/// <summary>Raises the menu event for an entry as the host does: before, then after the action.</summary>
		public void ActivateMenuItem(string uid)
		{
			MenuEvent pVal = new MenuEvent();
			pVal.MenuUID = uid;
			bool bubble;
			foreach (bool before in new bool[] { true, false })
			{
				pVal.BeforeAction = before;
				if (MenuEvent == null)
					return;
				MenuEvent(ref pVal, out bubble);
				if (!bubble)
					return;
			}
		}

		/// <summary>Changes the client language and tells the add-on.</summary>
		public void SetLanguage(BoLanguages language)
		{
			Language = language;
			RaiseAppEvent(BoAppEventTypes.aet_LanguageChanged);
		}

		private void RaiseAppEvent(BoAppEventTypes eventType)
		{
			if (AppEvent != null)
				AppEvent(eventType);
		}
	}
}
