/*
 * Assigns spawn points by rotating each team's children: the first child goes to the attacker and
 * moves to the end, so with children A, B, C the next call gets B.
 */
using UnityEngine;
using UnityEngine.UI;

public class MDBron : MonoBehaviour
{
  public  Transform Blue;
   public Transform Red;
    /// <summary>
    /// These counts are static and shared by all instances. getTeam returns them, and any team
    /// other than Blue reads the red count.
    /// </summary>
    static int Teamb;
    static int Teamr;
    int b;
    int r;
    public void setBron(MDAtt att)
    {

        switch (att.team)
        {
            case MDTeam.Blue:
                att.bron = Blue.GetChild(0).gameObject;
                Blue.GetChild(0).SetAsLastSibling();
                Teamb++;
                b++;
                break;
            case MDTeam.Red:
                att.bron = Red.GetChild(0).gameObject;
                Red.GetChild(0).SetAsLastSibling();
                Teamr++;
                r++;
                break;
            default:
                break;
        }

    }
    public void BronMove()
    {

        Blue.GetChild(0).SetAsLastSibling();

        Red.GetChild(0).SetAsLastSibling();
    }
    public static int getTeam(MDTeam team)
    {
        if (team == MDTeam.Blue)
        {
            return Teamb;
        }
        else
        {
            return Teamr;
        }

    }

}
