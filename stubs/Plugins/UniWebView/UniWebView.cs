// Stands in for UniWebView: nothing is shown, the page's URL is logged.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public RectTransform ReferenceRectTransform { get; set; }

	public event Func<UniWebView, bool> OnShouldClose;

	public void SetShowSpinnerWhileLoading(bool flag)
	{
	}

	public void Load(string url)
	{
		Debug.Log("UniWebView: load " + url);
	}

	public bool Show()
	{
		return true;
	}

	public bool Hide()
	{
		return true;
	}
}
