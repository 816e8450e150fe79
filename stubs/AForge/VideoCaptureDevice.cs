// Device stand-in for AForge.Video / AForge.Video.DirectShow (the DirectShow camera API, Windows
// only): the machine shows one camera, which, once started, delivers a blank 640x480 frame ten
// times a second on its own capture thread until it is told to stop.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using AForge.Video;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }

        public Bitmap Frame { get; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString) { Name = name; MonikerString = monikerString; }

        public string Name { get; }
        public string MonikerString { get; }
    }

    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            // Other categories give an empty list, unlike AForge, which lists the machine's
            // filters of that category.
            if (category == FilterCategory.VideoInputDevice) Add(new FilterInfo("Camera", "@device:stand-in:camera"));
        }
    }

    public class VideoCaptureDevice
    {
        private volatile bool _stop;
        private Thread _thread;

        /// <summary>
        /// Any moniker gives frames here; AForge reports one it cannot resolve through
        /// VideoSourceError.
        /// </summary>
        public VideoCaptureDevice(string deviceMoniker) { Source = deviceMoniker; }

        public string Source { get; }

        public event NewFrameEventHandler NewFrame;

        public bool IsRunning => _thread != null && _thread.IsAlive;

        public void Start()
        {
            if (IsRunning) return;
            _stop = false;
            _thread = new Thread(() =>
            {
                while (!_stop)
                {
                    using (var frame = new Bitmap(640, 480)) NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        public void SignalToStop() => _stop = true;
    }
}
