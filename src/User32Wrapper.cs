/*
 * Wraps the Win32 SendMessage call, and its enums carry the numeric message and key codes it
 * passes on.
 */
using System;

namespace BelneVel.LogView
{
	public sealed class User32Wrapper
	{
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="SendMessage", SetLastError=true)] 
		static extern IntPtr SendMessage (
			IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		public static bool SafeSendMessage (IntPtr hWnd, Win32Messages msg, Win32MessagesParameters wParam, Win32MessagesParameters lParam)
		{
			// SendMessage's result is discarded, so true means only that no managed exception
			// escaped.
			try 
			{
				SendMessage( hWnd, (uint)msg, (System.IntPtr)(int) wParam, (System.IntPtr)(int) lParam );
			}
			catch 
			{
				return false;
			}
			return true;
		}

		public static bool SafeSendMessage (IntPtr hWnd, Win32Messages msg, int wParam, int lParam)
		{
			try 
			{
				// Casting int to IntPtr sign-extends on 64-bit, so negative values stay negative.
				SendMessage( hWnd, (uint)msg, (System.IntPtr) wParam, (System.IntPtr) lParam );
			}
			catch 
			{
				return false;
			}
			return true;
		}
	}

	public enum Win32MessagesParameters
	{
		Zero = 0,
		PageUp = 33,
		PageDown = 34
	}

	public enum Win32Messages
	{
		WM_KEYDOWN = 256,
		WM_SYSKEYDOWN = 260,
		EM_LINESCROLL = 182,
		LVN_ODCACHEHINT = 4140
	}
}
