// Stand-in for CP.ProChart, a third-party Unity chart asset that no registry serves: written from its callers in src/.
// The charts keep the data they are given and lay out their bars and labels over their rect; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CP.ProChart
{
    /// <summary>A row of values, indexed from 0; reading past the end gives 0.</summary>
    public class ChartData1D
    {
        readonly List<float> values = new List<float>();
        public float this[int index]
        {
            get => index < values.Count ? values[index] : 0;
            set { while (values.Count <= index) values.Add(0); values[index] = value; }
        }
        public int Length => values.Count;
    }

    /// <summary>Rows of values by column; reading past the end gives 0.</summary>
    public class ChartData2D
    {
        readonly List<List<float>> rows = new List<List<float>>();
        public float this[int row, int column]
        {
            get => row < rows.Count && column < rows[row].Count ? rows[row][column] : 0;
            set
            {
                while (rows.Count <= row) rows.Add(new List<float>());
                var r = rows[row];
                while (r.Count <= column) r.Add(0);
                r[column] = value;
            }
        }
        public int Rows => rows.Count;
        public int Columns => rows.Count == 0 ? 0 : rows.Max(r => r.Count);
        /// <summary>Keeps the last n columns of each row.</summary>
        public void KeepColumns(int n)
        {
            foreach (var r in rows) if (r.Count > n) r.RemoveRange(0, r.Count - n);
        }
    }

    public struct LabelPosition
    {
        public Vector2 position;
        public float value;
        public LabelPosition(Vector2 position, float value) { this.position = position; this.value = value; }
    }

    public abstract class Chart : MonoBehaviour
    {
        protected RectTransform Rect => transform as RectTransform;
    }

    public class PieChart : Chart
    {
        public ChartData1D Data { get; private set; } = new ChartData1D();
        public void SetValues(ref ChartData1D data) => Data = data;
    }

    public class BarChart : Chart
    {
        public float Thickness { get; set; } = 0.5f;
        public float Spacing { get; set; } = 0.5f;
        public ChartData2D Data { get; private set; } = new ChartData2D();
        public void SetValues(ref ChartData2D data) => Data = data;

        /// <summary>
        /// The centre of each column along the chart's width, at its bottom edge, with the column's
        /// first value; null before any values are set.
        /// </summary>
        public LabelPosition[] GetAxisXPositions()
        {
            int columns = Data.Columns;
            if (columns == 0) return null;
            var size = Rect != null ? Rect.sizeDelta : new Vector2(100, 100);
            float width = size.x / columns;
            return Enumerable.Range(0, columns)
                .Select(c => new LabelPosition(new Vector2(-size.x / 2 + width * (c + 0.5f), -size.y / 2), Data[0, c]))
                .ToArray();
        }
    }

    public class LineChart : Chart
    {
        public ChartData2D Data { get; private set; } = new ChartData2D();
        public void SetValues(ref ChartData2D data) => Data = data;
    }
}
