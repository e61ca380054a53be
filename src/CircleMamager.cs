/*
 * Animates a fixed set of UI circles between screen layouts using DOTween. A caller passes a
 * CircleType to ChangeCircle, which picks target scale, local position and image colour values for
 * each circle and runs them together. The circles come from the CircleList array, so each index
 * stands for the same circle in every layout. The component is reached through the static Get
 * property, which finds it in the scene on first use and caches it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Scene component that holds the circles and switches them between layouts. Other code is meant to
/// reach it through Get rather than a serialized reference.
/// </summary>
public class CircleMamager : MonoBehaviour
{
    /// <summary>
    /// Circles by index. START reads entries 0 to 5, and every other case reads 0 to 6, so the
    /// array needs at least seven entries or those cases throw IndexOutOfRangeException. The order
    /// set here decides which circle each index means.
    /// </summary>
    public Transform[] CircleList;

    /// <summary>
    /// Cached result of the scene search in Get; shared by all callers.
    /// </summary>
    private static CircleMamager instance;
    public static CircleMamager Get
    {
        get
        {
            // Unity's overloaded null check is also true once the cached object is destroyed, so a
            // destroyed instance triggers a fresh search.
            if (instance == null)
            {
                // Returns the first active match, or null if none exists; a null result is not
                // cached as found, so the search repeats on the next access.
                instance = FindObjectOfType<CircleMamager>();
            }
            return instance;
        }
    }
    /// <summary>
    /// Holds the sequence built by the latest ChangeCircle call; each call replaces this reference.
    /// It is protected, so subclasses can reach it.
    /// </summary>
    protected Sequence seq;
    public void ChangeCircle(CircleType pCircleType)
    {
        // With DOTween's default settings a new sequence starts playing by itself, which is why no
        // Play call follows the switch.
        seq = DOTween.Sequence();
        // A CircleType with no case here leaves the sequence empty, so nothing moves.
        switch (pCircleType)
        {
            // START only rescales circles 0 to 5. It leaves their positions and colours as they
            // are and does not touch circle 6.
            case CircleType.START:
                // Append puts the first tween at time 0. Every later Join starts alongside it, so
                // the whole change lasts 0.8 seconds rather than the sum of the durations.
                seq.Append(CircleList[0].DOScale(new Vector3(544, 544, 1), 0.8F));
                // The z scale stays 1 in every case, so only the flat x and y size changes. Here
                // circle 1 grows or shrinks to 192 by 192.
                seq.Join(CircleList[1].DOScale(new Vector3(192, 192, 1), 0.8F));
                seq.Join(CircleList[2].DOScale(new Vector3(68, 68, 1), 0.8F));
                seq.Join(CircleList[3].DOScale(new Vector3(124, 124, 1), 0.8F));
                seq.Join(CircleList[4].DOScale(new Vector3(325, 325, 1), 0.8F));
                seq.Join(CircleList[5].DOScale(new Vector3(149, 149, 1), 0.8F));
                break;
            // MAIN layout: circle 0 shrinks, moves to the upper right and fades, circles 1 and 5
            // collapse, and circle 6 grows large.
            case CircleType.MAIN:

                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(528, 360, 0), 0.8F));
                // Requires an Image on circle 0. DOColor tweens the whole colour, so RGB moves to
                // white while alpha moves to 0.51.
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));

                // Scaling to 0 hides the circle while leaving it active. A later START call scales
                // it back to 192 without needing to re-enable it.
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                // From START this circle goes from 68 to 52 while moving to (-240, 180) and fading
                // to alpha 0.36.
                seq.Join(CircleList[2].DOScale(new Vector3(52, 52, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-240, 180, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(412, 338, 0), 0.8F));
                seq.Join(CircleList[3].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(52, 52, 1), 0.8F));
                // Circle 4 gets no colour tween in this layout, so it keeps whatever colour it
                // already has.
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-912, -389, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                // Circle 6 is scaled only by the non-START cases. Going back to START leaves it at
                // 628, or at 296 after a course-style layout.
                seq.Join(CircleList[6].DOScale(new Vector3(628, 628, 1), 0.8F));
                break;
            // COURSE layout. COURSEBOOK, SET, CYCOPEDIA, ME, TASK and BOOK use exactly the same
            // targets, so a change to one of these values has to be repeated in every copy to keep
            // them alike.
            case CircleType.COURSE:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                // Circle 2 grows to 358 and moves high above centre to (-29, 1018), unlike MAIN
                // where it shrinks to 52.
                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                // Circle 3 has no colour tween in this group, so its alpha carries over. It keeps
                // 0.36 when coming from MAIN, or its earlier colour when coming from START.
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                // Circle 6 ends at 296 here, less than half its 628 size in MAIN and UNIT.
                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;
            // Same targets as COURSE.
            case CircleType.COURSEBOOK:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;
            // Same targets as COURSE.
            case CircleType.SET:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;
            // UNIT matches MAIN in every target except that circle 3 gets no colour tween.
            case CircleType.UNIT:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(528, 360, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));

                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(52, 52, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-240, 180, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                // No DOColor on circle 3 here, unlike MAIN, so its alpha is left as the previous
                // layout set it.
                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(412, 338, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(52, 52, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-912, -389, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[6].DOScale(new Vector3(628, 628, 1), 0.8F));
                break;
            // Same targets as COURSE.
            case CircleType.CYCOPEDIA:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;
            // Same targets as COURSE.
            case CircleType.ME:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;
            // Same targets as COURSE.
            case CircleType.TASK:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;
            // Same targets as COURSE.
            case CircleType.BOOK:
                seq.Append(CircleList[0].DOScale(new Vector3(79, 79, 1), 0.8F));
                seq.Join(CircleList[0].DOLocalMove(new Vector3(940, 280, 0), 0.8F));
                seq.Join(CircleList[0].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.51f), 0.8F));
                seq.Join(CircleList[1].DOScale(new Vector3(0, 0, 1), 0.8F));

                seq.Join(CircleList[2].DOScale(new Vector3(358, 358, 1), 0.8F));
                seq.Join(CircleList[2].DOLocalMove(new Vector3(-29, 1018, 0), 0.8F));
                seq.Join(CircleList[2].GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.36f), 0.8F));

                seq.Join(CircleList[3].DOScale(new Vector3(264, 264, 1), 0.8F));
                seq.Join(CircleList[3].DOLocalMove(new Vector3(824, 275, 0), 0.8F));

                seq.Join(CircleList[4].DOScale(new Vector3(168, 168, 1), 0.8F));
                seq.Join(CircleList[4].DOLocalMove(new Vector3(-988, -66, 0), 0.8F));

                seq.Join(CircleList[5].DOScale(new Vector3(0, 0, 1), 0.8F));

                // Last joined tween. After the 0.8 second run every circle rests at its target
                // until another ChangeCircle call builds a new sequence.
                seq.Join(CircleList[6].DOScale(new Vector3(296, 296, 1), 0.8F));
                break;

        }
    }
}
