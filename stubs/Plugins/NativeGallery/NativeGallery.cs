// Stands in for the device's photo gallery and date picker (NativeGallery, NativePicker): permission is granted; the gallery hands back the image file KISS_GALLERY_IMAGE names and the picker the date KISS_PICKED_DATE names (a test's own call, PickNextDate, chooses the next date); unset, they cancel.
using System;
using System.Globalization;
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

	public static Permission GetImageFromGallery(Action<string> callback, string title = "", string mime = "image/*")
	{
		callback(Environment.GetEnvironmentVariable("KISS_GALLERY_IMAGE"));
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
		_nextDate = Seconds(date);
	}

	public void ShowDatePicker(Rect screenRect, Action<long> onDateSelected, Action onCancel)
	{
		long? date = _nextDate ?? SettingDate();
		_nextDate = null;
		if (date.HasValue)
			onDateSelected(date.Value);
		else
			onCancel();
	}

	private static long? SettingDate()
	{
		DateTime date;
		if (DateTime.TryParse(Environment.GetEnvironmentVariable("KISS_PICKED_DATE"), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			return Seconds(date);
		return null;
	}

	private static long Seconds(DateTime date)
	{
		return new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeSeconds();
	}

	public static DateTime ConvertToDateTime(long timestamp)
	{
		return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
	}
}
