/*
 * Animates a bar chart by setting every category and group value to zero, then sliding each back
 * to its stored value over AnimationTime along Curve. It runs from Start when AnimateOnStart is
 * set, or whenever Animate is called. The axis range is held at the bounds from before the
 * animation, so the axis does not rescale while the bars grow.
 */
using CP.ProChart;
using UnityEngine;
namespace ChartAndGraph
{
    public class BarAnimation : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily in Animate, so Animate also works if it is called before Start.
        /// </summary>
        BarChart barChart;
        public AnimationCurve Curve = AnimationCurve.Linear(0, 0, 1, 1);
        public bool AnimateOnStart = true;
        public float AnimationTime = 3f;
        // Start is called before the first frame update
        void Start()
        {
            barChart = GetComponent<BarChart>();
            if (AnimateOnStart)
            {
                Animate();
            }


        }

        public void Animate()
        {
            if (barChart == null)
                barChart = GetComponent<BarChart>();
            if (barChart == null)
                return;


            // These must be read before any value is zeroed, because automatic bounds would then
            // shrink toward zero. The automatic bounds stay switched off after the animation ends.
            double maxValue = barChart.DataSource.GetMaxValue();
            double minValue = barChart.DataSource.GetMinValue();

            barChart.DataSource.StartBatch();
            barChart.DataSource.AutomaticMaxValue = false;
            barChart.DataSource.AutomaticMinValue = false;

            barChart.DataSource.MaxValue = maxValue;
            barChart.DataSource.MinValue = minValue;
            for (int i = 0; i < barChart.DataSource.TotalCategories; i++)
            {
                for (int j = 0; j < barChart.DataSource.TotalGroups; j++)
                {
                    string category = barChart.DataSource.GetCategoryName(i);
                    string group = barChart.DataSource.GetGroupName(j);
                    double value = barChart.DataSource.GetValue(category, group);

                    barChart.DataSource.SetValue(category, group, 0);

                    barChart.DataSource.SlideValue(category, group, value, AnimationTime, Curve);
                }
            }
            barChart.DataSource.EndBatch();

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
