/*
 * Profiles named code blocks. Begin/End pairs add elapsed real time to a Block, and about once a
 * second Update moves each block's totals into last-period fields. OnGUI then shows those fields
 * for every block from y = 20.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace TF
{
    [ExecuteInEditMode()]
    public partial class TFProfiler : Singleton<TFProfiler>
    {
      public class Block
      {
        public string name;
        public int iterations;
        public float startTime;
        public float totalTime;
        public float lastTotalTime;
        public int lastIterations;

        bool begun = false;

        public Block(string name)
        {
          this.name = name;
        }

        public void Begin()
        {
          startTime = Time.realtimeSinceStartup;
          begun = true;
        }
        public void End()
        {
          totalTime += Time.realtimeSinceStartup - startTime;
          iterations++;
          begun = false;
        }
        public void Update()
        {
          lastTotalTime = totalTime;
          lastIterations = iterations;
          totalTime = 0;
          iterations = 0;
        }
        /// <summary>
        /// The percentage treats the reporting period as one second. For example, lastTotalTime
        /// 0.05 s over 10 iterations gives "name: 5.000ms 5.00% (10)". The format indices put the
        /// iteration count {2} after the percentage {3}.
        /// </summary>
        public void BuildString(StringBuilder strBuilder)
        {
          // The builder is shared, so it is cleared before each block writes into it.
          strBuilder.Length = 0;

          if (lastIterations > 0)
          {
            strBuilder.AppendFormat("{0}: {1:f3}ms {3:f2}% ({2})", name, 1000 * lastTotalTime / lastIterations, lastIterations, 100 * lastTotalTime);
          }
          else
          {
            strBuilder.AppendFormat("{0}: ({1})", name, lastIterations);
          }
        }
      };

      Dictionary<string, Block> blocks = new Dictionary<string, Block>();

      /// <summary>
      /// The first Begin for a name creates its block. Later calls reuse it, and calling Begin
      /// again overwrites startTime.
      /// </summary>
      public void Begin(string name)
      {
        Block block;

        blocks.TryGetValue(name, out block);

        if (block == null)
        {
          block = new Block(name);
          blocks.Add(name, block);
        }

        block.Begin();
      }

      /// <summary>
      /// End does not create blocks, so it must follow a Begin with the same name.
      /// </summary>
      public void End(string name)
      {
        Block blk;

        blocks.TryGetValue(name, out blk);

        blk.End();
      }

      
      float currentTime = 0;
      public void Update()
      {
        // The check runs before the delta is added, and the timer resets to 0 rather than carrying
        // over the remainder. Each period is therefore slightly longer than one second.
        if (currentTime > 0.999f)
        { 
          foreach (var kvp in blocks)
          {
            kvp.Value.Update();
          }

          currentTime = 0;
        }

        currentTime += Time.unscaledDeltaTime;
      }

      StringBuilder strBuilder = new StringBuilder();
      void OnGUI()
      {
        Rect rect = new Rect(20, 20, 1000, 100);

        GUI.color = Color.white;

        if (Singleton<TFEngine>.Instance != null)
        {
          GUI.Label(rect, "Calling Managed Code");
          rect.y += 15.0f;
        }

        foreach (var kvp in blocks)
        {
          GUI.color = Color.blue;
          kvp.Value.BuildString(strBuilder);

          GUI.Label(rect, strBuilder.ToString());
          rect.y += 15.0f;
        }
      }
    }
}
