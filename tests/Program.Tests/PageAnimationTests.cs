/*
 * Exercises the page manager's hide and appear animations on a bare canvas, and the index-keyed
 * dictionary that GameModule.GetRandomList returns. The first test slides a panel out to the left
 * and waits for it to deactivate. It then brings the panel back from the centre and waits on the
 * completion callback. Finally it checks the restored position and scale, and the half-transparent
 * mask placed behind the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Universal.UIAnimation;
using Xunit;

namespace Program.Tests
{
    public class PageAnimationTests : Scene
    {
        [Fact]
        public void PagesSlideOutThenComeBackWithTheirMask()
        {
            var canvas = Make<Canvas>("Canvas");
            var pages = Make<PageManager>("PageManager", canvas.transform);
            var panel = new GameObject("MePanel", typeof(RectTransform));
            panel.transform.SetParent(canvas.transform, false);
            panel.transform.localPosition = new Vector3(10, 20, 0);
            UIAnimation.InitUDE();

            pages.OnHideButtonClick(panel, UIAnimationDirEnum.Left);
            // Hiding is not instant: the panel stays active until the slide ends within the
            // two-second budget, and afterwards its local position is back at (10, 20, 0).
            Assert.True(panel.activeSelf);
            Assert.True(RunFrames(() => !panel.activeSelf, 2));
            Assert.Equal(new Vector3(10, 20, 0), panel.transform.localPosition);

            bool completed = false;
            pages.OnAppearButtonClick(panel, UIAnimationDirEnum.Center);
            // The completion callback is registered just after the appear call starts, and it must
            // still fire within two seconds.
            panel.transform.OnUIComplete(() => completed = true);
            Assert.True(RunFrames(() => completed, 2));
            Assert.True(panel.activeSelf);
            Assert.Equal(Vector3.one, panel.transform.localScale);
            var mask = canvas.transform.Find("MePanel_UIMask").GetComponent<Image>();
            Assert.Equal(0.5f, mask.color.a, 3);
            // The mask object named after the panel with the _UIMask suffix must come earlier
            // among the canvas's children, so it draws beneath the panel.
            Assert.True(mask.transform.GetSiblingIndex() < panel.transform.GetSiblingIndex());
        }

        [Fact]
        public void RandomListKeepsEveryItemUnderItsIndex()
        {
            var list = new System.Collections.Generic.List<string> { "a", "b", "c", "d", "e" };
            var dic = GameModule.GetRandomList(list);
            Assert.Equal(list.Count, dic.Count);
            foreach (var pair in dic)
                Assert.Equal(list[pair.Key], pair.Value);
        }
    }
}
