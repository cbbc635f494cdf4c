using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace TF {
/// <summary>
/// TF engine is a bridge between TF and your game in Monodevelop. It helps you to define the gravity of the world, the
/// number of iterations of the constraint solver (more iterations more realistic simulation, more costs), wether the engine
/// should simulate collision even for bodies which are linked by a joint, wether the engine should try to sleep bodies that have not moved
/// for a while. You also have a parameter showing wether physics contacts are drawn or not.
/// You should put this script on a game object of yours. The iterative "n" passes of QuickStep method. More iterations 
/// will give a more accurate solution, but will take longer to compute. 
/// </summary>
[RequireComponent( typeof(TFSurfaceParameters) )]
[RequireComponent( typeof(TFProfiler) )]
#if UNITY_EDITOR
[ExecuteInEditMode]
#endif
public class TFEngine : Singleton<TFEngine> {
    // Warning ! The name of the layers should be "Static" and "Dynamic" if these are the ones you use!
    public int LAYER_STATIC = 8, LAYER_DYNAMIC = 9;

    [Tooltip("Set the number of iterations that the QuickStep method performs per step. More iterations will give a more accurate solution, but will take longer to compute.")]
    public int numIterations = 64;
    /// <summary>
    /// Set when rigidbodies need to be sorted before the next FixedUpdate()
    /// </summary>
    bool needToSortRigidbodies = false;

    [Tooltip("When TFRigidbodies are connected with joints other than TFContact, should they collide ? Set to true to avoid collision or avoid testing jointNodes.")]
    [UnityEngine.Serialization.FormerlySerializedAs("CollisionBetweenConnectedBodies")]
    public bool collisionBetweenConnectedBodies = false;
    [Tooltip("Allow TFRigidBodies to sleep ?")]
    public bool handleAutoDisablingOfBodies = true;
    [Tooltip("Draw physics contacts and joints in scene view.")]
    public bool drawPhysics = false;
    [Tooltip("Set the world's global gravity vector. Depends on which unit system you are using.")]
    public Vector3 Gravity = new Vector3 (0.0f, -9.81f, 0.0f);

    internal List<TFResetScale> resetScales = new List<TFResetScale>();

    public List<TFCollider> colliders = new List<TFCollider>();
    internal List<TFCollider> collidersToInitAfterResetScales = new List<TFCollider>();

    public List<TFRigidbody> rigidbodies = new List<TFRigidbody>();
    internal List<TFRigidbody> rigidbodiesToSetMassOn = new List<TFRigidbody>();

    public List<TFCollision> collisions = new List<TFCollision>();

    public List<TFJoint> joints = new List<TFJoint>();
    internal List<TFJoint> jointsToInitAfterResetScales = new List<TFJoint>();

    void InternalHandleAutoDisabling() {
        // Auto disabling has to be done for all rigid bodies even if they are disactivated
        foreach (TFRigidbody rigidbody in rigidbodies) {
            rigidbody.HandleAutoDisabling();
        }
    }

    internal List<TFContact> contactsPool = new List<TFContact>();
    internal int currentContact = 0;
    internal int maxNumContacts = 0;
    GameObject contacts;

    internal List<TFCollision> collisionsPool = new List<TFCollision>();

    internal int currentCollision = 0;
    internal int maxNumCollisions = 0;
    internal float reducingPoolsTime = 0.0f;

    internal TFSurfaceParameters defaultSurfaceParameters = null;

    struct ProcessIslandsStruct {
        /// <summary>
        /// bodies of a single island
        /// </summary>
        public List<TFRigidbody> body;
        /// <summary>
        /// array that we can use
        /// </summary>
        public List<TFJoint> joint;
        /// <summary>
        /// worst case usage
        /// </summary>
        public List<TFRigidbody> stack;
    };

    ProcessIslandsStruct p = new ProcessIslandsStruct();

    void ProcessIslands() {
        int nb = rigidbodies.Count;
        if (nb <= 0) return;

        if (handleAutoDisablingOfBodies) {
            InternalHandleAutoDisabling();
        }

        // make arrays for body and joint lists (for a single island) to go into
        int jointCapacity = joints.Count + contactsPool.Count;

        var body = p.body; if (body.Capacity<nb) body.Capacity = nb;
        var joint = p.joint; if (joint.Capacity<jointCapacity) joint.Capacity = jointCapacity;

        foreach (TFRigidbody rigidbody in rigidbodies) { rigidbody.tag = 0; }
        foreach (TFJoint jointone in joints) { jointone.tag = 0; }
        foreach (TFContact contact in contactsPool) { contact.tag = 0; }

        var stack = p.stack;
        {
            int capacity = Mathf.Min(nb, jointCapacity);
            if (stack.Capacity < capacity) stack.Capacity = capacity;
        }

        foreach (TFRigidbody rigidbody in rigidbodies) {
            // tag 0 means unvisited
            if (rigidbody.tag != 0 || rigidbody.autoEnabled == false) continue;
            // tag 1 means visited
            rigidbody.tag = 1;

            // will be incremented in the loop
            body.Clear();
            joint.Clear();

            int stackSize = 0;

            // put the starting point in the stack
            TFRigidbody rigidbodyCurrent = rigidbody;
            body.Add(rigidbodyCurrent);

            // do a depth first search, linking bodies and joints
            while (true) {
                // traverse and tag all body's joints, add untagged connected bodies to stack
                for (int i = 0; i < rigidbodyCurrent.jointNodes.Count; i++) {
                    TFJoint.JointNode node = rigidbodyCurrent.jointNodes[i];
                    if (node.joint.tag == 0 && (node.body == null || node.body.isActiveAndEnabled)) {
                        node.joint.tag = 1;
                        joint.Add(node.joint);

                        // this is a.body (and not null) and is a new visitor
                        if (node.body != null && node.body.tag == 0) {
                            node.body.tag = 1;
                            stack.Insert(stackSize++, node.body);
                        }
                    }
                }

                for (int i = 0; i < rigidbodyCurrent.contactNodes.Count; i++) {
                    TFJoint.JointNode node = rigidbodyCurrent.contactNodes[i];
                    if (node.joint.tag == 0 && (node.body == null || node.body.isActiveAndEnabled)) {
                        node.joint.tag = 1;
                        joint.Add(node.joint);

                        // this is a.body (and not null) and is a new visitor
                        if (node.body != null && node.body.tag == 0) {
                            node.body.tag = 1;
                            stack.Insert(stackSize++, node.body);
                        }
                    }
                }

                if (stackSize <= 0)
                    break;

                rigidbodyCurrent = stack[--stackSize];
                body.Add(rigidbodyCurrent);
            }

            // now do something with body and joint lists
            QuickStepper(body, joint);

            // what we've just done may have altered the body array, so update the known-to-be-enabled count here
            foreach (TFRigidbody rg in body) {
                rg.tag = 1;
                rg.autoEnabled = true;
            }
            foreach (TFJoint j in joint) {
                j.tag = 1;
            }
        }

        body.Clear();
        joint.Clear();
        stack.Clear();
    }
    #region QuickStepper

    public struct QuickStepParameters {
        public int num_iterations;
        public float w;
    };

    struct BodyInfo {
        internal Matrix4x4 invI;
        internal float invMass;
        internal Vector3 tmp1l, tmp1a;
        internal Vector3 cforcel, cforcea;
    };

    struct QuickStepperStruct {
        internal List<TFJoint> joint;
        internal TFJoint.Info1[] jinfo;
        internal BodyInfo[] binfo;
        internal TFJoint.Constraint[] J;
    };

    static void Multiply1_12q11(ref Vector3 A0, ref Vector3 A1, ArraySegment<TFJoint.Constraint> J) {
        float sum;
        int m = J.Count;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J1l.x * J.Array[J.Offset + j].lambda;
        A0.x = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J1l.y * J.Array[J.Offset + j].lambda;
        A0.y = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J1l.z * J.Array[J.Offset + j].lambda;
        A0.z = sum;

        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J1a.x * J.Array[J.Offset + j].lambda;
        A1.x = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J1a.y * J.Array[J.Offset + j].lambda;
        A1.y = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J1a.z * J.Array[J.Offset + j].lambda;
        A1.z = sum;
    }

    static void Multiply1_12q12(ref Vector3 A0, ref Vector3 A1, ArraySegment<TFJoint.Constraint> J) {
        float sum;
        int m = J.Count;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J2l.x * J.Array[J.Offset + j].lambda;
        A0.x = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J2l.y * J.Array[J.Offset + j].lambda;
        A0.y = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J2l.z * J.Array[J.Offset + j].lambda;
        A0.z = sum;

        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J2a.x * J.Array[J.Offset + j].lambda;
        A1.x = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J2a.y * J.Array[J.Offset + j].lambda;
        A1.y = sum;
        sum = 0f; for (int j = 0; j < m; j++) sum += J.Array[J.Offset + j].Copy.J2a.z * J.Array[J.Offset + j].lambda;
        A1.z = sum;
    }

    QuickStepperStruct p2;
    QuickStepParameters qs;

    void initWorkStructs() {
        p.body = new List<TFRigidbody>(10);
        p.joint = new List<TFJoint>(10);
        p.stack = new List<TFRigidbody>(10);

        p2.joint = new List<TFJoint>(10);
        p2.jinfo = new TFJoint.Info1[10];
        p2.binfo = new BodyInfo[10];
        p2.J = new TFJoint.Constraint[10];
    }

    static void multiply_J(int m, /* in */TFJoint.Constraint[] J,/* in */ BodyInfo[] binfo) {
        for (int i = 0; i < m; i++) {
            int b1 = J[i].b1;
            int b2 = J[i].b2;

            float sum_m = 0f;
            sum_m += Vector3.Dot(J[i].J1l, binfo[b1].tmp1l) + Vector3.Dot(J[i].J1a, binfo[b1].tmp1a);

            if (b2 >= 0) {
                sum_m += Vector3.Dot(J[i].J2l, binfo[b2].tmp1l) + Vector3.Dot(J[i].J2a, binfo[b2].tmp1a);
            }

            J[i].rhs = sum_m;
        }
    }

    int numQuickSteps = 0;
    void QuickStepper(List<TFRigidbody> body, List<TFJoint> jointOri) {
        int nb = body.Count;
        int nj = jointOri.Count;
        float stepsize = Time.fixedDeltaTime;

        // unique body ids? (i'm not sure we need these)
        for (int i = 0; i < nb; i++) {
            body[i].tag = i;
        }

        var joint = p2.joint; joint.Clear();
        {
            if (p2.binfo == null || p2.binfo.Length < nb) {
                p2.binfo = new BodyInfo[nb];
            }
            var binfo = p2.binfo;

            if (p2.jinfo == null || p2.jinfo.Length < nj) {
                p2.jinfo = new TFJoint.Info1[nj];
            }
            var jinfo = p2.jinfo;

            Matrix4x4 M = new Matrix4x4();

            // this will be set once and not modified again
            for (int i = 0; i < nb; i++) {

                numQuickSteps++;
                TFRigidbody b = body[i];

                M = b.mass.invI * b.transform.worldToLocalMatrix;

                binfo[i].invI = b.transform.localToWorldMatrix * M;
                binfo[i].invMass = b.mass.invMass;

            }

            // add gravity to the accumulated forces of the bodies undergoing it
            Vector3 Gravity = TFEngine.Instance.Gravity;
            foreach (var rigidbody in body) {
                if (!rigidbody.noGravity) {
                    rigidbody.facc += rigidbody.mass.mass * Gravity;
                }
            }

            // keep only the joints that have constraint rows
            int m = 0;
            for (int j = 0; j < nj; j++) {
                jointOri[j].getInfo1(ref jinfo[m]);
                if (jinfo[m].m > 0) {
                    joint.Add(jointOri[j]);
                    m++;
                }
            }
            nj = m;

            int _m = 0;
            for (int i = 0; i < nj; i++) {
                jinfo[i].ofs = _m;
                _m += jinfo[i].m;
            }

            if (p2.J == null || p2.J.GetLength(0) < _m) {
                p2.J = new TFJoint.Constraint[_m];
            }

            var J = p2.J;

            if (_m > 0) {
                for (int i = 0; i < _m; i++) {
                    J[i] = new TFJoint.Constraint();
                    J[i].lo = float.MinValue;
                    J[i].hi = float.MaxValue;
                    J[i].findex = -1;
                }

                TFJoint.Constraint.fps = 1f / stepsize;

                // call getInfo2 on the relevant array slices
                for (int i = 0; i < nj; i++) {
                    var slice = new ArraySegment<TFJoint.Constraint>(J, jinfo[i].ofs, jinfo[i].m);
                    joint[i].getInfo2(slice);
                    for (int j = 0; j < jinfo[i].m; j++) if (J[jinfo[i].ofs + j].findex >= 0) J[jinfo[i].ofs + j].findex += jinfo[i].ofs;
                }

                // now we set the b1 and b2 values for all the constraints, based on the
                // set bodyId in the first stage, bodies not in this stepper will have an
                // offset of -1
                {
                    int bodyIndex = 0;

                    for (int j = 0; j < nj; j++) {
                        int ind0 = (joint[j].node0.body != null) ? joint[j].node0.body.tag : -1;
                        int ind1 = (joint[j].node1.body != null) ? joint[j].node1.body.tag : -1;

                        for (int i = 0; i < jinfo[j].m; i++) {
                            J[bodyIndex].b1 = ind0;
                            J[bodyIndex].b2 = ind1;
                            bodyIndex++;
                        }
                    }
                }

                // set up the body array
                {
                    Vector3 a;
                    for (int i = 0; i < nb; i++) {
                        TFRigidbody b = body[i];
                        binfo[i].tmp1l = b.facc * b.mass.invMass + b.velocities.current.linear * (1f / stepsize);
                        a = binfo[i].invI.MultiplyVector(b.tacc);

                        binfo[i].tmp1a = a + b.velocities.current.angular * (1f / stepsize);
                    }
                }

                multiply_J(_m, J, binfo);

                {
                    float one_over_stepSize = 1.0f / stepsize;

                    for (int i = 0; i < _m; i++) {
                        J[i].rhs = J[i].c * one_over_stepSize - J[i].rhs;

                        J[i].cfm *= one_over_stepSize;

                        J[i].lambda = 0;
                    }
                }

                SOR_LCP_Managed(_m, J, nb, binfo, qs);

                for (int i = 0; i < nb; i++) {

                    TFRigidbody b = body[i];
                    if (Vector3Extension.IsValid(binfo[i].cforcel) && Vector3Extension.IsValid(binfo[i].cforcea)) {
                        b.cforcel = binfo[i].cforcel;
                        b.cforcea = binfo[i].cforcea;

                        b.velocities.current.linear += stepsize * binfo[i].cforcel;
                        b.velocities.current.angular += stepsize * binfo[i].cforcea;
                    }
                }

                // write updated feedback values
                for (int k = 0; k < nj; k++) {
                    if (joint[k].feedback != null) {
                        TFJoint.JointFeedback fb = joint[k].feedback;
                        Multiply1_12q11(ref fb.f1, ref fb.t1, new ArraySegment<TFJoint.Constraint>(J, jinfo[k].ofs, jinfo[k].m));
                        if (joint[k].node1.body != null) {
                            Multiply1_12q12(ref fb.f2, ref fb.t2, new ArraySegment<TFJoint.Constraint>(J, jinfo[k].ofs, jinfo[k].m));
                        }
                    }
                }
            }

            // apply accumulated forces to the real bodies
            Vector3 v;
            for (int i = 0; i < nb; i++) {
                TFRigidbody b = body[i];
                b.velocities.current.linear += b.facc * stepsize * b.mass.invMass;

                b.tacc *= stepsize;
                v = binfo[i].invI * (Vector4)b.tacc;
                b.velocities.current.angular += v;

                b.facc = Vector3.zero;
                b.tacc = Vector3.zero;
            }
        }
        p2.joint.Clear();
    }

    /// <summary>
    /// See INV (J*A) in paper, J is 'jacobian'
    /// </summary>
    static void compute_invM_JT(int m, /*in*/ TFJoint.Constraint[] J, int nb, /*in*/  BodyInfo[] binfo) {
        // Compute MJ^T = M^-1 * J^T.
        for (int i = 0; i < m; i++) {

            int b1 = J[i].b1;
            int b2 = J[i].b2;

            float t = binfo[b1].invMass;

            J[i].iMJ.J1l = t * J[i].J1l;
            J[i].iMJ.J1a = binfo[b1].invI.MultiplyVector(J[i].J1a);

            if (b2 >= 0) {
                t = binfo[b2].invMass;
                J[i].iMJ.J2l = t * J[i].J2l;

                J[i].iMJ.J2a = binfo[b2].invI.MultiplyVector(J[i].J2a);
            }
        }
    }

    static void multiply_invM_JT(int m, /*in*/ TFJoint.Constraint[] J, int nb, /*Modified*/ BodyInfo[] binfo) {
        // when we compute the cforce, we should not modify these vectors
        int i = 0;
        for (; i < nb; i++) {
            binfo[i].cforcel = Vector3.zero;
            binfo[i].cforcea = Vector3.zero;
        }

        // this is the computation we need.
        // Add B (TFBODY[i].cforcea, TFBODY[i].cforcel) = SUM  iMJ*lambda (in  J[])
        i = 0;
        for (; i < m; i++) {
            int b1 = J[i].b1;
            int b2 = J[i].b2;

            float t = J[i].lambda;

            binfo[b1].cforcel += J[i].iMJ.J1l * t;
            binfo[b1].cforcea += J[i].iMJ.J1a * t;

            if (b2 >= 0) {
                binfo[b2].cforcel += J[i].iMJ.J2l * t;
                binfo[b2].cforcea += J[i].iMJ.J2a * t;
            }
        }
    }

    // solve the LCP problem using sucessive overrelaxation, for joints
    //
    // on entry, A and b = the LCP coefficient matrix and right hand side.
    // A must be an m*m matrix, b is a vector of size m. x is a vector of size m and
    // x is used to store the initial guess at entry, and contains the solution at exit,
    // so x must also be a vector of size m. w is the overrelaxation parameter,
    // 1 < w < 2 if overrelaxation is to be used, w = 1 if not (if w is not between
    // 1 and 2 then the other argument are ignored). the i'th joint limit is between
    // lo[i] and hi[i]. rigidbody[i] must be an index from 0 to nb-1 (or -1 for the world).
    //
    // we solve:
    //
    //    problemVector   = A * x  + b
    //
    // with the following complementarity constraints:
    //
    //    lo[i] <= x[i] <= hi[i]                          ... laying within bounds
    //
    //    lo[i] != x[i] => problemVector[i] >= 0        ... positive x => positive force
    //
    //    hi[i] != x[i] => problemVector[i] <= 0        ... negative x => negative force
    //
    // so:
    //        if x[i] strikes its lower bound then the force must always be positive
    //        if x[i] strikes its upper bound then the force must always be negative
    //

    static void SOR_LCP_Managed(int m, /*in*/ TFJoint.Constraint[] J, int nb, /*Modified*/  BodyInfo[] binfo, QuickStepParameters qs) {
        // get the number of iterations to run
        int num_iterations = qs.num_iterations;

        float w = qs.w;

        int i = 0;
        for (; i < m; ++i) {
            J[i].lambda *= 0.9f;

            J[i].Copy.hi = J[i].hi;
            // The rows are scaled below; the feedback forces need them as they were.
            J[i].Copy.J1l = J[i].J1l;
            J[i].Copy.J1a = J[i].J1a;
            J[i].Copy.J2l = J[i].J2l;
            J[i].Copy.J2a = J[i].J2a;
        }

        compute_invM_JT(m, J, nb, binfo);

        // Compute vector tmA => cforcel(INV(J*M)) (INV(J*M) => iMJ) for joint
        multiply_invM_JT(m, J, nb, /*in + modified */binfo);

        i = 0;
        for (; i < m; ++i) {
            float sum = 0;

            sum += Vector3.Dot(J[i].iMJ.J1l, J[i].J1l) + Vector3.Dot(J[i].iMJ.J1a, J[i].J1a);

            if (J[i].b2 >= 0) {
                sum += Vector3.Dot(J[i].iMJ.J2l, J[i].J2l) + Vector3.Dot(J[i].iMJ.J2a, J[i].J2a);
            }

            // Compute the diagonal element
            J[i].Ad = (w / (sum + J[i].cfm));
        }

        i = 0;
        for (; i < m; ++i) {

            // scale J and rhs by Ad
            float t = J[i].Ad;

            J[i].J1l *= t;
            J[i].J1a *= t;

            J[i].J2l *= t;
            J[i].J2a *= t;

            J[i].rhs *= t;
        }

        i = 0;
        for (; i < m; ++i) J[i].Ad *= J[i].cfm;

        int o = 0;

        i = 0;
        for (; i < m; i++) if (J[i].findex < 0) J[o++].order = i;
        i = 0;
        for (; i < m; i++) if (J[i].findex >= 0) J[o++].order = i;

        for (int kk = 0; kk < num_iterations; kk++) {
            if ((kk & 7) == 0) {
                for (i = 1; i < m; i++) {
                    int tmp = J[i].order;
                    int swapi = UnityEngine.Random.Range(0, i + 1);
                    J[i].order = J[swapi].order;
                    J[swapi].order = tmp;
                }
            }

            for (i = 0; i < m; i++) {
                int k = J[i].order;

                if (J[k].findex >= 0) {
                    J[k].hi = Mathf.Abs(J[k].Copy.hi * J[J[k].findex].lambda);
                    J[k].lo = -J[k].hi;
                }

                int b1 = J[k].b1;
                int b2 = J[k].b2;

                float delta = J[k].rhs;
                delta -= J[k].lambda * J[k].Ad;

                delta -= Vector3.Dot(binfo[b1].cforcel, J[k].J1l) +
                          Vector3.Dot(binfo[b1].cforcea, J[k].J1a);

                if (b2 >= 0) {
                    delta -= Vector3.Dot(binfo[b2].cforcel, J[k].J2l) +
                              Vector3.Dot(binfo[b2].cforcea, J[k].J2a);
                }

                float hi_act = delta + J[k].lambda;

                // compute lambda and clamp it to [lo,hi].
                //   lo[index] <= x[index] <= hi[index]  
                if (hi_act < J[k].lo) {
                    delta = J[k].lo - J[k].lambda;
                    J[k].lambda = J[k].lo;
                } else if (hi_act > J[k].hi) {
                    delta = J[k].hi - J[k].lambda;
                    J[k].lambda = J[k].hi;
                } else {
                    J[k].lambda = hi_act;
                }

                // update the binfo cforce (INVM x J) * lambda
                binfo[b1].cforcel += delta * J[k].iMJ.J1l;
                binfo[b1].cforcea += delta * J[k].iMJ.J1a;

                if (b2 >= 0) {
                    binfo[b2].cforcel += delta * J[k].iMJ.J2l;
                    binfo[b2].cforcea += delta * J[k].iMJ.J2a;
                }
            }
        }
    }
    #endregion

    #region registration methods
    public void HierarchyHasChanged() {
        needToSortRigidbodies = true;
    }

    internal TFCollision getNextCollision() {
        TFCollision col = null;
        if (currentCollision == collisionsPool.Count) {
            col = new TFCollision();
            collisionsPool.Add(col);
        } else {
            col = collisionsPool[currentCollision];
        }
        currentCollision++;
        maxNumCollisions = Mathf.Max(currentCollision, maxNumCollisions);
        return col;
    }

    public void RegisterCollision(TFCollider col0, TFCollider col1) {
        if (collisionTable[col0.colliderId, col1.colliderId] == EngineTime + 2) return; // skip test if already done
        {
            TFProfiler.Instance.Begin("Collide");
            TFCollision collision = getNextCollision();
            collision.Set(col0, col1);
            collisions.Add(collision);
            int count = collision.GenerateContactGeoms_Managed();
            if (count > 0) {
                collision.SetupContact(this);
            }
            collisionTable[col0.colliderId, col1.colliderId] = EngineTime + 2;
            collisionTable[col1.colliderId, col0.colliderId] = EngineTime + 2;
            TFProfiler.Instance.End("Collide");
        }
    }

    protected override void Awake() {
        new Logo();

        base.Awake();

        initWorkStructs();

        defaultSurfaceParameters = GetComponent<TFSurfaceParameters>();

        qs.num_iterations = numIterations;
        qs.w = 1.30f;

        UnityEngine.Random.InitState(0);

        #region check layers
        if (LAYER_STATIC != LayerMask.NameToLayer("Static")) {
            Debug.LogWarning("Layer " + LAYER_STATIC + " is used by TFEngine and should be named Static");
        }
        if (LAYER_DYNAMIC != LayerMask.NameToLayer("Dynamic")) {
            Debug.LogWarning("Layer " + LAYER_DYNAMIC + " is used by TFEngine and should be named Dynamic");
        }
        #endregion

        Debug.Log("TFEngine Awake");
    }

    public int NumIterations {
        get { return numIterations; }
        set { numIterations = value; qs.num_iterations = value; }
    }

    void OnEnable() {
        Debug.Log("TFEngine OnEnable");
    }

    void Start() {
        ResetTransformsAndInitColliders();

        contacts = new GameObject("Contacts");
        contacts.transform.parent = transform;

        reducingPoolsTime = Time.realtimeSinceStartup;
    }

    void OnDestroy() {
        Destroy(contacts);
        contacts = null;
    }

    public int EngineTime { get; private set; }

    void Update() {
    }

    void FixedUpdate() {

        TFProfiler.Instance.Begin("FixedUpdateA");
        ResetTransformsAndInitColliders();

        if (needToSortRigidbodies) {
            rigidbodies.Sort();
            needToSortRigidbodies = false;
        }

        foreach (TFRigidbody rb in rigidbodies) {
            rb.previousPosition = rb.transform.position;
            rb.previousRotation = rb.transform.rotation;
        }
        TFProfiler.Instance.End("FixedUpdateA");

        TFProfiler.Instance.Begin("Solve");
        ProcessIslands();
        TFProfiler.Instance.End("Solve");

        TFProfiler.Instance.Begin("FixedUpdateB");
        foreach (TFCollision collision in collisions) {
            collision.Clear();
        }
        collisions.Clear();
        currentCollision = 0;

        foreach (TFRigidbody rigidbody in rigidbodies) {
            rigidbody.contactNodes.Clear();
        }
        currentContact = 0;

        foreach (TFRigidbody rigidbody in rigidbodies) {
            rigidbody.FixedStep();
        }

        // reduce pools every 3 seconds
        if (Time.realtimeSinceStartup - reducingPoolsTime > 3.0f) {
            while (collisionsPool.Count > maxNumCollisions * 1.5f) {
                collisionsPool.RemoveAt(collisionsPool.Count - 1);
            }
            maxNumCollisions = 0;

            while (contactsPool.Count > maxNumContacts * 1.5f) {
                TFContact contact = contactsPool[contactsPool.Count - 1];
                Destroy(contact.gameObject);
                contactsPool.RemoveAt(contactsPool.Count - 1);
            }
            maxNumContacts = 0;

            reducingPoolsTime = Time.realtimeSinceStartup;
        }

        EngineTime++;
        TFProfiler.Instance.End("FixedUpdateB");
    }

    internal TFContact getNextContact() {
        TFContact contact = null;
        if (currentContact == contactsPool.Count) {
            GameObject go = new GameObject("Contact " + contactsPool.Count.ToString("d03"));
            go.transform.parent = contacts.transform;
            contact = go.AddComponent<TFContact>();
            contactsPool.Add(contact);
        } else {
            contact = contactsPool[currentContact];
        }
        currentContact++;
        maxNumContacts = Mathf.Max(currentContact, maxNumContacts);

        return contact;
    }

    public void RegisterResetScale(TFResetScale resetScale) {
        resetScales.Add(resetScale);
    }

    public void UnregisterResetScale(TFResetScale resetScale) {
    }

    public void RegisterRigidbody(TFRigidbody rigidbody) {
        rigidbodies.Add(rigidbody);
        rigidbodiesToSetMassOn.Add(rigidbody);
        HierarchyHasChanged(); // too lazy to optimize some stuff
    }

    public void UnregisterRigidbody(TFRigidbody rigidbody) {
        rigidbodies.Remove(rigidbody);
        rigidbodiesToSetMassOn.Remove(rigidbody);
        HierarchyHasChanged();
    }

    public void RegisterCollider(TFCollider collider) {
        colliders.Add(collider);
        collidersToInitAfterResetScales.Add(collider);
        if (collider.colliderId < 0) {
            collider.colliderId = currentColliderId;
            if (currentColliderId >= collisionTableSize) {
                collisionTableSize = currentColliderId * 3 / 2; // so that we don't need to resize too often
                collisionTable = new int[collisionTableSize, collisionTableSize];
            }
            currentColliderId++;
        }
    }
    const int INITIALCOLLISIONTABLESIZE = 100;
    int currentColliderId = 0;
    int collisionTableSize = INITIALCOLLISIONTABLESIZE;
    int[,] collisionTable = new int[INITIALCOLLISIONTABLESIZE, INITIALCOLLISIONTABLESIZE];

    public void UnregisterCollider(TFCollider collider) {
        colliders.Remove(collider);
    }

    public void RegisterJoint(TFJoint joint) {
        joints.Add(joint);
        jointsToInitAfterResetScales.Add(joint);
    }

    public void UnregisterJoint(TFJoint joint) {
        joints.Remove(joint);
    }


    /// <summary>
    /// must be done for every reset of TFEngine.. and when colliders are created... each frame if we have time
    /// </summary>
    void ResetTransformsAndInitColliders() {

        if (resetScales.Count > 0) {
            // we have to order depth in Hierarchy just before use, as parent vs child may have been switched... bad but do not own an OnChange event()
            var ros = resetScales.ToArray();
            for (int i = 0; i < ros.Length; i++) {
                ros[i].depthInHierarchy = ros[i].transform.GetDepthInHierarchy();
            }
            resetScales.Sort();

            foreach (TFResetScale rs in resetScales) {
                rs.SaveTransform();
            }
            foreach (TFResetScale rs in resetScales) {
                rs.ResetTheScale();
            }

            resetScales.Clear();
        }

        if (collidersToInitAfterResetScales.Count > 0) {
            foreach (TFCollider col in collidersToInitAfterResetScales) {
                col.InitAfterResetScales();
            }
            collidersToInitAfterResetScales.Clear();
        }

        if (rigidbodiesToSetMassOn.Count > 0) {
            foreach (TFRigidbody rb in rigidbodiesToSetMassOn) {
                rb.SetMass();
            }
            rigidbodiesToSetMassOn.Clear();
        }

        if (jointsToInitAfterResetScales.Count > 0) {
            foreach (TFJoint joint in jointsToInitAfterResetScales) {
                joint.InitAfterResetScales();
            }
            jointsToInitAfterResetScales.Clear();
        }
    }

    void LateUpdate() {
        DrawContactGeoms();
    }

    public void DrawContactGeoms() {
        if (drawPhysics) {
            foreach (TFCollision collision in collisions) {
                for (int i = 0; i < collision.contactGeoms.Count; i++) {
                    TFContactGeom cg = collision.contactGeoms[i];
                    cg.pos.Draw(0.1f, Color.red);
                    Color c = Color.white;
                    switch (cg.side1) {
                        // since side2 = -1 is up, we need to reverse colors. A bit tricky hack.
                        case 10: c = new Color32(255, 128, 0, 255); break; // orange
                        case 11: c = new Color32(255, 255, 0, 255); break; // yellow
                    }
                    Debug.DrawLine(cg.pos, cg.pos + cg.normal * 0.2f, c);
                    Debug.DrawLine(cg.pos, cg.pos + cg.normal * cg.depth, Color.black);
                }
            }
        }
    }
    #endregion
}
}
