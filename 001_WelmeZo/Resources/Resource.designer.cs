// The ids of the app's Android resources (Resources/layout/Main.axml, Resources/values/Strings.xml), as the Android build generates them.
namespace WelmeZo.Droid
{
    public partial class Resource
    {
        public static class Id
        {
            public const int GameView = 0x7f080000;
        }

        public static class Layout
        {
            public const int Main = 0x7f030000;
        }

        public static class String
        {
            public const int app_name = 0x7f060000;
        }
    }
}
