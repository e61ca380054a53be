using UnityEngine;

/// <summary>
/// Moves the car along +Z. aSpeed_Time above 0.1 means boosting, below 0 means slowing down, and
/// anything else means normal speed.
/// </summary>
public class PlayerCarMove : MonoBehaviour
{
    private float move_speed=80;
    private float distanceTravelled;


    //加速定时
    private float aSpeed = 0.2f;
    private float aSpeed_Time;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (RacingGameManager.IsStart)
        {
            Move();
        }

    }
    public void SetBornPoint(int id)
    {
        transform.position = GameObject.Find("Point" + id).transform.position;
        // GetComponent is called on the result of Find, so a missing child throws before the ?. on
        // the next line is reached.
        var wheels=transform.Find("mechanics/wheels").GetComponent<CarWheelRotate>();
        wheels?.Init();
    }
    private void Move()
    {
        if (aSpeed_Time > 0.1f)
        {
            aSpeed_Time -= Time.deltaTime;
            // distanceTravelled carries over from the normal branch and is used as the per-frame
            // step. Example: at 60 fps the step is about 1.33; a boost caps it at 1.5 (the cap scales
            // with frame time) and grows it by 0.2 per second.
            distanceTravelled += aSpeed * Time.deltaTime;
            distanceTravelled = Mathf.Min(1.5f * 60f * Time.deltaTime, distanceTravelled);
        }
        else if (aSpeed_Time < 0)
        {
            //减速计时
            aSpeed_Time += Time.deltaTime;

            distanceTravelled += -aSpeed * Time.deltaTime;
            // While slowing, the step shrinks by 0.2 per second down to a floor of 0.2.
            distanceTravelled = Mathf.Max(0.2f, distanceTravelled);
        }
        else
        {
            // Only this branch scales by frame time; the boost and slowdown steps are per frame,
            // so their actual speed depends on frame rate.
            distanceTravelled = move_speed * Time.deltaTime;
        }
        transform.position += new Vector3(0, 0,distanceTravelled);
    }
    public void AddSpeed()
    {
        // Boosts and slowdowns add to the same timer, so they cancel out: a 3 s boost after a 1.5
        // s slowdown leaves 1.5 s of boost.
        aSpeed_Time += 3;
        Debug.Log("<color=green>【加速】</color>");
    }
    public void SlowDownSpeed()
    {
        aSpeed_Time -= 1.5f;
        Debug.Log("<color=red>【减速】</color>");
    }
}
