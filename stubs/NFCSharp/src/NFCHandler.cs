// Stand-in for NFCSharp: the NFC reader access of a machine that has no readers (Init succeeds, the reader list stays empty).
using System;
using System.Collections.Generic;

namespace NFCSharp
{
    public delegate void TagFoundHandler(NFCTag tag);

    /// <summary>A connected reader; this machine has none, so no instance is ever handed out.</summary>
    public abstract class NFCReader
    {
        public abstract string Name { get; }
        public abstract event TagFoundHandler TagFound;
        public abstract void StartPolling();
        public abstract void StopPolling();

        /// <summary>The tag on the reader, or null when there is none.</summary>
        public abstract NFCTag Connect();
    }

    /// <summary>A tag on a reader.</summary>
    public abstract class NFCTag : IDisposable
    {
        public abstract byte[] GetID();
        public abstract byte[] ReadAll();
        public abstract void WriteAll(byte[] data);
        public abstract void Dispose();

        /// <summary>The first eight bytes of a tag id as a little-endian number (shorter ids are padded with zeros).</summary>
        public static long BytesToInt64(byte[] bytes)
        {
            var buffer = new byte[8];
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, 8));
            return BitConverter.ToInt64(buffer, 0);
        }
    }

    public static class NFCHandler
    {
        private static readonly List<NFCReader> readers = new List<NFCReader>();

        public static bool IsInitialized { get; private set; }

        /// <summary>The connected readers: none on this machine.</summary>
        public static List<NFCReader> Readers => readers;

        /// <summary>Looks for readers (finds none) and marks the handler ready.</summary>
        public static void Init()
        {
            readers.Clear();
            IsInitialized = true;
        }

        public static void Release()
        {
            readers.Clear();
            IsInitialized = false;
        }
    }
}
