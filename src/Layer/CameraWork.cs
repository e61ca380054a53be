/*
 * Places the main camera behind and above the object this component is on. OnStartFollowing grabs
 * Camera.main and snaps the camera into place, then LateUpdate eases it toward the same offset
 * every frame and aims it at the object. SetFollow only changes the offsets, so it can run before
 * or after following starts.
 */
using UnityEngine;

namespace Layer.CALLEVIK
{
    /// <summary>
    /// Keeps the main camera behind and above the local player's car once following starts.
    /// </summary>
    public class CameraWork : MonoBehaviour
    {
        public float distance = 7f;
        public float height = 3f;
        public float smoothSpeed = 0.125f;

        private Transform cameraTransform;
        private bool isFollowing;

        public void SetFollow(float distance, float height, float smoothSpeed)
        {
            this.distance = distance;
            this.height = height;
            this.smoothSpeed = smoothSpeed;
        }

        public void OnStartFollowing()
        {
            cameraTransform = Camera.main != null ? Camera.main.transform : null;
            // With no main camera, following stays off and both update methods return at once.
            isFollowing = cameraTransform != null;
            Cut();
        }

        void LateUpdate()
        {
            if (!isFollowing)
                return;
            // With distance 7 and height 3, the target is 7 units behind the object along its
            // facing and 3 units up.
            Vector3 target = transform.position - transform.forward * distance + Vector3.up * height;
            // Scaling by deltaTime*60 keeps the easing speed about the same at any frame rate. At
            // 60 fps and 0.125, the camera covers an eighth of the remaining gap each frame.
            cameraTransform.position = Vector3.Lerp(cameraTransform.position, target, smoothSpeed * Time.deltaTime * 60f);
            cameraTransform.LookAt(transform.position);
        }

        void Cut()
        {
            if (!isFollowing)
                return;
            cameraTransform.position = transform.position - transform.forward * distance + Vector3.up * height;
            cameraTransform.LookAt(transform.position);
        }
    }
}
