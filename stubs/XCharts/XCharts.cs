// Stand-in for XCharts, a third-party Unity chart asset that no registry serves: written from its callers in src/.
// A bar chart keeps its x-axis labels and the values of each series; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace XCharts
{
    public class ChartTheme
    {
        public List<Color32> colorPalette = new List<Color32> { new Color32(84, 112, 198, 255), new Color32(145, 204, 117, 255), new Color32(250, 200, 88, 255) };
    }

    public abstract class BaseChart : MonoBehaviour
    {
        public ChartTheme theme { get; } = new ChartTheme();
        public List<string> XAxisData { get; } = new List<string>();
        public List<List<double>> SeriesData { get; } = new List<List<double>>();

        /// <summary>Empties the axis labels and the values of every series.</summary>
        public void ClearData()
        {
            XAxisData.Clear();
            foreach (var s in SeriesData) s.Clear();
        }
        public void AddXAxisData(string category) => XAxisData.Add(category);
        public void AddData(int serieIndex, double data)
        {
            while (SeriesData.Count <= serieIndex) SeriesData.Add(new List<double>());
            SeriesData[serieIndex].Add(data);
        }
    }

    public class BarChart : BaseChart { }
}
