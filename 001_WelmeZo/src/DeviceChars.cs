/*
 * Value type that bundles the GUIDs of one service and of its read and write characteristics.
 */
using System;
using CocosSharp;
using Xamarin.Forms;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	struct DeviceChars
	{
		public Guid Service;
		public Guid ReadCharacteristic;
		public Guid WriteCharacteristic;

		public DeviceChars(Guid service, Guid read, Guid write)
		{
			Service = service;
			ReadCharacteristic = read;
			WriteCharacteristic = write;
		}
	}
}
