/*
 * Holds a mass input, read as a density or a total mass depending on computeMode, and the TFMass
 * that rigidbodies copy. Awake replaces a non-positive value with 1 unless computing is off.
 */
using UnityEngine;

namespace TF
{
	public class TFMassBehaviour : MonoBehaviour
	{
		public enum ComputeMode
		{
			ValueIsDensity,
			ValueIsFinalMass,
			DoNotCompute
		};

		public ComputeMode computeMode = ComputeMode.ValueIsDensity;
		public float value = 1f;

		// "output"
		public TFMass mass = new TFMass();

		public void Awake()
		{
			if (computeMode != ComputeMode.DoNotCompute && value <= 0)
			{
				value = 1;
			}
		}
	}
}
