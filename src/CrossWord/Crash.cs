/*
 * Trigger handler on the edge children of a lifted crossword piece. It reacts when two edges with
 * opposite markers in their names touch: a U with a D, or an L with an R. If both belong, through
 * CrossWordGame.Get._ObjLetter, to the same vertical or horizontal word, it stores the pair, the
 * direction and that word in CDarg's statics and sets IsRight for CDarg.CallBlack. Any trigger
 * exit clears IsRight, even one from an unrelated collider.
 */
using UnityEngine;

namespace CrossWord
{
    public class Crash : MonoBehaviour
    {
        public void OnTriggerEnter2D(Collider2D collision)
        {
            // Name tests are substring matches, so a name holding several marker letters can pass
            // more than one test; the vertical pair is checked first.
            if (collision.gameObject.name.Contains("U") && gameObject.name.Contains("D") ||
                collision.gameObject.name.Contains("D") && gameObject.name.Contains("U"))
            {
                if (CrossWordGame.Get._ObjLetter[collision.gameObject].WordS ==
                    CrossWordGame.Get._ObjLetter[gameObject].WordS)
                {
                    CDarg.Zobj = this.gameObject;
                    CDarg.Bobj = collision.gameObject;
                    // Direction comes from this object's own marker: a D on this side gives
                    // Dir.Down, otherwise Dir.Up.
                    CDarg.dir = gameObject.name.Contains("D") ? Dir.Down : Dir.Up;
                    CDarg.IsRight = true;
                    CDarg.word = CrossWordGame.Get._ObjLetter[collision.gameObject].WordS;
                }
            }
            else if (collision.gameObject.name.Contains("L") && gameObject.name.Contains("R") ||
                     collision.gameObject.name.Contains("R") && gameObject.name.Contains("L"))
            {
                if (CrossWordGame.Get._ObjLetter[collision.gameObject].WordH ==
                    CrossWordGame.Get._ObjLetter[gameObject].WordH)
                {
                    CDarg.Zobj = this.gameObject;
                    CDarg.Bobj = collision.gameObject;
                    CDarg.dir = gameObject.name.Contains("L") ? Dir.Left : Dir.Right;
                    CDarg.word = CrossWordGame.Get._ObjLetter[collision.gameObject].WordH;
                    CDarg.IsRight = true;
                }
            }
        }

        public void OnTriggerExit2D(Collider2D collision)
        {
            CDarg.IsRight = false;
        }
    }
}
