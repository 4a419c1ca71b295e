/*
 * Recolors a UI graphic as a vertical gradient, from bottomColor at its lowest vertex to topColor
 * at its highest. Unity calls ModifyMesh when the graphic rebuilds. ModifyMesh copies the vertices
 * out, ModifyVertices recolors them, and the mesh is then replaced with the result.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
namespace CommonScripts.Utility
{
    /// <summary>
    /// 渐变
    /// </summary>
    [AddComponentMenu("UI/Effects/Gradient")]
    public class Gradient : BaseMeshEffect
    {
        [SerializeField]
        Color32 topColor = Color.white;
        [SerializeField]
        Color32 bottomColor = Color.black;

        public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            List<UIVertex> list = new List<UIVertex>();
            // The stream lists whole triangles, so shared corners appear more than once; the
            // copies still match because color depends only on y.
            vh.GetUIVertexStream(list);

            ModifyVertices(list);

            // Without this clear, the recolored triangles would be added on top of the original
            // ones.
            vh.Clear();

            vh.AddUIVertexTriangleStream(list);
        }

        void ModifyVertices(IList<UIVertex> vertexList)
        {
            if (!IsActive())
                return;



            var count = vertexList.Count;
            if (count > 0)
            {
                // Both bounds start at the first vertex, so one pass from index 1 finds the lowest
                // and highest y.
                float topY = vertexList[0].position.y;
                float bottomY = vertexList[0].position.y;
                for (int i = 1; i < count; i++)
                {
                    var y = vertexList[i].position.y;
                    if (y > topY)
                    {
                        topY = y;
                    }
                    else if (y < bottomY)
                    {
                        bottomY = y;
                    }
                }

                var uiElementHeight = topY - bottomY;
                for (int i = 0; i < count; i++)
                {
                    UIVertex uiVertex = vertexList[i];
                    // Example: bottomY -50 and topY 50 give a height of 100, so a vertex at y 0
                    // gets t = 0.5, halfway between the two colors.
                    uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
                    vertexList[i] = uiVertex;
                }




            }
        }

        void ChangeColor(ref IList<UIVertex> verList, int index, Color color)
        {
            UIVertex vertex = verList[index];
            vertex.color = color;
            verList[index] = vertex;
        }



    }
}
