/*
 * Reads the app's package info once, at construction, and exposes its version name and its version
 * code (as a string) through IAppVersion for dependency lookup.
 */
using System;
using WelmeZo.Droid;
using Android.Content.PM;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeZo.Droid.AppVersion_Android))]
namespace WelmeZo.Droid
{
	public class AppVersion_Android : IAppVersion
	{
		PackageInfo Info;

		public AppVersion_Android()
		{
			Info = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);
		}

		public string Version
		{
			get
			{
				return Info.VersionName;
			}
		}

		public string Build
		{
			get
			{
				return Info.VersionCode.ToString();
			}
		}
	}
}
