// Part of the stand-in for the SYTERIA Web API / GIS service: the in-memory JSON store, seeded from Data/*.json beside the assembly.
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public sealed class Store
    {
        readonly JObject data = new JObject();

        public Store()
        {
            var folder = Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "Data");
            foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                data.Merge(JObject.Parse(File.ReadAllText(file)));
        }

        // Readers and writers of a collection lock this.
        public object Sync { get; } = new object();

        public JArray this[string collection]
        {
            get
            {
                lock (Sync)
                {
                    if (!(data[collection] is JArray items))
                        data[collection] = items = new JArray();
                    return items;
                }
            }
        }
    }
}
