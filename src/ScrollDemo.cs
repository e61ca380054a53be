/*
 * Feeds a line chart a rolling window of about 250 columns from three generated series: a sine, a
 * half-rate cosine and Perlin noise. One new column is added each frame.
 */
using UnityEngine;
using CP.ProChart;

public class ScrollDemo : MonoBehaviour
{

    public LineChart chart;
    ChartData2D dataSet;
    float n;

    // Start is called before the first frame update
    void Start()
    {

        dataSet = new ChartData2D();
        for (int i = 0; i < 250; i++)
        {

            dataSet[0, i] = Mathf.Sin(n) * 50;
            dataSet[1, i] = Mathf.Cos(n / 2f) * 30;
            dataSet[2, i] = Mathf.PerlinNoise(n, 0) * 40;
            n += 0.03f;

        }

        chart.SetValues(ref dataSet);
        
    }

    // Update is called once per frame
    void Update()
    {

        dataSet.KeepColumns(250);
        // Columns is the index just past the last column, so writing there appends a new column; n
        // advances by 0.03 per sample, as in Start.
        int c = dataSet.Columns;
        dataSet[0, c] = Mathf.Sin(n) * 50;
        dataSet[1, c] = Mathf.Cos(n / 2f) * 30;
        dataSet[2, c] = Mathf.PerlinNoise(n, 0) * 40;
        n += 0.03f;
    }
}
