/*
 * Draws UI text with a BMFont instead of a Unity Font. Setters change the serialized FontDataV2 or
 * the text and mark vertices and layout dirty. On rebuild, OnFillVBO packs the alignment and rect
 * size into TextGenerationSettings, lets the BMFont fill the reused verts list, then rescales each
 * vertex and adds a pixel-snapping offset. The layout members ask the same font for preferred
 * sizes, and without a font nothing is drawn and sizes are 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GALRALIX.UI
{
	[AddComponentMenu("UI/TextV2", 12)]
	public class TextV2 : MaskableGraphic, ILayoutElement
	{
		[SerializeField]
		private BMFont m_bmFont;

		[SerializeField]
		private FontDataV2 m_FontData = FontDataV2.defaultFontData;

		[TextArea(3, 10)]
		[SerializeField]
		protected string m_Text = string.Empty;

		/// <summary>
		/// Scratch list passed to the BMFont on each fill; one list per component is reused across
		/// rebuilds.
		/// </summary>
		private List<UIVertex> verts = new List<UIVertex>();

		protected TextV2()
		{
		}

		protected static Material s_DefaultText = null;

		public override Material defaultMaterial
		{
			get
			{
				if (s_DefaultText == null)
				{
					s_DefaultText = Canvas.GetDefaultCanvasTextMaterial();
				}
				return s_DefaultText;
			}
		}

		public override Texture mainTexture
		{
			get
			{
				// Prefers the font material's texture, then an assigned material's texture, then
				// the base default.
				if(m_bmFont != null && m_bmFont.material != null && m_bmFont.material.mainTexture != null)
					return m_bmFont.material.mainTexture;
				if (m_Material != null)
					return m_Material.mainTexture;
				return base.mainTexture;
			}
		}

		public BMFont font
		{
			get
			{
				return m_bmFont;
			}
			set
			{
				if (m_bmFont == value)
					return;
				m_bmFont = value;
				SetAllDirty();
			}
		}

		public virtual string text
		{
			get
			{
				return m_Text;
			}
			
			set
			{
				// Null and empty are both stored as "", and clearing marks only the vertices
				// dirty, not the layout.
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text))
						return;
					m_Text = "";
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public TextAnchor alignment
		{
			get
			{
				return m_FontData.alignment;
			}
			set
			{
				if (m_FontData.alignment == value)
					return;
				m_FontData.alignment = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get
			{
				return m_FontData.horizontalOverflow;
			}
			set
			{
				if (m_FontData.horizontalOverflow == value)
					return;
				m_FontData.horizontalOverflow = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float lineSpacing
		{
			get
			{
				return m_FontData.lineSpacing;
			}
			set
			{
				if (m_FontData.lineSpacing == value)
					return;
				m_FontData.lineSpacing = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float pixelsPerUnit
		{
			get
			{
				var localCanvas = canvas;
				if (!localCanvas)
					return 1;

				    // With a BMFont assigned the factor is always 1, so generation runs in rect
				    // units; the canvas scale factor is used only when there is no font.
				    if (m_bmFont == null)
                        return localCanvas.scaleFactor;
                    else
				        return 1;
			}
		}

		protected override void UpdateGeometry()
		{
			if (m_bmFont != null)
			{
	            base.UpdateGeometry();

			}
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			var settings = new TextGenerationSettings();
			var num = pixelsPerUnit;
			// Extents are scaled up by pixelsPerUnit here, and OnFillVBO scales the vertices back
			// by 1 / pixelsPerUnit.
			settings.generationExtents = extents * num;
			settings.textAnchor = m_FontData.alignment;
			settings.color = color;
			// No Unity Font is set because the glyphs come from the BMFont in FillVerts.
			settings.font = null;
			settings.pivot = rectTransform.pivot;
			settings.richText = m_FontData.richText;
			settings.lineSpacing = m_FontData.lineSpacing;
			settings.fontStyle = m_FontData.fontStyle;
			settings.resizeTextForBestFit = m_FontData.bestFit;
			settings.updateBounds = false;
			settings.horizontalOverflow = m_FontData.horizontalOverflow;
			settings.verticalOverflow = m_FontData.verticalOverflow;
			return settings;
		}

		public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
		{
			// Maps the anchor to a normalized pivot: x is 0, 0.5 or 1 for left, center or right,
			// and y is 0, 0.5 or 1 for lower, middle or upper; unknown values give (0, 0).
			switch (anchor)
			{
				case TextAnchor.LowerLeft:
					return new Vector2(0.0f, 0.0f);
				case TextAnchor.LowerCenter:
					return new Vector2(0.5f, 0.0f);
				case TextAnchor.LowerRight:
					return new Vector2(1f, 0.0f);
				case TextAnchor.MiddleLeft:
					return new Vector2(0.0f, 0.5f);
				case TextAnchor.MiddleCenter:
					return new Vector2(0.5f, 0.5f);
				case TextAnchor.MiddleRight:
					return new Vector2(1f, 0.5f);
				case TextAnchor.UpperLeft:
					return new Vector2(0.0f, 1f);
				case TextAnchor.UpperCenter:
					return new Vector2(0.5f, 1f);
				case TextAnchor.UpperRight:
					return new Vector2(1f, 1f);
				default:
					return Vector2.zero;
			}
		}

		protected override void OnFillVBO(List<UIVertex> vbo)
		{
			if (m_bmFont == null)
				return;
			Vector2 size = rectTransform.rect.size;
			TextGenerationSettings settings = GetGenerationSettings(size);
			Rect rect = rectTransform.rect;
			Vector2 pivot = GetTextAnchorPivot(m_FontData.alignment);
			Vector2 baseAdjustedPoint = Vector2.zero;
			// The reference corner takes the right edge only for right alignments and the bottom
			// edge only for lower ones; MiddleCenter, with pivot (0.5, 0.5), picks (xMin, yMax),
			// the upper-left corner.
			baseAdjustedPoint.x = (float) ((pivot.x != 1.0) ? rect.xMin : rect.xMax);
			baseAdjustedPoint.y = (float) ((pivot.y != 0.0) ? rect.yMax : rect.yMin);
			// This offset moves the corner onto the pixel grid, and adding it to every vertex
			// shifts the whole block together.
			Vector2 pixelAdjustedAdjustment = PixelAdjustPoint(baseAdjustedPoint) - baseAdjustedPoint;
			m_bmFont.FillVerts(m_Text, settings, verts);
			float inverseScale = 1f / pixelsPerUnit;
			// The loop is split so that vertices skip the per-vertex addition when no snapping
			// offset is needed.
			if (pixelAdjustedAdjustment != Vector2.zero)
				for (int i = 0; i < verts.Count; i++)
				{
					UIVertex v = verts[i];
					v.position *= inverseScale;
					v.position.x += pixelAdjustedAdjustment.x;
					v.position.y += pixelAdjustedAdjustment.y;
					vbo.Add(v);
				}
			else
				for (int i = 0; i < verts.Count; i++)
				{
					UIVertex v = verts[i];
					v.position *= inverseScale;
					vbo.Add(v);
				}
		}

		/// <summary>
		/// Both are empty because the preferred sizes are computed on demand in the getters below.
		/// </summary>
		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth
		{
			get
			{
				return 0.0f;
			}
		}

		public virtual float preferredWidth
		{
			get
			{
				if (m_bmFont == null) 
					return 0;
				return m_bmFont.GetPreferredWidth(m_Text) / (float)pixelsPerUnit;
			}
		}

		public virtual float flexibleWidth
		{
			get
			{
				// A value of -1 tells the layout system this element has no flexible size.
				return -1f;
			}
		}

		public virtual float minHeight
		{
			get
			{
				return 0.0f;
			}
		}

		public virtual float preferredHeight
		{
			get
			{
				if (m_bmFont == null) return 0;
				// The wrap width limit applies only in Wrap mode; lineSpacing is truncated to an
				// int, so 1.5 is passed as 1.
				bool needLimit = horizontalOverflow == HorizontalWrapMode.Wrap;
				float height = m_bmFont.GetPreferredHeight(m_Text, needLimit, rectTransform.rect.size * pixelsPerUnit, (int)lineSpacing);
				return height / (float)pixelsPerUnit;
			}
		}

		public virtual float flexibleHeight
		{
			get
			{
				return -1f;
			}
		}

		public virtual int layoutPriority
		{
			get
			{
				return 0;
			}
		}

	}
}
