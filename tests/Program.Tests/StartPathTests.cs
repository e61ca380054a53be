/*
 * Checks that CircleMamager tweens its seven circle images to the START layout. Scales start at
 * one, and within two seconds they settle on the asserted sizes, while the seventh circle stays at
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class StartPathTests : Scene
    {
        [Fact]
        public void CircleManagerTweensTheCirclesToTheStartLayout()
        {
            var manager = Make<CircleMamager>("CircleMamager");
            manager.CircleList = new Transform[7];
            for (int i = 0; i < 7; i++)
            {
                var image = Make<Image>("Circle" + i, manager.transform);
                manager.CircleList[i] = image.transform;
            }

            CircleMamager.Get.ChangeCircle(CircleType.START);
            Assert.Equal(Vector3.one, manager.CircleList[0].localScale);

            // The sixth circle's final scale is the signal that the tween has finished before the
            // first and last circles are checked.
            Assert.True(RunFrames(() => manager.CircleList[5].localScale == new Vector3(149, 149, 1), 2));
            Assert.Equal(new Vector3(544, 544, 1), manager.CircleList[0].localScale);
            Assert.Equal(Vector3.one, manager.CircleList[6].localScale);
        }
    }
}
