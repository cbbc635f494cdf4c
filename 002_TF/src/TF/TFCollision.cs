/*
 * Holds one candidate pair of colliders and the contact geoms found between them. Collide stores
 * the pair and runs whichever collider can handle the other, swapping the pair when only the
 * second can. SetupContact then turns every geom into an engine TFContact bound to the two
 * colliders' bodies in the final order. Clear empties the object for reuse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TF
{
    [System.Serializable]
    public partial class TFCollision // one single collision between two rigidbodies
    {
        public TFCollider col0;
        public TFCollider col1;

        public const int NUMC_MASK = 65535;
        
        public List<TFContactGeom> contactGeoms = new List<TFContactGeom>();

        public void Clear()
        {
            col0 = null;
            col1 = null;
            contactGeoms.Clear();
        }

        public int Collide(TFCollider col0, TFCollider col1)
        {
            Set(col0, col1);
            return GenerateContactGeoms_Managed();
        }

        /// <summary>
        /// When only col1 can test the pair, the fields themselves are swapped, so geom normals and
        /// SetupContact's body0 and body1 follow the new order. If neither side can, no geoms are
        /// added and 0 is returned. For a plane and a ray, the plane refuses rays, so the ray
        /// becomes col0.
        /// </summary>
        public int GenerateContactGeoms_Managed()
        {
            int numc = 0;
            
            if (col0.CanHandleCollision(col1))
            {
                numc = col0.Collide(col1, contactGeoms);
            } else if(col1.CanHandleCollision(col0))
            {
                TFCollider temp = col0;
                col0 = col1;
                col1 = temp;
                numc = col0.Collide(col1, contactGeoms);
            }

            return numc;
        }

        internal void SetupContact(TFEngine engine)
        {
            // Each contact gets an equal share: with 3 geoms every contact stores 1/3. With no
            // geoms the loop never runs.
            float oneOverNumContacts = 1.0f / contactGeoms.Count;
            for (int i = 0; i < contactGeoms.Count; i++)
            {
                TFContactGeom geom = contactGeoms[i];

                TFContact contact = engine.getNextContact();

                contact.body0 = col0.tfRigidbody;
                contact.body1 = col1.tfRigidbody;
                contact.contactGeom = geom;
                contact.contactInfo.surface = engine.defaultSurfaceParameters;

                contact.transform.position = geom.pos;
                contact.transform.forward = geom.normal;

                // Attached before fdir1 is reset and before the callbacks, so the callbacks see
                // the finished contact; col1's callback runs last and can override col0's changes.
                contact.AttachContact();

                contact.contactInfo.fdir1 = Vector3.zero;
                contact.oneOverNumContacts = oneOverNumContacts;

                if (col0.contactSetup != null)
                {
                    col0.contactSetup(col0, contact);
                }

                if (col1.contactSetup != null)
                {
                    col1.contactSetup(col1, contact);
                }

            }
        }
    }
}
