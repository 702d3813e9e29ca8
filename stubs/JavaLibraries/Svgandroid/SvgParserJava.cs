// Stands in for the Java side of com.sollaza.svgandroid: SVGParser reads an SVG document into an SVG holding an
// android.graphics.Picture of the recorded drawing, the document's bounds and the limits of what it draws.
using System;
using System.Collections.Generic;
using System.Globalization;
using Stream = System.IO.Stream;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Java.Interop;

namespace JavaLibraries.Svgandroid
{
    [JavaClass("com/sollaza/svgandroid/SVG")]
    public class SvgJava
    {
        internal SvgJava(Picture picture, RectF bounds, RectF limits) { Picture = picture; Bounds = bounds; Limits = limits; }
        public Picture Picture { get; }
        /// <summary>The document's area: its viewBox, or 0,0 to its width and height.</summary>
        public RectF Bounds { get; }
        /// <summary>The area the drawn shapes cover.</summary>
        public RectF Limits { get; }
        public Picture GetPicture() => Picture;
        /// <summary>
        /// Always the viewBox or the width and height here; the library's getBounds gives null
        /// unless the document marks its bounds.
        /// </summary>
        public RectF GetBounds() => Bounds;
        public RectF GetLimits() => Limits;
        public PictureDrawable CreatePictureDrawable() => new PictureDrawable(Picture);
    }

