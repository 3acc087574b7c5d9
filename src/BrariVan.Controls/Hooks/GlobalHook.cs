namespace BrariVan.Controls.Hooks
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using BrariVan.MouseKeyboardHelper;
    using Application = System.Windows.Application;

    public static class GlobalHook
    {
        /// <summary>
        /// Both events start with an empty handler, so raising them never needs a null check.
        /// </summary>
        public static event Action<MouseEventExtArgs> MouseDown = (_) => { };

        public static event Action<KeyEventArgs> KeyDown = (_) => { };

        private static readonly object GlobalHookAccess = new object();
        private static IKeyboardMouseEvents globalHook;
        private static volatile int hookCount;

        public static void AddGlobalHook()
        {
            lock (GlobalHookAccess)
            {
                // Every call is counted even when no hook gets created, so each call must be
                // paired with RemoveGlobalHook.
                hookCount++;

                // The hook is created only while an Application exists, because its Exit event is
                // what tears the hook down.
                if (globalHook == null && Application.Current != null)
                {
                    globalHook = Hook.GlobalEvents();
                    globalHook.MouseDownExt += OnMouseDownExt;
                    globalHook.KeyDown += OnKeyDown;
                    Application.Current.Exit += OnApplicationExit;
                }
            }
        }

        public static void RemoveGlobalHook()
        {
            lock (GlobalHookAccess)
            {
                hookCount--;

                // Only the last matching removal disposes the shared hook.
                if (hookCount == 0)
                {
                    CleanUpHook();
                }
            }
        }

        private static void OnMouseDownExt(object sender, MouseEventExtArgs args)
        {
            MouseDown(args);
        }

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            KeyDown(e);
        }

        private static void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // Unsubscribing first keeps a later hook from inheriting this handler.
            Application.Current.Exit -= OnApplicationExit;
            CleanUpHook();
        }

        private static void CleanUpHook()
        {
            // Monitor locks are re-entrant, so calling this from RemoveGlobalHook while it holds
            // the lock does not deadlock.
            lock (GlobalHookAccess)
            {
                if (globalHook != null)
                {
                    globalHook.MouseDownExt -= OnMouseDownExt;
                    globalHook.KeyDown -= OnKeyDown;
                    globalHook.Dispose();
                    globalHook = null;
                }
            }
        }
    }
}
