using System;
using UnityEngine;

namespace TF
{
    /// <summary>
    /// TFContact
    /// </summary>
    /// <see ref="TFJoint" />
    public class TFContact : TFJoint
    {
        /// <summary>
        /// The default error reduction parameter for contact joints.
        /// </summary>
        public const float CONTACT_ERP = 0.2f;

        /// <summary>
        /// The default constraint force mixing parameter for contact joints.
        /// </summary>
        public const float CONTACT_CFM = 0.00001f;

        private int m;

        /// <summary>
        /// Geometry of the contact point.
        /// </summary>
        public TFContactGeom contactGeom;

        /// <summary>
        /// Surface and friction information of the contact.
        /// </summary>
        public TFContactInfo contactInfo;

        internal float oneOverNumContacts = 1f;
             
	    /// <summary>
	    /// default constructor
	    /// </summary>
        public TFContact()
        {
            erp = CONTACT_ERP;
            cfm = CONTACT_CFM;
        }

	    /// <summary>
	    /// Sets the number of constraints.
	    /// </summary>
	    /// <param name="info"></param>
        public override void getInfo1(ref TFJoint.Info1 info) 
        {
	        // Counts the rows this contact needs: one normal row, up to two friction rows and up
	        // to three rolling rows, so m is between 1 and 6.
	        int m = 1;
    	    
	        // A negative mu is clamped to zero here, and the stored surface value is overwritten,
	        // so getInfo2 later sees the clamped value too.
	        contactInfo.surface.mu = Mathf.Max(contactInfo.surface.mu,0);
	        if (contactInfo.surface.mu > 0)
		        m++;
    		
	        // Without AxisDependant the second friction direction reuses mu, so one mu > 0 adds
	        // two friction rows.
	        float mu2 = ((contactInfo.surface.mode & TFSurfaceParameters.Mode.AxisDependant) != 0) ?
		        contactInfo.surface.mu2 : contactInfo.surface.mu;
	        if (mu2 > 0)
		        m++;

	        // Rolling rows are only counted when the Rolling flag is set. A zero or negative rho
	        // adds no row for that axis.
	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Rolling) != 0)
	        {
		        float rho0 = contactInfo.surface.rho;
		        if (rho0 > 0)
			        m++;

		        float rho1 = ((contactInfo.surface.mode & TFSurfaceParameters.Mode.AxisDependant) != 0) ?
			        contactInfo.surface.rho2 : contactInfo.surface.rho;
		        if (rho1 > 0)
			        m++;

		        float rhoN = ((contactInfo.surface.mode & TFSurfaceParameters.Mode.AxisDependant) != 0) ?
			        contactInfo.surface.rhoN : contactInfo.surface.rho;
		        if (rhoN > 0)
			        m++;
	        }

