/*
 * Lets the engine's fixed step move a body. Registration happens in OnEnable, and FixedStep moves
 * the transform from previousPosition and previousRotation by velocities.current. The add-force
 * and add-torque methods sum into facc and tacc and wake the body. Running velocity averages feed
 * HandleAutoDisabling, which, once a jointed or touching body is idle long enough, moves it and
 * its colliders to the static layer until AutoEnable is called. SetMass merges the
 * TFMassBehaviours on the body's colliders and can move the transform to the combined centre of
 * gravity. Bodies sort by hierarchy depth, then by instance id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TF
{
	/// <summary>
	/// Physics representation of a body: position and orientation are stored in the transform.
	/// </summary>
	public partial class TFRigidbody : MonoBehaviour, IComparable<TFRigidbody>
	{
		[Serializable]
		public struct Velocity
		{
			public Vector3 linear;
			public Vector3 angular;

			public void Zero()
			{
				linear = Vector3.zero;
				angular = Vector3.zero;
			}
		}

		[Serializable]
		public struct Velocities
		{
			public Velocity current;
			public Velocity average;
			/// <summary>
			/// Averaged with a fixed weight of 0.1, while average uses a weight of
			/// 1/average_samples.
			/// </summary>
			public Velocity average10;

			public void Zero()
			{
				current.Zero();
				average.Zero();
				average10.Zero();
			}
		};

		[Serializable]
		public class AutoDisable
		{
			[Tooltip("Enable auto disabling ?")]
			public bool enabled = true;

			[Tooltip("time the body needs to be idle to auto-disable it")]
			public float idle_time = 0;

			[Tooltip("steps the body needs to be idle to auto-disable it")]
			public int idle_steps = 10;

			[Tooltip("linear (squared) average velocity threshold")]
			public float linear_average_threshold = 0.0001f;

			[Tooltip("angular (squared) average velocity threshold")]
			public float angular_average_threshold = 0.0001f;

			/// <summary>
			/// With 1, average equals the latest velocity. HandleAutoDisabling does nothing when
			/// this is 0.
			/// </summary>
			[Tooltip("size of the average_lvel and average_avel buffers")]
			public uint average_samples = 1;
		}

		/// <summary>
		/// Set in OnEnable and used only by CompareTo.
		/// </summary>
		internal int depthInHierarchy;

		/// <summary>
		/// Countdowns reset by AutoEnable and motion; the body disables once both reach zero.
		/// </summary>
		internal float autoDisable_timeleft;
		internal int autoDisable_stepsleft;

		// temporary variables for simulation
		internal Vector3 previousPosition = new Vector3();
		/// <summary>
		/// FixedStep integrates from this pose, not from the current transform.
		/// </summary>
		internal Quaternion previousRotation = new Quaternion();

		/// mass and inertia
		public TFMass mass = new TFMass();

		public bool noGravity = false;

		public Velocities velocities = new Velocities();
		public AutoDisable autoDisable = new AutoDisable();

		public List<TFJoint.JointNode> jointNodes = new List<TFJoint.JointNode>();
		public List<TFJoint.JointNode> contactNodes = new List<TFJoint.JointNode>();
		/// <summary>
		/// World-space force and torque sums from the add-force and add-torque methods.
		/// </summary>
		internal Vector3 facc = new Vector3();
		internal Vector3 tacc = new Vector3();
		internal Vector3 cforcel = new Vector3();
		internal Vector3 cforcea = new Vector3();

		[Tooltip("Get the mass from attached MassBehaviours ?")]
		public bool massFromAttachedMassBehaviours = true;

		private bool _autoEnabled = true;
		public bool autoEnabled
		{
			get {
				return _autoEnabled;
			}
			// The layer is rewritten only on a change, and only on the colliders from Colliders,
			// which excludes nested bodies.
			set {
				_autoEnabled = value;
				int newLayer;
				if (_autoEnabled)
				{
					newLayer = TFEngine.Instance.LAYER_DYNAMIC;
				}
				else
				{
					newLayer = TFEngine.Instance.LAYER_STATIC;
				}
				if (newLayer != gameObject.layer)
				{
					gameObject.layer = newLayer;
					foreach (TFCollider c in Colliders)
					{
						c.gameObject.layer = newLayer;
					}
				}
			}
		}

		internal int tag;

		private void Awake()
		{
			// Binds every collider in this subtree, up to nested bodies, to this body.
			foreach (TFCollider C in Colliders)
			{
				C.SetTFRigidbody(this);
			}
		}

		// Use this for initialization
		private void OnEnable()
		{
			depthInHierarchy = transform.GetDepthInHierarchy();
			TFEngine.Instance.RegisterRigidbody(this);
			// Restarts both idle countdowns and forces the dynamic layer each time the body is
			// enabled.
			autoDisable_stepsleft = autoDisable.idle_steps;
			autoDisable_timeleft = autoDisable.idle_time;
			autoEnabled = true;
		}

		public void AutoEnable()
		{
			autoEnabled = true;
			autoDisable_stepsleft = autoDisable.idle_steps;
			autoDisable_timeleft = autoDisable.idle_time;
		}

		public bool IsConnectedTo(TFRigidbody body1)
		{
			for (int j = 0; j < jointNodes.Count; ++j)
			{
				// Looks only at this body's list, so a link must be stored on both bodies to be
				// found from either side.
				if (jointNodes[j].body == body1) // an undirected graph is assumed
					return true;
			}
			return false;
		}

		public static bool AreConnected(TFRigidbody body0, TFRigidbody body1)
		{
			// Returns false whenever either body is null; otherwise it asks body0's joint list.
			if (body0 != null)
			{
				return (body1 != null && body0.IsConnectedTo(body1));
			}
			else if (body1 != null)
			{
				return (body0 != null && body1.IsConnectedTo(body0));
			}
			return false;
		}

		private void OnDisable()
		{
			TFEngine.Instance.UnregisterRigidbody(this);
			// removing any contact jointnode referenced elsewhere
			for (int j = 0; j < contactNodes.Count; ++j)
			{
				if (contactNodes[j].body != null)
				{
					// Drops the entries that point back at this body from each touching body's
					// contact list, so none keeps a contact with a disabled body.
					contactNodes[j].body.contactNodes.RemoveAll(jn => jn.body == this);
				}
			}
			contactNodes.Clear();
			velocities.current.linear = Vector3.zero;
			velocities.current.angular = Vector3.zero;
		}

		public void SetMass()
		{
			if (massFromAttachedMassBehaviours)
			{
				TFCollider[] Cs = Colliders;
				// A single collider on this very object copies its TFMassBehaviour's mass as is,
				// with no rotation or shift; without one, the mass stays as it was.
				if (Cs.Length == 1 && Cs[0].transform == transform)
				{
					TFMassBehaviour mb = gameObject.GetComponent<TFMassBehaviour>();
					if (mb != null)
					{
						mass.Set(mb.mass);
					}
				}
				else
				{
					mass = new TFMass();
					var mi = new TFMass();
					List<Vector3> before_pos = new List<Vector3>();
					List<Quaternion> before_rot = new List<Quaternion>();
					foreach (TFCollider C in Cs)
					{
						TFMassBehaviour mb = C.gameObject.GetComponent<TFMassBehaviour>();
						if (mb != null)
						{
							mi.Set(mb.mass);
							// Turns each part's tensor to world axes and shifts it by its offset
							// from the body's position, so all parts share one frame before Add.
							mi.Rotate(C.transform.localToWorldMatrix);
							mi.Translate(C.transform.position - transform.position);
							mass.Add(mi);
						}

					}
					// Saves the children's world poses, because moving or rotating this transform
					// would drag them along.
					for (int i = 0; i < transform.childCount; ++i)
					{
						before_pos.Add(transform.GetChild(i).position);
						before_rot.Add(transform.GetChild(i).rotation);
					}
					Vector3 p = mass.cog;
					// Aligns the body with world axes to match the world-aligned tensor and moves
					// its origin to the cog. A cog at (0,1,0) raises the position by 1, and
					// Translate(-p) then brings the cog to zero.
					transform.rotation = Quaternion.identity;
					transform.position += p;
					for (int i = 0; i < transform.childCount; ++i)
					{
						transform.GetChild(i).position = before_pos[i];
						transform.GetChild(i).rotation = before_rot[i];
					}
					mass.Translate(-p);
				}
			}
			// Falls back to a unit box so invMass and invI stay finite.
			if (!mass.IsValid())
			{
				mass.SetBoxTotal(0.8888f, Vector3.one);
				// avoid multiple div by 0's...
			}
		}

		/// <summary>
		/// Update is called once per frame
		/// </summary>
		private void Update()
		{
		}

		private void addCollider(Transform t, List<TFCollider> colliders, bool addColliderIfTFRigidBodyFound)
		{
			// The root is always scanned. A child that has its own TFRigidbody is skipped together
			// with its whole subtree.
			if (!addColliderIfTFRigidBodyFound && t.gameObject.GetComponent<TFRigidbody>())
				return;
			TFCollider tfc = t.gameObject.GetComponent<TFCollider>();
			if (tfc != null)
			{
				colliders.Add(tfc);
			}
			for (int i = 0; i < t.childCount; ++i)
			{
				addCollider(t.GetChild(i), colliders, false);
			}
		}

		/// <summary>
		/// search for colliders attached to transform and its descendants stopping at attached rigid bodies
		/// </summary>
		public TFCollider[] Colliders
		{
			get
			{
				// Rebuilt by a recursive walk on every access.
				List<TFCollider> colliders = new List<TFCollider>();
				addCollider(transform, colliders, true);
				return colliders.ToArray();
			}
		}

		public void FixedStep()
		{
			float dt = Time.fixedDeltaTime;
			if (autoEnabled)
			{
				// Explicit step from the previous pose. The rotation adds dt times the quaternion
				// rate DQ and is then renormalized, because the additive step leaves unit length.
				transform.position = previousPosition + velocities.current.linear * dt;
				Quaternion rot = previousRotation, DQ = velocities.current.angular.DQfromW(rot);
				rot.MultiplyAdd(DQ, dt);
				rot.Normalize();
				transform.rotation = rot;
				// compute velocities.average
				float weight = 1f / autoDisable.average_samples;
				// Exponential average: with average_samples 4 the weight is 0.25, so an average of
				// 0 and a current velocity of 8 give 2.
				velocities.average.linear = velocities.average.linear * (1f - weight) + velocities.current.linear * weight;
				velocities.average.angular = velocities.average.angular * (1f - weight) + velocities.current.angular * weight;

				weight = 0.1f;
				velocities.average10.linear = velocities.average10.linear * (1f - weight) + velocities.current.linear * weight;
				velocities.average10.angular = velocities.average10.angular * (1f - weight) + velocities.current.angular * weight;
			}
			else
			{
				// A disabled body snaps back to its previous pose.
				transform.position = previousPosition;
				transform.rotation = previousRotation;
			}
		}

		public void HandleAutoDisabling()
		{
			// A body with no joints or contacts never auto-disables.
			if (jointNodes.Count + contactNodes.Count == 0)
				return;
			if (!autoDisable.enabled || autoDisable.average_samples == 0)
				return;
			bool flush = true;
			float lval = velocities.average.linear.sqrMagnitude;
			// Compares squared speeds, so a threshold of 0.0001 means a speed of 0.01.
			if (lval > autoDisable.linear_average_threshold)
				flush = false;
			else
			{
				float aval = velocities.average.angular.sqrMagnitude;
				if (aval > autoDisable.angular_average_threshold)
					flush = false;
			}
			if (flush)
			{
				autoDisable_stepsleft--;
				autoDisable_timeleft -= Time.fixedDeltaTime;
			}
			else
			{
				// Any motion above a threshold restarts both countdowns.
				autoDisable_stepsleft = autoDisable.idle_steps;
				autoDisable_timeleft = autoDisable.idle_time;
			}

			// Both limits must be met: with idle_steps 10 and idle_time 0, the body disables after
			// 10 idle steps in a row.
			if (autoDisable_stepsleft <= 0 && autoDisable_timeleft <= 0)
			{
				autoEnabled = false;
			}
		}

		/// <summary>
		/// Order our bodies by hierarchical depth, and if equal, by unique instance ids
		/// </summary>
		public int CompareTo(TFRigidbody other)
		{
			// Shallower bodies sort first. The instance id breaks ties, so distinct bodies never
			// compare equal.
			if (depthInHierarchy < other.depthInHierarchy) return -1;
			else if (depthInHierarchy > other.depthInHierarchy) return 1;
			else return GetInstanceID().CompareTo(other.GetInstanceID());
		}

		#region external functions
		/// <summary>
		/// add a force through the center of gravity
		/// </summary>
		/// <param name="force"></param>
		public void AddForce(Vector3 force)
		{
			facc += force;
			AutoEnable();
		}

		/// <summary>
		/// add a force at position pos in worldspace
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 pos)
		{
			facc += force;
			Vector3 dx = pos - transform.position;
			// The torque is r × F, with r taken from the transform's position, which SetMass can
			// place at the cog.
			tacc += Vector3.Cross(dx, force);
			AutoEnable();
		}

		public void AddRelativeForce(Vector3 force)
		{
			// The force is given in local axes and turned into world space; TransformVector also
			// applies the transform's scale.
			facc += transform.TransformVector(force);
			AutoEnable();
		}

		public void AddRelativeTorque(Vector3 torque)
		{
			tacc += transform.TransformVector(torque);
			AutoEnable();
		}

		public void AddTorque(Vector3 torque)
		{
			tacc += torque;
			AutoEnable();
		}

		public void OnTransformParentChanged()
		{
			TFEngine.Instance.HierarchyHasChanged();
		}

		public void OnTransformChildrenChanged()
		{
			TFEngine.Instance.HierarchyHasChanged();
			// A new child may carry colliders, so the whole subtree is bound again.
			foreach (TFCollider C in Colliders)
			{
				C.SetTFRigidbody(this);
			}
		}

		/** 
		 * get world-space velocity at wpos
		 */
		public Vector3 GetPointVel(Vector3 wpos)
		{
			// Point velocity v + ω × r, with r measured from the transform's position.
			Vector3 axis = wpos - transform.position;
			return velocities.current.linear + Vector3.Cross(velocities.current.angular, axis);
		}

		#endregion
	}
}
