using UnityEngine;

namespace TF {
/// <summary>
/// Use this Profiler to guarantee that a profiling in TF does not stop when an exception occurs.
/// Usage : 
/// TFProfiler.Instance.Begin("FixedUpdate");
/// TFProfiler.Instance.End("FixedUpdate");
/// </summary>
[RequireComponent( typeof(TFEngine) )]
#if UNITY_EDITOR
[ExecuteInEditMode]
#endif
public partial class TFProfiler : Singleton<TFProfiler> {
}
}
