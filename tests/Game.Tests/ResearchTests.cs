/*
 * Builds a small research tree from ScriptableObject nodes and checks its depth and ownership
 * queries, with no game running.
 */
using System.Collections.Generic;
using System.Reflection;
using Gameplay.Research;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ResearchTests
    {
        /// <summary>
        /// Sets the private research and childrenResearches fields by reflection; the children
        /// array is copied into a new list.
        /// </summary>
        private static ResearchData Node(ResearchID id, params ResearchData[] children)
        {
            var node = ScriptableObject.CreateInstance<ResearchData>();
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(ResearchData).GetField("research", fields).SetValue(node, id);
            typeof(ResearchData).GetField("childrenResearches", fields).SetValue(node, new List<ResearchData>(children));
            return node;
        }

        [Fact]
        public void ResearchTreeKnowsItsDepthAndWhatItLeadsTo()
        {
            ResearchData vaccine = Node(ResearchID.tech_vaccine);
            ResearchData radio = Node(ResearchID.tech_radio_base);
            // tech_infection has tech_cure_drugs, which has tech_vaccine, and tech_radio_base as
            // children. The longest path is three nodes counting from the 1 passed in, and a leaf
            // stays at 1.
            ResearchData tree = Node(ResearchID.tech_infection, Node(ResearchID.tech_cure_drugs, vaccine), radio);

            Assert.Equal(3, tree.GetSubTreeDepth(1));
            Assert.Equal(1, radio.GetSubTreeDepth(1));
            // Ownership reaches a grandchild, while a sibling branch or an id absent from the tree
            // is not owned.
            Assert.True(tree.CheckIfResearchOwner(ResearchID.tech_vaccine));
            Assert.False(radio.CheckIfResearchOwner(ResearchID.tech_vaccine));
            Assert.False(tree.CheckIfResearchOwner(ResearchID.law_autocracy));
        }
    }
}
