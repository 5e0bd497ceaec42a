// Stand-in for the maker's Belveza.Imaging.Barcode: the options of a barcode split run (also the
// content of a saved barcode profile), as FormCommander builds them for the postbox.
using System.Collections.Generic;
using System.ComponentModel;

namespace Belveza.Imaging.Barcode
{
    public enum OutputFormat
    {
        Pdf
    }

    public enum BarcodeEngineType
    {
        /// <summary>Recognition through ZXing.Net.</summary>
        ZXingNet
    }

    public class BarcodeSplitOptions
    {
        [Browsable(false)] public string InputPath { get; set; }

        /// <summary>The files to split; when empty, every image and PDF file of InputPath.</summary>
        [Browsable(false)] public List<string> InputFile { get; set; } = new List<string>();

        [Browsable(false)] public string OutputPath { get; set; }

        /// <summary>The command line a run was started with, if any.</summary>
        [Browsable(false)] public string OriginalArguments { get; set; }

        [Browsable(false)] public string ProfileName { get; set; } = "Default";

        [Description("Format der erzeugten Dokumente.")]
        public OutputFormat OutputFormat { get; set; } = OutputFormat.Pdf;

        [Description("Erkennungs-Engine.")]
        public BarcodeEngineType EngineType { get; set; } = BarcodeEngineType.ZXingNet;

        [Description("Mehrseitige Dokumente: jede Seite mit Barcode beginnt ein neues Dokument. Sonst wird jede Seite ein eigenes Dokument.")]
        public bool Multipage { get; set; } = true;

        [Description("Die Eingabedateien nach dem Trennen in den Unterordner 'Archiv' verschieben.")]
        public bool ArchiveFiles { get; set; }

        [Description("Zu jedem Dokument eine Metadatei mit den erkannten Barcodes schreiben.")]
        public bool WriteMetaFiles { get; set; }

        [Description("Endung der Metadateien, z.B. es8.")]
        public string MetaFileFormat { get; set; } = "es8";

        [Description("Erkannte Barcode-Typen, durch Komma getrennt (z.B. QR_CODE,CODE_128); leer: alle.")]
        public string BarcodeFormats { get; set; } = string.Empty;

        [Description("Regulärer Ausdruck, dem der Barcode-Text entsprechen muss; leer: jeder Text.")]
        public string BarcodePattern { get; set; } = string.Empty;
    }
}
