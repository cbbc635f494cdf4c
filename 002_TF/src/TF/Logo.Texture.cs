/*
 * Builds the logo texture from a raw RGB resource embedded in the assembly, then hands it to a
 * LogoGUI component on a new hidden GameObject. The component is set to a height of 50 at position
 * (100, 100).
 */
using UnityEngine; 
using System.IO;
using System.Reflection;

namespace TF
{
  partial class Logo
  {
    void LoadLogo()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();

      using Stream stream = assembly.GetManifestResourceStream("TF.Logo.TheForceEngineLogo1.raw");

      using BinaryReader reader = new BinaryReader(stream);

      // The stream must hold 1024 × 645 × 3 bytes: three bytes per pixel with no alpha. Mipmaps
      // are enabled.
      Texture2D logoTexture = new Texture2D(1024, 645, TextureFormat.ARGB32, true);

      for (int Y = 0; Y < 645; Y++) {
          for (int X = 0; X < 1024; X++) {
            byte r = reader.ReadByte();
            byte g = reader.ReadByte();
            byte b = reader.ReadByte();
            Color32 color = new Color32(r, g, b, 255);
            // Rows are stored top row first, but Texture2D counts rows from the bottom, so file
            // row Y goes to texture row 644 − Y.
            logoTexture.SetPixel(X, 645 - Y - 1, color);
          }
      }

      // SetPixel only changes the CPU copy, and Apply uploads it to the GPU.
      logoTexture.Apply();

      GameObject go = new GameObject();

      go.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;

      LogoGUI component = go.AddComponent<LogoGUI>();

      component.height = 50.0f;
      component.pos = new Vector2(100, 100);
      component.texture = logoTexture;
    }
  }
}
