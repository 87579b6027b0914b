namespace GALRALIX.UI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using BmFontSerializer;
    using UnityEngine;
    public class BMFont : ScriptableObject
    {
        private enum HorizontalTextAligment
        {
            Left,
            Center,
            Right,
        }

        private enum VerticalTextAligment
        {
            Top,
            Middle,
            Bottom,
        }

        [SerializeField]
        private TextAsset _xml;

        [SerializeField]
        private Material _material;

        private FontFile _fontFile;

        private Dictionary<char, FontChar> _characterMap = new Dictionary<char, FontChar>();
        private List<FontChar> _tempFontCharList = new List<FontChar>();
        private List<int> _tempNewLineIndexes = new List<int>();

        public FontFile FontFile
        {
            get
            {
                if (_characterMap.Count == 0)
                {
                    Init();
                }
                return _fontFile;
            }
        }

        public TextAsset xml { get { return _xml; } }
        public Material material { get { return _material; } }

        void OnEnable()
        {
            if (_xml != null && _material != null)
            {
                Init();
            }
        }

        public void Init(TextAsset xml, Material material)
        {
            _xml = xml;
            _material = material;
            Init();
        }

        public int getCharWidth(char ch)
        {
            if (_characterMap.ContainsKey(ch))
            {
                return _characterMap[ch].Width;
            }
            return 0;
        }

        private void Init()
        {
            if (_xml == null)
            {
                Debug.LogWarning("BMFont Init, xml is null", this);
                return;
            }
            using (MemoryStream ms = new MemoryStream(_xml.bytes))
            {
                _fontFile = FontLoader.Load(ms);
            }

            _characterMap.Clear();
            foreach (FontChar fc in _fontFile.Chars)
            {
                char c = (char)fc.ID;
                _characterMap.Add(c, fc);
            } 
        }

        void OnDisable()
        {
            _fontFile = null;
            _characterMap.Clear();
        }

        Vector2 GetRenderSize(string text, TextGenerationSettings settings)
        {
            if (_fontFile == null)
            {
                return Vector2.zero;
            }
            if (string.IsNullOrEmpty(text))
            {
                return new Vector2(0, _fontFile.Common.LineHeight);
            }
            bool isMultiline = (settings.horizontalOverflow == HorizontalWrapMode.Wrap);
            FillFontCharList(text, _tempFontCharList, isMultiline);
            return isMultiline ?
                GetRenderSizeMultiline(_tempFontCharList, null, settings.generationExtents, (int)settings.lineSpacing) :
                    GetRenderSizeSingleline(_tempFontCharList);
        }

        Vector2 GetRenderSizeSingleline(List<FontChar> fontChars)
        {
            if (_fontFile == null)
            {
                return Vector2.zero;
            }

            int x = 0;
            int y = _fontFile.Common.LineHeight;
            for (int i = 0; i < fontChars.Count; i++)
            {
                FontChar c = fontChars[i];
                if (i == 0)
                {
                    x -= c.XOffset;
                }
                else
                {
                    x += _fontFile.GetKerning(fontChars[i - 1], c);
                }
                x += (i < fontChars.Count - 1) ? c.XAdvance : (c.XOffset + c.Width);
            }
            return new Vector2(x, y);
        }

        Vector2 GetRenderSizeMultiline(List<FontChar> fontChars, List<int> outNewLineIndexes, Vector2 extents, int lineSpacing)
        {
            int x = 0;
            int y = _fontFile.Common.LineHeight;
            int startIndexOfCurrentLine = 0;
            for (int i = 0; i < fontChars.Count; i++)
            {
                FontChar c = fontChars[i];

                bool needNewLine = false;
                if (c == null)
                {
                    needNewLine = true;
                }
                else
                {
                    int charWidthAccumulate = 0;
                    if (i != startIndexOfCurrentLine)
                    {
                        FontChar previousChar = fontChars[i - 1];
                        x -= (previousChar.XOffset + previousChar.Width);
                        x += previousChar.XAdvance;
                        charWidthAccumulate += _fontFile.GetKerning(previousChar, c);
                    }

                    charWidthAccumulate += (i == startIndexOfCurrentLine) ? c.Width : (c.XOffset + c.Width);
                    if (i > startIndexOfCurrentLine && extents.x != 0 && x + charWidthAccumulate > (int)extents.x)
                    {
                        needNewLine = true;

                        //search for a space, backward from the current index to the start index of current line 
                        bool foundSpace = false;
                        for(int j = i; j >= startIndexOfCurrentLine; j--)
                        {
                            if (fontChars[j].ID == 32)//32 is space in ASCII
                            {
                                foundSpace = true;
                                i = j;
                                fontChars[j] = null;
                                break;
                            }
                        }
                        if(!foundSpace)
                        {
                            //reset the current index, in case the next loop will skip this word
                            i--;
                        }

                    }
                    else
                    {
                        x += charWidthAccumulate;
                    }
                }

                if (needNewLine)
                {
                    x = 0;
                    y += lineSpacing + _fontFile.Common.LineHeight;
                    startIndexOfCurrentLine = i + 1;
                    if (outNewLineIndexes != null)
                    {
                        outNewLineIndexes.Add(startIndexOfCurrentLine);
                    }                    
                }
            }
            return new Vector2(extents.x, y);
        }


        public void FillVerts(string text, TextGenerationSettings settings, List<UIVertex> verts)
        {
            verts.Clear();

            bool isMultiline = (settings.horizontalOverflow == HorizontalWrapMode.Wrap);
            FillFontCharList(text, _tempFontCharList, isMultiline);
            if (_tempFontCharList.Count == 0)
            {
                return;
            }

            if (!isMultiline)
            {
                FillVertsSingleline(text, settings, verts);
            }
            else
            {
                FillVertsMultiline(text, settings, verts);
            }

            _tempFontCharList.Clear();
        }

        private void FillVertsSingleline(string text, TextGenerationSettings settings, List<UIVertex> verts)
        {
            Vector2 textRenderSize = GetRenderSizeSingleline(_tempFontCharList);
            Vector2 firstCharOffset = GetAlignmentOffset(settings, textRenderSize);
            for (int i = 0; i < _tempFontCharList.Count; i++)
            {
                FontChar c = _tempFontCharList[i];
                if (i == 0)
                {
                    firstCharOffset.x -= c.XOffset;
                }
                else
                {
                    firstCharOffset.x += _fontFile.GetKerning(_tempFontCharList[i - 1], c);
                }
                FillSingleCharVerts(c, firstCharOffset, settings, verts);

                firstCharOffset.x += (i < _tempFontCharList.Count - 1) ? c.XAdvance : (c.XOffset + c.Width);
            }
        }

        private void FillVertsMultiline(string text, TextGenerationSettings settings, List<UIVertex> verts)
        {
            Vector2 textRenderSize = GetRenderSizeMultiline(_tempFontCharList, _tempNewLineIndexes, settings.generationExtents, (int)settings.lineSpacing);
            Vector2 textOffset = GetAlignmentOffset(settings, textRenderSize);

            int newLineIndex = -1;
            int charIndexOfNewLine = 0;
            Vector2 charOffset = textOffset;
            for (int i = 0; i < _tempFontCharList.Count; i++)
            {
                FontChar c = _tempFontCharList[i];
                if (i == charIndexOfNewLine)
                {
                    int xToAddForNewLine = GetXToAddToOffsetXForNewLine(_tempFontCharList, _tempNewLineIndexes,
                        newLineIndex, textRenderSize.x, settings);
                    charOffset.x = textOffset.x + xToAddForNewLine - (c != null ? c.XOffset : 0);
                    if (i > 0)
                    {
                        charOffset.y -= _fontFile.Common.LineHeight + (int)settings.lineSpacing;
                    }
                    newLineIndex++;
                    charIndexOfNewLine = newLineIndex < _tempNewLineIndexes.Count ? _tempNewLineIndexes[newLineIndex] : -1;
                }
                else if (c != null)
                {
                    charOffset.x += _fontFile.GetKerning(_tempFontCharList[i - 1], c);
                }

                if (c != null)
                {
                    FillSingleCharVerts(c, charOffset, settings, verts);
                    charOffset.x += c.XAdvance;
                }
            }
            _tempNewLineIndexes.Clear();
        }

        private int GetXToAddToOffsetXForNewLine(List<FontChar> fontChars, List<int> newLineIndexes, int posInNewLineIndexesList,
            float renderWidth, TextGenerationSettings settings)
        {
            HorizontalTextAligment horizontalAlignment = GetHorizontalAlignment(settings.textAnchor);
            if (horizontalAlignment == HorizontalTextAligment.Left)
            {
                return 0;
            }
            int startIndexOfCurrentLine = posInNewLineIndexesList >= 0 ? newLineIndexes[posInNewLineIndexesList] : 0;
            int lastIndexOfCurrentLine = posInNewLineIndexesList == newLineIndexes.Count - 1 ? fontChars.Count - 1 :
                newLineIndexes[posInNewLineIndexesList + 1] - 1;
            while (lastIndexOfCurrentLine > startIndexOfCurrentLine && fontChars[lastIndexOfCurrentLine] == null)
            {
                lastIndexOfCurrentLine--;
            }

            int lineRenderWidth = 0;
            for (int i = startIndexOfCurrentLine; i <= lastIndexOfCurrentLine; i++)
            {
                FontChar c = fontChars[i];
                if (c != null)
                {
                    if (i != startIndexOfCurrentLine)
                    {
                        lineRenderWidth += _fontFile.GetKerning(fontChars[i - 1], c);
                    }
                    if (i == startIndexOfCurrentLine)
                    {
                        lineRenderWidth += (i == lastIndexOfCurrentLine) ? c.Width : (c.XAdvance - c.XOffset);
                    }
                    else if (i < lastIndexOfCurrentLine)
                    {
                        lineRenderWidth += c.XAdvance;
                    }
                    else
                    {
                        lineRenderWidth += (c.XOffset + c.Width);
                    }
                }
            }

            float xToAdd = renderWidth - lineRenderWidth;
            if (horizontalAlignment == HorizontalTextAligment.Center)
            {
                return (int)xToAdd / 2;
            }
            else
            {
                return (int)xToAdd;//right
            }
        }

        Vector2 GetAlignmentOffset(TextGenerationSettings settings, Vector2 renderSize)
        {
            Vector2 result;
            Vector2 extents = settings.generationExtents;
            float left = -settings.pivot.x * extents.x;
            float right = (1 - settings.pivot.x) * extents.x;
            float bottom = (-settings.pivot.y) * extents.y;
            float top = (1 - settings.pivot.y) * extents.y;

            HorizontalTextAligment horizontalAlignment = GetHorizontalAlignment(settings.textAnchor);
            switch (horizontalAlignment)
            {
                case HorizontalTextAligment.Left:
                    result.x = left;
                    break;
                case HorizontalTextAligment.Center:
                    result.x = (left + right) / 2f - renderSize.x / 2f;
                    break;
                case HorizontalTextAligment.Right:
                default:
                    result.x = right - renderSize.x;
                    break;
            }


            VerticalTextAligment verticalAlignment = GetVerticalAlignment(settings.textAnchor);
            switch (verticalAlignment)
            {
                case VerticalTextAligment.Top:
                    result.y = top;
                    break;
                case VerticalTextAligment.Middle:
                    result.y = (top + bottom) / 2f + renderSize.y / 2f;
                    break;
                case VerticalTextAligment.Bottom:
                default:
                    result.y = bottom + renderSize.y;
                    break;
            }
            return result;
        }


        private void FillFontCharList(string text, List<FontChar> fontChars, bool isMultiline)
        {
            if (fontChars.Capacity < text.Length)
            {
                fontChars.Capacity = text.Length;
            }
            fontChars.Clear();


            foreach (char c in text)
            {
                switch (c)
                {
                    case '\n':
                        fontChars.Add(isMultiline ? null : _characterMap[' ']);
                        break;
                    case '\r':
                        //ignore
                        break;
                    default:
                        FontChar fontChar = null;
                        if (_characterMap.TryGetValue(c, out fontChar))
                        {
                            fontChars.Add(fontChar);
                        }
                        break;
                }
            }
        }

        private void FillSingleCharVerts(FontChar fc, Vector2 offset, TextGenerationSettings settings, List<UIVertex> verts)
        {
            float left = offset.x + fc.XOffset;
            float top = offset.y - fc.YOffset;
            float right = left + fc.Width;
            float bottom = top - fc.Height;

            AddQuad(fc, verts, left, right, bottom, top, settings.color);
        }

        private void AddQuad(FontChar c, List<UIVertex> verts, float left, float right, float bottom, float top, Color32 color)
        {
            Texture mainTex = _material.mainTexture;
            const float offset = 0.0001f;
            float u1 = (float)c.X / mainTex.width + offset;
            float u2 = (float)(c.X + c.Width) / mainTex.width + offset;
            float v1 = 1 - (float)c.Y / mainTex.height - offset;
            float v2 = 1 - (float)(c.Y + c.Height) / mainTex.height - offset;
            UIVertex vert = UIVertex.simpleVert;

            vert.position = new Vector3(left, top);
            vert.color = color;
            vert.uv0 = new Vector2(u1, v1);
            verts.Add(vert);

            vert = UIVertex.simpleVert;
            vert.position = new Vector3(right, top);
            vert.color = color;
            vert.uv0 = new Vector2(u2, v1);
            verts.Add(vert);

            vert = UIVertex.simpleVert;
            vert.position = new Vector3(right, bottom);
            vert.color = color;
            vert.uv0 = new Vector2(u2, v2);
            verts.Add(vert);

            vert = UIVertex.simpleVert;
            vert.position = new Vector3(left, bottom);
            vert.color = color;
            vert.uv0 = new Vector2(u1, v2);
            verts.Add(vert);
        }



        private static HorizontalTextAligment GetHorizontalAlignment(TextAnchor ta)
        {
            switch (ta)
            {
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    return HorizontalTextAligment.Center;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    return HorizontalTextAligment.Right;
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    return HorizontalTextAligment.Left;
                default:
                    return HorizontalTextAligment.Left;
            }
        }

        private static VerticalTextAligment GetVerticalAlignment(TextAnchor ta)
        {
            switch (ta)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                    return VerticalTextAligment.Top;
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                    return VerticalTextAligment.Middle;
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    return VerticalTextAligment.Bottom;
                default:
                    return VerticalTextAligment.Top;
            }
        }

        internal float GetPreferredWidth(string text)
        {
            FillFontCharList(text, _tempFontCharList, false);
            Vector2 size = GetRenderSizeSingleline(_tempFontCharList);
            _tempFontCharList.Clear();
            return size.x;
        }

        internal float GetPreferredHeight(string text, bool isMultiline, Vector2 extents, int lineSpacing)
        {
            if (!isMultiline)
            {
                return FontFile.Common.LineHeight;
            }

            FillFontCharList(text, _tempFontCharList, true);
            Vector2 size = GetRenderSizeMultiline(_tempFontCharList, null, extents, lineSpacing);
            _tempFontCharList.Clear();
            return size.y;
        }
    }
}

