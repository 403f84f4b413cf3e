// Stand-in for what the phone shows outside the app (browser, mail app, notifications): lines the device screen prints.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public static class SystemNotices
    {
        static readonly List<string> shown = new List<string>();

        public static void Show(string line)
        {
            lock (shown) shown.Add(line);
            Console.WriteLine("[device] " + line);
        }

        public static IReadOnlyList<string> All
        {
            get { lock (shown) return shown.ToArray(); }
        }
    }
}
