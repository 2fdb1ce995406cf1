using System;
using System.Runtime.InteropServices;

using System.Diagnostics;

namespace TAF.Running
{
	/// <summary>
    /// Terminates process SUT by its ID
    /// </summary>
	public class ProcessTerminator
	{
        /// <summary>
        /// Contains information about a process when a NtQueryInformationProcess() is called.
        /// </summary>
		private struct PROCESS_BASIC_INFORMATION
		{
			/// <summary>
			/// Field order and types must mirror the native structure, because its size is passed
			/// through Marshal.SizeOf and the native call fills it.
			/// </summary>
			public int ExitStatus;
			public IntPtr PebBaseAddress;
			public IntPtr AffinityMask;
			public int BasePriority;
			public UIntPtr UniqueProcessId;
			public UIntPtr InheritedFromUniqueProcessId;
		}

		/// <summary>
		/// Queries basic information about the specified process.
		/// </summary>
		/// <param name = "ProcessHandle">P/Invoke parameter</param>
		/// <param name = "ProcessInformationClass">P/Invoke parameter</param>
		/// <param name = "ProcessBasicInformationPtr">P/Invoke parameter</param>
		/// <param name = "ProcessInformationLength">P/Invoke parameter</param>
		/// <param name = "ReturnLength">P/Invoke parameter</param>
		/// <returns>P/Invoke result</returns>
		[DllImport("ntdll.dll")]
		private static extern int NtQueryInformationProcess(
			IntPtr ProcessHandle,
			int ProcessInformationClass,
			ref PROCESS_BASIC_INFORMATION ProcessBasicInformationPtr,
			uint ProcessInformationLength,
			out uint ReturnLength);

		/// <summary>
		/// Kills a process by its hierarchy, which starts its(process) parent
		/// </summary>
		/// <param name="application">A process that should be terminated</param>
		public static void KillFamily(Process application)
		{
			// If walking the tree fails, only the root process is killed.
			try
			{
				TerminateProcessTree(application, 0);
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				application.Kill();
			}
		}

		/// <summary>
		/// Kills the SUT subtree.
		/// </summary>
		/// <param name="process">The Parent process of the SUT tree.</param>
		/// <param name="exitCode">The exit code.</param>
		/// <param name="parentProcessName">The parent process name, which caused this flow.</param>
		public static void TerminateProcessTree(Process process, int exitCode, string parentProcessName)
		{
			uint pID = (uint) process.Id;
			string pName = process.ProcessName;
			// Each snapshot entry holds OS resources and is disposed in finally whatever happens
			// to it.
			Process[] currentProcesses = Process.GetProcesses();    // All processes on the system
			for (int i = 0; i < currentProcesses.Length; i++)
			{
				PROCESS_BASIC_INFORMATION pbi = new PROCESS_BASIC_INFORMATION();
				uint bytesWritten = 0;

				try
				{
					// Information class 0 requests basic information. The NTSTATUS result is
					// ignored, so on failure pbi stays zeroed. Accessing Handle throws for
					// processes that cannot be opened; those are skipped by the empty catch.
					NtQueryInformationProcess(currentProcesses[i].Handle, 0, ref pbi,
						(uint) Marshal.SizeOf(pbi), out bytesWritten);
					if (pbi.InheritedFromUniqueProcessId.ToUInt64() == pID)
					{
						// Depth-first: all descendants are killed before their parent. pName is
						// passed along for the log message.
						TerminateProcessTree(currentProcesses[i], exitCode, pName);
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					currentProcesses[i].Dispose();
				}
			}

			// Kill throws if the process has already exited, and that exception propagates to the
			// caller.
			process.Kill();
			if (parentProcessName == null)
			{
				Log.Event("'{0}' was terminated", pName);
			}
			else
				Log.Event("'{0}' was terminated as a child of '{1}' process", pName, parentProcessName);
		}

		/// <summary>
		/// Kills the process tree
		/// </summary>
		/// <param name="process">Process to terminate</param>
		/// <param name="exitCode">Exit code of process</param>
		public static void TerminateProcessTree(Process process, int exitCode)
		{
			TerminateProcessTree(process, exitCode, null);
		}
	}
}
