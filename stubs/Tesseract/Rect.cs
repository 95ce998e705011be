// Stand-in for Tesseract.Rect (Tesseract OCR wrapper, not served here): a bounding box in pixels.
namespace Tesseract
{
    public readonly struct Rect
    {
        public Rect(int x, int y, int width, int height)
        {
            X1 = x;
            Y1 = y;
            Width = width;
            Height = height;
        }

        public int X1 { get; }
        public int Y1 { get; }
        public int X2 => X1 + Width;
        public int Y2 => Y1 + Height;
        public int Width { get; }
        public int Height { get; }

        public static Rect FromCoords(int x1, int y1, int x2, int y2)
        {
            return new Rect(x1, y1, x2 - x1, y2 - y1);
        }

        public override string ToString()
        {
            return $"[Rect X={X1}, Y={Y1}, Width={Width}, Height={Height}]";
        }
    }
}
