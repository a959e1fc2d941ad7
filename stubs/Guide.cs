// Stand-in for the Xbox 360 Guide (the console's own overlay and its marketplace), as far as the
// game calls it: message boxes go to standard output, the storage device selector picks the one
// folder device at once, and the keyboard reads a line from standard input. The game stays in
// trial: nobody is signed in to buy it, and only a test's own call may set the full version.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error
    }

    public static class Guide
    {
        public static bool IsTrialMode = true;

        static GuideResult KeyboardResult;
        static string KeyboardLine;
        static bool KeyboardLineRead;

        /// <summary>
        /// True while the keyboard input is open.
        /// </summary>
        public static bool IsVisible { get { return KeyboardResult != null; } }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            return Complete(new GuideResult(state, callback), focusButton);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
        {
            return Complete(new GuideResult(state, callback), StorageDevice.Select());
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).Value;
        }

        /// <summary>
        /// Reads one line from standard input on a background thread; Update hands it to the game.
        /// An empty line keeps the default text and the end of input cancels (null).
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(description + " [" + defaultText + "]");
            KeyboardLineRead = false;
            KeyboardResult = new GuideResult(state, callback);
            new Thread(() =>
            {
                string line = Console.In.ReadLine();
                KeyboardLine = (line == "") ? defaultText : line;
                KeyboardLineRead = true;
            }) { IsBackground = true }.Start();
            return KeyboardResult;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GuideResult)result).Value;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: the game stays in trial.");
        }

        /// <summary>
        /// Called by GamerServicesComponent each frame: closes the keyboard once its line is read.
        /// </summary>
        internal static void Update()
        {
            if (KeyboardResult != null && KeyboardLineRead)
            {
                GuideResult result = KeyboardResult;
                KeyboardResult = null;
                Complete(result, KeyboardLine);
            }
        }

        static IAsyncResult Complete(GuideResult result, object value)
        {
            result.Value = value;
            result.IsCompleted = true;
            if (result.Callback != null) result.Callback(result);
            return result;
        }
    }

    class GuideResult : IAsyncResult
    {
        public object Value;
        public AsyncCallback Callback;

        public GuideResult(object state, AsyncCallback callback)
        {
            AsyncState = state;
            Callback = callback;
        }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(IsCompleted); } }
        public bool CompletedSynchronously { get { return IsCompleted; } }
        public bool IsCompleted { get; set; }
    }
}
