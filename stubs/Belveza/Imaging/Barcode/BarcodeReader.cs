// Stand-in for the maker's Belveza.Imaging.Barcode.BarcodeReader: reads the barcodes of image and
// PDF files with ZXing.Net, under the settings of a barcode profile. Profiles are saved as
// <name>.json (BarcodeSplitOptions) in a profile folder, by default
// <ApplicationData>/Belveza/Barcode/Profiles; "Default" always exists.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Belveza.Imaging.PdfIum;
using Newtonsoft.Json;
using ZXing;

namespace Belveza.Imaging.Barcode
{
    public class Barcode
    {
        /// <summary>The symbology, e.g. QR_CODE or CODE_128.</summary>
        public string Type { get; set; }

        public string Text { get; set; }
    }

    /// <summary>The barcodes of one page (from 0) of a file.</summary>
    public class BarcodeResult
    {
        public int Page { get; set; }

        public List<Barcode> Barcodes { get; set; } = new List<Barcode>();
    }

    public class BarcodeReader : IDisposable
    {
        public const string DefaultProfile = "Default";

        private readonly string m_profileFolder;
        private BarcodeSplitOptions m_profile;

        /// <summary>profileFolder null: the default profile folder.</summary>
        public BarcodeReader(string profileFolder)
        {
            m_profileFolder = profileFolder ?? DefaultProfileFolder;
            ProfileName = DefaultProfile;
        }

        public static string DefaultProfileFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Belveza", "Barcode", "Profiles"); }
        }

        /// <summary>The profile whose settings the reader uses.</summary>
        public string ProfileName
        {
            get { return m_profile.ProfileName; }
            set { m_profile = LoadProfile(m_profileFolder, value) ?? new BarcodeSplitOptions { ProfileName = value }; }
        }

        /// <summary>Default first, then the saved profiles by name.</summary>
        public string[] GetProfileNames()
        {
            var names = Directory.Exists(m_profileFolder)
                ? Directory.GetFiles(m_profileFolder, "*.json").Select(Path.GetFileNameWithoutExtension)
                : Enumerable.Empty<string>();
            return new[] { DefaultProfile }.Concat(names.Where(n => !string.Equals(n, DefaultProfile, StringComparison.OrdinalIgnoreCase))
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)).ToArray();
        }

        /// <summary>The saved profile of that name; null when there is none.</summary>
        public static BarcodeSplitOptions LoadProfile(string profileFolder, string name)
        {
            string file = Path.Combine(profileFolder ?? DefaultProfileFolder, name + ".json");
            if (!File.Exists(file))
                return null;
            var options = JsonConvert.DeserializeObject<BarcodeSplitOptions>(File.ReadAllText(file));
            options.ProfileName = name;
            return options;
        }

        public static void SaveProfile(string profileFolder, BarcodeSplitOptions options)
        {
            string folder = profileFolder ?? DefaultProfileFolder;
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, options.ProfileName + ".json"), JsonConvert.SerializeObject(options, Formatting.Indented));
        }

        /// <summary>The barcodes of each page of an image file (each frame of a TIFF) or PDF file.</summary>
        public List<BarcodeResult> ReadBarcodes(string fileName)
        {
            var results = new List<BarcodeResult>();
            foreach (var page in GetPages(fileName))
            {
                using (Bitmap bitmap = page.Value)
                    results.Add(new BarcodeResult { Page = page.Key, Barcodes = Read(bitmap) });
            }
            return results;
        }

        /// <summary>The barcodes on one page image that the profile accepts.</summary>
        public List<Barcode> Read(Bitmap bitmap)
        {
            var reader = new ZXing.BarcodeReader { AutoRotate = true };
            reader.Options.TryHarder = true;
            var formats = (m_profile.BarcodeFormats ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), f.Trim(), true)).ToList();
            if (formats.Count > 0)
                reader.Options.PossibleFormats = formats;

            Result[] found = reader.DecodeMultiple(bitmap) ?? new Result[0];
            return found.Where(r => string.IsNullOrEmpty(m_profile.BarcodePattern) || Regex.IsMatch(r.Text, m_profile.BarcodePattern))
                .Select(r => new Barcode { Type = r.BarcodeFormat.ToString(), Text = r.Text }).ToList();
        }

        /// <summary>The pages of a file as images, by page index; PDF pages at 200 dpi.</summary>
        internal static IEnumerable<KeyValuePair<int, Bitmap>> GetPages(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                using (var handle = new PDFIumFileHandle(fileName, null))
                    for (int i = 0; i < handle.GetPageCount(); i++)
                        yield return new KeyValuePair<int, Bitmap>(i, handle.GetPageImage(i, 200f));
                yield break;
            }

            using (var image = Image.FromFile(fileName))
            {
                int count = image.GetFrameCount(FrameDimension.Page);
                for (int i = 0; i < count; i++)
                {
                    image.SelectActiveFrame(FrameDimension.Page, i);
                    yield return new KeyValuePair<int, Bitmap>(i, new Bitmap(image));
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
