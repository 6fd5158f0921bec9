// Stand-in for the TesseractOCR library (the Tesseract 5 OCR engine, not served) with only what Addin.Dialing's Ocr calls: an
// engine on a language-data folder, an image loaded from encoded bytes, and a page whose layout lists the text blocks
// found. As Tesseract, the engine fails to start when the folder lacks the language's data file (<language>.traineddata).
// It recognizes nothing: every page's layout is empty, so the screen-read form runs and finds no number.
using System;
using System.Collections.Generic;
using System.IO;
using TesseractOCR.Enums;
using TesseractOCR.Exceptions;
using TesseractOCR.Layout;
using TesseractOCR.Pix;

namespace TesseractOCR
{
    public class Engine : IDisposable
    {
        public Engine(string dataPath, string language, EngineMode engineMode)
        {
            if (!File.Exists(Path.Combine(dataPath, language + ".traineddata")))
                throw new TesseractException("Failed to initialise tesseract engine.");
        }

        public Page Process(Image image) => new Page();

        public void Dispose()
        {
        }
    }

    public class Page : IDisposable
    {
        public IEnumerable<Block> Layout { get; } = new Block[0];

        public void Dispose()
        {
        }
    }

    public struct Rect
    {
        public int X1;
        public int Y1;
        public int Width;
        public int Height;
    }
}

namespace TesseractOCR.Exceptions
{
    public class TesseractException : Exception
    {
        public TesseractException(string message) : base(message)
        {
        }
    }
}

namespace TesseractOCR.Enums
{
    public enum EngineMode
    {
        Default = 3
    }
}

namespace TesseractOCR.Layout
{
    public class Block
    {
        public Rect? BoundingBox { get; }

        public string Text { get; }

        public float Confidence { get; }
    }
}

namespace TesseractOCR.Pix
{
    public class Image : IDisposable
    {
        public static Image LoadFromMemory(Stream stream) => new Image();

        public void Dispose()
        {
        }
    }
}
