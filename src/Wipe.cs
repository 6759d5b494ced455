/*
 * The erase engine behind Form1: overwrites a file's bytes in place with random data a given
 * number of times, then deletes it. It reports each pass, the end, and a failure with its
 * exception; the events are raised on the calling thread, so Form1 marshals them itself.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SharpWipe
{
    public delegate void PassInfoEventHandler(string file, int currentPass, int totalPasses);
    public delegate void WipeDoneEventHandler(string file);
    public delegate void WipeErrorEventHandler(string file, Exception error);

    public class Wipe
    {
        public event PassInfoEventHandler PassInfoEvent;
        public event WipeDoneEventHandler WipeDoneEvent;
        public event WipeErrorEventHandler WipeErrorEvent;

        /// <summary>
        /// Writes over the whole length of the file timesToWrite times, flushing each pass to the
        /// disk, and deletes it. The file is opened without truncation, so the same blocks are
        /// overwritten. A missing or locked file ends in WipeErrorEvent.
        /// </summary>
        public void WipeFile(string filename, int timesToWrite)
        {
            try
            {
                File.SetAttributes(filename, FileAttributes.Normal);
                byte[] data = new byte[65536];
                using (RandomNumberGenerator random = new RNGCryptoServiceProvider())
                using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    long length = stream.Length;
                    for (int pass = 1; pass <= timesToWrite; pass++)
                    {
                        if (PassInfoEvent != null) PassInfoEvent(filename, pass, timesToWrite);
                        stream.Position = 0;
                        for (long written = 0; written < length; written += data.Length)
                        {
                            random.GetBytes(data);
                            stream.Write(data, 0, (int)Math.Min(data.Length, length - written));
                        }
                        stream.Flush(true);
                    }
                }
                File.Delete(filename);
            }
            catch (Exception e)
            {
                if (WipeErrorEvent != null) WipeErrorEvent(filename, e);
                return;
            }
            if (WipeDoneEvent != null) WipeDoneEvent(filename);
        }
    }
}
