using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Maps the Excel ids and keys the game uses to the string tables' key ids, one helper per
    /// table (helperType names the table). Its data comes with the LocalEditorHelper prefab: the
    /// root holds the RuntimeString helper, the child "StaticString" the other. Awake makes each
    /// the static one for its table.
    /// </summary>
    public class LocalEditorHelper : MonoBehaviour
    {
        public static LocalEditorHelper runtimeOne;
        public static LocalEditorHelper staticOne;

        [Serializable]
        public class ExcelKey
        {
            public uint excelId;
            public uint keyId;
            public string key;
        }

        public LocalEditorHelperType helperType;
        public Font font;
        public List<ExcelKey> excelKeys = new List<ExcelKey>();

        /// <summary>
        /// Run by LocalizationComponent when it starts and after every language change.
        /// </summary>
        public Action initAction;

        private void Awake()
        {
            switch (helperType)
            {
                case LocalEditorHelperType.StaticString:
                    staticOne = this;
                    break;
                case LocalEditorHelperType.RuntimeString:
                    runtimeOne = this;
                    break;
            }
        }

        private void OnDestroy()
        {
            if (staticOne == this)
            {
                staticOne = null;
            }
            if (runtimeOne == this)
            {
                runtimeOne = null;
            }
        }

        /// <summary>
        /// Excel id → (key id in the table, entry key). A repeated Excel id keeps its last entry.
        /// </summary>
        public Dictionary<uint, (uint idTableInExcel, string)> GetIdDict()
        {
            var dict = new Dictionary<uint, (uint idTableInExcel, string)>();
            foreach (var excelKey in excelKeys)
            {
                dict[excelKey.excelId] = (excelKey.keyId, excelKey.key);
            }
            return dict;
        }

        /// <summary>
        /// The table key id of an Excel id; 0 (logged) when it is unknown.
        /// </summary>
        public uint GetByExcelId(uint excelId)
        {
            foreach (var excelKey in excelKeys)
            {
                if (excelKey.excelId == excelId)
                {
                    return excelKey.keyId;
                }
            }
            Log.Error($"{helperType}: no Excel id {excelId}");
            return 0;
        }

        /// <summary>
        /// The table key id of an entry key, compared ignoring case; 0 (logged) when it is
        /// unknown.
        /// </summary>
        public uint GetByExcelKey(string key)
        {
            foreach (var excelKey in excelKeys)
            {
                if (string.Equals(excelKey.key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return excelKey.keyId;
                }
            }
            Log.Error($"{helperType}: no key {key}");
            return 0;
        }
    }
}
