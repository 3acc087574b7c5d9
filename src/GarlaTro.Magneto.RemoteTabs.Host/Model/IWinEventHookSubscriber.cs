/*
 * Turns a Win32 WinEvent hook over an event range, target handle, process and thread into an
 * observable stream of WinEventInfo.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System;
	using GarlaTro.UI.WinAPI;

	internal interface IWinEventHookSubscriber
	{
		IObservable<WinEventInfo> SetWinEventHook(
			WinEvents eventMin, 
			WinEvents eventMax,
			nint targetHandle,
			uint processId,
			uint threadId,
			SetWinEventHookFlags flags);
	}
}
