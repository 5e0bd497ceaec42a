using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ECMCommander.Models
{
    /// <summary>
    /// Per-page auto-recognition state persisted with the heuristics snapshot so a later replay run
    /// can reuse the cached blank / barcode / OCR results.
    /// </summary>
    public class AutoRecogPageState
    {
        /// <summary>
        /// Key used with the other attempted flags; this 0-based index ties the cached state to a
        /// page of the source file, not to its position in the pages list.
        /// </summary>
        [JsonPropertyName("pageIndex")]
        public int PageIndex { get; set; }

        [JsonPropertyName("isBlank")]
        public bool IsBlank { get; set; }

        /// <summary>
        /// Separates "not checked" from "checked and not blank", since IsBlank alone is false in
        /// both cases.
        /// </summary>
        [JsonPropertyName("blankAttempted")]
        public bool BlankAttempted { get; set; }

        [JsonPropertyName("barcodeAttempted")]
        public bool BarcodeAttempted { get; set; }

        /// <summary>
        /// Starts as an empty list so a page with no barcodes needs no null check; BarcodeAttempted
        /// tells whether empty means none found or never scanned.
        /// </summary>
        [JsonPropertyName("barcodes")]
        public List<AutoRecogBarcode> Barcodes { get; set; } = new List<AutoRecogBarcode>();

        /// <summary>
        /// Null when no OCR ran; OcrAttempted is the flag to test before treating a missing text as
        /// a result.
        /// </summary>
        [JsonPropertyName("ocrText")]
        public string OcrText { get; set; }

        [JsonPropertyName("ocrAttempted")]
        public bool OcrAttempted { get; set; }
    }

    /// <summary>
    /// One barcode value with its type.
    /// </summary>
    public class AutoRecogBarcode
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Describes the steps the user took during an interactive recognition phase.
    /// Serialized to JSON so it can be re-applied without human input when replayed.
    /// </summary>
    public class HeuristicDescriptor
    {
        [JsonPropertyName("savedAt")]
        public DateTime SavedAt { get; set; }

        [JsonPropertyName("sourceFileName")]
        public string SourceFileName { get; set; }

        /// <summary>Machine that produced this descriptor.</summary>
        [JsonPropertyName("machineName")]
        public string MachineName { get; set; }

        /// <summary>
        /// Pages with the per-page barcode/OCR recognition state captured at the end of the manual phase.
        /// </summary>
        [JsonPropertyName("pages")]
        public List<AutoRecogPageState> Pages { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null when the JSON lacks "splits"; the same holds for
        /// Pages.
        /// </summary>
        [JsonPropertyName("splits")]
        public List<HeuristicSplitGroup> Splits { get; set; }
    }

    /// <summary>
    /// One output split group: a set of pages that were placed in the same document,
    /// with the doctype and field values the user chose for it.
    /// </summary>
    public class HeuristicSplitGroup
    {
        /// <summary>0-based index of the first page in this group.</summary>
        [JsonPropertyName("firstPageIndex")]
        public int FirstPageIndex { get; set; }

        /// <summary>All page indices that make up this split group (including the first).</summary>
        [JsonPropertyName("pageIndices")]
        public List<int> PageIndices { get; set; } = new List<int>();

        /// <summary>
        /// Together with MaskName and FieldValues, this is the choice re-applied to the group on
        /// replay.
        /// </summary>
        [JsonPropertyName("doctype")]
        public string Doctype { get; set; }

        [JsonPropertyName("maskName")]
        public string MaskName { get; set; }

        /// <summary>
        /// Field name → value pairs.
        /// </summary>
        [JsonPropertyName("fieldValues")]
        public Dictionary<string, string> FieldValues { get; set; } = new Dictionary<string, string>();
    }
}
