// Stand-in for Unity's DownloadHandlerAudioClip: makes an AudioClip whose length is read from a WAV header.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// audioType is ignored and no audio is decoded, unlike Unity; the clip gets only a name
        /// from the url and, once received, a length read from a WAV header.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            audioClip = new AudioClip { name = Path.GetFileNameWithoutExtension(url ?? string.Empty) };
        }

        public AudioClip audioClip { get; }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            audioClip.length = WavLength(bytes);
        }

        /// <summary>Seconds of sound in a RIFF WAVE file, or 0 for other data.</summary>
        private static float WavLength(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                return 0f;
            }

            int bytesPerSecond = 0;
            for (int i = 12; i + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt " && i + 20 <= b.Length)
                {
                    bytesPerSecond = BitConverter.ToInt32(b, i + 16);
                }
                else if (id == "data")
                {
                    return bytesPerSecond > 0 ? (float)size / bytesPerSecond : 0f;
                }

                i += 8 + size + (size & 1);
            }

            return 0f;
        }
    }
}