    [JavaClass("com/sollaza/svgandroid/SVGParser")]
    public class SvgParserJava
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly XmlReaderSettings Settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };

        public static SvgJava GetSVGFromAsset(AssetManager assets, string path) => GetSVGFromAsset(assets, path, 0, 0);
        public static SvgJava GetSVGFromAsset(AssetManager assets, string path, int searchColor, int replaceColor)
        {
            using (var stream = assets.Open(path))
            {
                var svg = GetSVGFromInputStream(stream, searchColor, replaceColor);
                svg.Picture.Source = path;
                return svg;
            }
        }

        public static SvgJava GetSVGFromInputStream(Stream stream) => GetSVGFromInputStream(stream, 0, 0);
        /// <summary>
        /// Malformed XML comes out as the .NET XmlException here; the library wraps parse failures
        /// in its SVGParseException.
        /// </summary>
        public static SvgJava GetSVGFromInputStream(Stream stream, int searchColor, int replaceColor) => Parse(XmlReader.Create(stream, Settings), searchColor, replaceColor);

        public static SvgJava GetSVGFromResource(Resources resources, int resId) => GetSVGFromResource(resources, resId, 0, 0);
        public static SvgJava GetSVGFromResource(Resources resources, int resId, int searchColor, int replaceColor)
        {
            using (var stream = resources.OpenRawResource(resId))
                return GetSVGFromInputStream(stream, searchColor, replaceColor);
        }

        public static SvgJava GetSVGFromString(string svg) => GetSVGFromString(svg, 0, 0);
        public static SvgJava GetSVGFromString(string svg, int searchColor, int replaceColor) => Parse(XmlReader.Create(new System.IO.StringReader(svg), Settings), searchColor, replaceColor);

        public static Path ParsePath(string data) => new Outline().Parse(data).Path;

        /// <summary>A search colour of 0 swaps nothing; colours compare by RGB, and a replacement without alpha is opaque.</summary>
        static SvgJava Parse(XmlReader reader, int searchColor, int replaceColor)
        {
            var root = XDocument.Load(reader).Root;
            var box = Numbers(Attr(root, "viewBox"));
            var width = Length(Attr(root, "width")) ?? (box.Length == 4 ? box[2] : 0);
            var height = Length(Attr(root, "height")) ?? (box.Length == 4 ? box[3] : 0);
            var bounds = box.Length == 4 ? new RectF(box[0], box[1], box[0] + box[2], box[1] + box[3]) : new RectF(0, 0, width, height);
            var picture = new Picture();
            var canvas = picture.BeginRecording((int)Math.Ceiling(width), (int)Math.Ceiling(height));
            var state = new Drawing(canvas, searchColor, replaceColor);
            if (bounds.Width() > 0 && bounds.Height() > 0 && (width != bounds.Width() || height != bounds.Height()))
                canvas.Scale(width / bounds.Width(), height / bounds.Height());
            if (bounds.Left != 0 || bounds.Top != 0)
                canvas.Translate(-bounds.Left, -bounds.Top);
            state.Group(root, new Style());
            picture.EndRecording();
            return new SvgJava(picture, bounds, state.Limits ?? new RectF(bounds.Left, bounds.Top, bounds.Left, bounds.Top));
        }

        static string Attr(XElement e, string name) => (string)e.Attribute(name);

        internal static float[] Numbers(string text) =>
            Regex.Matches(text ?? "", @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?").Select(m => float.Parse(m.Value, Inv)).ToArray();

        static float? Length(string text) => Numbers(text) is var n && n.Length > 0 && !(text ?? "").EndsWith("%") ? n[0] : null;

        /// <summary>Fill and stroke as inherited down the groups.</summary>
        sealed class Style
        {
            public int? Fill = unchecked((int)0xFF000000);
            public int? Stroke;
            public float StrokeWidth = 1;
            public float Opacity = 1;

            public Style With(XElement e)
            {
                var s = (Style)MemberwiseClone();
                var props = new Dictionary<string, string>();
                foreach (var p in ((string)e.Attribute("style") ?? "").Split(';').Select(p => p.Split(':')).Where(p => p.Length == 2))
                    props[p[0].Trim()] = p[1].Trim();
                string Get(string name) => props.TryGetValue(name, out var v) ? v : (string)e.Attribute(name);
                if (Get("fill") is string fill) s.Fill = Color(fill);
                if (Get("stroke") is string stroke) s.Stroke = Color(stroke);
                if (Length(Get("stroke-width")) is float w) s.StrokeWidth = w;
                if (Length(Get("opacity")) is float o) s.Opacity *= o;
                if (Length(Get("fill-opacity")) is float fo && s.Fill is int f) s.Fill = Alpha(f, fo);
                if (Length(Get("stroke-opacity")) is float so && s.Stroke is int k) s.Stroke = Alpha(k, so);
                return s;
            }

            static int Alpha(int argb, float opacity) => (int)(((uint)argb & 0xFFFFFF) | (uint)Math.Round(((uint)argb >> 24) * opacity) << 24);

            static int? Color(string value)
            {
                value = value.Trim().ToLowerInvariant();
                if (value == "none" || value == "transparent") return null;
                if (value.StartsWith("#"))
                {
                    var hex = value.Substring(1);
                    if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
                    return unchecked((int)(0xFF000000 | uint.Parse(hex, NumberStyles.HexNumber)));
                }
                if (value.StartsWith("rgb"))
                {
                    var n = Numbers(value);
                    return unchecked((int)0xFF000000) | (int)n[0] << 16 | (int)n[1] << 8 | (int)n[2];
                }
                var named = new Dictionary<string, uint> { ["black"] = 0, ["white"] = 0xFFFFFF, ["red"] = 0xFF0000, ["green"] = 0x008000, ["blue"] = 0x0000FF, ["grey"] = 0x808080, ["gray"] = 0x808080, ["yellow"] = 0xFFFF00, ["orange"] = 0xFFA500 };
                return named.TryGetValue(value, out var rgb) ? unchecked((int)(0xFF000000 | rgb)) : unchecked((int)0xFF000000);
            }
        }

        /// <summary>Walks the elements, drawing each shape on the recording canvas and growing the limits.</summary>
        sealed class Drawing
        {
            readonly Canvas _canvas;
            readonly int _search, _replace;
            public RectF Limits;

            public Drawing(Canvas canvas, int search, int replace) { _canvas = canvas; _search = search; _replace = replace; }

            public void Group(XElement group, Style style)
            {
                foreach (var e in group.Elements())
                {
                    var s = style.With(e);
                    // Only the first translate or scale is applied here; the library also applies
                    // matrix, rotate and skew transforms.
                    var transform = Regex.Match(Attr(e, "transform") ?? "", @"(translate|scale)\(([^)]*)\)");
                    if (transform.Success)
                    {
                        _canvas.Save();
                        var n = Numbers(transform.Groups[2].Value);
                        if (transform.Groups[1].Value == "translate") _canvas.Translate(n[0], n.Length > 1 ? n[1] : 0);
                        else _canvas.Scale(n[0], n.Length > 1 ? n[1] : n[0]);
                    }
                    Element(e, s);
                    if (transform.Success)
                        _canvas.Restore();
                }
            }

            void Element(XElement e, Style s)
            {
                float F(string name) => Length(Attr(e, name)) ?? 0;
                var outline = new Outline();
                switch (e.Name.LocalName)
                {
                    case "g":
                    case "svg":
                        Group(e, s);
                        return;
                    case "path":
                        outline.Parse(Attr(e, "d"));
                        break;
                    case "rect":
                        outline.Add(F("x"), F("y"));
                        outline.Add(F("x") + F("width"), F("y") + F("height"));
                        outline.Path.AddRect(new RectF(F("x"), F("y"), F("x") + F("width"), F("y") + F("height")), Path.Direction.Cw);
                        break;
                    case "circle":
                    case "ellipse":
                        var rx = e.Name.LocalName == "circle" ? F("r") : F("rx");
                        var ry = e.Name.LocalName == "circle" ? F("r") : F("ry");
                        outline.Add(F("cx") - rx, F("cy") - ry);
                        outline.Add(F("cx") + rx, F("cy") + ry);
                        if (rx == ry)
                            outline.Path.AddCircle(F("cx"), F("cy"), rx, Path.Direction.Cw);
                        else
                        {
                            var (cx, cy, kx, ky) = (F("cx"), F("cy"), 0.5523f * rx, 0.5523f * ry);
                            outline.Parse(FormattableString.Invariant($"M{cx + rx},{cy} C{cx + rx},{cy + ky} {cx + kx},{cy + ry} {cx},{cy + ry} C{cx - kx},{cy + ry} {cx - rx},{cy + ky} {cx - rx},{cy} C{cx - rx},{cy - ky} {cx - kx},{cy - ry} {cx},{cy - ry} C{cx + kx},{cy - ry} {cx + rx},{cy - ky} {cx + rx},{cy}Z"));
                        }
                        break;
                    case "line":
                        outline.Parse(FormattableString.Invariant($"M{F("x1")},{F("y1")} L{F("x2")},{F("y2")}"));
                        s.Fill = null;
                        break;
                    case "polygon":
                    case "polyline":
                        outline.Parse("M" + Attr(e, "points") + (e.Name.LocalName == "polygon" ? "Z" : ""));
                        break;
                    default:
                        return;
                }
                if (outline.Empty || s.Fill == null && s.Stroke == null)
                    return;
                if (s.Fill is int fill)
                    _canvas.DrawPath(outline.Path, MakePaint(fill, s, Android.Graphics.Paint.Style.Fill));
                if (s.Stroke is int stroke)
                    _canvas.DrawPath(outline.Path, MakePaint(stroke, s, Android.Graphics.Paint.Style.Stroke));
                var b = outline.Bounds;
                Limits = Limits == null ? b : new RectF(Math.Min(Limits.Left, b.Left), Math.Min(Limits.Top, b.Top), Math.Max(Limits.Right, b.Right), Math.Max(Limits.Bottom, b.Bottom));
            }

            Paint MakePaint(int argb, Style s, Paint.Style style)
            {
                if (_search != 0 && (argb & 0xFFFFFF) == (_search & 0xFFFFFF))
                    argb = (_replace & unchecked((int)0xFF000000)) == 0 ? _replace | unchecked((int)0xFF000000) : _replace;
                var alpha = (int)Math.Round(((uint)argb >> 24) * s.Opacity);
                var paint = new Paint(PaintFlags.AntiAlias) { Color = new Color(argb & 0xFFFFFF | alpha << 24), StrokeWidth = s.StrokeWidth };
                paint.SetStyle(style);
                return paint;
            }
        }

        /// <summary>A path from SVG path data, with the box around its points (arcs are drawn as lines to their end).</summary>
        sealed class Outline
        {
            public readonly Path Path = new Path();
            float _minX = float.MaxValue, _minY = float.MaxValue, _maxX = float.MinValue, _maxY = float.MinValue;

            public bool Empty => _minX > _maxX;
            public RectF Bounds => new RectF(_minX, _minY, _maxX, _maxY);

            public void Add(float x, float y)
            {
                _minX = Math.Min(_minX, x); _minY = Math.Min(_minY, y);
                _maxX = Math.Max(_maxX, x); _maxY = Math.Max(_maxY, y);
            }

            public Outline Parse(string data)
            {
                float x = 0, y = 0, startX = 0, startY = 0, lastCx = 0, lastCy = 0;
                var prev = ' ';
                foreach (Match m in Regex.Matches(data ?? "", @"([MmLlHhVvCcSsQqTtAaZz])([^MmLlHhVvCcSsQqTtAaZz]*)"))
                {
                    var cmd = m.Groups[1].Value[0];
                    var n = Numbers(m.Groups[2].Value);
                    var rel = char.IsLower(cmd);
                    var size = char.ToUpperInvariant(cmd) switch { 'M' or 'L' or 'T' => 2, 'H' or 'V' => 1, 'C' => 6, 'S' or 'Q' => 4, 'A' => 7, _ => 0 };
                    if (size == 0)
                    {
                        Path.Close();
                        x = startX; y = startY;
                        prev = cmd;
                        continue;
                    }
                    for (var i = 0; i + size <= n.Length; i += size, cmd = cmd == 'M' ? 'L' : cmd == 'm' ? 'l' : cmd)
                    {
                        float X(int k) => n[i + k] + (rel ? x : 0);
                        float Y(int k) => n[i + k] + (rel ? y : 0);
                        float cx = float.NaN, cy = float.NaN;
                        switch (char.ToUpperInvariant(cmd))
                        {
                            case 'M': x = X(0); y = Y(1); startX = x; startY = y; Path.MoveTo(x, y); break;
                            case 'L': x = X(0); y = Y(1); Path.LineTo(x, y); break;
                            case 'H': x = n[i] + (rel ? x : 0); Path.LineTo(x, y); break;
                            case 'V': y = n[i] + (rel ? y : 0); Path.LineTo(x, y); break;
                            case 'C': Add(X(0), Y(1)); cx = X(2); cy = Y(3); Path.CubicTo(X(0), Y(1), cx, cy, X(4), Y(5)); (x, y) = (X(4), Y(5)); break;
                            case 'S':
                                var (sx, sy) = "CcSs".IndexOf(prev) >= 0 ? (2 * x - lastCx, 2 * y - lastCy) : (x, y);
                                Add(sx, sy); cx = X(0); cy = Y(1); Path.CubicTo(sx, sy, cx, cy, X(2), Y(3)); (x, y) = (X(2), Y(3)); break;
                            case 'Q': cx = X(0); cy = Y(1); Path.QuadTo(cx, cy, X(2), Y(3)); (x, y) = (X(2), Y(3)); break;
                            case 'T':
                                (cx, cy) = "QqTt".IndexOf(prev) >= 0 ? (2 * x - lastCx, 2 * y - lastCy) : (x, y);
                                Path.QuadTo(cx, cy, X(0), Y(1)); (x, y) = (X(0), Y(1)); break;
                            case 'A': x = X(5); y = Y(6); Path.LineTo(x, y); break;
                        }
                        if (!float.IsNaN(cx))
                            Add(cx, cy);
                        Add(x, y);
                        (lastCx, lastCy, prev) = (cx, cy, cmd);
                    }
                }
                return this;
            }
        }
    }
}
