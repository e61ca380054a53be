// Part of the player, the stand-in for Unity's part of running the app: builds the scene PKHall (connect, the school
// lobby, the game types, the room creation form with its books and units, the room list and the microphone check)
// from the project's classes. Scenes are not written: this is the least the code needs, with the children the code
// finds by name and index.
using HotUpdateScript.Scripts.HotUpdateScript.PK;
using System.Collections.Generic;
using DevionGames.UIWidgets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class PKHallScene
    {
        public const string Name = "PKHall";

        /// <summary>The row of a listed room: a button whose Data child holds the texts and the state marks.</summary>
        static Transform RoomRow(Transform parent)
        {
            var row = Add<Button>("Room", parent, false);
            var data = Go("Data", row.transform);
            foreach (var text in new[] { "num", "roomName", "masterName", "PresonNum", "StateText" }) Add<TextMeshProUGUI>(text, data.transform);
            var state = Go("state", data.transform);
            Go("green", state.transform);
            Go("red", state.transform);
            return row.transform;
        }

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;

            var hall = Add<PKGameHallCtrl>("PKGameHallCtrl", at);
            hall.selectGamePanelObj = Go("SelectGamePanel", at);
            hall.pKHall_GameItems = new List<PKGameGameTypeItem>();
            foreach (var game in new[] { "Missile Defense", "PK Car", "Trade War" })
            {
                var item = Add<PKGameGameTypeItem>(game, hall.selectGamePanelObj.transform);
                Set(item, "gameName", game);
                Wire(item);
                hall.pKHall_GameItems.Add(item);
            }

            var create = Add<PKGameCreatRoomCtrl>("PKGameCreatRoomCtrl", at, false);
            create.booksPanelCtrl = Add<BooksPanelCtrl>("BooksPanel", create.transform);
            Wire(create.booksPanelCtrl);
            create.booksPanelCtrl.versionToggleObj.AddComponent<Toggle>();
            Add<Text>("Label", create.booksPanelCtrl.versionToggleObj.transform);
            var book = create.booksPanelCtrl.bookObj;
            book.AddComponent<Button>();
            var bookItem = book.AddComponent<PKBookItem>();
            Wire(bookItem);
            create.unitsPanelCtrl = create.booksPanelCtrl.unitsPanelCtrl = Add<UnitsPanelCtrl>("UnitsPanel", create.transform, false);
            Wire(create.unitsPanelCtrl);
            create.unitsPanelCtrl.unitPrefab.gameObject.AddComponent<Button>();
            Wire(create.unitsPanelCtrl.unitPrefab.gameObject.AddComponent<PKUnitItem>());
            create.bookWindow = Add<SelectBooks_Window>("SelectBooks_Window", create.transform, false);
            create.bookWindow.gameObject.AddComponent<UIWidget>();
            Wire(create.bookWindow);
            Wire(create);
            hall.createRoomCtrl = create;
            create.createBtn.onClick.AddPersistentListener(hall, nameof(PKGameHallCtrl.CreateRoom));

            var join = Add<PKGameJoinRoomCtrl>("PKGameJoinRoomCtrl", at, false);
            join.roomPrefab = RoomRow(Go("Rooms", join.transform).transform);
            Wire(join);
            hall.joinRoomCtrl = join;

            hall.micphoneCheckCtrl = Add<AudioListener>("MicphoneCheck", at, false).gameObject.AddComponent<MicphoneCheckCtrl>();
            Wire(hall.micphoneCheckCtrl);
            Add<UseMicrophone>("UseMicrophone", at);
            Wire(hall);
            foreach (var box in new[] { hall.dialogBox, hall.micDialogueBox })
            {
                Wire(box);
                box.gameObject.SetActive(false);
            }
            scene.SetActive(true);
        }
    }
}
