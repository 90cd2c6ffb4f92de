// Stand-in for the engine's UnityEngine.Shader: a named shader. Find gives one shader per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            if (!byName.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                byName[name] = shader;
            }
            return shader;
        }
    }
}
