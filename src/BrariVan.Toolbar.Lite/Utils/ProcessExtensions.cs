#nullable enable

namespace BrariVan.Toolbar.Lite.Utils;

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Finds the process that started this one (the main toolbar), from the parent id Windows keeps
/// for each process. Null when it cannot be read or the parent has already exited.
/// </summary>
internal static class ProcessExtensions
{
    public static Process? GetParentProcess()
    {
        try
        {
            using var current = Process.GetCurrentProcess();
            var info = new ProcessBasicInformation();
            if (NtQueryInformationProcess(current.Handle, 0, ref info, Marshal.SizeOf(info), out _) != 0)
            {
                return null;
            }

            return Process.GetProcessById(info.InheritedFromUniqueProcessId.ToInt32());
        }
        catch (Exception e) when (e is ArgumentException || e is DllNotFoundException || e is EntryPointNotFoundException || e is InvalidOperationException)
        {
            return null;
        }
    }

    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessBasicInformation
    {
        public IntPtr Reserved1;
        public IntPtr PebBaseAddress;
        public IntPtr Reserved2_0;
        public IntPtr Reserved2_1;
        public IntPtr UniqueProcessId;
        public IntPtr InheritedFromUniqueProcessId;
    }
}
