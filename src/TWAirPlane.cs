/*
 * Plays the capture flight. A team-coloured plane carrying the attacker's avatar appears at the
 * start point, turns toward the target, grows, flies there and shrinks. Then it hides itself and
 * runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// 飞机特效控制类
/// </summary>
public class TWAirPlane : MonoBehaviour
{
    /// <summary>
    /// 玩家头像
    /// </summary>
    public RawImage Head_icon;

    /// <summary>
    /// 蓝色飞机
    /// </summary>
    private Sprite blue;
    /// <summary>
    /// 红色飞机
    /// </summary>
    private Sprite red;

    void Start()
    {
        // The sprites are loaded once here, and the plane stays hidden until LootArea shows it.
        blue = Resources.Load<Sprite>("PlaneB");

        red = Resources.Load<Sprite>("PlaneR");
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 占地
    /// </summary>
    /// <param name="head"></param>
    /// <param name="type"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="action"></param>
    public void LootArea(Texture2D head, TeamType type, Vector2 start, Vector2 end, System.Action action = null)
    {
        if(head!=null)
        {
            Head_icon.texture = head;
        }
        // Only red and blue change the sprite; any other team value keeps the previous one.
        switch(type)
        {
            case TeamType.red:
                GetComponent<Image>().sprite = red;
                break;
            case TeamType.blue:
                GetComponent<Image>().sprite = blue;
                break;
        }
        gameObject.SetActive(true);
        transform.position = new Vector3(start.x, start.y, this.transform.position.z);
        transform.rotation = Quaternion.identity;
        // Rotates around z by the signed angle from +x to the flight direction; start (0,0) and
        // end (0,5) give 90 degrees, so the nose points up.
        transform.Rotate(Vector3.forward * Vector3.SignedAngle(Vector2.right, end - start, Vector3.forward));
        // Resets the avatar's rotation after the plane turns, so the avatar stays upright.
        Head_icon.transform.rotation = Quaternion.identity;
        MoveAirplane(this.transform, new Vector3(end.x, end.y, this.transform.position.z), action);

    }
    /// <summary>
    /// 移动飞机
    /// </summary>
    public void MoveAirplane(Transform airPlaneRect,Vector3 new_pos, System.Action action = null)
    {
        transform.GetComponent<AudioSource>().Play();
        // Three 0.5 s steps run in order: scale to 1, move, then scale to 0.1. After about 1.5 s
        // the callback hides the plane and invokes the action.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(airPlaneRect.DOScale(new Vector3(1, 1, 1), 0.5f));
        sequence.Append(airPlaneRect.DOMove(new_pos, 0.5f));
        sequence.Append(airPlaneRect.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f));
        sequence.AppendCallback(() =>
        {
            gameObject.SetActive(false);
            action?.Invoke();
        });

       
    }


}
