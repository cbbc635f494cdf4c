/*
 * Base for the engine's colliders. Each one sits on a standard Unity collider that is set up as a
 * trigger, so Unity's trigger callbacks report overlaps; these are filtered and passed to
 * TFEngine.RegisterCollision. On Awake, on a parent change, or when TFRigidbody calls
 * SetTFRigidbody, the collider finds the nearest TFRigidbody on itself or an ancestor and picks
 * the dynamic or static layer from the result. Subclasses override CanHandleCollision and Collide,
 * usually through the nested type-keyed switches, so that a pair is tested by whichever side knows
 * the other's exact type, and contact geoms are appended to a shared list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TF
{
    [RequireComponent(typeof(Collider))] // requires a standard Unity collider as a way to have
    // Unity do collision detection between gameObjects with this component
    public abstract partial class TFCollider : MonoBehaviour
    {
        /// <summary>
        /// Called by TFCollision.SetupContact for each contact this collider takes part in, after
        /// the contact is attached.
        /// </summary>
        public ContactSetup contactSetup;

        internal int colliderId = -1;

        internal TFRigidbody tfRigidbody;

        /// <summary>
        /// Kinematic Unity bodies are not moved by Unity's forces, so motion is left to this
        /// engine.
        /// </summary>
        public virtual void InitAfterResetScales() 
        {
            // by default, kinematic
            
            Rigidbody body = gameObject.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.isKinematic = true;

            }

            // The trigger test compares exact types with ==, so only these three classes are
            // switched; a MeshCollider, or a subclass of one of them, keeps its setting.
            Collider c = gameObject.GetComponent<Collider>();
            // if it's one of the standard colliders, make it a trigger by default
            if (c.GetType() == typeof(BoxCollider) ||
                c.GetType() == typeof(SphereCollider) ||
                c.GetType() == typeof(CapsuleCollider))
            {
                c.isTrigger = true;
            }

            
        }

        // gets called by TFRigidbody, if it gets initialized after other TFColliders
        // --> this method should behave like TFCollider.Awake(), but it's called at
        // different times, depending on which Update-function gets called first
        internal void SetTFRigidbody(TFRigidbody tfRigidbody)
        {
            this.tfRigidbody = tfRigidbody;
            updateLayer();
        }

        public virtual void Awake()
        {
            tfRigidbody = GetTFRigidbody();
            updateLayer();
            
        }

        /// <summary>
        /// The layer must be refreshed whenever tfRigidbody changes, which Awake, SetTFRigidbody
        /// and OnTransformParentChanged each do.
        /// </summary>
        void updateLayer()
        {
            // make rigidbody and all children of it dynamic for colliding
            if (tfRigidbody == null)
            {
                gameObject.layer = TFEngine.Instance.LAYER_STATIC;
            }
            else
            {
                gameObject.layer = TFEngine.Instance.LAYER_DYNAMIC;
            }
        }

        /// <summary>
        /// Both registration calls are skipped while TFEngine.Instance is null.
        /// </summary>
        public virtual void OnDisable()
        {
            if (TFEngine.Instance != null)
            {
                TFEngine.Instance.UnregisterCollider(this);
            }
        }

        public virtual void OnEnable()
        {
            if (TFEngine.Instance != null)
            {
                TFEngine.Instance.RegisterCollider(this);
            }
        }

        /// <summary>
        /// The other object needs a TFCollider and both components must be enabled. The two must
        /// belong to different bodies, so two colliders on one body never collide, and neither do
        /// two body-less ones (both null). Connected bodies pass only when
        /// collisionBetweenConnectedBodies is set.
        /// </summary>
        private void registerCollision(Collider otherCollider)
        {
            TFCollider other = otherCollider.gameObject.GetComponent<TFCollider>();
            if (other != null && this.enabled && other.enabled)
            {
                TFRigidbody body1 = tfRigidbody;
                TFRigidbody body2 = other.tfRigidbody;

                if (body1 != body2 && (TFEngine.Instance.collisionBetweenConnectedBodies || !TFRigidbody.AreConnected(body1, body2)))
                {
                    TFEngine.Instance.RegisterCollision(this, other);
                }
            }
        }

        private string debugName
        {
            get { return GetType().ToString() + " " + this.gameObject.name + ": "; }
        }

        /// <summary>
        /// The default refuses every pair, so TFCollision asks the other collider instead.
        /// </summary>
        public virtual bool CanHandleCollision(TFCollider other)
        {
            return false;
        }

        /// <summary>
        /// Maps an exact runtime type to an action. Switch throws KeyNotFoundException for an
        /// unregistered type, and registering a type twice throws from Dictionary.Add.
        /// </summary>
        public class TypeSwitch
        {
            public TypeSwitch Case<T>(Action<T> action)
            {
                matches.Add(typeof(T), x => action((T)x));
                return this;
            }

            public void Switch(object x)
            {
                matches[x.GetType()].Invoke(x);
            }

            private Dictionary<Type, Action< object >> matches = new Dictionary<Type, Action<object>>();
        }

        /// <summary>
        /// Answers by the other collider's exact type. Subclasses of a registered type fall to the
        /// default, which is false unless Default sets it.
        /// </summary>
        public class CanHandleCollisionSwitch
        {
            public CanHandleCollisionSwitch Case<T>(Func<TFCollider, bool> func)
            {
                matches.Add(typeof(T), x => func(x));
                return this;
            }

            public CanHandleCollisionSwitch Default(bool defaultValue)
            {
                this.defaultValue = defaultValue;
                return this;
            }

            public bool Switch(TFCollider x)
            {
                Type t = x.GetType();
                if (matches.ContainsKey(t))
                {
                    return matches[t].Invoke(x);

                }
                else
                {
                    return defaultValue;
                }
            }

            private Dictionary<Type, Func<TFCollider, bool>> matches = new Dictionary<Type, Func<TFCollider, bool>>();
            private bool defaultValue = false;

        }

        /// <summary>
        /// Dispatches on the type of b, the other collider, and passes a through so the handler can
        /// cast it back to the owning subclass. Unknown types return the default count, 0 unless
        /// set.
        /// </summary>
        public class CollideSwitch
        {
            public CollideSwitch Case<T>(Func<TFCollider, TFCollider, List<TFContactGeom>, int> func)
            {
                matches.Add(typeof(T), (a, b, contactGeoms) => func(a, b, contactGeoms));
                return this;
            }

            public CollideSwitch Default(int defaultValue)
            {
                this.defaultValue = defaultValue;
                return this;
            }

            public int Switch(TFCollider a, TFCollider b, List<TFContactGeom> contactGeoms)
            {
                Type t = b.GetType();
                if (matches.ContainsKey(t))
                {
                    return matches[t].Invoke(a, b, contactGeoms);

                }
                else
                {
                    return defaultValue;
                }
            }

            private Dictionary<Type, Func<TFCollider, TFCollider, List<TFContactGeom>, int>> matches = new Dictionary<Type, Func<TFCollider, TFCollider, List<TFContactGeom>, int>>();
            private int defaultValue = 0;

        }

        /// <summary>
        /// Appends this pair's contact geoms to contactGeoms and returns how many it added; the
        /// base adds none.
        /// </summary>
        public virtual int Collide(TFCollider other, List<TFContactGeom> contactGeoms)
        {
            return 0;
        }


        public void OnTransformParentChanged()
        {
            
            tfRigidbody = GetTFRigidbody();

            updateLayer();

        }

        /// <summary>
        /// Enter and stay both register, so an overlap keeps being reported for as long as it
        /// lasts, not only when it starts.
        /// </summary>
        public virtual void OnTriggerEnter(Collider otherCollider)
        {
            registerCollision(otherCollider);
        }

        public virtual void OnTriggerStay(Collider otherCollider)
        {
            registerCollision(otherCollider);
        }

        /// <summary>
        /// Returns a cube centred on this transform's origin mapped into tri-mesh space. Its edge
        /// length is the Unity collider's world extents length divided by the x scale; extents
        /// (1,1,1) and a lossy x scale of 2 give about 0.87.
        /// </summary>
        public virtual Bounds GetBounds(Matrix4x4 worldToTriMesh)
        {
            float maxScale = gameObject.GetComponent<Collider>().bounds.extents.magnitude / transform.lossyScale.x;

            Matrix4x4 localToTriMesh = worldToTriMesh * transform.localToWorldMatrix;

            return new Bounds(localToTriMesh.MultiplyPoint(Vector3.zero), new Vector3(maxScale, maxScale, maxScale));

        }

        /// <summary>
        /// Checks this object first and then each parent, so the nearest TFRigidbody wins; returns
        /// null past the root.
        /// </summary>
        public TFRigidbody GetTFRigidbody()
        {
            Transform tmp = this.transform;
            do
            {
                TFRigidbody body = tmp.gameObject.GetComponent<TFRigidbody>();
                if (body != null) return body;
                tmp = tmp.parent;
            } while (tmp != null);

            return null;
        }

        public delegate void ContactSetup(TFCollider collider, TFContact contact);
    }
}
