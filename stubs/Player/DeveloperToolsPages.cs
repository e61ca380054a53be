// Part of the player, the stand-in for Unity's part of running the app: what AppMain holds for the developer tools
// (DebugPanel's exam button): the exam download pane that code finds at Canvas/DownLoadImage.
using UnityEngine;

namespace Player
{
    public static class DeveloperToolsPages
    {
        public static void BuildPages(PageManager pages)
        {
            var canvas = pages.transform.root;
            // One pane for every page that finds it (the exam pages may have made it already).
            if (canvas.Find("DownLoadImage") != null) return;
            var download = SceneParts.Add<Exam_DownLoadAssetsCtrl>("DownLoadImage", canvas, false);
            SceneParts.Wire(download);
        }
    }
}
