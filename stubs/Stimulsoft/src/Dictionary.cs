// Stand-in for Stimulsoft.Report.Dictionary: the report's data sources, taken from the data registered with RegData and from a template's dictionary.
using System;
using System.Collections.Generic;
using System.Data;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        private readonly List<KeyValuePair<string, object>> registered = new List<KeyValuePair<string, object>>();
        // Template data sources: the name used in expressions -> "RegisteredName.TableName".
        private readonly Dictionary<string, string> templateSources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, DataTable> sources = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

        internal void Register(string name, object data)
        {
            if (!(data is DataSet) && !(data is DataTable))
                throw new ArgumentException("Only a DataSet or a DataTable can be registered.", nameof(data));
            registered.RemoveAll(r => string.Equals(r.Key, name, StringComparison.OrdinalIgnoreCase));
            registered.Add(new KeyValuePair<string, object>(name, data));
        }

        internal void AddTemplateSource(string name, string nameInSource)
        {
            templateSources[name] = nameInSource;
        }

        internal void ClearTemplateSources()
        {
            templateSources.Clear();
        }

        /// <summary>
        /// Builds the data sources from the registered data: every table of a registered DataSet
        /// under its table name and under "Name.Table", a registered DataTable under its name; then
        /// the template's sources under their own names.
        /// </summary>
        public void Synchronize()
        {
            var result = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in registered)
            {
                if (entry.Value is DataSet set)
                {
                    foreach (DataTable table in set.Tables)
                    {
                        result[table.TableName] = table;
                        result[entry.Key + "." + table.TableName] = table;
                    }
                }
                else
                {
                    var table = (DataTable)entry.Value;
                    result[entry.Key] = table;
                    if (!string.IsNullOrEmpty(table.TableName))
                        result[table.TableName] = table;
                }
            }
            foreach (var source in templateSources)
            {
                if (result.TryGetValue(source.Value, out DataTable table))
                    result[source.Key] = table;
            }
            sources = result;
        }

        internal DataTable GetSource(string name)
        {
            sources.TryGetValue(name ?? "", out DataTable table);
            return table;
        }
    }
}
