using UnityEngine;

namespace TF {
/// <summary>
/// Decorator to draw an EnumFlags field
/// </summary>
public class EnumFlagsFieldAttribute : PropertyAttribute {
}

/// <summary>
/// Marks a Matrix4x4 field for a custom 3x3 inspector drawer.
/// </summary>
public class Matrix3x3Attribute : PropertyAttribute {
}

/// <summary>
/// Marks a Bounds field for a custom drawer.
/// </summary>
public class BoundsDrawAttribute : PropertyAttribute {
}

}
