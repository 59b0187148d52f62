// Stand-in for Rewired's LayoutManager: rule sets that pick controller map layouts.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public sealed class LayoutManager
    {
        internal LayoutManager(params string[] tags)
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
