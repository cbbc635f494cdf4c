// Stand-in for the Unity engine: Camera (a perspective camera) and Screen.
namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView { get; set; } = 60;
        public float aspect => (float)Screen.width / Screen.height;

        // The enabled Camera on an active object tagged "MainCamera".
        public static Camera main {
            get {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // From the camera's position through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 position) {
            float t = System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var d = new Vector3((2 * position.x / Screen.width - 1) * t * aspect, (2 * position.y / Screen.height - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * d.normalized);
        }
    }

    public static class Screen {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }
}
