// Stand-in for Rewired's MapEnabler: rule sets that turn controller maps on and off.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public sealed class MapEnabler
    {
        internal MapEnabler(params string[] tags)
        {
            ruleSets = tags.Select(tag => new RuleSet { tag = tag }).ToList();
        }

        public List<RuleSet> ruleSets { get; }

        public void Apply()
        {
        }

        public sealed class RuleSet
        {
            public string tag;
            public bool enabled;
        }
    }
}
