using System;

namespace TF
{
    /// <summary>
    /// A contact geom with the two bodies it lies between; body1 is null against the environment.
    /// </summary>
    [Serializable]
    public class TFContactGeomAndBodies
    {
        public TFContactGeom contactGeom;
        public TFRigidbody body0;
        public TFRigidbody body1;
    }
}
