/*
 * Exposes the native handles of its three remote picture boxes, in order 1 to 3, as a list built
 * anew on every read, to serve as targets for remote video.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 屏幕共享时显示远端视频的窗口
    /// </summary>
    public partial class CameraWindow : Window
    {
        public CameraWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 远端视频画面的窗口句柄
        /// </summary>
        public List<IntPtr> RemoteIntPtrs => new List<IntPtr>
        {
            RemotePictureBox1.Handle, RemotePictureBox2.Handle, RemotePictureBox3.Handle
        };
    }
}
