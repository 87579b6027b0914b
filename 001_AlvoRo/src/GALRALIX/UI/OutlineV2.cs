/*
 * Adds a one-unit outline around a UI graphic by recoloring copies of its mesh. ModifyVertices
 * grows the vertex list, moves the original vertices to the end, and fills the front with eight
 * copies shifted in the eight compass directions. An optional ninth copy sits two units lower. The
 * originals come last, so they draw over the outline.
 */
using System.Collections.Generic;

namespace GALRALIX.UI
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [AddComponentMenu("UI/Effects/OutlineV2", 17)]
    /// <summary>
    /// Adds an outline to a graphic.
    /// </summary>
    public class OutlineV2 : BaseVertexEffect
    {
        [SerializeField]
        private bool _extraDownShadow;

        [SerializeField]
        private Color _effectColor = new Color(0f, 0f, 0f, 0.5f);

        /// <summary>
        /// Unlike ExtraDownShadow, the setter rebuilds the vertices even when the new color equals
        /// the current one.
        /// </summary>
        public Color EffectColor
        {
            get { return _effectColor; }
            set
            {
                _effectColor = value;
                if(graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public bool ExtraDownShadow
        {
            get { return _extraDownShadow; }
            set
            {
                // Returning early skips a vertex rebuild when the flag does not change.
                if(_extraDownShadow == value)
                {
                    return;
                }
                _extraDownShadow = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
            {
                return;
            }

            int origVertCount = verts.Count;
            // Each original vertex gets eight offset copies. For example, a 4-vertex quad becomes
            // 36 vertices, or 40 with the down shadow.
            int vertCountAfterEffct = origVertCount + origVertCount * 8;
            if (_extraDownShadow)
            {
                vertCountAfterEffct += origVertCount;
            }
            // Growing the capacity once up front avoids repeated reallocation while the
            // placeholders are appended.
            if (verts.Capacity < vertCountAfterEffct)
            {
                verts.Capacity = vertCountAfterEffct;
            }

            int vertsToAdd = vertCountAfterEffct - origVertCount;
            UIVertex v = UIVertex.simpleVert;
            for (int i = 0; i < vertsToAdd; i++)
            {
                verts.Add(v);
            }

            // The originals are copied to the tail before the front slots are overwritten. The
            // tail starts at index 8N or later, so for N vertices the two regions never overlap.
            for (int i = 0; i < origVertCount; i++)
            {
                verts[vertsToAdd + i] = verts[i];
            }
            int srcIndex = vertsToAdd;
            int destIndex = 0;

            // All copies share the tail as their source, so each pass reads the untouched
            // originals rather than an earlier shifted copy.
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, 1f, 0f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, -1f, 0f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, 0f, 1f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, 0f, -1f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, 1f, 1f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, -1f, 1f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, -1f, -1f);
            destIndex += origVertCount;
            AddVerts(verts, _effectColor, srcIndex, destIndex, origVertCount, 1f, -1f);
            if(_extraDownShadow)
            {
                destIndex += origVertCount;
                // The down shadow is offset two units down and uses a quarter of the effect
                // color's alpha.
                Color downShawoColor = _effectColor;
                downShawoColor.a *= 0.25f;
                AddVerts(verts, downShawoColor, srcIndex, destIndex, origVertCount, 0f, -2f);
            }
        }

        /// <summary>
        /// Replaces the whole vertex color, including alpha, while keeping the UVs, so the copies
        /// sample the same glyph or texture area.
        /// </summary>
        private void AddVerts(List<UIVertex> verts, Color32 color, int srcIndex, int dstIndex, int count, float x, float y)
        {
            for (int i = 0; i < count; i++)
            {
                UIVertex vt = verts[srcIndex + i];
                vt.position += new Vector3(x, y, 0f);
                vt.color = color;
                verts[dstIndex + i] = vt;
            }
        }
    }
}
