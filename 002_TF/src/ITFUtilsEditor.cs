/*
 * Declares abstract operations for loading an asset by path, creating an asset at a path, marking
 * an object dirty, and showing or clearing a progress bar, leaving each to a subclass.
 */
using System;
using UnityEditor;
using UnityEngine;

public abstract class ITFUtilsEditor
{
	public abstract T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object;
	public abstract void SetDirty(UnityEngine.Object target);
	public abstract void CreateAsset(UnityEngine.Object asset,string path);
	public abstract void DisplayProgressBar(string title,string info,float progress);
	public abstract void ClearProgressBar();
}
