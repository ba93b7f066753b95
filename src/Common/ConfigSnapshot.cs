/*
 * Holds a labelled, time-stamped set of configuration values, plus a record of one field whose
 * expected and actual values differ.
 */
using System;
using System.Collections.Generic;

namespace DalriZo.Common
{
    public sealed class ConfigSnapshot
    {
        public string Label { get; }
        public DateTime Timestamp { get; }
        public IReadOnlyDictionary<string, string> Values { get; }

        public System.Collections.Generic.List<string> OriginFieldIDsFromOpt { get; set; }
        public System.Collections.Generic.List<string> OriginFieldIDsFromMap { get; set; }

        public ConfigSnapshot(string label, Dictionary<string, string> values)
        {
            Label = label;
            Values = values;
            // Local time, not UTC; the two origin field-ID lists are not set here and stay null
            // until assigned.
            Timestamp = DateTime.Now;
        }
    }
    public sealed class ConfigMismatch
    {
        public string FieldID { get; set; }
        public string Expected { get; set; }
        public string Actual { get; set; }
    }
}
