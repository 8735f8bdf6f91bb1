// Stands in for the device's photo gallery and date picker (NativeGallery, NativePicker): permission is granted; the gallery and the date picker cancel unless a test's own call (PickNextImage, PickNextDate) chose the image or the date.
using System;
using System.IO;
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

	private static string _nextImage;

	public static void PickNextImage(string path)
	{
		_nextImage = path;
	}

	public static Permission GetImageFromGallery(Action<string> callback, string title = "", string mime = "image/*")
	{
		string path = _nextImage;
		_nextImage = null;
		callback(path);
		return Permission.Granted;
	}

	public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
	{
		var texture = new Texture2D();
		return File.Exists(imagePath) && texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
	}
}

public class NativePicker
{
	public static NativePicker Instance { get; } = new NativePicker();

	private static long? _nextDate;

	public static void PickNextDate(DateTime date)
	{
		_nextDate = new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeSeconds();
	}

	public void ShowDatePicker(Rect screenRect, Action<long> onDateSelected, Action onCancel)
	{
		long? date = _nextDate;
		_nextDate = null;
		if (date.HasValue)
			onDateSelected(date.Value);
		else
			onCancel();
	}

	public static DateTime ConvertToDateTime(long timestamp)
	{
		return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
	}
}
