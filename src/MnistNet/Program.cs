/*
 * Starts the program: configures the runtime once, runs the main window on the STA thread until it
 * closes, then flushes console output.
 */
using System;
using PABCSystem;

namespace MnistNet
{
	public class Program
	{
		
		public static bool isConfigured;
		
		[STAThread]
		public static void Main()
		{
			InitializeRuntime();
			EmptyStub();
			RunMainForm();
			PABCSystem_implementation______.PABCSystem_implementation______.Finalization();
		}
		
		public static void RunMainForm()
		{
			System.Windows.Forms.Application.Run( new MainForm() );
		}
		
		public static void InitializeRuntime()
		{
			if (!isConfigured)
			{
				isConfigured=true;
				PABCSystem.PABCSystem.IsConsoleApplication = false;
				// These entries must be in __CONFIG__ before the runtime Initialization below,
				// which reads full_locale to set the thread culture.
				PABCSystem.PABCSystem.__CONFIG__.Add("locale","ru");
				PABCSystem.PABCSystem.__CONFIG__.Add("full_locale","ru-RU");
				PABCSystem_implementation______.PABCSystem_implementation______.Initialization();
				PABCExtensions_implementation______.PABCExtensions_implementation______.Initialization();
			}
		}
		
		public static void EmptyStub()
		{
		}
	}
}
