/*
 * Keeps a storage device selected by driving the guide's device selector from a per-frame Update.
 * It asks again until a device is chosen, and again after a chosen device is disconnected. A
 * request begins only while the guide is closed and no request is pending. Its async result is
 * polled and collected on a later frame.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace TorveFen
{
	static class MyStorageDevice
	{
		public static StorageDevice Device = null;
		
		static bool StartRequestStorageDevice = false;
		static IAsyncResult StorageDeviceSelectorResult;
		static bool NowRequestingStorageDevice = false;

		public static void Update()
		{
			if (Device == null)
			{
				StartRequestStorageDevice = true;
			}

			//if Guide.IsVisible and there's a msg about storage lost then it's possible to select a not 
			//existing storage...........it needs to wait Guide to close or process that msg......

			if (Device != null && Device.IsConnected == false && Guide.IsVisible == false)
			{
				Guide.BeginShowMessageBox
				(
					Texts.DeviceRemovedMessageBox_Title,
					Texts.DeviceRemovedMessageBox_Text,
					new string[1]{ Texts.OKMessageBox_Button },
					0, MessageBoxIcon.Error, null, null
				);

				Device = null;
				StartRequestStorageDevice = true;
			}

			if (StartRequestStorageDevice && !NowRequestingStorageDevice && !Guide.IsVisible)
			{
				NowRequestingStorageDevice = true;
				// Asks for room for 200 * 1024 = 204800 bytes in one directory. The result is
				// polled below, not handled by a callback.
				StorageDeviceSelectorResult = Guide.BeginShowStorageDeviceSelector(200 * 1024, 1, null, null);
			}

			if (NowRequestingStorageDevice && StorageDeviceSelectorResult.IsCompleted)
			{
				Device = Guide.EndShowStorageDeviceSelector(StorageDeviceSelectorResult);
				NowRequestingStorageDevice = false;
				// Null means nothing was chosen. StartRequestStorageDevice stays set, so the
				// selector opens again once this message box closes.
				if (Device == null)
				{
					Guide.BeginShowMessageBox
					(
						Texts.DeviceMessageBox_Title,
						Texts.DeviceMessageBox_Text,
						new string[1]{Texts.OKMessageBox_Button},
						0, MessageBoxIcon.Error, null, null
					);
				}
				else StartRequestStorageDevice = false;
			}
		}
	}
}
