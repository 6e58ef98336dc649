/*
 * Exposes the app version and build strings, resolving IAppVersion through DependencyService on
 * each property read.
 */
using System;
using WelmeZo;
using Xamarin.Forms;

namespace WelmeZo
{
    public static class AppVersion
    {
        public static string Version => DependencyService.Get<IAppVersion>().Version;
        public static string Build => DependencyService.Get<IAppVersion>().Build;
    }
}
