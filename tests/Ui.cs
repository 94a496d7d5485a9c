using System;
using System.IO;
using System.Reflection;
using System.Threading;
using FormatDefinition;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FormatDefinition.Tests
{
	/// <summary>
	/// Runs test code on a named STA thread with a FormFDT registered under the thread's name, as
	/// Startup.LoadMainForm does.
	/// </summary>
	static class Ui
	{
		/// <summary>
		/// The program reads its data files from Application.StartupPath, which in a test run is the
		/// test host's folder: the files the build copies beside the tests are put there too.
		/// </summary>
		public static readonly string ProgramFolder = System.Windows.Forms.Application.StartupPath;

		static Ui()
		{
			string built = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string name in new[] { "BankStatement.xml", "bfp.xsd", "FilterAbstractElements.xslt", "Help_SBOFormatDefinition_EN.chm" })
				File.Copy(Path.Combine(built, name), Path.Combine(ProgramFolder, name), true);
		}

		public static void Run(Action<FormFDT> body)
		{
			Exception error = null;
			Thread t = new Thread(() =>
			{
				try
				{
					FormFDT fdt = new FormFDT("en-US");
					Startup.AllFDForms.Add(Thread.CurrentThread.Name, fdt);
					CloseWelcome();
					fdt.Show();
					try { body(fdt); }
					finally { fdt.Dispose(); }
				}
				catch (Exception e) { error = e; }
			});
			t.Name = Guid.NewGuid().ToString();
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Start();
			if (!t.Join(TimeSpan.FromMinutes(2)))
				throw new TimeoutException("UI thread did not finish");
			if (error != null)
				throw new Exception("UI thread failed", error);
		}

		/// <summary>
		/// Closes the welcome dialog that the next window shown on this thread opens, leaving the
		/// empty window as Cancel does.
		/// </summary>
		public static void CloseWelcome()
		{
			Answer("FormWelcome", System.Windows.Forms.DialogResult.Cancel, null);
		}

		/// <summary>
		/// Answers the next dialog of the given type name (a message box is Mono's "MessageBoxForm")
		/// shown on this thread with the given result, after look has seen it.
		/// </summary>
		public static void Answer(string typeName, System.Windows.Forms.DialogResult result, Action<System.Windows.Forms.Form> look)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
				{
					if (f.GetType().Name == typeName && f.Visible)
					{
						timer.Dispose();
						if (look != null)
							look(f);
						f.DialogResult = result;
						return;
					}
				}
			};
			timer.Start();
		}

		public static object Call(object target, string method, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			return type.GetMethod(method, flags).Invoke(target is Type ? null : target, args);
		}

		public static object Get(object target, string field)
		{
			Type type = target as Type ?? target.GetType();
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
			for (; type != null; type = type.BaseType)
			{
				FieldInfo f = type.GetField(field, flags);
				if (f != null)
					return f.GetValue(target is Type ? null : target);
			}
			throw new MissingFieldException(field);
		}
	}
}
