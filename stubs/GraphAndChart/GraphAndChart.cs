// Stand-in for the Graph and Chart asset (ChartAndGraph), a third-party Unity asset that no registry serves: the
// bases that src/ChartAndGraph derives from and the bar chart that BarAnimation animates, written from those callers.
// The chart keeps its values by category and group and slides them over time; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChartAndGraph
{
    public enum GroupLabelAlignment { Top, Base }

    /// <summary>What a chart lets its label settings set on it.</summary>
    public interface IInternalUse
    {
        ItemLabelsBase CategoryLabels { get; set; }
        ItemLabelsBase GroupLabels { get; set; }
        void InternalItemsChanged();
    }

    /// <summary>Label settings on a chart's object: they attach to the chart while enabled and tell it when they change.</summary>
    public abstract class ItemLabelsBase : MonoBehaviour
    {
        protected abstract Action<IInternalUse, bool> Assign { get; }
        IInternalUse Chart => GetComponent<IInternalUse>();
        protected virtual void OnEnable() { if (Chart != null) Assign(Chart, false); }
        protected virtual void OnDisable() { if (Chart != null) Assign(Chart, true); }
        protected void RaiseOnChanged() => Chart?.InternalItemsChanged();
        protected void RaiseOnUpdate() => Chart?.InternalItemsChanged();
    }

    public abstract class AlignedItemLabels : ItemLabelsBase { }

    /// <summary>The values of a bar chart by category and group, with batch edits and values that slide over time.</summary>
    public class BarData
    {
        readonly List<string> categories = new List<string>();
        readonly List<string> groups = new List<string>();
        readonly Dictionary<(string, string), double> values = new Dictionary<(string, string), double>();
        readonly List<(string cat, string group, double from, double to, float start, float time, AnimationCurve curve)> slides = new List<(string, string, double, double, float, float, AnimationCurve)>();
        public bool AutomaticMaxValue { get; set; } = true;
        public bool AutomaticMinValue { get; set; } = true;
        double max, min;
        public double MaxValue { get => AutomaticMaxValue ? GetMaxValue() : max; set => max = value; }
        public double MinValue { get => AutomaticMinValue ? GetMinValue() : min; set => min = value; }
        public int TotalCategories => categories.Count;
        public int TotalGroups => groups.Count;
        public bool InBatch { get; private set; }
        public void AddCategory(string name) { if (!categories.Contains(name)) categories.Add(name); }
        public void AddGroup(string name) { if (!groups.Contains(name)) groups.Add(name); }
        public string GetCategoryName(int index) => categories[index];
        public string GetGroupName(int index) => groups[index];
        public double GetValue(string category, string group) => values.TryGetValue((category, group), out var v) ? v : 0;
        public void SetValue(string category, string group, double value)
        {
            AddCategory(category); AddGroup(group);
            slides.RemoveAll(s => s.cat == category && s.group == group);
            values[(category, group)] = value;
        }
        public void SlideValue(string category, string group, double value, float time, AnimationCurve curve)
        {
            var from = GetValue(category, group);
            slides.RemoveAll(s => s.cat == category && s.group == group);
            slides.Add((category, group, from, value, Time.time, time, curve));
        }
        public double GetMaxValue() => values.Count == 0 ? 0 : values.Values.Max();
        public double GetMinValue() => values.Count == 0 ? 0 : Math.Min(0, values.Values.Min());
        public void StartBatch() => InBatch = true;
        public void EndBatch() => InBatch = false;
        internal void Update()
        {
            foreach (var s in slides.ToList())
            {
                float t = s.time <= 0 ? 1 : Mathf.Clamp01((Time.time - s.start) / s.time);
                float k = s.curve != null ? s.curve.Evaluate(t) : t;
                values[(s.cat, s.group)] = s.from + (s.to - s.from) * k;
                if (t >= 1) { values[(s.cat, s.group)] = s.to; slides.Remove(s); }
            }
        }
    }

    public class BarChart : MonoBehaviour, IInternalUse
    {
        public BarData DataSource { get; } = new BarData();
        public ItemLabelsBase CategoryLabels { get; set; }
        public ItemLabelsBase GroupLabels { get; set; }
        public int ItemsChanged { get; private set; }
        public void InternalItemsChanged() => ItemsChanged++;
        void Update() => DataSource.Update();
    }
}
