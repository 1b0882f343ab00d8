// Stand-in for the DaikonForge VoIP plugin: a silent microphone, its packets and the speaker that takes them back.
// A packet's header is the frequency in kHz, the index and the sample count; silent samples need no payload.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DaikonForge.VoIP
{
    public enum FrequencyMode
    {
        Narrow = 8,
        Wide = 16,
        UltraWide = 32,
    }

    public class FastList<T> : List<T>
    {
        public static FastList<T> Obtain()
        {
            return new FastList<T>();
        }

        public static FastList<T> Obtain(int capacity)
        {
            FastList<T> list = new FastList<T>();
            list.Capacity = capacity;
            return list;
        }

        public void Enqueue(T item)
        {
            Add(item);
        }

        public void Release()
        {
            Clear();
        }
    }

    public class VoicePacketWrapper
    {
        byte[] header;
        byte[] data;

        public VoicePacketWrapper(byte[] header, byte[] data)
        {
            this.header = header;
            this.data = data;
        }

        public int Frequency { get { return header[0]; } }
        public int Index { get { return BitConverter.ToInt32(header, 1); } }
        public int SampleCount { get { return BitConverter.ToInt32(header, 5); } }

        // One byte of total length, the header, the payload.
        public byte[] GetSampleData()
        {
            byte[] frame = new byte[1 + header.Length + data.Length];
            frame[0] = (byte)frame.Length;
            header.CopyTo(frame, 1);
            data.CopyTo(frame, 1 + header.Length);
            return frame;
        }

        public void ReleaseSampleData()
        {
        }
    }

    public class VoiceControllerBase : MonoBehaviour
    {
        public int nextExpectedIndex;

        public MicrophoneInputDevice microphone { get { return GetComponent<MicrophoneInputDevice>(); } }
        public UnityAudioPlayer speaker { get { return GetComponent<UnityAudioPlayer>(); } }
        public virtual bool IsLocal { get { return false; } }

        protected internal virtual void RecordingStart()
        {
        }

        protected internal virtual void RecordingEnd(int seconds)
        {
        }

        protected internal virtual void OnAudioDataEncoded(VoicePacketWrapper encodedFrame)
        {
        }

        protected internal virtual void NoRecordingPermission()
        {
        }

        // A packet older than one already played is dropped.
        public void ReceiveAudioData(VoicePacketWrapper packet)
        {
            if (packet.Index < nextExpectedIndex)
            {
                return;
            }
            nextExpectedIndex = packet.Index + 1;
            speaker.Play(packet);
        }
    }

    public class MicrophoneInputDevice : MonoBehaviour
    {
        public FrequencyMode Mode = FrequencyMode.Wide;
        public int maxRecordTime = 60;
        bool recording;
        float startTime;
        int index;
        int sent;

        public void StartRecording()
        {
            Console.WriteLine("[Microphone] StartRecording " + Mode + " max " + maxRecordTime + "s");
            recording = true;
            startTime = Time.realtimeSinceStartup;
            index = 0;
            sent = 0;
            GetComponent<VoiceControllerBase>().RecordingStart();
        }

        public void StopRecording()
        {
            if (!recording)
            {
                return;
            }
            recording = false;
            int seconds = (int)Math.Round(Math.Min(Time.realtimeSinceStartup - startTime, maxRecordTime));
            Console.WriteLine("[Microphone] StopRecording " + seconds + "s");
            GetComponent<VoiceControllerBase>().RecordingEnd(seconds);
        }

        void Update()
        {
            if (!recording)
            {
                return;
            }
            float elapsed = Math.Min(Time.realtimeSinceStartup - startTime, maxRecordTime);
            int count = (int)(elapsed * (int)Mode * 1000) - sent;
            sent += count;
            byte[] header = new byte[9];
            header[0] = (byte)Mode;
            BitConverter.GetBytes(index++).CopyTo(header, 1);
            BitConverter.GetBytes(count).CopyTo(header, 5);
            GetComponent<VoiceControllerBase>().OnAudioDataEncoded(new VoicePacketWrapper(header, new byte[0]));
            if (elapsed >= maxRecordTime)
            {
                StopRecording();
            }
        }
    }

    public class UnityAudioPlayer : MonoBehaviour
    {
        int rate;
        int length;
        List<float> received = new List<float>();

        public void SetSampleRate(int rate, int seconds)
        {
            this.rate = rate;
            length = rate * seconds;
            received.Clear();
        }

        internal void Play(VoicePacketWrapper packet)
        {
            received.AddRange(new float[packet.SampleCount]);
        }

        // The clip has the length set; samples never received are silence.
        public AudioClip GetAudioClip()
        {
            float[] data = new float[length];
            received.CopyTo(0, data, 0, Math.Min(length, received.Count));
            AudioClip clip = AudioClip.Create("Voice", length, 1, rate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
