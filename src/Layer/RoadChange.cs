using UnityEngine;

namespace Layer.CALLEVIK
{
    /// <summary>
    /// Moves the local player's car between the lanes of the road with the left and right keys.
    /// </summary>
    public class RoadChange : MonoBehaviour
    {
        public float laneWidth = 3f;
        public int laneCount = 3;
        public float changeSpeed = 10f;

        private int lane;
        private float centreX;

        void Start()
        {
            lane = laneCount / 2;
            centreX = transform.localPosition.x;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
                lane = Mathf.Max(0, lane - 1);
            if (Input.GetKeyDown(KeyCode.RightArrow))
                lane = Mathf.Min(laneCount - 1, lane + 1);
            Vector3 p = transform.localPosition;
            float x = centreX + (lane - laneCount / 2) * laneWidth;
            transform.localPosition = new Vector3(Mathf.MoveTowards(p.x, x, changeSpeed * Time.deltaTime), p.y, p.z);
        }
    }
}
