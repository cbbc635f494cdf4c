/*
 * Unity component that holds contact-surface settings as inspector fields, with mode flags
 * choosing which settings apply; it logs the mode when it starts.
 */
using System;
using UnityEngine;

namespace TF 
{
	public class TFSurfaceParameters : MonoBehaviour {

		[Flags]
		public enum Mode {
			AxisDependant = 1,
			FDir1 = 2,
			Bounce = 4,
			SoftERP = 8,
			SoftCFM = 16,
			Motion1 = 32,
			Motion2 = 64,
			MotionN = 128,
			Slip1 = 256,
			Slip2 = 512,
			Rolling = 1024,
			Approx1_1 = 2048,
			Approx1_2 = 4096,
			Approx1_N = 8192
		}

		/// <summary>
		/// The default flags 4 and 16 make 20, which Start logs as 00000014.
		/// </summary>
		[EnumFlagsField]
		public Mode mode = Mode.Bounce | Mode.SoftCFM;
		public float mu = 0;
		public float mu2 = 0;
		public float bounce = 0.1f;
		public float bounce_vel = 0.1f;
		public float soft_cfm = 0.01f;
		public float min_depth = 0;
		public float rho;
		public float rho2;
		public float rhoN;
		public float soft_erp;
		public float motion1;
		public float motion2;
		public float motionN;
		public float slip1;
		public float slip2;

		void Start () {
			Debug.Log("TFSurfaceParameters Start, Mode " + ((int)mode).ToString("X8"));
		}
		
		void Update () {
		
		}
	}
}
