/*
 * Recolors a UI Graphic's mesh with the set color in one of two ways. With isMid on, each quad is
 * split into two halves whose new middle vertices take the color while the original corners keep
 * theirs; with it off, every vertex blends from the first vertex's color toward the color by its
 * position across the mesh's bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextColorExt : BaseMeshEffect
{

    [SerializeField]
    private Color color = Color.white;
    [SerializeField]
    private Direction mDirection;
    //角度渐变还是矩形渐变
    [SerializeField]
    private bool isMid = true;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive())
        {
            return;
        }

        if (vh.currentVertCount == 0)
        {
            return;
        }
        // This branch reads vertices in groups of four, so it expects a mesh made of whole quads.
        if (isMid)
        {
            var vertList = new List<UIVertex>();
            //顶点索引  
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                UIVertex v0 = new UIVertex();
                UIVertex v1 = new UIVertex();
                UIVertex v2 = new UIVertex();
                UIVertex v3 = new UIVertex();
                vh.PopulateUIVertex(ref v0, i + 0);
                vh.PopulateUIVertex(ref v1, i + 1);
                vh.PopulateUIVertex(ref v2, i + 2);
                vh.PopulateUIVertex(ref v3, i + 3);
                //原始矩形分割出来的两个三角形索引 0,1,2    2,3,0  

                var v01 = new UIVertex();
                // Each new vertex sits midway between two corners with averaged UVs, so texture
                // lookup matches the surface there; normal and tangent are copied from v0.
                v01.position = (v1.position + v2.position) / 2;
                v01.uv0 = (v1.uv0 + v2.uv0) / 2;
                v01.color = this.color;
                v01.normal = v0.normal;
                v01.tangent = v0.tangent;
                var v32 = new UIVertex();
                v32.position = (v0.position + v3.position) / 2;
                v32.uv0 = (v0.uv0 + v3.uv0) / 2;
                v32.color = this.color;
                v32.normal = v0.normal;
                v32.tangent = v0.tangent;

                //重新设置矩形六个点 0,1,2,3,4,5  
                vertList.Add(v0);//0  
                vertList.Add(v1);//1  
                vertList.Add(v01);//2  

                vertList.Add(v2);//3  
                vertList.Add(v3);//4  
                vertList.Add(v32);//5  
            }

            //重新设置矩形索引  
            var indexList = new List<int>();
            // Each six-vertex block yields four triangles, (0,1,2), (0,2,5), (2,3,4) and (2,4,5),
            // so one glyph quad becomes 6 vertices and 12 indices.
            for (int i = 0; i < vertList.Count; i += 6)
            {
                indexList.Add(i + 0);
                indexList.Add(i + 1);
                indexList.Add(i + 2);

                indexList.Add(i + 0);
                indexList.Add(i + 2);
                indexList.Add(i + 5);

                indexList.Add(i + 2);
                indexList.Add(i + 3);
                indexList.Add(i + 4);

                indexList.Add(i + 2);
                indexList.Add(i + 4);
                indexList.Add(i + 5);
            }

            vh.Clear();
            vh.AddUIVertexStream(vertList, indexList);
        }
        else
        {
            var vertexList = new List<UIVertex>();
            vh.GetUIVertexStream(vertexList);
            if (vertexList == null || vertexList.Count == 0)
            {
                return;
            }
            //颜色
            var oriColor = vertexList[0].color;
            //最大位置（横向渐变）
            float maxX = vertexList[0].position.x;
            float minX = vertexList[0].position.x;
            //最大位置（竖向渐变）
            float maxY = vertexList[0].position.y;
            float minY = vertexList[0].position.y;
            for (int i = 1; i < vertexList.Count; i++)
            {
                float y = vertexList[i].position.y;
                // Because min and max start at the same value, a value above the max cannot also
                // be below the min, so else-if misses no case.
                if (y > maxY)
                {
                    maxY = y;
                }
                else if (y < minY)
                {
                    minY = y;
                }

                float x = vertexList[i].position.x;
                if (x > maxX)
                {
                    maxX = x;
                }
                else if (x < minX)
                {
                    minX = x;
                }
            }

            for (int i = 0; i < vertexList.Count; i++)
            {
                var vertex = vertexList[i];
                // Percent is the vertex's share of the span, e.g. minY 0, maxY 20 and y 5 give
                // 0.25, a quarter of the way to the color; Horizontal uses x instead.
                float percent = 0;
                if (mDirection == Direction.Vertical)
                {
                    percent = (vertex.position.y - minY) / (maxY - minY);//当前渲染单位的y位置/顶点y最大跨度的长度
                }
                else
                {
                    //根据顶点位置横向渐变
                    percent = (vertex.position.x - minX) / (maxX - minX);//当前渲染单位的x位置/顶点x最大跨度的长度
                }

                //颜色叠加
                vertex.color = Color.Lerp(oriColor, this.color, percent);

                vertexList[i] = vertex;
            }

            vh.Clear();
            // GetUIVertexStream gives a flat triangle list, three vertices per triangle, so it is
            // written back the same way.
            vh.AddUIVertexTriangleStream(vertexList);
        }

    }
    /// <summary>
    /// Vertical is the first member, so an unset mDirection blends vertically.
    /// </summary>
    enum Direction
    {
        Vertical,
        Horizontal
    }
}
