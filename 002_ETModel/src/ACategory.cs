using System;
using System.Collections.Generic;
using LitJson;

namespace ETModel
{
    /// <summary>
    /// A config table: the rows of one row type, read from text with one JSON object a line
    /// (blank lines and lines starting with // skipped). A row's id may be written "Id" or "_id".
    /// Rows keep the file's order; a repeated id replaces the earlier row in place.
    /// </summary>
    public abstract class ACategory
    {
        public abstract Type ConfigType { get; }

        public abstract void Load(string text);

        public abstract IConfig[] GetAll();

        public abstract IConfig GetOne();
    }

    public abstract class ACategory<T> : ACategory where T : IConfig
    {
        private readonly List<T> rows = new List<T>();
        private readonly Dictionary<long, int> indexById = new Dictionary<long, int>();

        public override Type ConfigType => typeof(T);

        public override void Load(string text)
        {
            this.rows.Clear();
            this.indexById.Clear();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            string[] lines = text.Split(new[] { '\n' }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                {
                    continue;
                }
                T row;
                try
                {
                    row = ParseRow(line);
                }
                catch (Exception e)
                {
                    throw new Exception($"{typeof(T).Name} config line {i + 1}: {line}", e);
                }
                if (this.indexById.TryGetValue(row.Id, out int index))
                {
                    this.rows[index] = row;
                }
                else
                {
                    this.indexById.Add(row.Id, this.rows.Count);
                    this.rows.Add(row);
                }
            }
        }

        private static T ParseRow(string line)
        {
            JsonData data = JsonMapper.ToObject(line);
            if (data.IsObject && !data.ContainsKey("Id") && data.ContainsKey("_id"))
            {
                // "_id" itself is passed by as a member the row does not have.
                data["Id"] = data["_id"];
            }
            return JsonMapper.ToObject<T>(data.ToJson());
        }

        public override IConfig[] GetAll()
        {
            IConfig[] all = new IConfig[this.rows.Count];
            for (int i = 0; i < this.rows.Count; i++)
            {
                all[i] = this.rows[i];
            }
            return all;
        }

        /// <summary>
        /// The first row; default when the table is empty.
        /// </summary>
        public override IConfig GetOne()
        {
            return this.rows.Count > 0 ? (IConfig)this.rows[0] : null;
        }
    }
}
