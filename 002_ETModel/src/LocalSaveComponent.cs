/*
 * Persists IConfig objects and ints in Unity PlayerPrefs. SaveData serialises an object to JSON
 * through MongoHelper, optionally AES-encrypts it, and stores it under a key made of the type name
 * and an extra key. LoadData reverses those steps, or returns the entry from ConfigComponent when
 * nothing has been saved yet. Save and load must use the same type, extra key and encryption flag
 * to round-trip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ETModel
{
    public class LocalSaveComponent : EtComponent
    {
        private string _Serialize<T>(T toSerialize) where T : IConfig
        {
            return MongoHelper.ToJson(toSerialize);
        }

        /// <summary>
        ///  不推荐存储过 大的数据  源自unity文档： 因为数据是存储到注册表上 会导致注册表var增大
        /// </summary>
        /// <param name="serializedClass"></param>
        /// <param name="extraKey"></param>
        /// <param name="useEncoding"></param>
        /// <typeparam name="T"></typeparam>
        public void SaveData<T>(T serializedClass, string extraKey = null,
            bool useEncoding = false) where T : IConfig
        {
            // For example, SaveData(cfg, "slot1") stores under the full type name followed by
            // "_slot1"; a null extraKey leaves a trailing "_".
            extraKey = typeof(T) + "_" + extraKey;
            if (useEncoding)
            {
                var data = _Serialize(serializedClass);
                var dataSaved = EncryptHelper.AESEncrypt(data);
                PlayerPrefs.SetString(extraKey, dataSaved);
            }
            else
            {
                PlayerPrefs.SetString(extraKey, _Serialize(serializedClass));
            }

            // Flushes to storage immediately instead of waiting for Unity to write prefs on quit.
            PlayerPrefs.Save();
        }

        private T _DeSerialize<T>(string toDeSerialize) where T : IConfig
        {
            return MongoHelper.FromJson<T>(toDeSerialize);
        }

        /// <summary>
        /// T 是存储本地的数据类型
        /// extraKey为相同类型数据存档时，区分数据标识用
        /// </summary>
        public T LoadData<T>(string extraKey = null, bool useDecoding = false) where T : IConfig
        {
            extraKey = typeof(T) + "_" + extraKey;
            if (PlayerPrefs.HasKey(extraKey)) //有这个key说明已经存储过数据，使用存储的数据
            {
                // Data saved with encryption will not round-trip when loaded without decryption,
                // or the reverse, so useDecoding must match the flag used when saving.
                if (useDecoding)
                {
                    var dataToBeDecoded = PlayerPrefs.GetString(extraKey);
                    var dataDecoded = EncryptHelper.AESDecrypt(dataToBeDecoded);
                    return _DeSerialize<T>(dataDecoded);
                }
                else
                {
                    var data = PlayerPrefs.GetString(extraKey);

                    return _DeSerialize<T>(data);
                }
            }
            else //没有则从配置中读取
            {
                Log.DebugRed("New Data  " + typeof(T));
                // The fallback object comes straight from ConfigComponent and is not written to
                // PlayerPrefs, so this branch runs again on each load until SaveData is called.
                return Game.Scene.GetComponent<ConfigComponent>().GetOne<T>();
            }
        }

        /// <summary>
        /// 加载PlayerPrefab里面保存的整型
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public int LoadInt(string key, int defaultValue = 0)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetInt(key);
            }
            else
            {
                Log.Error("no such key for int " + key);
                // A missing key is logged and then seeded with defaultValue, so later calls find
                // the key and return it without logging.
                PlayerPrefs.SetInt(key, defaultValue);
                return defaultValue;
            }
        }

        /// <summary>
        /// 保存到PlayerPrefab里面保存的整型
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SaveInt(string key, int value)
        {
            // No PlayerPrefs.Save call here, so the value reaches storage only when Unity next
            // saves prefs, unlike SaveData.
            PlayerPrefs.SetInt(key, value);
        }
    }
}
