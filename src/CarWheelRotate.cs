/*
 * Spins four child wheel transforms, found by name once in Start, whenever the transform two
 * levels up has moved since the last frame, so the wheels turn only while the car moves. Init
 * re-bases the stored position after the car is placed. It keeps the first frame after placement
 * from counting as movement.
 */
using UnityEngine;

public class CarWheelRotate : MonoBehaviour
{
    /// <summary>
    /// Null if no child of that name exists; Update then does nothing at all.
    /// </summary>
    private Transform wheel;
    private Transform wheel1;
    private Transform wheel2;
    private Transform wheel3;

    /// <summary>
    /// Degrees per second about local x; at 60 fps each moving frame turns a wheel about 13.3
    /// degrees.
    /// </summary>
    private float wheelSpeed=800f;
    private Vector3 lastPos = Vector3.zero;
    private Vector3 nowPos = Vector3.zero;

    void Start()
    {
        wheel = transform.Find("wheel");
        wheel1 = transform.Find("wheel1");
        wheel2 = transform.Find("wheel2");
        wheel3 = transform.Find("wheel3");
    }

    public void Init()
    {
        // Both positions are set to the same point so the next Update sees zero distance and the
        // wheels stay still after a teleport.
        lastPos = transform.parent.parent.position;
        nowPos= transform.parent.parent.position;
    }
    // Update is called once per frame
    void Update()
    {
        if (wheel != null && wheel1 != null && wheel2 != null && wheel3 != null)
        {
            nowPos = transform.parent.parent.position;
            // An exact float comparison: any nonzero displacement, however small, counts as
            // moving.
            if (!Vector3.Distance(lastPos, nowPos).Equals(0))
            {
                wheel.Rotate(new Vector3( wheelSpeed*Time.deltaTime, 0, 0));
                wheel1.Rotate(new Vector3(wheelSpeed * Time.deltaTime, 0, 0));
                wheel2.Rotate(new Vector3(wheelSpeed * Time.deltaTime, 0, 0));
                wheel3.Rotate(new Vector3(wheelSpeed * Time.deltaTime, 0, 0));

                // Only updated while moving; when still, lastPos already equals nowPos.
                lastPos= nowPos;
            }
        }
    }
}
