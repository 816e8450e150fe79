using System;
using System.Runtime.InteropServices;

namespace AgroaInvoke
{
    public enum VIDEO_PROFILE_TYPE
    {
        /** 120P: Standand mode:Bitrate(Live mode): 130Kbps*/
        VIDEO_PROFILE_120P = 0,
        /** 120P: Bitrate(Live mode): 200Kbps*/
        VIDEO_PROFILE_120P_3 = 2,
        /** 180P: Standand mode:Bitrate(Live mode): 250Kbps*/
        VIDEO_PROFILE_180P = 10,
        /** 180P: BitratePresent(Live mode): 400Kbps*/
        VIDEO_PROFILE_180P_3 = 12,
        /** 180P: BitratePresent(Live mode): 500Kbps*/
        VIDEO_PROFILE_180P_4 = 13,
        /** 240P: Standand mode:Bitrate(Live mode): 300Kbps*/
        VIDEO_PROFILE_240P = 20,
        /** 240P: BitratePresent(Live mode): 600Kbps*/
        VIDEO_PROFILE_240P_3 = 22,
        /** 240P: BitratePresent(Live mode): 800Kbps*/
        VIDEO_PROFILE_240P_4 = 23,
        /** 360P: Standand mode:Bitrate(Live mode): 500Kbps*/
        VIDEO_PROFILE_360P = 30,
        /** 360P: Bitrate(Live mode): 800Kbps*/
        VIDEO_PROFILE_360P_3 = 32,
        /** 360P: BitratePresent(Live mode): 1000Kbps*/
        VIDEO_PROFILE_360P_4 = 33,
        /** 360P: BitratePresent(Live mode): 1500Kbps, for agora order*/
        VIDEO_PROFILE_360P_6 = 35,
        /** 360P: BitratePresent(Live mode): 2000Kbps, for agora order*/
        VIDEO_PROFILE_360P_7 = 36,
        /** 360P: BitratePresent(Live mode): 2500Kbps, for agora order*/
        VIDEO_PROFILE_360P_8 = 37,
        /** 360P: BitratePresent(Live mode): 3000Kbps*/
        VIDEO_PROFILE_360P_9 = 38,
        /** 360P: BitratePresent(Live mode): 1500Kbps, l for customer order*/
        VIDEO_PROFILE_360P_10 = 39,
        /** 360P: BitratePresent(Live mode): 2500Kbps, l for customer order*/
        VIDEO_PROFILE_360P_11 = 100,
        /** 480P: Standand mode:Bitrate(Live mode): 500Kbps*/
        VIDEO_PROFILE_480P = 40,
        /** 480P: BitratePresent(Live mode): 500Kbps*/
        VIDEO_PROFILE_480P_3 = 42,
        /** 480P: BitratePresent(Live mode): 750Kbps for agora order*/
        VIDEO_PROFILE_480P_4 = 43,
        /** 480P: BitratePresent(Live mode): 1000Kbps*/
        VIDEO_PROFILE_480P_6 = 45,
        /** 480P: BitratePresent(Live mode): 1500Kbps for agora order*/
        VIDEO_PROFILE_480P_8 = 47,
        /** 480P: BitratePresent(Live mode): 2000Kbps, for agora order*/
        VIDEO_PROFILE_480P_9 = 48,
        /** 480P: BitratePresent(Live mode): 2500Kbps*/
        VIDEO_PROFILE_480P_10 = 49,
        /** 720P: Standand mode:Bitrate(Live mode): 1000Kbps*/
        VIDEO_PROFILE_720P = 50,
        /** 720P: BitratePresent(Live mode): 1500Kbps*/
        VIDEO_PROFILE_720P_3 = 52,
        /** 720P: BitratePresent(Live mode): 2500Kbps, for agora order*/
        VIDEO_PROFILE_720P_5 = 54,
        /** 720P: BitratePresent(Live mode): 3000Kbps*/
        VIDEO_PROFILE_720P_6 = 55,
        /** 1080P: Standand mode:Bitrate(Live mode): 1500Kbps*/
        VIDEO_PROFILE_1080P = 60,
        /** 1080P: BitratePresent(Live mode): 2000Kbps*/
        VIDEO_PROFILE_1080P_3 = 62,
        /** 1080P: BitratePresent(Live mode): 3000Kbps, for agora order*/
        VIDEO_PROFILE_1080P_5 = 64,
        /** 720 * 1280P: BitratePresent(Live mode): 4000Kpbs*/
        VIDEO_PROFILE_1440P = 66,
        /** 720 * 1280P: BitratePresent(Live mode): 5000Kpbs*/
        VIDEO_PROFILE_1440P_2 = 67,
        /** 2160p: BitratePresent(Live mode): 8000Kpbs*/
        VIDEO_PROFILE_4K = 70,
        /** 2160p: BitratePresent(Live mode): 9000Kpbs*/
        VIDEO_PROFILE_4K_3 = 72,
        /** Default: 360P */
        VIDEO_PROFILE_DEFAULT = VIDEO_PROFILE_360P,
    };
    public enum CHANNEL_PROFILE_TYPE
    {
        /** Communication mode. */
        CHANNEL_PROFILE_COMMUNICATION = 0,
        /** Live broadcast mode. */
        CHANNEL_PROFILE_LIVE_BROADCASTING = 1,
        /** Game mode. */
        CHANNEL_PROFILE_GAME = 2
    };


    public enum CLIENT_ROLE_TYPE
    {
        /** 1: Broadcaster. 可以发送音视频流*/
        CLIENT_ROLE_BROADCASTER = 1,
        /** 2: Audience. 只能接受音视频流*/
        CLIENT_ROLE_AUDIENCE = 2,
    };
    public enum RenderMode
    {
        RenderMode_Hidden = 1,
        RenderMode_Fit = 2,
        RenderMode_Adaptive = 3,
        RENDER_MODE_FIT = RenderMode_Fit,
        Fit = RenderMode_Fit,
        Adaptive = RenderMode_Adaptive,
    };
    public enum USER_OFFLINE_REASON_TYPE {
        /** User off-line reason 0: User quit the call by calling the leaveChannel method.
         *
         * A host receives the USER_OFFLINE_QUIT event.
         */
        USER_OFFLINE_QUIT = 0,              // 正常离开
        /** 1: Signaling timeout. The SDK considers the user offline by calling the leaveChannel method
         * and receiving no person-to-person message in a certain period of time. In a
         * live broadcast, this timeout given for a host is 20 seconds.
         *
         * A host receives the USER_OFFLINE_DROPPED event.
         */
        USER_OFFLINE_DROPPED = 1,           // 用户由于signaling timeout被判定为离线
        /** Reserved */
        USER_OFFLINE_BECOME_AUDIENCE = 2,    // 用户切换为观众
    };

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public static class User32
    {
        #region 获取窗口大小
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
        #endregion
    }
}
