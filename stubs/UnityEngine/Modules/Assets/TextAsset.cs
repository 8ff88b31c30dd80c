// Stand-in for Unity's TextAsset (UnityEngine): the contents of a text or binary file. The
// asset loader makes one from the file's bytes; text is the bytes read as UTF-8.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text.
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
