// Stand-in for the maker's Belveza.ECM.PaperlessNGX: the objects of an NGX document server as
// the NGX views and forms of src use them (documents, document types, tags, custom fields, query
// results). They serialise with the NGX names (snake case), also in the server stand-in's store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Belveza.ECM.PaperlessNGX
{
    public enum PaperlessDataType
    {
        String,
        Url,
        Date,
        Boolean,
        Integer,
        Float,
        Monetary,
        /// <summary>Monetary values travel as strings such as "EUR1.50"; the same type as Monetary.</summary>
        MonetaryString = Monetary,
        DocumentLink,
        Select
    }

    public class PaperlessDocumentType
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }

        /// <summary>Combo boxes show the type by its name.</summary>
        public override string ToString() { return Name; }
    }

    public class PaperlessTagDefinition
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("color")] public string Color { get; set; } = "#a6cee3";

        public override string ToString() { return Name; }
    }

    public class PaperlessSelectOption
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("label")] public string Label { get; set; }

        [JsonIgnore] public bool IsValid { get { return !string.IsNullOrWhiteSpace(Label); } }
    }

    public class PaperlessCustomFieldExtraData
    {
        [JsonProperty("select_options")] public List<PaperlessSelectOption> SelectOptions { get; set; }
        [JsonProperty("default_currency")] public string DefaultCurrency { get; set; }
    }

    public class PaperlessCustomFieldDefinition
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }

        /// <summary>The NGX data type name: string, url, date, boolean, integer, float, monetary, documentlink, select.</summary>
        [JsonProperty("data_type")] public string DataType { get; set; } = "string";

        [JsonProperty("extra_data")] public PaperlessCustomFieldExtraData ExtraData { get; set; }

        [JsonIgnore]
        public PaperlessDataType DataTypeEnum
        {
            get
            {
                PaperlessDataType type;
                return Enum.TryParse(DataType ?? string.Empty, true, out type) ? type : PaperlessDataType.String;
            }
        }

        public override string ToString() { return Name; }
    }

    /// <summary>The value of one custom field on a document.</summary>
    public class PaperlessCustomFieldValue
    {
        [JsonProperty("field")] public int Field { get; set; }
        [JsonProperty("value")] public object NativeValue { get; set; }

        /// <summary>The value as invariant text; empty for no value.</summary>
        [JsonIgnore]
        public string Value { get { return Convert.ToString(NativeValue, CultureInfo.InvariantCulture) ?? string.Empty; } }
    }

    public class PaperlessDocument
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("content")] public string Content { get; set; }
        [JsonProperty("document_type")] public int? DocumentType { get; set; }
        [JsonProperty("tags")] public List<int> Tags { get; set; } = new List<int>();
        /// <summary>ISO 8601 date and time.</summary>
        [JsonProperty("created")] public string Created { get; set; }
        [JsonProperty("modified")] public string Modified { get; set; }
        [JsonProperty("original_file_name")] public string OriginalFileName { get; set; }
        [JsonProperty("archived_file_name")] public string ArchivedFileName { get; set; }
        [JsonProperty("custom_fields")] public List<PaperlessCustomFieldValue> CustomFields { get; set; } = new List<PaperlessCustomFieldValue>();

        /// <summary>The extension of the original file, e.g. ".pdf"; empty when unknown.</summary>
        public string GetExtension()
        {
            return string.IsNullOrEmpty(OriginalFileName) ? string.Empty : Path.GetExtension(OriginalFileName);
        }
    }

    /// <summary>One page of a list answer of the server.</summary>
    public class PaperlessResults<T>
    {
        /// <summary>The number of all matching items, over all pages.</summary>
        [JsonProperty("count")] public int Count { get; set; }
        [JsonProperty("results")] public List<T> Results { get; set; } = new List<T>();
        [JsonProperty("page")] public int Page { get; set; } = 1;
        [JsonProperty("page_size")] public int PageSize { get; set; }

        [JsonIgnore] public bool HasNext { get { return PageSize > 0 && Page * PageSize < Count; } }
        [JsonIgnore] public bool HasPrevious { get { return Page > 1; } }

        /// <summary>The item with this id, else the one with this name; null when none matches.</summary>
        protected T Lookup(string idOrName, bool ignoreCase, Func<T, int?> id, Func<T, string> name)
        {
            int number;
            T byId = int.TryParse(idOrName, out number) ? Results.FirstOrDefault(i => id(i) == number) : default(T);
            return byId != null ? byId : Results.FirstOrDefault(i => string.Compare(name(i), idOrName, ignoreCase) == 0);
        }
    }

    public class PaperlessDocumentResults : PaperlessResults<PaperlessDocument>
    {
        /// <summary>The query this page answers; the next and previous pages repeat it.</summary>
        [JsonIgnore] public PaperlessQuery Query { get; set; }
    }

    public class PaperlessDocumentTypes : PaperlessResults<PaperlessDocumentType>
    {
        /// <summary>The type with this id, else the one with this name; null when none matches.</summary>
        public PaperlessDocumentType LookupDocType(string idOrName, bool ignoreCase)
        {
            return Lookup(idOrName, ignoreCase, t => t.Id, t => t.Name);
        }
    }

    public class PaperlessTags : PaperlessResults<PaperlessTagDefinition>
    {
        /// <summary>The tag with this id, else the one with this name; null when none matches.</summary>
        public PaperlessTagDefinition LookupDefinition(string idOrName, bool ignoreCase)
        {
            return Lookup(idOrName, ignoreCase, t => t.Id, t => t.Name);
        }
    }

    public class PaperlessCustomFields : PaperlessResults<PaperlessCustomFieldDefinition>
    {
    }

    /// <summary>A document search; empty parts do not filter.</summary>
    public class PaperlessQuery
    {
        /// <summary>Words that title, content or file name must contain.</summary>
        public string Fulltext { get; set; }

        /// <summary>Ids of document types; a document of any of them matches.</summary>
        public List<string> DocumentType { get; } = new List<string>();

        /// <summary>Tag names; a document must carry all of them.</summary>
        public List<string> Tags { get; } = new List<string>();

        /// <summary>Created on or after this time.</summary>
        public DateTime? CreateDateStart { get; set; }

        /// <summary>Created before this time.</summary>
        public DateTime? CreateDateEnd { get; set; }

        public int PageSize { get; set; } = 25;
    }

    /// <summary>The changes of a document to send: only what is set (or initialised) is changed.</summary>
    public class PaperlessPatchDocument
    {
        private readonly PaperlessCustomFields m_definitions;

        internal PaperlessPatchDocument(PaperlessCustomFields definitions)
        {
            m_definitions = definitions;
        }

        public string Title { get; set; }

        public int? DocumentType { get; set; }

        /// <summary>Null until InitTags; then the complete new tag list.</summary>
        public List<int> Tags { get; private set; }

        /// <summary>Null until InitCustomFields; then the complete new custom field values.</summary>
        public PaperlessCustomFieldValues CustomFields { get; private set; }

        public void InitTags()
        {
            Tags = new List<int>();
        }

        public void InitCustomFields()
        {
            CustomFields = new PaperlessCustomFieldValues(m_definitions);
        }
    }

    public class PaperlessCustomFieldValues : List<PaperlessCustomFieldValue>
    {
        private readonly PaperlessCustomFields m_definitions;

        internal PaperlessCustomFieldValues(PaperlessCustomFields definitions)
        {
            m_definitions = definitions;
        }

        /// <summary>Sets the value of the field with that name (case-insensitive).</summary>
        public void SetValue(string fieldName, object value)
        {
            var definition = m_definitions?.Results.FirstOrDefault(f => string.Equals(f.Name, fieldName, StringComparison.OrdinalIgnoreCase));
            if (definition == null)
                throw new ArgumentException("Unbekanntes Feld: " + fieldName, nameof(fieldName));
            RemoveAll(v => v.Field == definition.Id);
            Add(new PaperlessCustomFieldValue { Field = definition.Id, NativeValue = value });
        }
    }
}
