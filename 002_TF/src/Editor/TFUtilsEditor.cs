/*
 * Each override forwards its arguments unchanged to AssetDatabase or EditorUtility, so code typed
 * against ITFUtilsEditor can load and create assets, mark objects dirty and drive the progress bar
 * through this one class.
 */
using UnityEditor;

namespace TF {
/// <summary>
/// The ITFUtilsEditor the editor hands in: forwards to AssetDatabase and EditorUtility.
/// </summary>
public class TFUtilsEditor : ITFUtilsEditor
{
	public override T LoadAssetAtPath<T>(string assetPath) { return AssetDatabase.LoadAssetAtPath<T>(assetPath); }
	public override void SetDirty(UnityEngine.Object target) { EditorUtility.SetDirty(target); }
	public override void CreateAsset(UnityEngine.Object asset, string path) { AssetDatabase.CreateAsset(asset, path); }
	public override void DisplayProgressBar(string title, string info, float progress) { EditorUtility.DisplayProgressBar(title, info, progress); }
	public override void ClearProgressBar() { EditorUtility.ClearProgressBar(); }
}
}
