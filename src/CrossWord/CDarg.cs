/*
 * Lets the player move a crossword piece with clicks. A click on a child tagged "letter" lifts
 * that child's parent piece into _DargBody, and Update keeps it under the mouse inside a clamped
 * rectangle. The next such click drops it back under Puzzles. While a piece is lifted, each child
 * not named "letter" carries a Crash component. Crash's trigger callbacks fill the static IsRight,
 * Zobj, Bobj, dir and word fields, and on drop CallBlack reads them to ask CrossWordGame to join
 * the pieces. The drag-handler methods are empty, so movement is driven by clicks alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CrossWord
{
    public class CDarg : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerClickHandler
    {
        private Vector3 _pos;

        public GameObject _DargBody;
        public Transform Puzzles;

        private Transform _dargPuzzle;

        private bool isDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject.tag == "letter")
                {
                    // isDrag flips on every letter click, so the dropping click can hit any
                    // letter; the piece dropped is always the one stored in _dargPuzzle at lift
                    // time.
                    isDrag = !isDrag;

                    if (isDrag)
                    {
                        _dargPuzzle = eventData.pointerCurrentRaycast.gameObject.transform.parent;
                        _DargBody.transform.position = Input.mousePosition;
                        _dargPuzzle.SetParent(_DargBody.transform);
                        for (int i = 0; i < _dargPuzzle.childCount; i++)
                        {
                            _dargPuzzle.GetChild(i).GetComponent<Shadow>().enabled = true;
                            if (_dargPuzzle.GetChild(i).name != "letter")
                            {
                                // Only edge children get a Crash, so only they report contacts
                                // with other pieces.
                                _dargPuzzle.GetChild(i).gameObject.AddComponent<Crash>();
                            }
                        }
                    }
                    else
                    {
                        _dargPuzzle.SetParent(Puzzles);
                        for (int i = 0; i < _dargPuzzle.childCount; i++)
                        {
                            var item = _dargPuzzle.GetChild(i);
                            item.GetComponent<Shadow>().enabled = false;
                            if (item.GetComponent<Crash>() != null)
                                DestroyImmediate(item.GetComponent<Crash>());
                        }

                        // Runs once the piece is back under Puzzles; the contact it acts on was
                        // recorded by Crash while the piece was lifted.
                        CallBlack();
                        _dargPuzzle = null;
                    }
                }
            }
        }

        /// <summary>
        /// Bounds are in screen pixels, since they are compared with Input.mousePosition.
        /// </summary>
        public float X_max = 900;
        public float X_min = 50;
        public float Y_max = 700;
        public float Y_min = 50;

        private void Update()
        {
            if (isDrag)
            {
                var temp = Input.mousePosition;

                if (temp.x > X_max)
                {
                    // The new vector has z set to 0. For example, a mouse at (1000, 20) becomes
                    // (900, 50) after both checks.
                    temp = new Vector3(X_max, temp.y);
                }
                else if (temp.x < X_min)
                {
                    temp = new Vector3(X_min, temp.y);
                }

                if (temp.y > Y_max)
                {
                    temp = new Vector3(temp.x, Y_max);
                }
                else if (temp.y < Y_min)
                {
                    temp = new Vector3(temp.x, Y_min);
                }

                _DargBody.transform.position = temp;
            }
        }

        /// <summary>
        /// These statics are shared with Crash. Any trigger exit clears IsRight, and so does a
        /// successful CallBlack.
        /// </summary>
        public static bool IsRight = false;

        public static GameObject Zobj = null;

        public static GameObject Bobj = null;

        public static Dir dir = Dir.Up;

        public static CWord word = null;

        public void CallBlack()
        {
            if (IsRight)
            {
                IsRight = false;
                CrossWordGame.Get.Group(Zobj, Bobj, dir, word);
            }
        }
    }
}
