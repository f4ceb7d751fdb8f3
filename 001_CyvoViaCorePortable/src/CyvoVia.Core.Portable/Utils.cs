using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace CyvoVia.Core
{
    public static class Utils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The shared random generator, safe to use from several threads at once.
        /// </summary>
        public static readonly Random Random = new SafeRandom();

        /// <summary>
        /// The current UTC time in seconds since 1970.
        /// </summary>
        public static long UnixTime
        {
            // The cast truncates toward zero, so 1.9 seconds after the epoch reads as 1.
            get { return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds; }
        }

        /// <summary>
        /// Gets the lower case hex MD5 hash of the UTF-8 bytes of the specified text.
        /// </summary>
        public static string Hash(string pText)
        {
            // A new MD5 instance per call keeps this usable from several threads. "x2" gives two
            // digits per byte, so the result is always 32 characters.
            using (var vMd5 = MD5.Create())
                return string.Concat(vMd5.ComputeHash(Encoding.UTF8.GetBytes(pText)).Select(i => i.ToString("x2")).ToArray());
        }

        /// <summary>
        /// Builds an escaped query string of the specified parameters.
        /// </summary>
        public static string GetParametersString(NameValueCollection pParameters)
        {
            // Keys keep insertion order. A null value is sent as "key=". A key added twice appears
            // once, with its values joined by commas and then escaped: "a"="1" and "a"="2" give
            // "a=1%2C2".
            return string.Join("&", pParameters.AllKeys.Select(i => Uri.EscapeDataString(i) + "=" + Uri.EscapeDataString(pParameters[i] ?? "")).ToArray());
        }

        /// <summary>
        /// Runs the action on a background thread, logging its exception.
        /// </summary>
        public static void RunAsync(Action pAction)
        {
            // The exception is caught here because an exception escaping a thread-pool work item
            // ends the process.
            ThreadPool.QueueUserWorkItem(i =>
            {
                try
                {
                    pAction();
                }
                catch (Exception e)
                {
                    Log.Exception("Async", e);
                }
            });
        }

        /// <summary>
        /// False comes first, so callers handle horizontal before vertical.
        /// </summary>
        public static IEnumerable<bool> EnumerateBool()
        {
            yield return false;
            yield return true;
        }

        /// <summary>
        /// Passed as a method group, for example to SelectMany to flatten lists of lines.
        /// </summary>
        public static T Identity<T>(T pValue)
        {
            return pValue;
        }

        /// <summary>
        /// System.Random is not safe for concurrent use, so each overridden member takes the same
        /// lock.
        /// </summary>
        private sealed class SafeRandom : Random
        {
            private readonly object mLock = new object();

            public override int Next()
            {
                lock (mLock) return base.Next();
            }

            public override int Next(int pMaxValue)
            {
                lock (mLock) return base.Next(pMaxValue);
            }

            public override int Next(int pMinValue, int pMaxValue)
            {
                lock (mLock) return base.Next(pMinValue, pMaxValue);
            }

            public override double NextDouble()
            {
                lock (mLock) return base.NextDouble();
            }

            public override void NextBytes(byte[] pBuffer)
            {
                lock (mLock) base.NextBytes(pBuffer);
            }
        }
    }
}
