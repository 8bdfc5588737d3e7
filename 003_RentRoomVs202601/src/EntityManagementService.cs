using System;
using System.Collections.Generic;

namespace RentRoomVs2026_01
{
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
}