///This file is auto-generated by BMFont to C# serializer, do NOT edit manually
namespace BmFontSerializer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    struct Rectangle
    {
        public int x, y, width, height;
        public Rectangle(int x, int y, int width, int height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    struct Point
    {
        public int x, y;
        public Point(int x, int y) { this.x = x; this.y = y; }
    }

    [Serializable, XmlRoot("font")]
    public class FontFile
    {
        [XmlElement("info")]
        public FontInfo Info { get; set; }

        [XmlElement("common")]
        public FontCommon Common { get; set; }

        [XmlArray("pages"), XmlArrayItem("page")]
        public List<FontPage> Pages { get; set; }

        [XmlArray("chars"), XmlArrayItem("char")]
        public List<FontChar> Chars { get; set; }

        [XmlArray("kernings"), XmlArrayItem("kerning")]
        public List<FontKerning> Kernings { get; set; }

        private Dictionary<int, int> _kernings;
        public int GetKerning(FontChar firstChar, FontChar secondChar)
        {
            if(_kernings == null)
            {
                _kernings = new Dictionary<int, int>(Kernings != null ? Kernings.Count : 0);
                foreach(FontKerning kerning in Kernings ?? new List<FontKerning>())
                {
                    int key = (kerning.First << 16) + kerning.Second;
                    _kernings[key] = kerning.Amount;
                }
            }

            int kkey = (firstChar.ID << 16) + secondChar.ID;
            int amount = 0;
            _kernings.TryGetValue(kkey, out amount);
            return amount;
        }
    }

    [Serializable]
    public class FontPage
    {
        [XmlAttribute("id")]
        public int ID { get; set; }

        [XmlAttribute("file")]
        public string File { get; set; }
    }

    [Serializable]
    public class FontChar
    {
        [XmlAttribute("id")]
        public int ID { get; set; }

        [XmlAttribute("x")]
        public int X { get; set; }

        [XmlAttribute("y")]
        public int Y { get; set; }

        [XmlAttribute("width")]
        public int Width { get; set; }

        [XmlAttribute("height")]
        public int Height { get; set; }

        [XmlAttribute("xoffset")]
        public int XOffset { get; set; }

        [XmlAttribute("yoffset")]
        public int YOffset { get; set; }

        [XmlAttribute("xadvance")]
        public int XAdvance { get; set; }

        [XmlAttribute("page")]
        public int Page { get; set; }

        [XmlAttribute("chnl")]
        public int Channel { get; set; }
    }

    [Serializable]
    public class FontKerning
    {
        [XmlAttribute("first")]
        public int First { get; set; }

        [XmlAttribute("second")]
        public int Second { get; set; }

        [XmlAttribute("amount")]
        public int Amount { get; set; }
    }

    public class FontLoader
    {
        public static FontFile Load(Stream stream)
        {
            XmlSerializer xs = new XmlSerializer(typeof(FontFile));
            var font = (FontFile)xs.Deserialize(stream);
            return font;
        }
    }
}
