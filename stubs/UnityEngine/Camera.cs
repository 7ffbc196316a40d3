// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera over the screen.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize { get; set; } = 5;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main => Engine.Objects
            .Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
            .SelectMany(go => go.components.OfType<Camera>())
            .FirstOrDefault(camera => !camera.destroyed && camera.enabled);

        /// <summary>The world point under a screen point (pixels); z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width * 2 - 1) * halfWidth, (position.y / Screen.height * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
