/*
 * Models one crossword word as a row or column of CLetter objects on a grid of unit steps. The
 * constructor lays the letters out from the origin: rightwards for horizontal words, downwards
 * (negative y) for vertical ones. Write then moves the word so that one of its letters is swapped
 * for a letter it shares with another word. Every other letter and both marker points shift by the
 * same offset. Instan links the letters that are in the list when it runs and records this word on
 * each of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrossWord
{
    public class CWord
    {
        /// 单词
        public string Id;

        /// 判断是不是 横向
        public bool IsH;

        /// 字母
        public List<CLetter> Letters;

        /// 说明
        public string Tran;

        /// <summary>
        /// 用来判定 相邻的 字母
        /// </summary>
        public Vector2 CloseT;

        /// <summary>
        /// 用来判定 相邻单词
        /// </summary>
        public Vector2 CloseW;

        /// <summary>
        /// 用了多少字母
        /// </summary>
        public int alluse
        {
            // Counts letters with Use set. In this code only Write sets the mark, on each letter
            // it inserts, so the result is the number of shared letters written into this word.
            get
            {
                var i = 0;
                for (int j = 0; j < Letters.Count; j++)
                {
                    if (Letters[j].Use)
                        i += 1;
                }

                return i;
            }
        }

        /// <summary>
        /// 所有字母的位置
        /// </summary>
        public List<Vector2> AllPoint
        {
            // Builds a new list on each access, so changing the returned points does not move the
            // letters.
            get
            {
                List<Vector2> points = new List<Vector2>();
                for (int i = 0; i < Letters.Count; i++)
                {
                    points.Add(Letters[i].Point);
                }

                return points;
            }
        }

        public CWord(string id, bool isH)
        {
            Id = id;
            IsH = isH;
            Letters = new List<CLetter>();
            Vector2 point = Vector2.zero;
            if (isH)
            {
                // CloseT is one step before the first letter and CloseW one step past the last.
                // For horizontal "cat" the letters are at (0,0), (1,0) and (2,0), CloseT is (-1,0)
                // and CloseW is (3,0). For vertical "go" the letters are at (0,0) and (0,-1),
                // CloseT is (0,1) and CloseW is (0,-2).
                CloseT = point + Vector2.left;
                for (int i = 0; i < id.Length; i++)
                {
                    Letters.Add(new CLetter(id[i], point + Vector2.right * i));
                }

                CloseW = point + Vector2.right * id.Length;
            }
            else
            {
                CloseT = point + Vector2.up;
                for (int i = 0; i < id.Length; i++)
                {
                    Letters.Add(new CLetter(id[i], point + Vector2.down * i));
                }

                CloseW = point + Vector2.down * id.Length;
            }
        }

        public void Write(CLetter letter, int index)
        {
            // Offset from the current slot to the incoming letter. For horizontal "cat" at the
            // origin, writing a letter at (5,3) into index 1 gives an offset of (4,3). The other
            // letters move to (4,3) and (6,3), CloseT moves to (3,3) and CloseW to (7,3). The
            // inserted letter keeps its own Point.
            var temp = letter.Point - Letters[index].Point;
            for (int i = 0; i < Letters.Count; i++)
            {
                if (i == index)
                {
                    Letters[i] = letter;
                    letter.Use = true;
                }
                else
                {
                    Letters[i].Point += temp;
                }
            }

            CloseT += temp;
            CloseW += temp;
        }

        public void Instan()
        {
            if (IsH)
            {
                for (int i = 0; i < Letters.Count; i++)
                {
                    if (i != 0)
                    {
                        Letters[i].Left = Letters[i - 1];
                    }

                    if (i != Letters.Count - 1)
                    {
                        Letters[i].Right = Letters[i + 1];
                    }

                    // Records this word as the letter's horizontal word; the index is passed but
                    // not stored by CLetter.
                    Letters[i].SetHword(this, i);
                }
            }
            else
            {
                for (int i = 0; i < Letters.Count; i++)
                {
                    if (i != 0)
                    {
                        Letters[i].Up = Letters[i - 1];
                    }

                    if (i != Letters.Count - 1)
                    {
                        Letters[i].Down = Letters[i + 1];
                    }

                    Letters[i].SetSword(this, i);
                }
            }
        }
    }
}
