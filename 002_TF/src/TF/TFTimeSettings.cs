/*
 * Copies the inspector's time settings into Unity's Time on every frame, so edits at runtime take
 * effect. timeScaleScaler multiplies timeScale: 2 × 0.5 gives 1.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace TF
{
	public class TFTimeSettings : MonoBehaviour
	{
		[FormerlySerializedAs("stepSize")]
		public float fixedDeltaTime = 0.02f;
		public float maximumAllowedTimeStep = 0.02f;
		public float timeScale = 1f;
		[Range(0f, 1f)]
		public float timeScaleScaler = 1f;

		private void Start()
		{
			Time.fixedDeltaTime = fixedDeltaTime;
		}

		private void Update()
		{
			Time.fixedDeltaTime = fixedDeltaTime;
			Time.maximumDeltaTime = maximumAllowedTimeStep;
			Time.timeScale = timeScale * timeScaleScaler;
		}
	}
}
