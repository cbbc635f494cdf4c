/*
 * Draws coloured text lines as an on-screen overlay, each for a set duration. Lines are queued
 * through two lists: updates and events. A coroutine adds a line to its list and removes it once
 * the time is up, and OnGUI draws the update lines first, then the event lines, stacked downward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TF
{
    [ExecuteInEditMode()]
    public class TFGUI : Singleton<TFGUI>
    {
      public struct BlockOfText 
      {
        public string text;
        public Color color;
      }

      protected override void Awake()
      {
        base.Awake();
      }

      /// <summary>
      /// Timing uses real time, so time scale and pause do not shorten it. With a duration of 0 the
      /// loop is skipped, but the extra end-of-frame wait still leaves the line in the list for at
      /// least one frame.
      /// </summary>
      IEnumerator AddTextCoroutine(List<BlockOfText> texts, string text, Color color, float duration)
      {
        BlockOfText t;
        t.text = text;
        t.color = color;

        texts.Add(t);
        float endTime = Time.realtimeSinceStartup + duration;
        while (Time.realtimeSinceStartup < endTime)
        {
          yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        // Remove takes out the first entry equal to t. If two entries have the same text and
        // colour, either one may be removed, which looks the same on screen.
        texts.Remove(t);
      } 

      public void AddTextU(string text, Color color, float duration = 0.0f)
      {
        StartCoroutine(AddTextCoroutine(blockOfTextUpdates, text, color, duration));
      }

      public void AddTextE(string text, Color color, float duration = 0.0f)
      {
        StartCoroutine(AddTextCoroutine(blockOfTextEvents, text, color, duration));
      }

      List<BlockOfText> blockOfTextUpdates = new List<BlockOfText>();
      List<BlockOfText> blockOfTextEvents = new List<BlockOfText>();

      void OnGUI()
      {
        // Text starts at y = 200 and each line moves down 15 pixels.
        Rect rect = new Rect(20, 200, 1000, 100);

        foreach (var t in blockOfTextUpdates)
        {
          GUI.color = t.color;
          GUI.Label(rect, t.text);
          rect.y += 15.0f;
        }
        foreach (var t in blockOfTextEvents)
        {
          GUI.color = t.color;
          GUI.Label(rect, t.text);
          rect.y += 15.0f;
        }
      }
    }
}
