/*
 * Declares native user32, OpenGL and GLU entry points, and provides helpers that start external
 * programs, one that fills a list of CMeshDoc from a folder, and the entry point. RunConverter
 * runs IE2.exe from a Converter folder beside the application's parent folder and waits for it.
 * CreaStep starts a STEP export script under UGII_BASE_DIR without waiting, and logs any start
 * failure to c:/temp/log.txt. main clears that log, may prepend UGII_ROOT_DIR to the user PATH,
 * and then runs OpenGLForm until it closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using JalvoVo;

internal partial class Module1
{
	/// <summary>
	/// The high-order bit of the returned short is set while the key is down.
	/// </summary>
	[DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetKeyState")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern short GetKeyState(int p0);

	/// <summary>
	/// The GL and GLU calls act on whichever rendering context is current on the calling thread.
	/// </summary>
	[DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "glOrtho")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void glOrtho(double p0, double p1, double p2, double p3, double p4, double p5);

	[DllImport("glu32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "gluPerspective")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void gluPerspective(double p0, double p1, double p2, double p3);

	[DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "glLoadIdentity")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void glLoadIdentity();

	[DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "glMatrixMode")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void glMatrixMode(uint p0);

	[DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "glViewport")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void glViewport(int p0, int p1, int p2, int p3);

	[DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "glClear")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void glClear(uint p0);

	/// <summary>
	/// The base directory is trimmed of its trailing separator and then cut at the last separator,
	/// so "C:\App\bin\" becomes "C:\App\bin" and then "C:\App". If no separator remains,
	/// LastIndexOf returns -1 and Substring throws.
	/// </summary>
	internal static void RunConverter(string a)
	{
		char[] trimChars = new char[1] { Path.DirectorySeparatorChar };
		string text = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(trimChars);
		text = text.Substring(0, text.LastIndexOf(Path.DirectorySeparatorChar));
		ProcessStartInfo processStartInfo = new ProcessStartInfo();
		processStartInfo.FileName = Path.Combine(text, "Converter\\IE2.exe");
		processStartInfo.Arguments = a;
		Process process = new Process();
		process.StartInfo = processStartInfo;
		process.Start();
		// WaitForExit blocks the caller until the converter ends, including a UI thread if that is
		// where this is called.
		if (!process.HasExited)
		{
			process.WaitForExit();
		}
	}

	internal static void CreaStep(string FileName)
	{
		try
		{
			string variable = Environment.ExpandEnvironmentVariables("%UGII_BASE_DIR%\\STEP214UG");
			Process process = new Process();
			process.StartInfo = new ProcessStartInfo();
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.WorkingDirectory = variable;
			process.StartInfo.FileName = Path.Combine(variable, "STEP214UG.cmd");
			// For "D:\p\a.prt" the arguments are o="D:\p\a.stp" d=ugstep214.def "D:\p\a.prt".
			process.StartInfo.Arguments = "o=\"" + Path.ChangeExtension(FileName, ".stp") + "\" d=ugstep214.def \"" + FileName + "\"";
			process.Start();
		}
		catch (Exception ex)
		{
			// Each append is guarded on its own, so a failed message write still lets the stack
			// trace be tried. Only access and IO errors are swallowed.
			try
			{
				File.AppendAllText("c:/temp/log.txt", "e->Message" + "=-" + Convert.ToString(ex.Message) + "-" + Environment.NewLine);
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (IOException)
			{
			}
			try
			{
				File.AppendAllText("c:/temp/log.txt", "e->StackTrace" + "=-" + Convert.ToString(ex.StackTrace) + "-" + Environment.NewLine);
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>
	/// Precondition: tablepath must end with a backslash, because it is joined to the name by plain
	/// concatenation. Only documents whose OnOpenDocument returns true are added.
	/// </summary>
	internal static void LoadDocs(JalvoVo.OpenGLForm OF, string tablepath, List<CMeshDoc> lista)
	{
		lista.Clear();
		string[] array = new string[2] { "*.melnotor", "*.wrl" };
		DirectoryInfo directoryInfo = new DirectoryInfo(tablepath);
		int num = array.Length - 1;
		for (int i = 0; i <= num; i++)
		{
			directoryInfo.GetFiles(array[i]);
		}
		int num2 = array.Length - 1;
		for (int j = 0; j <= num2; j++)
		{
			string searchPattern = array[j];
			// All .melnotor files come before the .wrl files. Order within one GetFiles call is not
			// guaranteed, and a three-letter extension pattern also matches longer extensions that
			// begin with it.
			FileInfo[] files = directoryInfo.GetFiles(searchPattern);
			int num3 = files.Length - 1;
			for (int k = 0; k <= num3; k++)
			{
				FileInfo fileInfo = files[k];
				CMeshDoc cMeshDoc = new CMeshDoc();
				string text = tablepath + fileInfo.Name;
				// The stored filename is the text after the last backslash, which equals
				// fileInfo.Name when tablepath ends in one.
				int num4 = text.LastIndexOf("\\");
				string filename = text.Remove(0, num4 + 1);
				if (cMeshDoc.OnOpenDocument(OF, text))
				{
					cMeshDoc.wrmlFilename = filename;
					lista.Add(cMeshDoc);
				}
				OF.toolStripStatusLabel1.Text = "Loading " + fileInfo.Name;
				// Update repaints the status label now, because this loop runs without pumping
				// messages.
				OF.Update();
			}
		}
		OF.toolStripStatusLabel1.Text = "Double Cick to Select";
		OF.Update();
	}

	[STAThread]
	static int Main(string[] args) { return main(args); }

	[STAThread]
	internal static int main(string[] args)
	{
		try
		{
			// This removes the previous run's log, so the file holds only this run's CreaStep
			// errors. Any failure is ignored.
			File.Delete("c:/temp/log.txt");
		}
		catch (Exception)
		{
		}
		// The check is a plain substring test. If UGII_ROOT_DIR is unset, the unexpanded text
		// "%UGII_ROOT_DIR%" is what gets tested and prepended.
		if (!Environment.ExpandEnvironmentVariables("%PATH%").Contains(Environment.ExpandEnvironmentVariables("%UGII_ROOT_DIR%")))
		{
			char[] trimChars = new char[1] { ';' };
			// With the User target the value is saved for later processes, and the PATH of the
			// running process does not change.
			Environment.SetEnvironmentVariable("PATH", Environment.ExpandEnvironmentVariables("%UGII_ROOT_DIR%") + ";" + Environment.ExpandEnvironmentVariables("%PATH%").TrimEnd(trimChars), EnvironmentVariableTarget.User);
		}
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(defaultValue: false);
		// Run blocks until the form closes, and 0 then becomes the process exit code through Main.
		Application.Run(new JalvoVo.OpenGLForm());
		return 0;
	}
}
