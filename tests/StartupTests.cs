using System;
using System.Threading;
using SAPbouiCOM;
using Xunit;

namespace FormatDefinition.Tests
{
	/// <summary>
	/// Starts the add-on once, as the host starts it, against the host client stand-in.
	/// </summary>
	public class StartupTests : IClassFixture<StartupTests.HostParking>
	{
		static readonly object s_lock = new object();
		static SAPbouiCOM.Application s_app;

		/// <summary>
		/// Under Mono, Xlib can crash when the host's thread handles events while a window of a
		/// later test is made on another thread, so the host's thread is parked once these tests
		/// are done, also when one of them failed.
		/// </summary>
		public class HostParking : IDisposable
		{
			public void Dispose()
			{
				SAPbouiCOM.Application app = s_app ?? (SAPbouiCOM.Application)Ui.Get(typeof(Startup), "SBO_Application");
				if (app == null)
					return;
				Thread host = (Thread)Ui.Get(app, "m_hostThread");
				// Without its window the host's thread waits in its message loop, which raises Idle
				// (under Mono one event for all threads); with it, the thread handles its own messages.
				System.Windows.Forms.Application.Idle += delegate
				{
					if (Thread.CurrentThread == host)
						Thread.Sleep(Timeout.Infinite);
				};
				if (Host(app).IsHandleCreated)
					Host(app).BeginInvoke((System.Windows.Forms.MethodInvoker)(() => Thread.Sleep(Timeout.Infinite)));
			}
		}

		static System.Windows.Forms.Form Host(SAPbouiCOM.Application app)
		{
			return (System.Windows.Forms.Form)Ui.Get(app, "m_window");
		}

		static SAPbouiCOM.Application StartAddOn()
		{
			lock (s_lock)
			{
				if (s_app != null)
					return s_app;
				Thread main = new Thread(() => Ui.Call(typeof(Startup), "Main"));
				main.IsBackground = true;
				main.SetApartmentState(ApartmentState.STA);
				main.Start();
				for (int i = 0; i < 300 && s_app == null; i++)
				{
					Thread.Sleep(100);
					s_app = (SAPbouiCOM.Application)Ui.Get(typeof(Startup), "SBO_Application");
				}
				Thread.Sleep(500);
				return s_app;
			}
		}

		[Fact]
		public void MenuEntryOpensAWindowOnItsOwnThread()
		{
			SAPbouiCOM.Application app = StartAddOn();
			int before = Startup.AllFDForms.Count;
			app.ActivateMenuItem("FDSubMenu");
			FormFDT opened = null;
			for (int i = 0; i < 300 && opened == null; i++)
			{
				Thread.Sleep(100);
				lock (Startup.AllFDForms.SyncRoot)
					foreach (object o in Startup.AllFDForms.Values)
						if (Startup.AllFDForms.Count > before && ((FormFDT)o).IsHandleCreated && !((FormFDT)o).IsDisposed)
							opened = (FormFDT)o;
			}
			Assert.NotNull(opened);
			Assert.Equal(before + 1, Startup.AllFDForms.Count);
			// The window waits in its welcome dialog: close it, then the window, so that its thread ends.
			FormWelcome welcome = null;
			for (int i = 0; i < 100 && welcome == null; i++)
			{
				Thread.Sleep(100);
				foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
					if (f is FormWelcome)
						welcome = (FormWelcome)f;
			}
			// The window is closed only once it has been shown: a close while its Load still runs
			// leaves its message loop waiting.
			ManualResetEvent shown = new ManualResetEvent(false);
			opened.Invoke((System.Windows.Forms.MethodInvoker)(() => opened.Shown += delegate { shown.Set(); }));
			welcome.Invoke((System.Windows.Forms.MethodInvoker)(() => welcome.Close()));
			Assert.True(shown.WaitOne(10000));
			opened.Invoke((System.Windows.Forms.MethodInvoker)(() => opened.Close()));
			for (int i = 0; i < 100 && !opened.IsDisposed; i++)
				Thread.Sleep(100);
			Assert.True(opened.IsDisposed);
			for (int i = 0; i < 100 && Startup.AllFDForms.Count > before; i++)
				Thread.Sleep(100);
			Assert.Equal(before, Startup.AllFDForms.Count);
		}

		[Fact]
		public void OtherHostEventsLeaveTheAddOnRunning()
		{
			SAPbouiCOM.Application app = StartAddOn();
			Ui.Call(typeof(Startup), "SBO_Application_AppEvent", BoAppEventTypes.aet_CompanyChanged);
			Assert.True(app.Menus.Item("4864").SubMenus.Exists("FDSubMenu"));
		}

		[Fact]
		public void LanguageChangeRebuildsTheEntry()
		{
			SAPbouiCOM.Application app = StartAddOn();
			SAPbouiCOM.MenuItem before = app.Menus.Item("FDSubMenu");
			// The host raises its events on its own thread.
			Host(app).Invoke((System.Windows.Forms.MethodInvoker)(() => app.SetLanguage(BoLanguages.ln_German)));
			Assert.Equal(BoLanguages.ln_German, app.Language);
			Assert.True(app.Menus.Item("4864").SubMenus.Exists("FDSubMenu"));
			Assert.NotSame(before, app.Menus.Item("FDSubMenu"));
		}
	}
}
