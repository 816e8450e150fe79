/*
 * Defines the app's shared enumerations. Most number their members explicitly, so stored or
 * transmitted integers keep their meaning if members are reordered. Where no member is 0, a
 * default or uninitialised value matches no name.
 */
using System.Xml.Serialization;
using MiroVan.CommonHelper.Extension;

namespace MiroVan.CommonHelper
{
    /// <summary>
    /// Starts at 1, so default(AgroaKeyServiceType) is 0 and matches no member. LiveMode and
    /// LiveType below do the same.
    /// </summary>
    public enum AgroaKeyServiceType
    {
        MEDIA_CHANNEL_SERVICE = 1,
        RECORDING_SERVICE = 2,
        PUBLIC_SHARING_SERVICE = 3,
        IN_CHANNEL_PERMISSION = 4,
    }



    public enum BrushSizeType
    {
        Small = 0,
        Medium = 1,
        Big = 2,
        Custom = 3,
        Samll = Small,
        Size = Custom
    }

    public enum CameraPosition
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3,
        One = TopLeft,
        Two = TopRight,
        Three = BottomLeft,
        Four = BottomRight,
        FirstPerson = One,
        Presidel = Two,
        Back = Three,
        Bird = Four,
        Centre = One,
        LeftBottom = Two,
        RightBottom = Three,
        LeftTop = Four
    }

    public enum CourseDetailState
    {
        Detail = 0,
        Students = 1,
        ClassRecord = 2
    }

    public enum CourseState
    {
        InCourse = 0,
        WaitToCourse = 1,
        EndOfCourse = 2,
        Other = 3,
        NOTSTARTED = WaitToCourse,
        DOING = InCourse,
        ENDED = EndOfCourse,
        UNKNOWN = Other,
        GoingToStart = WaitToCourse
    }

    public enum CourseStatus
    {
        WaitForClass = 0,
        Coursing = 1,
        CourseEnd = 2,
        SpecialStatus = 3,
        Absent = 4,
        SystemProcessing = 5,
        Present = Coursing,
        Over = CourseEnd
    }

    public enum DetectionProcess
    {
        InternetDetection = 0,
        HeadsetDetection = 1,
        CameraDetection = 2,
        InternetDetectionProcess = InternetDetection,
        HeadsetDetectionProcess = HeadsetDetection,
        CameraDetectionProcess = CameraDetection
    }

    public enum DownLoadChoosed
    {
        DownLoaded = 0,
        DownLoading = 1,
        IsDownLoaded = DownLoaded,
        IsDownLoading = DownLoading
    }

    /// <summary>
    /// UnKnow is -1, so an unset field, whose value is 0, reads as Formale rather than UnKnow.
    /// </summary>
    public enum GenderType
    {
        UnKnow = -1,
        Formale = 0,
        Male = 1
    }

    public enum LiveMode
    {
        SmallClass = 1,
        BigClass = 2
    }

    public enum LiveRoomFilePanelState
    {
        Uploading = 0,
        TransCoding = 1,
        Uploaded = 2,
        DownLoading = 3,
        DownLoaded = 4,
        WhatEverFailed = 5,
        Transcoding = TransCoding,
        ReadyDownLoad = Uploaded,
        ReadyUse = DownLoaded,
        Error = WhatEverFailed,
        Complete = DownLoading,
        WaitForUpload = Uploading,
        WaitForDownload = Uploaded,
        WaitForReUpload = WhatEverFailed,
        Finish = DownLoaded
    }

    public enum LiveType
    {
        Communication = 1,
        Broadcasting = 2
    }

    public enum MoudelType
    {
        CourseCurriculum = 0,
        CourseManager = 1,
        QuadeTia = 2,
        CommentCenter = 3,
        DownLoadCenter = 4
    }

    public enum NimLiveType
    {
        SuperVip = 0,
        Vip = 1,
        Normal = 2,
        OneByOne = SuperVip,
        SpecificationLessThenThree = Vip,
        SpecificationGreaterThanThree = Normal,
        WatchVedioLive = Normal
    }

    public enum PagingType
    {
        FirstPage = 0,
        LastPage = 1,
        NextPage = 2,
        FinalPage = 3,
        First = FirstPage,
        Refresh = FirstPage,
        Last = LastPage,
        Up = LastPage,
        BackPage = LastPage,
        Next = NextPage,
        Down = NextPage,
        Final = FinalPage,
        GotoLastPage = FinalPage
    }

    /// <summary>
    /// Carried in MessengerTransmissionModel.ProgressState. As the 0 member, Start is what an unset
    /// model holds.
    /// </summary>
    public enum ProgressState
    {
        Start = 0,
        End = 1,
        Canceled = 2,
        Exception = 3,
        Begin = Start,
        Endding = End,
        Finish = End,
        Error = Exception,
        ApplicationError = Exception,
        None = Exception
    }

    /// <summary>
    /// Numbered without gaps from 0 to 18, so each integer in that range maps to exactly one
    /// member.
    /// </summary>
    public enum ScreenBurshType
    {
        Pointer = 0,
        Pen = 1,
        Rectangle = 2,
        Ellipse = 3,
        TextArea = 4,
        ArrowLine = 5,
        Undo = 6,
        Close = 7,
        SyncRequest = 8,
        Sync = 9,
        SyncPreper = 10,
        SyncComplete = 11,
        ScreenShot = 12,
        Clear = 13,
        ImportFile = 14,
        File = 15,
        Setting = 16,
        Sign = 17,
        CourseWareUpload = 18,
        Eraser = 19,
        Line = 20,
        Shape = 21,
        Ball = 22,
        Pencil = 23,
        Ink = 24,
        Unsreenable = 25,
        TestMemory = 26,
        TestReDraw = 27,
        Rect = Rectangle,
        Circle = Ellipse,
        Text = TextArea,
        Zimu = TextArea,
        Special = TextArea,
        Mosaic = Eraser,
        PointerBrush = Pointer,
        ClearScreen = Clear,
        Image = File,
        SaveDeskTopPicture = ScreenShot,
        Courseware = CourseWareUpload,
        DrawLine = Pen,
        DrawRectangle = Rectangle,
        DrawEllipse = Ellipse,
        DrawTextArea = TextArea,
        DrawiArrowLine = ArrowLine,
        DrawImage = File,
        SyncMyDataInvoke = SyncRequest,
        AsyncData = Sync,
        StartAsyncUserData = SyncPreper,
        AsyncMyDataCompleted = SyncComplete
    }

    public enum SiteMapLevelType
    {
        Root = 0,
        FirstLevel = 1,
        SecondLevel = 2,
        ThirdLevel = 3,
        ForthLevel = 4,
        TitleBarLevel = FirstLevel,
        LEVEL_2 = FirstLevel,
        Level2 = FirstLevel,
        Second = SecondLevel,
        SubTitleBarLevel = ThirdLevel
    }

    public enum TakeClassType
    {
        FormalCourse = 0,
        AuditionCourse = 1,
        HourseCourse = 2
    }

    public enum TeacherCerficateType
    {
        StatusNone = 0,
        CerficateWatingCommit = 1,
        CerficateWaiting = 2,
        CerficateRefused = 3,
        CerficateSuccess = 4
    }

    public enum ThirdLoginType
    {
        Qq = 0,
        Blog = 1,
        WeChat = 2
    }

    /// <summary>
    /// Others is 99, so the values 4 to 98 match no member.
    /// </summary>
    public enum TipOffType
    {
        NotChoosing = 0,
        Swearing = 1,
        FrequentTakeCall = 2,
        IrresponsibleAttitudeFrivolous = 3,
        Others = 99,
        None = NotChoosing,
        Other = Others
    }

    public enum TrialType
    {
        AgencyOffLine = 0,
        AgencyOnLine = 1,
        OneToOne = 2,
        OneToMany = 3
    }

    /// <summary>
    /// Freeze is 1 and Normal is 0, so an unset value reads as Normal.
    /// </summary>
    public enum UserAccountState
    {
        Freeze = 1,
        Normal = 0
    }

    public enum UserAccountType
    {
        Student = 0,
        Teacher = 1,
        Agency = 2,
        InnerClient = 3,
        OnlineTeacher = Teacher
    }

    /// <summary>
    /// Members have implicit values 0 to 4. The StringValue texts are what GetDescription returns;
    /// for example, ZoomType.Fill gives "fill".
    /// </summary>
    public enum ZoomType
    {
        [StringValue("lfit")] Lfit,
        [StringValue("mfit")] Mfit,
        [StringValue("fill")] Fill,
        [StringValue("pad")] Pad,
        [StringValue("fixed")] Fixed,
        [StringValue("fill")] cut = Fill,
        [StringValue("fill")] fill = Fill,
        [StringValue("pad")] pad = Pad
    }
}
