// Part of the player, the stand-in for Unity's part of running the app: builds the scene PKLogin (the PK login form,
// its loading panel, the PK update notice and the PK logger) from the project's classes. Scenes are not written: this
// is the least the code needs.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class PKLoginScene
    {
        public const string Name = "PKLogin";

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            if (GlobalControl.Get == null) Add<GlobalControl>("GlobalControl", null);

            // The login's fields take the focus through the scene's event system (Select, Tab).
            Add<UnityEngine.EventSystems.EventSystem>("EventSystem", at);
            var login = Add<PKLogin>("PKLogin", at);
            login.loadingPanelObj = Go("LoadPanel", at, false);
            var loading = login.loadingPanelObj.AddComponent<LoadPanelCtrl>();
            Wire(loading);
            Wire(login);
            login.Bar_Hint.AddComponent<Text>();
            login.Bar_Hint.SetActive(false);

            var update = Add<PKUpdate>("PKUpdate", at);
            var bars = Go("Bars", update.transform);
            Go("Bar", bars.transform);
            Go("StickBar", bars.transform, false);
            Wire(update);
            foreach (var bar in new[] { update.UpdateBar, update.Btn_Close, update.Btn_Update }) bar.SetActive(false);
            var upTime = Go("UpTimeBar", update.transform, false);
            update.UpTime.transform.SetParent(upTime.transform, false);
            scene.SetActive(true);
        }
    }
}
