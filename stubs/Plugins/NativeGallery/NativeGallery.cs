// Stands in for the device's photo gallery and date picker (NativeGallery, NativePicker): permission is granted, nothing is ever picked.
using System;
using UnityEngine;

public static class NativeGallery
{
	public enum Permission
	{
		Denied,
		Granted,
		ShouldAsk
	}

	public static Permission CheckPermission()
	{
		return Permission.Granted;
	}

	public static Permission RequestPermission()
	{
		return Permission.Granted;
	}

	public static Permission GetImageFromGallery(Action<string> callback, string title = "", string mime = "image/*")
	{
		callback(null);
		return Permission.Granted;
	}

	public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
	{
		return null;
	}
}

public class NativePicker
{
	public static NativePicker Instance { get; } = new NativePicker();

	public void ShowDatePicker(Rect screenRect, Action<long> onDateSelected, Action onCancel)
	{
		onCancel();
	}

	public static DateTime ConvertToDateTime(long timestamp)
	{
		return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
	}
}
