// Stand-in for Android's views, window, display and graphics values (Android.Views, Android.Graphics): the base of CocosSharp's CCGameView.
using System;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public Graphics.Color BackgroundColor { get; private set; }
        public void SetBackgroundColor(Graphics.Color color) => BackgroundColor = color;
    }

    public class SurfaceView : View
    {
        public bool ZOrderOnTop { get; private set; }
        /// <summary>
        /// Setting a surface's Z order or format here only records the value, unlike Android, where
        /// SetZOrderOnTop puts the surface above its window and the holder's SetFormat changes the
        /// surface's pixel format.
        /// </summary>
        public ISurfaceHolder Holder { get; } = new SurfaceHolder();
        public void SetZOrderOnTop(bool onTop) => ZOrderOnTop = onTop;
        sealed class SurfaceHolder : ISurfaceHolder
        {
            public Graphics.Format Format { get; private set; }
            public void SetFormat(Graphics.Format format) => Format = format;
        }
    }

    public interface ISurfaceHolder
    {
        Graphics.Format Format { get; }
        void SetFormat(Graphics.Format format);
    }

    public sealed class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public sealed class Display
    {
        // The screen's pixels: 1920x1080 unless WELMEZO_SCREEN gives another, such as 2340x1080.
        static readonly string[] Size = (Environment.GetEnvironmentVariable("WELMEZO_SCREEN") ?? "1920x1080").Split('x');
        public static int RealWidth = int.Parse(Size[0]), RealHeight = int.Parse(Size[1]);
        public void GetRealSize(Graphics.Point outSize) { outSize.X = RealWidth; outSize.Y = RealHeight; }
    }

    [Flags] public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400 }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0, HideNavigation = 0x2, Fullscreen = 0x4, LayoutStable = 0x100,
        LayoutHideNavigation = 0x200, LayoutFullscreen = 0x400, ImmersiveSticky = 0x1000
    }

    [Flags] public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public enum Format { Translucent = -3, Transparent = -2, Opaque = -1 }

    public class Point
    {
        public int X, Y;
    }
}
