// Stand-in for ZCalendar (ZTools), a third-party Unity calendar asset that no registry serves: written from its
// callers in src/. The calendar holds the days of its month (each a button that chooses it), raises its events when
// it is built, a day is chosen or a range is chosen, and moves between months; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZTools
{
    public class ZCalendarDayItem : MonoBehaviour
    {
        public DateTime dateTime;
        public int Year => dateTime.Year;
        public int Month => dateTime.Month;
        public int Day => dateTime.Day;
        public bool IsHaveWrong { get; set; }
        public bool IsHaveExam { get; set; }
        public bool IsHaveHomeword { get; set; }
    }

    /// <summary>The month shown and its day items (the days of the weeks it touches, as a calendar page shows them).</summary>
    public class ZCalendarController
    {
        readonly ZCalendar calendar;
        readonly List<ZCalendarDayItem> items = new List<ZCalendarDayItem>();
        internal ZCalendarController(ZCalendar calendar) { this.calendar = calendar; }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public List<ZCalendarDayItem> GetAllItem() => items.ToList();

        internal void Show(DateTime month)
        {
            Year = month.Year; Month = month.Month;
            foreach (var i in items) UnityEngine.Object.Destroy(i.gameObject);
            items.Clear();
            var first = new DateTime(Year, Month, 1);
            var start = first.AddDays(-(int)first.DayOfWeek);
            var end = first.AddMonths(1).AddDays(-1);
            end = end.AddDays(6 - (int)end.DayOfWeek);
            for (var d = start; d <= end; d = d.AddDays(1))
            {
                var go = new GameObject(d.ToString("yyyy-MM-dd"), typeof(RectTransform));
                go.transform.SetParent(calendar.transform, false);
                var item = go.AddComponent<ZCalendarDayItem>();
                item.dateTime = d;
                go.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => calendar.ChoiceDay(item));
                items.Add(item);
            }
        }
    }

    public class ZCalendar : MonoBehaviour
    {
        public event Action<ZCalendarDayItem> UpdateDateEvent;
        public event Action<ZCalendarDayItem> ChoiceDayEvent;
        public event Action<ZCalendarDayItem, ZCalendarDayItem> RangeTimeEvent;
        public event Action CompleteEvent;
        /// <summary>True: two chosen days make a range; false: one day is chosen.</summary>
        public bool isRangeTime;
        ZCalendarDayItem rangeStart;
        ZCalendarController controller;
        public ZCalendarController ZCalendarController => controller ??= new ZCalendarController(this);

        void Start() => ShowMonth(DateTime.Today);

        void ShowMonth(DateTime month)
        {
            ZCalendarController.Show(month);
            UpdateDateEvent?.Invoke(ZCalendarController.GetAllItem().First(i => i.Month == month.Month));
            CompleteEvent?.Invoke();
        }
        public void NextMonth() => ShowMonth(new DateTime(ZCalendarController.Year, ZCalendarController.Month, 1).AddMonths(1));
        public void LastMonth() => ShowMonth(new DateTime(ZCalendarController.Year, ZCalendarController.Month, 1).AddMonths(-1));

        /// <summary>A click on a day.</summary>
        internal void ChoiceDay(ZCalendarDayItem item)
        {
            if (!isRangeTime) { ChoiceDayEvent?.Invoke(item); return; }
            if (rangeStart == null) { rangeStart = item; return; }
            var (a, b) = rangeStart.dateTime <= item.dateTime ? (rangeStart, item) : (item, rangeStart);
            rangeStart = null;
            RangeTimeEvent?.Invoke(a, b);
        }
    }
}
