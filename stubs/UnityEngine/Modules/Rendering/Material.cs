// Stand-in for Unity's Material (UnityEngine): named colour and float properties kept as data.
// `new Material(name)` is the loader's constructor (Unity builds one from a shader instead);
// `new Material(source)` copies every property.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            _floats = new Dictionary<string, float>(source._floats);
        }

        // Instantiate of a material gives an independent copy.
        protected internal override Object CloneAsset()
        {
            return new Material(this);
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        // A property never set reads as zero, as Unity reads a property the shader lacks.
        public Color GetColor(string name)
        {
            return _colors.TryGetValue(name, out Color value) ? value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }
    }
}
