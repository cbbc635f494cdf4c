using UnityEngine;
using System;

namespace TF {
public partial class TFRigidbody : IComparable {

    /// <summary>
    /// The untyped comparison casts and forwards to the typed overload.
    /// </summary>
    public int CompareTo(object other) {
        return CompareTo((TFRigidbody)other);
    }

}
}