	        // getInfo2 reads this field to decide whether only the normal row exists, so getInfo1
	        // must run before getInfo2 on every step.
	        this.m = m;
	        info.m = m;
        }
        
        /// <summary>
        /// Builds the Jacobian and other related vectors.
        /// </summary>
        /// <param name="J"></param>
	    public override void getInfo2(ArraySegment<TFJoint.Constraint> J)
	    {
	        // n is the index of the next free row. Row 0 is always the normal row, so rolling rows
	        // start after whichever friction rows were written.
	        int n = 1;

	        Vector3 normal = Vector3.zero;
	        // When Attach swapped the bodies, node0 holds what was body1, so the normal is flipped
	        // to keep pointing the same way relative to node0.
	        if (this.reverse)
	        {
                normal = -contactGeom.normal;
	        }
	        else
	        {
                normal = contactGeom.normal;
	        }
    		
	        Vector3 r0 = Vector3.zero, r1 = Vector3.zero;
	        Vector3 contactPos = contactGeom.pos;
	        // Lever arm from body0's position to the contact point. It gives the angular part of
	        // each row as r x direction.
	        r0 = contactPos - this.node0.body.transform.position;
    		
	        J.Array[J.Offset].J1l = normal;
	        J.Array[J.Offset].J1a = Vector3.Cross(r0, normal);

	        // With no second body the contact is against the environment, and the J2 terms of this
	        // row are left unset.
	        if (this.node1.body != null)
	        {
                r1 = contactPos - node1.body.transform.position;
                J.Array[J.Offset].J2l = -normal;
                J.Array[J.Offset].J2a = -Vector3.Cross(r1, normal);
	        }

	        float erp_used = erp;
	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.SoftERP) != 0)
		        erp_used = contactInfo.surface.soft_erp;
	        
	        // The error-correction target is fps * erp * depth. For example, fps 60, erp 0.2 and
	        // depth 0.01 give c = 0.12.
	        float k = Constraint.fps * erp_used;
	        // min_depth is an allowed penetration that is not corrected. Any depth below it is
	        // clamped so c never pulls the bodies together.
	        float depth = contactGeom.depth - contactInfo.surface.min_depth;
	        depth = Mathf.Max(depth, 0);
    		
	        float cfm_used = cfm;
	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.SoftCFM) != 0)
		        cfm_used = contactInfo.surface.soft_cfm;
	        J.Array[J.Offset].cfm = cfm_used;

	        float motionN = 0;
	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.MotionN) != 0)
		        motionN = contactInfo.surface.motionN;
            // motionN adds a wanted separating speed along the normal on top of the depth
            // correction.
            J.Array[J.Offset].c = k * depth + motionN;

	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Bounce) != 0)
	        {
		        // Relative normal velocity along the row's Jacobian. It is negative when the
		        // bodies approach each other.
		        float rel_vel = Vector3.Dot(J.Array[J.Offset].J1l, node0.body.velocities.current.linear) + 
			        Vector3.Dot(J.Array[J.Offset].J1a, node0.body.velocities.current.angular);

		        if (this.node1.body != null)
		        {
			        rel_vel += Vector3.Dot(J.Array[J.Offset].J2l, node1.body.velocities.current.linear) +
				        Vector3.Dot(J.Array[J.Offset].J2a, node1.body.velocities.current.angular);
		        }

		        rel_vel -= motionN;

    		    // Bounce applies only when the approach speed exceeds bounce_vel. A negative
    		    // bounce_vel disables bounce altogether.
    		    if (this.contactInfo.surface.bounce_vel >= 0 && -rel_vel > this.contactInfo.surface.bounce_vel)
		        {
			        // Restitution target. For example, bounce 0.5 and rel_vel -4 with no motionN
			        // give newc = 2. It only replaces c when it is larger, so depth correction is
			        // never weakened.
			        float newc = -this.contactInfo.surface.bounce * rel_vel + motionN;
			        if (newc > J.Array[J.Offset].c)
				        J.Array[J.Offset].c = newc;
		        }
	        }
    		
	        // The normal row may only push: lo 0, hi unbounded.
	        J.Array[J.Offset].lo = 0;
	        J.Array[J.Offset].hi = float.MaxValue;

	        // Only the normal row was requested, so no tangent basis or friction rows are built.
	        if (m == 1)
		        return;

	        Vector3 s = Vector3.zero, t = Vector3.zero;
	        // fdir1 is used as the first friction direction only when the flag is set and the
	        // vector is non-zero. Otherwise an arbitrary perpendicular pair is taken from the
	        // normal.
	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.FDir1) != 0 &&
		        contactInfo.fdir1 != Vector3.zero)
	        {
		        s = contactInfo.fdir1;
		        t = Vector3.Cross(normal, s);
	        }
	        else
                Vector3Extension.PlaneSpace(normal, out s, out t);

	        if (contactInfo.surface.mu > 0)
	        {
		        // Friction rows use the joint's cfm, not soft_cfm. A per-row slip value below
		        // replaces it.
		        J.Array[J.Offset+1].cfm = cfm;
    		    
		        J.Array[J.Offset+1].J1l = s;
		        J.Array[J.Offset+1].J1a = Vector3.Cross(r0, s);
    		    
		        if (node1.body != null)
		        {
			        J.Array[J.Offset+1].J2l = -s;
                    J.Array[J.Offset + 1].J2a = -Vector3.Cross(r1, s);
		        }

		        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Motion1) != 0)
			        J.Array[J.Offset+1].c = contactInfo.surface.motion1;

		        // Friction bounds are split across the contacts of one pair. For example, mu 1
		        // over 4 contacts gives a range of -0.25 to 0.25.
		        J.Array[J.Offset+1].lo = -contactInfo.surface.mu * this.oneOverNumContacts;
		        J.Array[J.Offset + 1].hi = contactInfo.surface.mu * this.oneOverNumContacts;

		        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Approx1_1) != 0)
		        {
			        // findex 0 links this row to the normal row.
			        J.Array[J.Offset+1].findex = 0;
		        }

		        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Slip1) != 0)
			        J.Array[J.Offset+1].cfm = contactInfo.surface.slip1;

		        n++;
	        }
    	    
	        float mu2_used = ((contactInfo.surface.mode & TFSurfaceParameters.Mode.AxisDependant) != 0) ?
		        contactInfo.surface.mu2 : contactInfo.surface.mu;

	        if (mu2_used > 0)
	        {
		        J.Array[J.Offset + n].cfm = cfm;
    		    
		        J.Array[J.Offset + n].J1l = t;
		        J.Array[J.Offset + n].J1a = Vector3.Cross(r0, t);
    		    
		        if (node1.body != null)
		        {
			        J.Array[J.Offset + n].J2l = -t;
			        J.Array[J.Offset + n].J2a = -Vector3.Cross(r1, t);
		        }

		        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Motion2) != 0)
			        J.Array[J.Offset + n].c = contactInfo.surface.motion2;

		        J.Array[J.Offset + n].lo = -mu2_used * this.oneOverNumContacts;
		        J.Array[J.Offset + n].hi = mu2_used * this.oneOverNumContacts;

		        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Approx1_2) != 0)
		        {
			        J.Array[J.Offset + n].findex = 0;
		        }

		        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Slip2) != 0)
			        J.Array[J.Offset + n].cfm = contactInfo.surface.slip2;

		        n++;
	        }

	        if ((contactInfo.surface.mode & TFSurfaceParameters.Mode.Rolling) != 0)
	        {
		        // The three rolling axes are s, t and the normal. They are paired index by index
		        // with their rho value and approx flag.
		        float[] rho = new float[3];
		        Vector3[] dirs = new Vector3[3];
		        bool[] approx = new bool[3];

		        rho[0] = contactInfo.surface.rho;
		        rho[1] = ((contactInfo.surface.mode & TFSurfaceParameters.Mode.AxisDependant) != 0) ?
			        contactInfo.surface.rho2 : contactInfo.surface.rho;
		        rho[2] = ((contactInfo.surface.mode & TFSurfaceParameters.Mode.AxisDependant) != 0) ?
			        contactInfo.surface.rhoN : contactInfo.surface.rho;

		        dirs[0] = s;
		        dirs[1] = t;
		        dirs[2] = normal;

		        approx[0] = (contactInfo.surface.mode & TFSurfaceParameters.Mode.Approx1_1) != 0;
		        approx[1] = (contactInfo.surface.mode & TFSurfaceParameters.Mode.Approx1_2) != 0;
		        approx[2] = (contactInfo.surface.mode & TFSurfaceParameters.Mode.Approx1_N) != 0;

		        // The relative angular velocity of the two bodies drives the rolling-resistance
		        // bounds.
		        Vector3 rollingVelocity = node0.body.velocities.current.angular;
		        if (node1.body != null)
		        {
			        rollingVelocity -= node1.body.velocities.current.angular;
		        }

		        for (int i = 0; i < 3; i++)
		        {
			        if (rho[i] > 0)
			        {
				        J.Array[J.Offset + n].cfm = cfm;
				        J.Array[J.Offset + n].J1a = dirs[i];
				        if (node1.body != null)
					        J.Array[J.Offset + n].J2a = -dirs[i];

				        // The bound grows with the spin rate about this axis, so a body that is
				        // not rotating gets zero rolling resistance.
				        float magnitude = Mathf.Abs(Vector3.Dot(rollingVelocity, dirs[i]));

				        // For example, rho 0.1, an angular speed of 5 about the axis and 1 contact
				        // give bounds of -0.5 to 0.5.
				        J.Array[J.Offset + n].lo = -rho[i] * magnitude * this.oneOverNumContacts;
				        J.Array[J.Offset + n].hi =  rho[i] * magnitude * this.oneOverNumContacts;

				        if (approx[i])
				        {
					        J.Array[J.Offset + n].findex = 0;
				        }

				        n++;
			        }
		        
		        }
	        }    
	    }

        /// <summary>
        /// Inits the after reset scales.
        /// </summary>
        public override void InitAfterResetScales()
        {
        }

        /// <summary>
        /// Replaces the base Awake. Contacts do not register through Start, so the empty overrides
        /// below keep the base Attach and Detach from running.
        /// </summary>
        protected override void Awake()
        {
    	    node0.joint = this;
            node1.joint = this;
        }

        protected override void OnDestroy()
        {
        }
    	
        protected override void Start()
        {
        }

        protected override void OnEnable()
        {
        }

        protected override void OnDisable()
        {
        }

	    /// <summary>
	    /// added just to keep the functionality (replaces previous methods)
	    /// </summary>
	    public void AttachContact()
	    {
		    // Same body ordering as TFJoint.Attach: if only body1 is set, it becomes body0 and
		    // reverse is set so the normal is flipped in getInfo2.
		    if (this.body0 == null && this.body1 == null)
			    return;

		    if (this.body0 == null)
		    {
			    this.body0 = this.body1;
			    this.body1 = null;
                this.reverse = true;
		    }
            else
            {
                this.reverse = false;
            }

		    this.node0.body = this.body0;
		    node1.body = body1;

		    if (this.body0 != null)
		    {
			    // Each body's list holds the node that points at the other body.
			    this.body0.contactNodes.Add(node1);
		    }

		    if (this.body1 != null)
		    {
			    this.body1.contactNodes.Add(node0);
		    }
	    }

	    /// <summary>
	    /// Must see the same node bodies that AttachContact stored, or the Remove calls will not
	    /// find the nodes.
	    /// </summary>
	    public void DetachContact()
	    {
		    if (this.body0 == null && this.body1 == null)
			    return;

		    if (this.node0.body != null)
		    {
			    this.node0.body.contactNodes.Remove(node1);
		    }

		    if (this.node1.body != null)
		    {
			    this.node1.body.contactNodes.Remove(node0);
		    }
	    }
    }


    /// <summary>
    /// TFFixed
    /// </summary>
    /// <see ref="TFJoint" />
    public class TFFixed : TFJoint
    {
        private Quaternion qrel = Quaternion.identity;
        private Vector3 offset = Vector3.zero;
    	
	    /// <summary>
	    /// default constructor
	    /// </summary>
	    public TFFixed()
	    {
	    }

	    /// <summary>
	    /// Sets the number m of constraints to be 6 (force and torque).
	    /// </summary>
	    /// <param name="info"></param>
        public override void getInfo1(ref TFJoint.Info1 info)
        {
            // Rows 0 to 2 hold the position and rows 3 to 5 hold the orientation.
            info.m = 6;
        }
        
        /// <summary>
        /// Builds the Jacobian and other related vectors.
        /// </summary>
        /// <param name="J"></param>
        public override void getInfo2(ArraySegment<TFJoint.Constraint> J)
        {
            // Set the fixed orientation.
            setFixedOrientation(J, qrel, 3);

            // Fixed force constraints:
            J.Array[J.Offset].J1l = new Vector3(1, 0, 0);
            J.Array[J.Offset + 1].J1l = new Vector3(0, 1, 0);
            J.Array[J.Offset + 2].J1l = new Vector3(0, 0, 1);

            J.Array[J.Offset].cfm = cfm;
            J.Array[J.Offset + 1].cfm = cfm;
            J.Array[J.Offset + 2].cfm = cfm;

            Vector3 dr = Vector3.zero;

            TFRigidbody body0 = node0.body;
            if (body0)
            {
                TFRigidbody body1 = node1.body;
                // The position error is scaled by fps * erp, the same rule used by the other
                // joints.
                float k = Constraint.fps * erp;

                if (body1)
                {
                    // The stored offset is body0's position as it was in body1's local frame.
                    // Mapping it back to world gives where body0 should be now.
                    Vector3 ftmp = body1.transform.TransformPoint(offset);
                    dr = (ftmp - body0.transform.position) * k;
                    ftmp -= body1.transform.position;
                    // These are the rows of the cross-product matrix of the lever arm from body1
                    // to the target point.
                    J.Array[J.Offset].J1a = new Vector3(0, -ftmp.z, ftmp.y);
                    J.Array[J.Offset + 1].J1a = new Vector3(ftmp.z, 0, -ftmp.x);
                    J.Array[J.Offset + 2].J1a = new Vector3(-ftmp.y, ftmp.x, 0);
                    J.Array[J.Offset].J2l = new Vector3(-1, 0, 0);
                    J.Array[J.Offset + 1].J2l = new Vector3(0, -1, 0);
                    J.Array[J.Offset + 2].J2l = new Vector3(0, 0, -1);
                }
                else
                {
                    // Without body1, the joint's own transform plays the role of the fixed frame.
                    Vector3 ftmp = transform.TransformPoint(offset);
                    dr = (ftmp - body0.transform.position) * k;
                }
                J.Array[J.Offset].c = dr.x;
                J.Array[J.Offset + 1].c = dr.y;
                J.Array[J.Offset + 2].c = dr.z;
            }
        }

        /// <summary>
        /// Inits the after reset scales.
        /// </summary>
        public override void InitAfterResetScales()
        {
            TFRigidbody body0 = node0.body;
            if (body0 != null)
            {
                TFRigidbody body1 = node1.body;
                if (body1 != null)
                {
                    // Captures the current relative pose. getInfo2 then holds the bodies at this
                    // offset and relative rotation.
                    offset = body1.transform.InverseTransformPoint(body0.transform.position);
                    qrel = QuaternionExtension.transpose(body0.transform.rotation) * body1.transform.rotation;
                }
                else
                {
                    // Attaching to environment.
                    offset = transform.InverseTransformPoint(body0.transform.position);
                    // The relative rotation is measured against the joint transform when there is
                    // no body1.
                    qrel = QuaternionExtension.transpose(body0.transform.rotation) * transform.rotation;
                }
            }
        }
    }


    // TFHinge
    /// <summary>
    /// TFHinge
    /// </summary>
    public class TFHinge : TFJoint
    {
	    /// <summary>
	    /// axis is either X, Y, or Z of the local transform of the hinge joint
	    /// </summary>
        public Axis axis = Axis.Y;
    	
	    /// <summary>
	    /// Limit motor data for the hinge.
	    /// </summary>
        public TFJointLimitMotor limot = new TFJointLimitMotor();

        // Internal data members.
        private Vector3 anchor0 = Vector3.zero;
        private Vector3 anchor1 = Vector3.zero;
        private Vector3 axis0 = Vector3.zero;
        private Vector3 axis1 = Vector3.zero;
        private Quaternion qrel = Quaternion.identity;
        private float angle = 0;

    	
	    /// <summary>
	    /// default constructor
	    /// </summary>
	    public TFHinge()
	    {
	    }

	    /// <summary>
	    /// Sets the number m of constraints to be 5 or 6 depending
	    /// if there are or are not joint limits.
	    /// </summary>
	    /// <param name="info"></param>
        public override void getInfo1(ref TFJoint.Info1 info)
        {
            // Three ball rows plus two rows that keep the axes aligned. A sixth row, index 5, is
            // added for the motor or for an active limit.
            info.m = 5;

            // If the axial motor are enabled, we need a sixth constraint.
            if (limot.fmax > 0)
                info.m = 6;

            // See if the hinge has reached a rotational limit.
            if (limot.HasRotationalLimits)
            {
                // The cached angle, in degrees, is what testRotationalLimit compares against.
                angle = getHingeAngle(node0.body, node1.body, axis0, qrel) * Mathf.Rad2Deg;
                if (limot.testRotationalLimit(angle))
                    info.m = 6;
            }
        }

        void Update()
        {
        }

        /// <summary>
        /// Builds the Jacobian and other related vectors.
        /// </summary>
        /// <param name="J"></param>
        public override void getInfo2(ArraySegment<TFJoint.Constraint> J)
        {
            // Get the ball constraints.
            setBall(J, anchor0, anchor1);

            J.Array[J.Offset + 3].cfm = cfm;
            J.Array[J.Offset + 4].cfm = cfm;

            // The hinge axis as carried by body0, in world space. p and q span the plane
            // perpendicular to it.
            Vector3 axis = node0.body.transform.TransformDirection(axis0);
            Vector3 p, q;
            Vector3Extension.PlaneSpace(axis, out p, out q);

            J.Array[J.Offset + 3].J1a = p;
            J.Array[J.Offset + 4].J1a = q;

            if (node1.body != null)
            {
                J.Array[J.Offset + 3].J2a = -p;
                J.Array[J.Offset + 4].J2a = -q;
            }

            Vector3 rhs_vector;
            if (node1.body != null)
            {
                // The same hinge axis as carried by body1, or by the joint transform when there is
                // no body1.
                rhs_vector = node1.body.transform.TransformDirection(axis1);
            }
            else
            {
                rhs_vector = transform.TransformDirection(axis1);
            }

            // The cross product is zero when the two axis copies agree. Its parts along p and q
            // are the misalignment to correct.
            Vector3 ax1 = Vector3.Cross(axis, rhs_vector);
            float k = Constraint.fps * erp;

            J.Array[J.Offset + 3].c = k * Vector3.Dot(ax1, p);
            J.Array[J.Offset + 4].c = k * Vector3.Dot(ax1, q);

            // The motor or limit row goes at index 5, after the five fixed rows.
            limot.addLimot(this, J, 5, axis, true);
        }
        
        /// <summary>
        /// Inits the after reset scales.
        /// </summary>
        public override void InitAfterResetScales()
        {
            // The hinge joint has a local transform whose position is the
            // hinge anchor and local axes provide the hinge frame.  The
            // anchor and axis are moved to the node0.body reference frame.
            // This avoids the need to use global/world coordinates.

            TFRigidbody body0 = node0.body;

            if (body0 != null)
            {
                // Anchor and axis are stored in body0's local frame so they follow body0 without
                // recomputation.
                anchor0 = body0.transform.InverseTransformPoint(transform.position);
                axis0 = body0.transform.InverseTransformDirection(transform.GetAxis(axis));

                TFRigidbody body1 = node1.body;
                if (body1 != null)
                {
                    anchor1 = body1.transform.InverseTransformPoint(transform.position);
                    axis1 = body1.transform.InverseTransformDirection(transform.GetAxis(axis));
                    qrel = QuaternionExtension.transpose(body0.transform.rotation) * body1.transform.rotation;
                }
                else
                {
                    anchor1 = Vector3.zero;
                    // With no body1, axis1 stays in the joint transform's frame, which matches
                    // getInfo2 transforming it with this transform.
                    axis1 = TransformExtension.GetAxis(axis);
                    qrel = QuaternionExtension.transpose(body0.transform.rotation) * transform.rotation;
                }
            }
        }

        /// <summary>
        /// For turbine -- applies additional torque about the hinge
        /// </summary>
        /// <param name="torque"></param>
        public void AddTorque(float torque)
        {
            if (node0.body)
            {
                // Torque acts about the current world hinge axis. body1 receives the equal and
                // opposite torque, so the pair's net torque is zero.
                Vector3 totalTorque = node0.body.transform.TransformDirection(axis0) * torque;
                node0.body.AddTorque(totalTorque);
                if (node1.body)
                {
                    // Apply equal and opposite reaction torque.
                    node1.body.AddTorque(-totalTorque);
                }
            }
        }
    	
	    /// <summary>
	    /// return the angle of the hinge axis (angle between current setting and original (local) setting)
	    /// </summary>
	    /// <returns></returns>
        public float GetAngle()
        {
            // Converts to degrees, the same units used for the limit test.
            return getHingeAngle(node0.body, node1.body, axis0, qrel) * Mathf.Rad2Deg;
        }

	    /// <summary>
	    /// compute the angluar velocity of the hinge axis (RPM's -essentially the angular velocity as measured along the axis of the hinge joint)
	    /// </summary>
	    /// <returns></returns>
        public float GetAngleRate()
        {
            if (node0.body)
            {
                Vector3 axis = node0.body.transform.TransformDirection(axis0);
                // Relative spin about the hinge axis. It is positive when body0 turns faster than
                // body1 in the axis direction.
                float rate = Vector3.Dot(axis, node0.body.velocities.current.angular);
                if (node1.body)
                {
                    rate -= Vector3.Dot(axis, node1.body.velocities.current.angular);
                }
                return rate;
            }
            // With no body0 the rate is reported as zero.
            return 0;
        }
    }

    /// <summary>
    /// Base joint class for all joints
    /// </summary>
    /// <see ref="MonoBehaviour" />
    public abstract class TFJoint : MonoBehaviour
    {
        /// <summary>
        /// One solver row. fps is static, so every joint shares the same time-step scaling for c.
        /// </summary>
        public struct Constraint
        {
            // fps is the rate at which the joint is calling getInfo2(), which
            // can be a function of the render frame rate.  The physics
            // system is FPS invariant, so the constraint term "c" must
            // include the fps scaling (time step kludge).

            /// <summary>
            ///  fps
            /// </summary>
            public static float fps;
            /// <summary>
            /// Body constraint information.
            /// </summary>
            public Vector3 J1l, J1a;
            /// <summary>
            /// Body constraint information.
            /// </summary>
            public Vector3 J2l, J2a;
            /// <summary>
            /// Constraint error correction term.
            /// </summary>
            public float c;
            /// <summary>
            /// Constraint force mixing term.
            /// </summary>
            public float cfm;
            /// <summary>
            /// Lower bound.
            /// </summary>
            public float lo;
            /// <summary>
            /// Upper bound.
            /// </summary>
            public float hi;
            /// <summary>
            /// Which constraint is this frictional index for?  (Which row.)   
            /// </summary>
            public int findex;
            /// <summary>
            /// On input the joint must set this to the right hand side of the
            /// equation.  On output from the solver it will as the effect of
            /// the non-participating bodies.
            /// </summary>
            public float rhs;
            /// <summary>
            /// After solving the solver will store the lambda (impulse) values
            /// here.
            /// </summary>
            public float lambda;
            /// <summary>
            /// Body reference.
            /// </summary>
            public int b1, b2;
            // preconditioning
            /// <summary>
            /// copy jacobian
            /// </summary>
            internal ConstraintCopy Copy;
            internal ConstraintiMJ iMJ;
            public float Ad;
            public int order;

            /// <summary>
            /// copy Jacobian
            /// </summary>
            internal void CopyJ()
            {
                this.Copy.J1l = this.J1l;
                this.Copy.J1a = this.J1a;
                this.Copy.J2l = this.J2l;
                this.Copy.J2a = this.J2a;
            }
        }
        [Serializable]
        public struct JointNode
        {
            public TFJoint joint;
            public TFRigidbody body;
        }
        public class JointFeedback
        {
            public Vector3 f1;
            public Vector3 t1;
            public Vector3 f2;
            public Vector3 t2;

        };

        internal struct ConstraintCopy
        {
            internal Vector3 J1l;
            internal Vector3 J1a;
            internal Vector3 J2l;
            internal Vector3 J2a;
            internal float hi;
        }

        internal struct ConstraintiMJ
        {
            internal Vector3 J1l;
            internal Vector3 J1a;
            internal Vector3 J2l;
            internal Vector3 J2a;
        }

        /// <summary>
        /// m is the number of rows the joint asks for in getInfo1.
        /// </summary>
        public struct Info1
        {
            public int m;
            public int ofs;
        }

        [HideInInspector]
        public JointNode node0 = new JointNode();		// node for body0
        [HideInInspector]
        public JointNode node1 = new JointNode();		// node for body1

        [Tooltip("Body 0 cannot be null")]
        public TFRigidbody body0;

        [Tooltip("Body 1 can be null")]
        public TFRigidbody body1;

        public JointFeedback feedback;

        internal int tag;

        /// <summary>
        /// 	Defines the error reduction parameter.
        /// </summary>
        [Tooltip("Error Reduction Parameter")]
        public float erp = DEFAULT_ERP;
        /// <summary>
        /// The default error reduction parameter for joints.
        /// </summary>
        public const float DEFAULT_ERP = 0.2f;
        /// <summary>
        /// Defines the constraint force mixing parameter.
        /// </summary>
        [Tooltip("Constraint Force Mixing")]
        public float cfm = DEFAULT_CFM;

        /// <summary>
        /// The default constraint force mixing parameter for joints.
        /// </summary>
        public const float DEFAULT_CFM = 0.00001f;

        internal bool reverse;

        protected bool attached = false;

        /// <summary>
        /// Gets the info1.
        /// </summary>
        /// <param name="info"></param>
        public abstract void getInfo1(ref Info1 info);

        /// <summary>
        /// Gets the info2.
        /// </summary>
        /// <param name="J"></param>
        public abstract void getInfo2(ArraySegment<Constraint> J);

        /// <summary>
        /// Re-compute joint bookkeeping because scales have changed.
        /// </summary>
        public abstract void InitAfterResetScales();



        protected virtual void Start()
        {
            Attach();
        }

        private void Attach()
        {
	        // Guards against adding the nodes twice when both Start and OnEnable call Attach.
	        if (this.attached)
		        return;

	        // With no bodies nothing is registered and attached stays false, so a later OnEnable
	        // tries again.
	        if (this.body0 == null && this.body1 == null)
		        return;

            // Register with engine.
            Singleton<TFEngine>.Instance.RegisterJoint(this);

	        // body0 must be non-null for every getInfo2, so a lone body1 is moved into body0 and
	        // reverse records the swap.
	        if (this.body0 == null)
	        {
		        this.body0 = this.body1;
		        this.body1 = null;
		        this.reverse = true;
	        }
            else
            {
                this.reverse = false;
            }

            this.node0.body = this.body0;
            this.node1.body = this.body1;

            if (this.body0 != null)
            {
                // Each body gets the node that refers to the other body.
                this.body0.jointNodes.Add(node1);
            }
            
            if (this.body1 != null)
            {
                this.body1.jointNodes.Add(node0);
            }

	        this.attached = true;
        }

        private void Detach()
        {
	        // Only undoes an earlier Attach. This keeps the engine registration and the node lists
	        // balanced.
	        if (!this.attached)
		        return;

	        if (this.body0 == null && this.body1 == null)
		        return;

            // Deregister with engine.
            Singleton<TFEngine>.Instance.UnregisterJoint(this);

	        // Uses the node bodies, which reflect any swap made in Attach, rather than body0 and
	        // body1.
	        if (this.node0.body != null)
	        {
		        this.node0.body.jointNodes.Remove(node1);
	        }
            
            if (this.node1.body != null)
	        {
		        this.node1.body.jointNodes.Remove(node0);
	        }

	        this.attached = false;
        }

        protected virtual void Awake()
        {
            this.node0.joint = this;
            this.node1.joint = this;
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnEnable()
        {
            // When a joint is re-enabled, its bodies could have changed
            // after temporarily deactivating the joint.
            Attach();
        }

        protected virtual void OnDisable()
        {
            // When a joint is disabled, deattach the old bodies
            Detach();
        }

        /// <summary>
        /// Sets the three ball-joint constraint rows.
        /// </summary>
        /// <param name="J"></param>
        /// <param name="anchor0"></param>
        /// <param name="anchor1"></param>
        protected void setBall(ArraySegment<Constraint> J, Vector3 anchor0, Vector3 anchor1)
        {
	        J.Array[J.Offset].cfm = cfm;
	        J.Array[J.Offset+1].cfm = cfm;
	        J.Array[J.Offset+2].cfm = cfm;

	        J.Array[J.Offset].J1l = new Vector3(1,0,0);
	        J.Array[J.Offset+1].J1l = new Vector3(0,1,0);
	        J.Array[J.Offset+2].J1l = new Vector3(0,0,1);

	        TFRigidbody body0 = node0.body;
	        // World-space offset from body0's position to the anchor. The J1a rows are the rows of
	        // the negative cross-product matrix of this offset.
	        Vector3 ltd = body0.transform.TransformDirection(anchor0);
	        J.Array[J.Offset].J1a = new Vector3(0, ltd.z, -ltd.y);
	        J.Array[J.Offset+1].J1a = new Vector3(-ltd.z, 0, ltd.x);
	        J.Array[J.Offset+2].J1a = new Vector3(ltd.y, -ltd.x, 0);

	        float k = Constraint.fps * erp;

	        TFRigidbody body1 = node1.body;
	        if (body1 != null)
	        {
		        J.Array[J.Offset].J2l = new Vector3(-1,0,0);
		        J.Array[J.Offset+1].J2l = new Vector3(0,-1,0);
		        J.Array[J.Offset+2].J2l = new Vector3(0,0,-1);

		        Vector3 ltd2 = body1.transform.TransformDirection(anchor1);
		        J.Array[J.Offset].J2a = new Vector3(0, -ltd2.z, ltd2.y);
		        J.Array[J.Offset+1].J2a = new Vector3(ltd2.z, 0, -ltd2.x);
		        J.Array[J.Offset+2].J2a = new Vector3(-ltd2.y, ltd2.x, 0);

		        // The world gap between the two anchor points, scaled by fps * erp.
		        J.Array[J.Offset].c = k * (ltd2.x + body1.transform.position.x - ltd.x - body0.transform.position.x);
		        J.Array[J.Offset+1].c = k * (ltd2.y + body1.transform.position.y - ltd.y - body0.transform.position.y);
		        J.Array[J.Offset+2].c = k * (ltd2.z + body1.transform.position.z - ltd.z - body0.transform.position.z);
	        }
	        else
	        {
		        J.Array[J.Offset].J2l = new Vector3();
		        J.Array[J.Offset+1].J2l = new Vector3();
		        J.Array[J.Offset+2].J2l = new Vector3();
    		    
		        J.Array[J.Offset].J2a = new Vector3();
		        J.Array[J.Offset+1].J2a = new Vector3();
		        J.Array[J.Offset+2].J2a = new Vector3();

 		        // Without body1, the joint's own position is the fixed anchor.
 		        J.Array[J.Offset].c = k * (this.transform.position.x - ltd.x - body0.transform.position.x);
		        J.Array[J.Offset+1].c = k * (this.transform.position.y - ltd.y - body0.transform.position.y);
		        J.Array[J.Offset+2].c = k * (this.transform.position.z - ltd.z - body0.transform.position.z);
	        }

	        // Ball rows have no force limit in either direction.
	        J.Array[J.Offset].lo = float.MinValue;
	        J.Array[J.Offset].hi = float.MaxValue;

	        J.Array[J.Offset+1].lo = float.MinValue;
	        J.Array[J.Offset+1].hi = float.MaxValue;

	        J.Array[J.Offset+2].lo = float.MinValue;
	        J.Array[J.Offset+2].hi = float.MaxValue;
        }

        /// <summary>
        /// Sets the three fixed-orientation constraint rows starting at start_index.
        /// </summary>
        /// <param name="J"></param>
        /// <param name="qrel"></param>
        /// <param name="start_index"></param>
        protected void setFixedOrientation(ArraySegment<Constraint> J, Quaternion qrel, int start_index)
        {
            // start_index is relative to the segment and is shifted here to an absolute array
            // index.
            start_index += J.Offset;
            J.Array[start_index].J1a = new Vector3(1, 0, 0);
            J.Array[start_index + 1].J1a = new Vector3(0, 1, 0);
            J.Array[start_index + 2].J1a = new Vector3(0, 0, 1);

	        if (node1.body != null)
	        {
                J.Array[start_index].J2a = new Vector3(-1, 0, 0);
                J.Array[start_index + 1].J2a = new Vector3(0, -1, 0);
                J.Array[start_index + 2].J2a = new Vector3(0, 0, -1);
	        }

	        Quaternion q;
	        if (node1.body != null)
	        {
                // The current relative rotation times the inverse of the rotation captured at
                // setup. It is identity when there is no drift.
                Quaternion q_tmp = QuaternionExtension.transpose(node0.body.transform.rotation) * node1.body.transform.rotation;

		        q = q_tmp * QuaternionExtension.transpose(qrel);
	        }
	        else
	        {
		        Quaternion q_tmp = QuaternionExtension.transpose(node0.body.transform.rotation) * this.transform.rotation;

		        q = q_tmp * QuaternionExtension.transpose(qrel);
	        }

	        // Quaternion angles will jump around between using Qrot
	        // and -Qrot -- need to stick to Qrot.
	        if (q.w < 0)
	        {
		        QuaternionExtension.invert_xyz(ref q);
	        }

	        float k = Constraint.fps * erp;
	        // For small errors the quaternion's vector part is about half the rotation angle times
	        // the axis, so it is doubled and scaled by fps * erp.
	        Vector3 dq = node0.body.transform.TransformDirection(QuaternionExtension.xyz(q)) * 2 * k;
	        J.Array[start_index].c = dq.x;
            J.Array[start_index + 1].c = dq.y;
            J.Array[start_index + 2].c = dq.z;

            J.Array[start_index].cfm = this.cfm;
            J.Array[start_index + 1].cfm = cfm;
            J.Array[start_index + 2].cfm = cfm;
        }

        /// <summary>
        /// Returns the hinge angle (in radians) relative to the local hinge axis set on wakeup.
        /// If the body1 is null, the hinge axis is considered relative to the world space.
        /// </summary>
        /// <param name="body0"></param>
        /// <param name="body1"></param>
        /// <param name="axis"></param>
        /// <param name="q_initial"></param>
        /// <returns></returns>
        public float getHingeAngle(TFRigidbody body0, TFRigidbody body1, Vector3 axis, Quaternion q_initial)
        {
	        Quaternion qrel;
	        if (body1)
	        {
		        Quaternion q_tmp = QuaternionExtension.transpose(body0.transform.rotation) * body1.transform.rotation;

		        qrel = q_tmp * QuaternionExtension.transpose(q_initial);
	        }
	        else
	        {
		        Quaternion q_tmp = QuaternionExtension.transpose(body0.transform.rotation) * this.transform.rotation;

		        qrel = q_tmp * QuaternionExtension.transpose(q_initial);
	        }

	        return getHingeAngleFromRelativeQuat(qrel, axis);
        }

        /// <summary>
        /// Returns the hinge angle (in radians) from a relative rotation about the given axis.
        /// </summary>
        /// <param name="qrel"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        protected static float getHingeAngleFromRelativeQuat(Quaternion qrel, Vector3 axis)
        {	
	        float r = qrel.w;
            // x is the sine of the half-angle and r is its cosine.
            float x = QuaternionExtension.xyz(qrel).magnitude;

            // The sign of the vector part along the hinge axis picks the branch, so rotations in
            // opposite directions give angles of opposite sign.
            float relativeAngle = Vector3.Dot(QuaternionExtension.xyz(qrel), axis) >= 0 ? 2 * Mathf.Atan2(x, r)
		        : 2 * Mathf.Atan2(x, -r);

	        // Wraps the result into the range -pi to pi.
	        if (relativeAngle > Mathf.PI)
		        relativeAngle -= 2 * Mathf.PI;

	        // The sign is flipped, so a positive angle means rotation opposite to the axis
	        // direction.
	        relativeAngle = -relativeAngle;
	        return relativeAngle;
        }
    }

}
