// Plain stand-in for Unity's Animator: it only remembers the triggers, bools and speed it was given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<string, bool> boolValues = new Dictionary<string, bool>();

        public float speed = 1f;
        public string lastTrigger { get; private set; }
        public IReadOnlyDictionary<string, bool> bools { get { return boolValues; } }

        /// <summary>
        /// Ids here are a running hash times 31 plus each char code, so they differ from Unity's
        /// values; "ab" gives 97*31+98 = 3105.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = 0;
            foreach (char c in name)
            {
                hash = hash * 31 + c;
            }
            names[hash] = name;
            return hash;
        }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }

        public void SetTrigger(int id)
        {
            lastTrigger = names.TryGetValue(id, out var name) ? name : id.ToString();
        }

        public void SetBool(string name, bool value)
        {
            boolValues[name] = value;
        }
    }
}
