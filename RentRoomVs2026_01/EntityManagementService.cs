/*
 * Holds plain settings objects with no behavior of their own; a caller builds one
 * EntityManagementConfig per screen, fills its Fields list and grid collections, and plugs in
 * delegates. Every load, save, delete, lookup and preview step goes through those delegates, so
 * all data access stays outside these types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// A value paired with its display text, as returned by the option and filter providers.
    /// </summary>
    public sealed class LookupItem
    {
        public object Value { get; set; }
        public string Text { get; set; }
    }

    public sealed class EntityFieldConfig
    {
        public string Key { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// New fields default to a width of 220 unless set.
        /// </summary>
        public int Width { get; set; } = 220;
        public EntityControlType ControlType { get; set; }
        public bool Required { get; set; }
        public bool ReadOnlyOnEdit { get; set; }
        /// <summary>
        /// Called to build the options for choice-type controls; it may be null for fields without
        /// a lookup list.
        /// </summary>
        public Func<List<LookupItem>> OptionsProvider { get; set; }
    }

    public enum EntityControlType
    {
        Text,
        MultiLineText,
        Integer,
        Decimal,
        Combo,
        Date,
        Image
    }

    /// <summary>
    /// An implementation must assign errorMessage on every path, success included, because it is an
    /// out parameter; isEdit separates an edit from a new row.
    /// </summary>
    public delegate bool EntitySaveHandler(Dictionary<string, object> values, bool isEdit, out string errorMessage);

    public delegate bool EntityDeleteHandler(object primaryKeyValue, out string errorMessage);

    /// <summary>
    /// One screen of frm_EntityManager: its titles, fields, grid columns, filters and the handlers
    /// that load, save and delete its rows.
    /// </summary>
    public sealed class EntityManagementConfig
    {
        public string FormKey { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PrimaryKeyKey { get; set; }
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public string[] SearchColumns { get; set; } = new string[0];
        public string FilterLabel { get; set; }
        public string FilterColumnKey { get; set; }
        public Func<List<LookupItem>> FilterOptionsProvider { get; set; }
        public string Filter2Label { get; set; }
        public string Filter2ColumnKey { get; set; }
        public Func<List<LookupItem>> Filter2OptionsProvider { get; set; }
        public Func<DataTable> LoadData { get; set; }
        public EntitySaveHandler SaveHandler { get; set; }
        public EntityDeleteHandler DeleteHandler { get; set; }
        public Func<string> NextIdProvider { get; set; }
        /// <summary>
        /// Both flags default to true, so a screen must switch them off explicitly.
        /// </summary>
        public bool AllowAdd { get; set; } = true;
        public bool AllowDelete { get; set; } = true;
        /// <summary>
        /// Fields, GridHeaders and HiddenColumns are get-only and created with the object, so
        /// callers add to them instead of replacing them.
        /// </summary>
        public List<EntityFieldConfig> Fields { get; } = new List<EntityFieldConfig>();
        /// <summary>
        /// Keys compare without case, so "room_id" and "Room_ID" are one entry, and adding both
        /// with Add throws an ArgumentException.
        /// </summary>
        public Dictionary<string, string> GridHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<string> HiddenColumns { get; } = new List<string>();
        public Action<string, Dictionary<string, Control>> FieldChangedHandler { get; set; }
        public Func<Dictionary<string, Control>, string> SummaryProvider { get; set; }
        public Action<int> DocumentPreviewHandler { get; set; }
        public string DocumentPreviewButtonText { get; set; }
        public Func<int, byte[]> DocumentImageGenerator { get; set; }
        public string DocumentImageButtonText { get; set; }
        public string DocumentImageFieldKey { get; set; }
        public Action<int> RowPrintHandler { get; set; }
        public string RowPrintColumnHeader { get; set; }
    }
}
