using System;
using System.Collections.Generic;
using LitJson;

namespace ETModel
{
    /// <summary>
    /// A config table: the rows of one row type, read from text with one JSON object a line
    /// (blank lines skipped), in the file's order.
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

        public override Type ConfigType => typeof(T);

        public override void Load(string text)
        {
            this.rows.Clear();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            string[] lines = text.Split(new[] { '\n' }, StringSplitOptions.None);
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                this.rows.Add(JsonMapper.ToObject<T>(line.Trim()));
            }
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
