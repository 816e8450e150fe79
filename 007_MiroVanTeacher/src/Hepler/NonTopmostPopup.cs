/*
 * WPF popups open topmost; this one takes its own window out of the topmost band each time it
 * opens, through SetWindowPos.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace MiroVan.Teacher.Hepler
{
    /// <summary>
    /// 不置顶的Popup：打开后其窗口不再位于其他程序之上
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        private static readonly IntPtr HwndNotTopmost = new IntPtr(-2);
        /// <summary>
        /// Keeps the window's size, position and activation unchanged, so only the z-order changes.
        /// </summary>
        private const uint SwpNoSizeNoMoveNoActivate = 0x0001 | 0x0002 | 0x0010;

        public NonTopmostPopup()
        {
            Opened += (sender, args) =>
            {
                // No child or no HwndSource means no native window, so nothing is done.
                if (Child == null || !(PresentationSource.FromVisual(Child) is HwndSource source)) return;
                SetWindowPos(source.Handle, HwndNotTopmost, 0, 0, 0, 0, SwpNoSizeNoMoveNoActivate);
            };
        }

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
    }
}
