// Plain stand-in for the Tesseract OCR engine (TesseractEngine, Pix, Page) as
// src/Forms/FormSplitDocument.cs calls it. No OCR engine is rebuilt here: it recognises no text,
// so every page gives an empty string.
using System;

namespace Tesseract
{
    public enum EngineMode
    {
        Default
    }

    /// <summary>An image handed to the engine.</summary>
    public class Pix : IDisposable
    {
        private Pix(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public static Pix LoadFromMemory(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            return new Pix(data);
        }

        public void Dispose()
        {
            Data = null;
        }
    }

    /// <summary>The result of processing one image.</summary>
    public class Page : IDisposable
    {
        public string GetText()
        {
            return string.Empty;
        }

        public void Dispose()
        {
        }
    }

    public class TesseractEngine : IDisposable
    {
        public TesseractEngine(string dataPath, string language, EngineMode engineMode)
        {
            DataPath = dataPath;
            Language = language;
        }

        public string DataPath { get; private set; }

        public string Language { get; private set; }

        public Page Process(Pix image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            return new Page();
        }

        public void Dispose()
        {
        }
    }
}
