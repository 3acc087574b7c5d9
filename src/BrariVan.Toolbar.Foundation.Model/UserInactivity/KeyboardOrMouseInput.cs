using System;
using System.ComponentModel;
using BrariVan.Toolbar.Foundation.Native;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	/// <summary>
	/// A low-level keyboard or mouse hook that raises UserInput on every input of the session.
	/// It is created and disposed on the thread whose message loop runs the hook.
	/// </summary>
	internal sealed class KeyboardOrMouseInput : IDisposable
	{
		// Held in a field so the delegate lives as long as the hook that calls it.
		private readonly WindowsAPI.HookProc _hookProc;
		private IntPtr _hook;

		public event Action UserInput;

		public KeyboardOrMouseInput(WindowsAPI.HookType hookType)
		{
			_hookProc = OnHook;
			_hook = WindowsAPI.SetWindowsHookEx(hookType, _hookProc, WindowsAPI.GetModuleHandle(null), 0);
			if (_hook == IntPtr.Zero)
			{
				throw new Win32Exception();
			}
		}

		private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
		{
			if (code >= 0)
			{
				UserInput?.Invoke();
			}

			return WindowsAPI.CallNextHookEx(_hook, code, wParam, lParam);
		}

		public void Dispose()
		{
			if (_hook != IntPtr.Zero)
			{
				WindowsAPI.UnhookWindowsHookEx(_hook);
				_hook = IntPtr.Zero;
			}
		}
	}
}
