/*
 * Gives a light pink colour, built afresh on every read.
 */
using UnityEngine;

namespace TF {
public static class TFColor {
	public static Color pink {
		get {
			return new Color(1f, 0.8f, 0.8f, 1f);
		}
	}
}

}
