/*
 * Recolours a UI mesh by vertex height. One pass finds the lowest and highest y, and a second pass
 * blends each vertex between the lower and upper colour by its relative height.
 */
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Colours a graphic's vertices by height: the first colour at the top and the second at the
    /// bottom, the other way round when isTopToBottom is false.
    /// </summary>
    public class Gradient : BaseMeshEffect
    {
        public bool isTopToBottom = true;
        [SerializeField]
        private Color32 _color1 = Color.white;
        [SerializeField]
        private Color32 _color2 = Color.white;

        public void SetColors(Color color1, Color color2)
        {
            // Converts to Color32 and goes through the other overload, so both mark the mesh for
            // rebuild.
            SetColors((Color32)color1, (Color32)color2);
        }

        public void SetColors(Color32 color1, Color32 color2)
        {
            _color1 = color1;
            _color2 = color2;
            // Marking the vertices dirty makes the graphic rebuild its mesh, which runs ModifyMesh
            // with the new colours.
            if (graphic != null) graphic.SetVerticesDirty();
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            UIVertex vertex = new UIVertex();
            // These start at opposite extremes so the first vertex sets both.
            float bottom = float.MaxValue, top = float.MinValue;
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                bottom = Math.Min(bottom, vertex.position.y);
                top = Math.Max(top, vertex.position.y);
            }
            Color32 upper = isTopToBottom ? _color1 : _color2;
            Color32 lower = isTopToBottom ? _color2 : _color1;
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                // With bottom -10 and top 30, a vertex at y 10 gives t 0.5, halfway between the
                // colours. A mesh with all vertices at one height gives t 1, all upper colour.
                float t = top > bottom ? (vertex.position.y - bottom) / (top - bottom) : 1f;
                vertex.color = Color32.Lerp(lower, upper, t);
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}
