// Part of the player, the stand-in for Unity's part of running the app: the objects of the task page (学习计划) of
// AppMain that its code touches: TaskManager's panes (the school plan TaskPanel with its day and task card templates,
// the tag view's templates; the AI plan's NewTaskPane with its templates, the course pane TaskCoursePane), named as the code names them. No art: the sprites are blank. The handlers the scene wires
// on the cloned templates (DayItem.onTagButton, TaskItem.onButtonClicked, TagItem.onActiveButtonClicked) are called
// by the player's `call`.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class TaskPages
    {
        public static void BuildPages(PageManager pages)
        {
            var manager = pages.taskPanel.GetComponent<TaskManager>();
            var taskPanel = pages.taskPanel.GetComponentInChildren<TaskPanel>(true);
            taskPanel.transform.SetParent(manager.taskPane.transform, false);
            manager.loadingPane.SetActive(false);

            // The day rows are cloned from a template beside them in the list's content.
            var content = Go("Content", taskPanel.transform);
            taskPanel.dayItem = DayItemTemplate(taskPanel, content.transform);
            taskPanel.dayItem.gameObject.SetActive(false);

            // The AI plan's pane: its task row template, the unit block template (0 its heading, 1 its rows) and "next".
            var newTask = manager.newTaskPane.AddComponent<NewTaskPane>();
            var list = Go("Content", manager.newTaskPane.transform);
            newTask.startItem = NewTaskItemTemplate(list.transform);
            newTask.unitItem = Go("unitItem", list.transform, false);
            Add<TextMeshProUGUI>("Text", newTask.unitItem.transform);
            Go("Tasks", newTask.unitItem.transform);
            newTask.nextButton = Go("nextButton", list.transform);
            Make(typeof(Button), "Button", newTask.nextButton.transform);
            Wire(newTask);

            // The course pane (the AI plan's next course): textbook, grade and unit dropdowns and the hint line.
            manager.bookPane.SetActive(false);
            var coursePane = manager.bookPane.AddComponent<TaskCoursePane>();
            coursePane.Bar_Hint = Add<TextMeshProUGUI>("Bar_Hint", manager.bookPane.transform, false).gameObject;
            Wire(coursePane);
            foreach (var drop in new[] { coursePane.courseDrop, coursePane.gradeDrop, coursePane.unitDrop })
                drop.captionText = drop.GetComponentInChildren<TextMeshProUGUI>(true);

            // The paper loader that the exam, unit test, key points and cloze tasks find at Canvas/DownLoadImage.
            var canvas = pages.transform.parent.parent;
            if (canvas.Find("DownLoadImage") == null)
            {
                var loader = Add<Exam_DownLoadAssetsCtrl>("DownLoadImage", canvas, false);
                Wire(loader);
            }
        }

        static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        static DayItem DayItemTemplate(TaskPanel taskPanel, Transform parent)
        {
            var day = Add<DayItem>("DayItem", parent);
            day.sprite = Blank();
            day.onSprite = Blank();
            // The tag buttons (all, textbook, tests, more) sit in a row of their own, which the code hides and shows.
            var tags = Go("TagButtons", day.transform);
            day.buttonList = new Button[4];
            for (int i = 0; i < 4; i++)
            {
                day.buttonList[i] = (Button)Make(typeof(Button), "TagButton" + i, tags.transform);
                day.buttonList[i].GetComponentInChildren<TextMeshProUGUI>(true).text = new[] { "全部", "教材", "试题", "补充" }[i];
            }
            day.taskPane = Go("taskPane", day.transform);
            day.taskItem = TaskItemTemplate(taskPanel, day.taskPane.transform);
            day.taskItem.gameObject.SetActive(false);
            day.taskTagPane = Add<TaskTagPane>("taskTagPane", day.transform);
            day.taskTagPane.tagItem = TagItemTemplate(day.taskTagPane.transform);
            day.taskTagPane.tagItem.gameObject.SetActive(false);
            Wire(day);
            return day;
        }

        static TaskItem TaskItemTemplate(TaskPanel taskPanel, Transform parent)
        {
            var item = Add<TaskItem>("TaskItem", parent);
            item.taskPanel = taskPanel;
            item.timeSprite = Blank();
            item.timeOkSprite = Blank();
            // The score badge: its text on an image, on the badge the code hides and shows two levels up.
            var badge = Go("ScoreBadge", item.transform);
            var score = Add<Image>("Score", badge.transform);
            item.scoreText = Add<TextMeshProUGUI>("scoreText", score.transform);
            // The mastery bar, shown through the bar's parent.
            var rate = Go("Rate", item.transform, false);
            item.rateImage = Add<Image>("rateImage", rate.transform);
            item.rateText = Add<TextMeshProUGUI>("rateText", rate.transform);
            Wire(item);
            // The download and update buttons are hidden until SetAB finds the book's package missing or old.
            item.DownloadButton.gameObject.SetActive(false);
            item.UpdateButton.gameObject.SetActive(false);
            item.downImage.SetActive(false);
            return item;
        }

        static NewTaskItem NewTaskItemTemplate(Transform parent)
        {
            var item = Add<NewTaskItem>("NewTaskItem", parent);
            item.timeSprite = Blank();
            item.timeOkSprite = Blank();
            var badge = Go("ScoreBadge", item.transform);
            var score = Add<Image>("Score", badge.transform);
            item.scoreText = Add<TextMeshProUGUI>("scoreText", score.transform);
            Wire(item);
            item.DownloadButton.gameObject.SetActive(false);
            item.UpdateButton.gameObject.SetActive(false);
            item.downImage.SetActive(false);
            return item;
        }

        static TagItem TagItemTemplate(Transform parent)
        {
            var tag = Add<TagItem>("TagItem", parent);
            tag.sprite = Blank();
            tag.onSprite = Blank();
            var units = Go("UnitButtons", tag.transform);
            tag.tagButton = (Button)Make(typeof(Button), "tagButton", units.transform);
            tag.activeButton = Go("activeButton", tag.transform);
            Wire(tag);
            return tag;
        }
    }
}
